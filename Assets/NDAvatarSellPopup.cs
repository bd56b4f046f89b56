/*
 * Confirms the sale of costumes picked in the sell list. SetInfo stores the list and shows its
 * count and summed SellPrice, and the confirm button passes the same list to the inventory
 * manager's SellItem.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class NDAvatarSellPopup : NDView 
{
    [Space (10f)]
    public TextMeshProUGUI _txtCount;
    public TextMeshProUGUI _txtGold;

    private NDAvatarSellListView _view;
    private List<NDCostume> _items;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _txtCount = null;
        _txtGold = null;
        _view = null;
        _items = null;
    }

    public void SetInfo(NDAvatarSellListView view, List<NDCostume> items)
    {
        _view = view;
        _items = items;

        int price = 0;
        for (int i = 0; i < items.Count; i++)
        {
            NDCostume item = items[i];
            price += item.SellPrice;
        }
        _txtCount.text = items.Count.ToString ();
        _txtGold.text = price.ToString ();
    }

    public void OnClickBtn(int index)
    {
        switch(index)
        {
        // 취소
        case 0:
            NDSoundManager.Instance.PlayEffect (NDSoundManager.EFFECT.BACK);
            // Cancel only closes the popup; the list view's selection stays as it was.
            this.RemoveView ();
            break;
        // 확정
        case 1:
            NDSoundManager.Instance.PlayEffect (NDSoundManager.EFFECT.CLICK);
            if (_items.Count > 0)
            {
                // The popup closes in the SellItem callback whatever status it receives; on an
                // empty list, nothing happens.
                NDInventoryManager.Instance.SellItem(_items,(_status, _json)=>{
                    this.RemoveView ();
                });
            }
            break;
        }
    }
}
