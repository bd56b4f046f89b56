/*
 * Lists the player's costumes as a table of cells from which up to ten enchant materials are
 * picked for the costume held in _item, and previews the resulting experience, coin cost and
 * level. SetInfo runs first to hand over the calling NDAvatarEnchantView and the target costume.
 * OnResume or SetItemCell then sorts the list and rebuilds the table, whose dTableView calls back
 * into GetCellCount, GetCell and onCellClicked. Picks are kept in _selectItems, keyed by list
 * index, and _selectCell holds the matching cells in numbering order. The OK button hands the
 * picks back to the preview view through SetChangeItem.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NDAvatarEnchantListView2 : NDView, dTableViewDelegate {
    
    [Space(5)]
    public dTableView _tblView = null;
    public GameObject _listCell = null;
    public UnityEngine.UI.Button _btnOk = null;

    public TMPro.TextMeshProUGUI _txtDesc = null;
    public TMPro.TextMeshProUGUI _txtBack = null;

    public GameObject _layerDesc = null;
    public GameObject _layerDesc2 = null;

    public TMPro.TextMeshProUGUI _txtExp = null;
    public TMPro.TextMeshProUGUI _txtCoin = null;
    public TMPro.TextMeshProUGUI _txtLv = null;

    /// <summary>
    /// Receives the final selection in OnClickBtn case 2.
    /// </summary>
    private NDAvatarEnchantView _preView = null;
    private NDCostume _item = null;
    /// <summary>
    /// Running FeedExp total, changed on each click and reset to zero by SetInfo when isClear is
    /// true. SetDesc sums its own total from _selectItems.
    /// </summary>
    private int _exp = 0;

    private List<NDCostume> _items = new List<NDCostume>();
    /// <summary>
    /// Keyed by index into _items, so a re-sort makes the keys point at the wrong costumes.
    /// SetItemCell remaps them by UId.
    /// </summary>
    private Dictionary<int, NDCostume> _selectItems = new Dictionary<int, NDCostume>();
    /// <summary>
    /// Selected cells in the order their badge numbers were given. GetCell rebuilds this list as
    /// the table recreates cells.
    /// </summary>
    private List<NDItemCell> _selectCell = new List<NDItemCell>();
    private NDInventoryManager.SORTING _sortingType = NDInventoryManager.SORTING.LEVEL;
    private bool _isUp = true;
    /// <summary>
    /// Set by the sort popup callback so the next OnResume keeps the chosen sort instead of going
    /// back to level, ascending. RemoveView clears it.
    /// </summary>
    private bool _refreshSorting = false;

    
    
    public override void OnResume()
    {
        NDUIManager.Instance.AddBottomView();
        if (!this._refreshSorting)
        {
            this._isUp = true;
            this._sortingType = NDInventoryManager.SORTING.LEVEL;
        }
        SetItemCell();
        
    }
    #region Base Override
    /// <summary>
    /// Drops scene references and empties the lists when the object is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        this._tblView = null;
        this._listCell = null;
        this._btnOk = null;
        this._txtDesc = null;
        this._txtBack = null;
        this._layerDesc = null;
        this._layerDesc2 = null;
        this._txtExp = null;
        this._txtCoin = null;
        this._txtLv = null;
        this._preView = null;
        this._item = null;

        this._items.Clear();
        this._selectItems.Clear();
        this._selectCell.Clear();

        this._items = null;
        this._selectItems = null;
        this._selectCell = null;
    }

    public override void RemoveView()
    {
        base.RemoveView();

        this._refreshSorting = false;
    }
    #endregion

    #region Public
    /// <summary>
    /// isClear drops the earlier picks and the exp total. Passing false keeps picks from an earlier
    /// visit, and SetItemCell later re-keys them.
    /// </summary>
    public void SetInfo(NDAvatarEnchantView preView, NDCostume item, bool isClear)
    {
        this._preView = preView;
        this._item = item;
        if (isClear)
        {
            this._selectItems.Clear();
            _exp = 0;
        }
    }

    public void SetItemCell()
    {
        // From here on the class reads _items as the sorted list the table shows.
        NDInventoryManager.Instance.SetSorting(this._items, NDInventoryManager.PART.ALL, null, this._sortingType, this._isUp);
        // Each earlier pick is looked up by UId in the new order. A costume that moved from index
        // 4 to index 0 is stored under key 0. Picks no longer found in _items are dropped.
        List<NDCostume> selected = this._selectItems.Values.ToList();
        this._selectItems.Clear();
        foreach (NDCostume s in selected)
        {
            int newIndex = this._items.FindIndex(x => x.UId == s.UId);
            if (newIndex >= 0)
            {
                this._selectItems[newIndex] = this._items[newIndex];
            }
        }
        // Cleared before invalidate, because GetCell adds each selected cell again as the table
        // recreates it.
        this._selectCell.Clear();
        
        this.SetDesc();

        this._tblView.Delegate = this;
        this._tblView.invalidate();

        // While the tutorial is active, the first finished table load fires the tutorial event
        // once, and then the callback removes itself.
        if (NDAccountManager.Instance.MainUser.TutorialStep > 0)
        {
            _tblView.FinishCallBack = delegate (bool isFirst, int lastIndex)
            {
                NDUIManager.Instance.TutorialView.EventListener("step3-20");
                _tblView.FinishCallBack = null;
            };
        }
    }

    public void SetDesc()
    {
        // With picks, the result panel is shown and the back label switches to reset. Without
        // picks, the prompt and inventory count are shown.
        if (this._selectItems.Count > 0)
        {
            this._layerDesc.SetActive(false);
            this._layerDesc2.SetActive(true);
            this._txtBack.text = "リセット";

            // The totals are summed again on each call. Three materials with FeedExp 100, 100 and
            // 50 give 250. The coins are EnchantPrice times the count, so a price of 200 with 3
            // picks gives 600.
            int exp = 0;
            foreach (KeyValuePair<int, NDCostume> item in this._selectItems)
            {
                NDCostume c = item.Value;
                if (c != null)
                {
                    exp += c.FeedExp(this._item);
                }
            }

            this._txtExp.text = exp.ToString();
            this._txtCoin.text = (this._item.EnchantPrice * this._selectItems.Count).ToString();
            // Level reached after absorbing exp. The new level is added in colour only when it is
            // higher than the current one; otherwise the text ends after the arrow.
            int lv = NDInventoryManager.Instance.GetLevel(this._item, exp);
            string txt = this._item.Level.ToString() + "  ->  ";
            
            if (lv > this._item.Level)
            {
                txt += "<#55DEF5>" + lv + "</color>";
            }
            this._txtLv.text = txt;
        }
        else
        {
            this._layerDesc.SetActive(true);
            this._layerDesc2.SetActive(false);
            this._txtBack.text = "もどる";
            // Shows the number of owned items against MainUser.MaxInventory.
            this._txtDesc.text = "スタイリッシュする材料を選択してください\n保有数 :  " + this._items.Count + " / " + NDAccountManager.Instance.MainUser.MaxInventory;
        }
    }

    /// <summary>
    /// Index 0 is back or reset, 1 opens the sort popup, and 2 confirms the picks.
    /// </summary>
    public void OnClickBtn(int index)
    {
        switch (index)
        {
            case 0:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
                    // With picks, the button only clears them and stays on the view. With no
                    // picks, it closes the view.
                    if (this._selectItems.Count > 0)
                    {
                        for (int i = 0; i < this._selectCell.Count; i++)
                        {
                            NDItemCell cell = this._selectCell[i];
                            cell.SetCellEnable(true);
                            cell.SetSelectNum(0);
                        }
                        this._selectCell.Clear();
                        this._selectItems.Clear();
                        this.SetDesc();
                    }
                    else
                    {
                        this._selectCell.Clear();
                        this._selectItems.Clear();

                        this.RemoveView();
                    }
                }
                break;
            case 1:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                    // The popup only stores the chosen sort and sets _refreshSorting. The list is
                    // re-sorted the next time OnResume calls SetItemCell.
                    System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> didSelectCallBack = delegate (NDAvatarRangePopup range, NDInventoryManager.SORTING sorting, bool isUp)
                    {
                        this._sortingType = sorting;
                        this._isUp = isUp;
                        this._refreshSorting = true;
                    };
                    NDAvatarRangePopup.Create(didSelectCallBack);
                }
                break;
            case 2:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                    // Materials are passed in the dictionary's enumeration order.
                    List<NDCostume> items = new List<NDCostume>();
                    foreach (KeyValuePair<int, NDCostume> item in this._selectItems)
                    {
                        items.Add(item.Value);
                    }
                    this._preView.SetChangeItem(items);
                    this._selectCell.Clear();
                    this.RemoveView();
                }
                break;
        }
    }
    #endregion

    #region dTableView
    public int GetCellCount()
    {
        return this._items.Count;
    }

    public Rect GetCellRect()
    {
        return new Rect(0, 0, 126, 126);
    }

    public float GetCellHeight(int index)
    {
        return 0;
    }

    public GameObject GetCell(int index)
    {
        GameObject o = null;
        // A new cell is made from the _listCell prefab for each index the table asks for.
        o = GameObject.Instantiate(this._listCell) as GameObject;
        dLog.Debug("debug : item index" + index);
        NDItemCell cell = o.GetComponent<NDItemCell>();
        cell.CellSorting = _sortingType;

        cell.SetItem(NDItemCell.CellType.ENCHANT_3, index, 1f, this._items[index]);
        // Marks the cell of the costume being enchanted.
        if (this._items[index].UId == this._item.UId)
        {
            cell.SetEnchantSelet(true);
        }
        // Badge numbers follow the order in which the table creates cells, not the order in which
        // the player picked.
        if(this._selectItems.ContainsKey(index))
        {
            this._selectCell.Add(cell);
            cell.SetSelect();
            cell.SetSelectNum(this._selectCell.Count);
            
        }
        // Once the cap of ten is reached, newly created cells cannot be selected.
        if (this._selectItems.Count == 10 )
        {
            cell.SetSelectEnable(false);
        }
        return o;
    }

    public void FocusCellIndex(int index)
    {
        
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
        // A new pick is allowed only below ten selections. A cell that is already selected can
        // always be clicked to deselect it.
        if (this._selectItems.Count < 10 ||
            this._selectItems.ContainsKey(index))
        {
            NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.ENCHATN_SELECT);
            NDItemCell iCell = cell as NDItemCell;
            NDCostume item = iCell.Item as NDCostume;
            // SetSelect toggles the cell. A true result is handled as a new pick and false as a
            // deselect.
            if (iCell.SetSelect())
            {
                this._selectCell.Add(iCell);
                this._selectItems[index] = item;
                iCell.SetSelectNum(this._selectItems.Count);
                if (item != null)
                {
                    _exp += item.FeedExp(this._item);
                }
            }
            else
            {
                this._selectCell.Remove(iCell);
                this._selectItems.Remove(index);

                if (item != null)
                {
                    _exp -= item.FeedExp(this._item);
                }
                // Renumbers the remaining picks 1..n so the badges stay in sequence. Removing the
                // second of three leaves badges 1 and 2.
                for (int i = 0; i < this._selectCell.Count; i++)
                {
                    NDItemCell iC = this._selectCell[i];
                    iC.SetSelectNum(i + 1);
                }
            }

            // Every visible cell is enabled or disabled together, depending on whether the cap of
            // ten is reached.
            for (int i = 0; i < this._tblView.Cells.Count; i++)
            {
                NDItemCell c = this._tblView.Cells[i] as NDItemCell;

                if (this._selectItems.Count == 10)
                {
                    c.SetSelectEnable(false);
                }
                else
                {
                    c.SetSelectEnable(true);
                }
            }
            this.SetDesc();
        }
    }
    #endregion
}
