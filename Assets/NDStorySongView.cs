/*
 * The album-and-song screen. A flip table picks the album, and a second table, with this view as
 * its delegate, lists that album's songs. AddView resets state, takes ArrAlbum, rebuilds the flip
 * table and shows album 0, and the flip table later calls InitView with the focused index. During
 * the tutorial, a coroutine waits until _tutorialTrigger reaches 3 before sending the tutorial
 * event. The count rises when the appear animation ends and on the first finish of each table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class NDStorySongView : NDView, dTableViewDelegate
{ 
    private NDStoryView _parent;
    private List< NDAlbum > _arrAlbum;
    private List< NDSong > _arrSong;
    private int _selectIndex;

    /// <summary>
    /// Counts readiness events for the tutorial wait. It is reset to 0 in AddView.
    /// </summary>
    private int _tutorialTrigger = 0;

    public NDStoryView Parent
    {
        get
        {
            return _parent;
        }
        set
        {
            _parent = value;
        }
    }
    [Space( 5f )]
    public  dTableView _tblViewFlip	= null;
    [Space( 5f )]
    public  dTableView _tblView		= null;
    public GameObject _cell			= null;
	
    protected override void OnDestroy( )
    {
        base.OnDestroy( );
        
        _tblViewFlip	= null;
        _tblView		= null;
        _cell			= null;
        _arrAlbum		= null;
        _arrSong		= null;
    }

    public override void AddView( GameObject parent )
    {
        base.AddView( parent );
        
        _selectIndex	= 0;
        // Reset before the coroutine starts, so counts from an earlier visit do not carry over.
        _tutorialTrigger = 0;
        _arrAlbum		= NDGameManager.Instance.ArrAlbum;

        if ( NDAccountManager.Instance.MainUser.TutorialStep > 0 )
        {
            StartCoroutine( tutorialTrigger( ) );
        }

        _tblViewFlip.invalidate();
        // The first finish of the flip table adds one to the tutorial count.
        _tblViewFlip.FinishCallBack = (bool isFirst, int lastIndex) => 
        {
            if ( isFirst )
            {
                _tutorialTrigger++;
            }
        };

        // Shows album 0 at first, which needs ArrAlbum to hold at least one album.
        InitView( _selectIndex );
    }

    public override void OnResume()
    {
        base.OnResume( );
		
        // set Title
        if ( _parent != null )
        {
            _parent.InitTitle( NDStoryView.ViewType.SONG );
        }
    }

    protected override void appearAnimationFinished( Transform parent )
    {
        base.appearAnimationFinished( parent );

        dLog.Debug( "enter_story_song NDStorySongView appearAnimationFinished" );
        _tutorialTrigger++;
    }
	
    public void InitView( int index )
    {
        _selectIndex	= index;
        // The songs come from the selected album. GetCell reads the same album by _selectIndex, so
        // the count and the cells stay in step.
        _arrSong		= _arrAlbum[ _selectIndex ].ArrSong;
        _tblView.Delegate = this;
        _tblView.invalidate( );
        // The handler is installed on every InitView, so each album change can add one more count
        // on its first finish.
        _tblView.FinishCallBack = (bool isFirst, int lastIndex) => 
        {
            if ( isFirst )
            {
                _tutorialTrigger++;
            }
        };
    }

    IEnumerator tutorialTrigger()
    {
        // Checks once per frame until the count reaches 3, for example the appear animation, the
        // first flip finish and the first song finish.
        while( _tutorialTrigger < 3 )
        {
            yield return null;
        }

        NDUIManager.Instance.TutorialView.EventListener( "enter_story_song" );
    }
	
#region unity ui event
    public void btnBackTouch()
    {
        NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.BACK );
        // Goes back through the parent story view rather than removing this view directly.
        _parent.BackToPreView( this );
    }
#endregion unity ui event
	
#region dTableViewDelegate
    public int GetCellCount()
    {
        // Returns 0 until InitView has loaded an album's songs.
        if ( _arrSong != null )
        {
            return _arrSong.Count;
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
        GameObject			instObject	= Object.Instantiate( _cell ) as GameObject;
        NDStorySongCell		cell		= instObject.GetComponent< NDStorySongCell >( );
		
        // Passes the album and row index, and the cell looks up the song itself.
        cell.SetCell( _arrAlbum[ _selectIndex ], index );
		
        return instObject;
    }

    public void FocusCellIndex( int index )
    {

    }

    public void onCellClicked( dTableViewCell cell, int index)
    {
		
    }
#endregion dTableViewDelegate
}
