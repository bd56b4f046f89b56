/*
 * Shows the player's costumes in a table so that up to ten can be picked for sale, then passes the
 * picked ones to a sale confirmation popup. OnResume sorts the list through the inventory manager
 * and rebuilds the table. The table then calls the table-view methods here to count and build
 * cells. Cell clicks add or remove entries in two parallel collections: the costumes keyed by cell
 * index, and the cells in click order. SetDesc redraws the count, total price and button label
 * from these collections. A sort choice made in the range popup is kept until RemoveView clears
 * its flag.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

using Newtonsoft.Json.Linq;

public class NDAvatarSellListView : NDView, dTableViewDelegate
{
    [Space (5f)]
    public dTableView _tblView;
    public GameObject _listCell;
    public TextMeshProUGUI _txtDesc;

    public GameObject _selectLayer;
    public TextMeshProUGUI _txtSelect;
    public TextMeshProUGUI _txtGold;
    public TextMeshProUGUI _txtBack;

    // 변수 Ui
    private List<NDCostume> _items = new List<NDCostume>();
    /// <summary>
    /// Keyed by table cell index, so a cell clicked twice maps to one entry; it holds at most ten.
    /// </summary>
    private Dictionary<int, NDCostume> _selectItems = new Dictionary<int, NDCostume>();
    /// <summary>
    /// Holds the same selections as _selectItems, in click order; each cell's position plus one is
    /// the number shown on it.
    /// </summary>
    private List<NDItemCell> _selectCell = new List<NDItemCell>();

    // 상태 체크
    private NDInventoryManager.SORTING _sortingType = NDInventoryManager.SORTING.LEVEL;
    private bool _isUp = true;
    /// <summary>
    /// Set by the sort popup callback so that the next OnResume keeps the chosen sort instead of
    /// resetting it.
    /// </summary>
    private bool _refreshSorting = false;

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
        _selectLayer = null;
        _txtSelect = null;
        _txtGold = null;
        _txtBack = null;
        _items.Clear();
        _selectItems.Clear();
        _selectCell.Clear();
        _items = null;
        _selectItems = null;
        _selectCell = null;
    }

    public override void RemoveView ()
    {
        base.RemoveView ();

        // Clearing the flag here means that reopening the view starts from level order again.
        _refreshSorting = false;
    }

    public void SetItemCell()
    {
        // Both selection collections are emptied before the rebuild because their keys are cell
        // indices, which change once the list is re-sorted.
        _selectCell.Clear ();
        _selectItems.Clear ();
        NDInventoryManager.Instance.SetSorting (_items, NDInventoryManager.PART.ALL, null, _sortingType, _isUp, null);
        SetDesc ();

        _tblView.Delegate = this;
        _tblView.invalidate ();
    }

    // 텍스트 묘사
    public void SetDesc()
    {
        if(_selectItems.Count > 0)
        {
            _selectLayer.SetActive (true);
            _txtDesc.gameObject.SetActive (false);

            // Totals SellPrice over the selection; for example, costumes worth 100 and 250 show a
            // count of 2 and gold of 350.
            int price = 0;
            foreach(KeyValuePair<int, NDCostume> key in _selectItems)
            {
                NDCostume item = key.Value;
                price += item.SellPrice;
            }

            _txtSelect.text = _selectItems.Count.ToString();
            _txtGold.text = price.ToString();
            _txtBack.text = "リセット";
        }
        else
        {
            _selectLayer.SetActive (false);
            _txtDesc.gameObject.SetActive (true);
            _txtBack.text = "もどる";
            _txtDesc.text = string.Format ("売却する衣装を選択してください\n保有数 :  {0} / {1}", _items.Count, NDAccountManager.Instance.MainUser.MaxInventory);
        }
    }

    #region 버튼 액션
    public void OnClickBtn(int index)
    {
        switch(index)
        {
        // 뒤로 가기
        case 0:
            NDSoundManager.Instance.PlayEffect (NDSoundManager.EFFECT.BACK);
            // With a selection, back only unselects every picked cell and the view stays open;
            // with no selection, it closes the view.
            if (_selectItems.Count > 0)
            {
                for (int i = 0; i < _selectCell.Count; i++)
                {
                    NDItemCell cell = _selectCell[i];
                    cell.SetCellEnable (true);
                    cell.SetSelectNum (0);
                }
                _selectItems.Clear ();
                _selectCell.Clear ();
                SetDesc ();
            }
            else
            {
                _selectItems.Clear ();
                _selectCell.Clear ();
                this.RemoveView ();
            }
            break;
        // 정렬
        case 1:
            NDSoundManager.Instance.PlayEffect (NDSoundManager.EFFECT.CLICK);
            // The callback only stores the choice; the list is re-sorted the next time OnResume
            // runs SetItemCell.
            System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> listsortingAction = (range, sorting, isUp) =>
            {
                _isUp = isUp;
                _sortingType = sorting;
                _refreshSorting = true;
            };

            NDAvatarRangePopup.Create (listsortingAction);
            break;
        // 팔기
        case 2:
            NDSoundManager.Instance.PlayEffect (NDSoundManager.EFFECT.CLICK);
            if (_selectItems.Count == 0)
            {
                return;
            }

            List<NDCostume> sellList = new List<NDCostume> ();
            foreach(KeyValuePair<int, NDCostume> key in _selectItems)
            {
                sellList.Add (key.Value);
            }

            // The popup receives a new list built from the selected costumes, together with this
            // view.
            NDAvatarSellPopup popup = NDUIManager.Instance.FindView<NDAvatarSellPopup>("NDAvatarSellPopup");
            popup.AddView (NDUIManager.Instance.Dialog_Canvas.gameObject);
            popup.SetInfo (this, sellList);

            break;
        }
    }
    #endregion

    #region Table View
    public int GetCellCount()
    {
        return _items.Count;
    }

    public Rect GetCellRect()
    {
        return new Rect(0f, 0f, 126f, 126f);
    }
    public float GetCellHeight(int index)
    {
        return 0f;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = null;
        cell = Instantiate (_listCell) as GameObject;
        NDItemCell itemCell = cell.GetComponent<NDItemCell>();
        itemCell.CellSorting = _sortingType;
        itemCell.SetItem(NDItemCell.CellType.SELL, index, 1f, _items[index]);

        return cell;
    }

    public void FocusCellIndex(int index) {}

    public void onCellClicked(dTableViewCell cell, int index)
    {
        dLog.Debug ("test index : " + index);
        // Once ten are selected, only cells already selected respond, so the player can unselect
        // but not add.
        if (_selectItems.Count < 10 || _selectItems.ContainsKey (index))
        {
            NDSoundManager.Instance.PlayEffect (NDSoundManager.EFFECT.CLICK);
            NDItemCell itemCell = cell as NDItemCell;

            // SetSelect reports the cell's new state: true adds the cell with the next number, and
            // false removes it.
            if(itemCell.SetSelect())
            {
                _selectItems[index] = itemCell.Item as NDCostume;
                _selectCell.Add (itemCell);
                itemCell.SetSelectNum (_selectItems.Count);
            }
            else
            {
                _selectItems.Remove (index);
                _selectCell.Remove (itemCell);
                // Renumbers the remaining cells in click order; for example, picks A 1, B 2, C 3
                // become A 1, C 2 after B is dropped.
                for (int i = 0; i < _selectCell.Count; i++)
                {
                    NDItemCell enableCell = _selectCell[i];
                    enableCell.SetSelectNum (i+1);
                }
            }

            for (int i = 0; i < _tblView.Cells.Count; i++)
            {
                NDItemCell allCell = _tblView.Cells[i] as NDItemCell;
                // At exactly ten selections, selection is turned off on every cell; below ten, it
                // is turned back on.
                if (_selectItems.Count == 10)
                {
                    allCell.SetSelectEnable (false);
                }
                else
                {
                    allCell.SetSelectEnable (true);
                }
            }
        }

        SetDesc ();
    }
    #endregion
}
