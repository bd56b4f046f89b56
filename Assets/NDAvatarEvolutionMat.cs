/*
 * Fills a table with the evolution materials of one costume, one 122-by-122 cell per entry in its
 * EvolveMaterial list; SetInfo must store the costume before the table is reloaded, since every
 * table callback reads _item.
 */
using UnityEngine;

public class NDAvatarEvolutionMat : MonoBehaviour
, dTableViewDelegate
{
	public GameObject _itemCell;
	public dTableView _tbl;

	private NDCostume _item;

	public void SetInfo(NDCostume item)
	{
		_item = item;

		_tbl.Delegate = this;
		_tbl.invalidate();
	}

	public int GetCellCount()
	{
		return _item.EvolveMaterial.Count;
	}

	public Rect GetCellRect()
	{
		return new Rect(0, 0, 122, 122);//rect정보
	}

	public float GetCellHeight(int index)
	{
		return 0;
	}

	public GameObject GetCell(int index)
	{
		GameObject obj = null;

		obj = Instantiate(_itemCell) as GameObject;

		NDItemCell cell = obj.GetComponent<NDItemCell>();
		cell.SetItem(NDItemCell.CellType.MATERIAL_EVO, index, 0.9f, _item.EvolveMaterial[index]);

		return obj;
	}

	public void FocusCellIndex(int index)
	{
	}

	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
}
