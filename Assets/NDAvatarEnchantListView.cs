/*
 * Scrollable grid of owned costumes to pick for enchanting, fed to a dTableView through the
 * dTableViewDelegate methods. SetItemCell passes _items to SetSorting with the current key and
 * direction, shows the count against the user's inventory limit, and invalidates the table, which
 * then asks for cells. When SelectMat holds a list, the view is picking materials: cells whose UId
 * is already in that list are disabled, and a click opens the enchant view in its material form.
 * The sort popup only stores its choice and sets _refreshSorting, so OnResume keeps that choice
 * instead of resetting to level ascending.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NDAvatarEnchantListView : NDView, dTableViewDelegate
{
    [Space(5)]
    public dTableView _tblView;
    public GameObject _listCell;

    public TextMeshProUGUI _txtDesc;

    private List<NDCostume> _items = new List<NDCostume>();
    private List<NDCostume> _selectMat;

    private NDInventoryManager.SORTING _sortingType = NDInventoryManager.SORTING.LEVEL;
    private bool _isUp = true;
	/// <summary>
	/// True once a sort has been chosen in the popup. RemoveView resets it, so opening the list
	/// again starts from level ascending.
	/// </summary>
	private bool _refreshSorting;

	public List<NDCostume> SelectMat
    {
        set { _selectMat = value; }
    }

    #region NDView
    public override void OnResume()
    {
        NDUIManager.Instance.AddBottomView();

		if (!_refreshSorting)
		{
			_isUp = true;
			_sortingType = NDInventoryManager.SORTING.LEVEL;
        }

        SetItemCell();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _tblView = null;
        _listCell = null;
        _txtDesc = null;
        _selectMat = null;

        _items.Clear();
        _items = null;
    }

	public override void RemoveView()
	{
		base.RemoveView();

        _refreshSorting = false;
        if (_selectMat != null)
        {
            // Clear empties the very list passed in through SelectMat, because the setter stores
            // that reference.
            _selectMat.Clear();
            _selectMat = null;
        }
	}

	#endregion

	public void SetItemCell()
    {
        NDInventoryManager.Instance.SetSorting(_items, NDInventoryManager.PART.ALL, null, _sortingType, _isUp, null);
        _txtDesc.text = "スタイリッシュ (強化) する衣装を選択してください" + "\n" + "保有数 : " + " " + _items.Count + " / " +
            NDAccountManager.Instance.MainUser.MaxInventory;

        _tblView.Delegate = this;
        _tblView.invalidate();    
      
        // During the tutorial, a one-shot finish handler reports "step3-13" the first time the
        // table finishes, then removes itself.
        if (NDAccountManager.Instance.MainUser.TutorialStep > 0) 
        {
            _tblView.FinishCallBack = (bool isFirst, int lastIndex) =>
            {
                NDUIManager.Instance.TutorialView.EventListener("step3-13");
                _tblView.FinishCallBack = null;
            };
        }
    }

	public void OnClickBtn(int index)
    {
        if (index == 0)
        {
	        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			RemoveView();
		}
        else
        {
	        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> sortClick =
                (NDAvatarRangePopup range, NDInventoryManager.SORTING sorting, bool isUp) =>
            {
                _sortingType = sorting;
                _isUp = isUp;

                // Nothing is refreshed here; the list is rebuilt with the new sort the next time
                // OnResume runs.
                _refreshSorting = true;
            };
            NDAvatarRangePopup.Create(sortClick);
        }
    }

    #region dTableViewDelegate
    public int GetCellCount()
    {
        return _items.Count;
    }

    public Rect GetCellRect()
    {
        // Every cell is 126 by 126, and GetCellHeight returns 0 for each index.
        return new Rect(0, 0, 126, 126);
    }

    public float GetCellHeight(int index)
    {
        return 0;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = null;

        // A new instance is made for every request.
        cell = Instantiate(_listCell);

        NDItemCell itemCell = cell.GetComponent<NDItemCell>();
        itemCell.CellSorting = _sortingType;
        itemCell.SetItem(NDItemCell.CellType.ENCHANT, index, 1f, _items[index]);

        // A costume already chosen as material is matched by UId and shown but cannot be selected.
        if (_selectMat != null)
        {
            for (int i = 0; i < _selectMat.Count; i++)
            {
                if (_selectMat[i].UId.CompareTo(_items[index].UId) == 0)
                {
                    itemCell.SetSelectEnable(false);
                    break;
                }
            }
        }
        return cell;
    }

    public void FocusCellIndex(int index) { }

    public void onCellClicked(dTableViewCell cell, int index)
    {
        dLog.Debug("cell click index : " + index);
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        NDAvatarEnchantView view = NDUIManager.Instance.FindView<NDAvatarEnchantView>(
            "NDAvatarEnchantView");

        // The first SetInfo argument is false when picking materials and true when choosing the
        // costume to enchant; this list view is passed as the third argument in both cases.
        if (_selectMat != null)
        {
            view.SetInfo(false, _items[index], this);
        }
        else
        {
            view.SetInfo(true, _items[index], this);
        }
        view.AddView(NDUIManager.Instance.UI_Content);
    }
    #endregion
}
