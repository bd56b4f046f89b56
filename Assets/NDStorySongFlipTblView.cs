/*
 * A carousel of albums that is its own delegate. invalidate reloads ArrAlbum from the game manager
 * and installs firstSelect, which flips to the first purchased or free album after the rebuild.
 * Each time a cell gains focus, the table records the index, asks the parent NDStorySongView to
 * show that album's songs, and highlights only that cell. Clicking a cell other than the current
 * one flips to it.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class NDStorySongFlipTblView : dTableView, dTableViewDelegate
{
    public NDStorySongView _parent;

    private List< NDAlbum > _arrAlbum;
    private int _curIndex;
	
    public int CurIndex { get{ return _curIndex; } }
	
    [Space( 5f )]
    [Header("TableView")]
    public GameObject _cell	= null;
	
#region dTableViewDelegate
    public override void OnStart()
    {
        this.Delegate = this;
    }
	
    protected override void OnDestroy()
    {
        base.OnDestroy( );
        
        _parent		= null;
        _arrAlbum	= null;
        _cell		= null;
    }

    /// <summary>
    /// Set to true by each invalidate and cleared by firstSelect, so the automatic flip happens
    /// once per rebuild rather than on every finish callback.
    /// </summary>
    private bool        _isFirst = true;
    public override void invalidate()
    {
        _isFirst                = true;
        _arrAlbum               = NDGameManager.Instance.ArrAlbum;
        // Installed before base.invalidate so that the finish after this rebuild reaches
        // firstSelect.
        FinishCallBack			= firstSelect;
        base.invalidate();
    }

    private void firstSelect( bool isFirst, int LastIndex )
    {
        if ( _isFirst )
        {
            _isFirst = false;
            int index           = -1;
            // For example, with albums [locked, locked, free] the index becomes 2 and the carousel
            // flips there. If no album is purchased or free, the index stays -1 and no flip
            // happens.
            for ( int i = 0; i < _arrAlbum.Count; i++ )
            {
                NDAlbum     album   = _arrAlbum[ i ] as NDAlbum;
                if ( album.Purchased || album.IsFree )
                {
                    index       = i;
                    break;
                }
            }

            if ( index != -1 )
            {
                RunFlip( index );
            }
        }
    }

    public int GetCellCount()
    {
        if ( _arrAlbum != null )
        {
            return _arrAlbum.Count;
        }

        return 0;
    }
    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }
    public float GetCellHeight( int index ) 
    { 
        return 0f; 
    }
    public GameObject GetCell( int index )
    {
        GameObject		instObject		= Object.Instantiate( _cell ) as GameObject;
        NDStorySongFlipCell		cell	= instObject.GetComponent< NDStorySongFlipCell >( );
		
        cell.SetCell( index, _arrAlbum[ index ] as NDAlbum );
		
        return instObject;
    }
    public void FocusCellIndex( int index )
    {
        _curIndex = index;
        // The parent reloads its song list for the focused album index.
        _parent.InitView( index );

        // Every cell loses its highlight and name first, then the focused one gets both back. This
        // indexes the returned cells by album index, so it assumes they come back in album order.
        dTableViewCell[] arrCell	= GetCell( );
        foreach ( dTableViewCell cell in arrCell )
        {
            cell.GetComponent<NDStorySongFlipCell>().AniEffect( false );
            cell.GetComponent<NDStorySongFlipCell>()._txtname.gameObject.SetActive( false );
        }

        arrCell[ index ].GetComponent<NDStorySongFlipCell>().AniEffect( true );
        arrCell[ index ].GetComponent<NDStorySongFlipCell>()._txtname.gameObject.SetActive( true );
    }

    public void onCellClicked( dTableViewCell cell, int index)
    {
        // Clicking the current cell causes no flip here. That cell's own OnClick handles the
        // package popup.
        if ( _curIndex != index )
        {
            RunFlip( index );
        }
    }
#endregion dTableViewDelegate
}
