/*
 * A table view that is its own delegate and lists drop materials. SetInfo stores the list and sets
 * Delegate to itself. After that, the table calls GetCellCount and GetCell to build one cloned
 * cell per material, and each cell has its material name hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class NDStorySelectDropMatTblView : dTableView, dTableViewDelegate
{
    [Header("TableView")]
    [Space( 5f )] public GameObject _cell	= null;
	
    private List< NDItem > _arrItem;
	
#region dTableViewDelegate
	
    protected override void OnDestroy( )
    {
        base.OnDestroy( );

        _arrItem	= null;
        _cell		= null;
    }

    public void SetInfo( List< NDItem > arrItem )
    {
        _arrItem		= arrItem;
        this.Delegate	= this;
    }

    /// <summary>
    /// Returns 0 until SetInfo has supplied a list, so an invalidate before SetInfo builds no
    /// cells.
    /// </summary>
    public int GetCellCount( )
    {
        if ( _arrItem != null )
        {
            return _arrItem.Count;
        }

        return 0;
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

        // Each entry is cast with as, so an item that is not an NDMaterial reaches SetItem as
        // null.
        cell.SetItem( NDItemCell.CellType.MATERIAL, false, 0, 1f, _arrItem[ index ] as NDMaterial );
        cell.EnableMatName( false );
        cell.SetMatCount( -1 );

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
