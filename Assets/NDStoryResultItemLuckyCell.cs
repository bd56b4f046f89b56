/*
 * Shows one costume part of the selected unit next to a table of the lucky drops tied to that
 * part. InitView places the part's item cell, stores the gift list and makes this object the table
 * delegate. The table then builds one cell per gift, choosing the prefab by gift type.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LightJson;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDStoryResultItemLuckyCell : NDView, dTableViewDelegate
{
    #region OBJECT
    public GameObject _viewPart;
	[Space(5)]
	public dTableView _tblView;
    public GameObject _itemCell;
    public GameObject _costCell;
    #endregion
    private NDItem _part;
    private List<NDGift> _arrGift;
    
    /// <summary>
    /// InitView must run before the table asks for cells, because GetCellCount reads _arrGift. Each
    /// call also creates another part cell under _viewPart.
    /// </summary>
    public void InitView(NDUnit unit, NDInventoryManager.PART part, List<NDGift> arrGift)
    {
        NDItemCell cell = NDItemCell.Create(_itemCell, _viewPart, new Vector2(0,0));
        cell.SetItem(NDItemCell.CellType.EQUIP, (int)part, 1, unit.GetPart(part, false));

        _arrGift = arrGift;

        _tblView.Delegate = this;
        _tblView.invalidate();
    }

    public int GetCellCount()
    {
        return _arrGift.Count;
    }

    public Rect GetCellRect()
    {
        // The table sizes every cell from the item cell prefab, including gifts drawn with
        // _costCell.
        return _itemCell.GetComponent<RectTransform>().rect;
    }

    public float GetCellHeight(int index)
    {
        return 0f;
    }

    public GameObject GetCell(int index)
    {
        NDGift gift = _arrGift[index];
        GameObject obj;
        // Costume and material gifts use the item cell prefab. Every other gift type uses the cost
        // cell, which gets the gift type, image and amount.
        if (gift.GiftType == NDGift.Type.COSTUME)
        {
            obj = GameObject.Instantiate<GameObject>(_itemCell);
            NDItemCell cell = obj.GetComponent<NDItemCell>();
            cell.SetItem(NDItemCell.CellType.NONE, 0, 1, gift.Costume);
        }
        else if (gift.GiftType == NDGift.Type.MATERIAL)
        {
            obj = GameObject.Instantiate<GameObject>(_itemCell);
            NDItemCell cell = obj.GetComponent<NDItemCell>();
            cell.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 1, gift.Material);
            cell.EnableMatName(false);
            cell.SetMatCount(-1);
        }
        else
        {
            obj = GameObject.Instantiate<GameObject>(_costCell);
            NDCostCell cost = obj.GetComponent<NDCostCell>();
            cost.SetItem(gift.GiftType, 0, 1f, gift.Img, gift.Amount);
        }
        return obj;
    }

    public void FocusCellIndex(int index)
    {
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }
}
