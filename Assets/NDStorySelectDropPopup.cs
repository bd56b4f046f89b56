/*
 * A popup that shows two tables. AddView attaches it, stores the costume list, makes itself the
 * costume table's delegate and invalidates that table. It then hands the material list to the
 * embedded NDStorySelectDropMatTblView and invalidates that one too.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NDStorySelectDropPopup : NDView, dTableViewDelegate
{
    [Header("TableView")]
    [Space( 5f )] public dTableView _tblView	= null;
    public GameObject _cell						= null;
    public NDStorySelectDropMatTblView _tblViewMat;
	
    private List< NDItem > _arrCostume;
	
#region dTableViewDelegate
	
    protected override void OnDestroy( )
    {
        base.OnDestroy( );

        _arrCostume		= null;
        _tblView		= null;
        _cell			= null;
        _tblViewMat		= null;
    }

    public void AddView( GameObject parent, List< NDItem > arrCostume, List< NDItem > arrMaterial )
    {
        AddView( parent );

        // The list is stored before invalidate because the rebuild calls GetCellCount, which reads
        // _arrCostume.
        _arrCostume		= arrCostume;

        _tblView.Delegate	= this;
        _tblView.invalidate( );

        _tblViewMat.SetInfo( arrMaterial );
        _tblViewMat.invalidate( );
    }

    public int GetCellCount( )
    {
        // There is no null check here, so the table must not be rebuilt before AddView has set the
        // list.
        return _arrCostume.Count;
    }

    public Rect GetCellRect( )
    {
        return _cell.GetComponent< RectTransform >( ).rect;
    }

    public float GetCellHeight( int index )
    {
        return 0f;
    }

    public GameObject GetCell( int index )
    {
        GameObject		instObject	= Object.Instantiate( _cell ) as GameObject;
        NDItemCell		cell		= instObject.GetComponent< NDItemCell >( );

        // Costume cells pass the row index to SetItem, where the material table passes 0.
        cell.SetItem( NDItemCell.CellType.NONE, index, 1f, _arrCostume[index] as NDCostume );

        return instObject;
    }

    public void FocusCellIndex( int index )
    {

    }

    public void onCellClicked( dTableViewCell cell, int index )
    {

    }
	
#endregion dTableViewDelegate

}
