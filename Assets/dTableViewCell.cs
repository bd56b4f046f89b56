/*
 * Table cell that remembers its table and index through SetInit. It forwards clicks to the table's
 * Delegate unless touch is disabled or no table has been set.
 */
using UnityEngine;

// dTableView 의 셀. 클릭은 테이블 뷰의 Delegate 로 전달된다.
public class dTableViewCell : dView
{
	[System.NonSerialized]
	public dTableView _parent;
	public int _mIndex;

	bool _touchEnabled = true;

	public void SetInit(dTableView parent, int index)
	{
		_parent = parent;
		_mIndex = index;
	}

	public virtual void OnClick()
	{
		if (_touchEnabled && _parent != null)
			_parent.Delegate.onCellClicked(this, _mIndex);
	}

	public virtual void OnLongClick()
	{
	}

	protected void SetTouchEnabled(bool enable)
	{
		_touchEnabled = enable;
	}
}
