/*
 * Shows all owned costumes in a sorted grid and opens NDAvatarDetailView for the tapped one.
 * OnResume resets the order to LEVEL with _isUp true unless the sort popup set _refreshSorting.
 * SetItemCell then sorts _items, writes the owned count against MainUser.MaxInventory and reloads
 * the table. Other buttons open the sort popup, the deck purchase popup and a web guide page.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDAvatarListView : NDView, dTableViewDelegate
{
	[Space(5)]
	public dTableView _tblView;
	public GameObject _listCell;
	public TextMeshProUGUI _txtDesc;

	/// <summary>
	/// Keeps the popup's sort choice across the next OnResume; RemoveView clears it, so reopening
	/// starts from the default.
	/// </summary>
	private bool _refreshSorting = false;
	private List<NDCostume> _items = new List<NDCostume>();

	private NDInventoryManager.SORTING _sortingType = NDInventoryManager.SORTING.LEVEL;
	private bool _isUp = true;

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

		_items.Clear();
		_items = null;
	}

	public override void RemoveView()
	{
		base.RemoveView();

		_refreshSorting = false;
	}

	public void SetItemCell()
	{
		NDInventoryManager.Instance.SetSorting(_items, NDInventoryManager.PART.ALL, null, _sortingType, _isUp);


		//보유갯수
		_txtDesc.text = string.Format("衣装を選択すると詳細情報を確認できます\n保有数 :  {0} / {1}", _items.Count, NDAccountManager.Instance.MainUser.MaxInventory);


		_tblView.Delegate = this;
		_tblView.invalidate();
	}

	public void OnClickBtn(int index)
	{
		switch (index)
		{
		case 0:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			RemoveView();
			break;

		case 1://소팅버튼
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

				// The callback only stores the choice; nothing is re-sorted until SetItemCell runs
				// again.
				System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> action = delegate(NDAvatarRangePopup range, NDInventoryManager.SORTING sorting, bool isUp) 
				{
					_sortingType = sorting;
					_isUp = isUp;
					_refreshSorting = true;
				};

				NDAvatarRangePopup.Create(action);
			}
			break;

		case 2://보석 추가버튼
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

				int cashDeck = NDAccountManager.Instance.MainUser.InventoryCashDeck;//보석 덱 갯수
				// The purchase popup opens only while the bought deck count is below the max value
				// in AddDeckData. For example, 3 bought with a max of 5 opens it, while 5 of 5
				// only plays the click sound.
				int maxDeck = NDInventoryManager.Instance.AddDeckData["max"].Value<int>();

				if ( cashDeck	< maxDeck)
				{
					NDAvatarAddDeckPopup view = NDUIManager.Instance.FindView<NDAvatarAddDeckPopup>("NDAvatarAddDeckPopup");
					view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
					view.SetInfo();
				}
			}
			break;

		case 3://아이템 가이드
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				NDFullWebPopup webView = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
				webView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
				webView.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.COSTUME_LIST);
			}
			break;
		}
	}


	#region UI_TableViewDelegate
	public int GetCellCount()
	{
		return _items.Count;
	}

	public Rect GetCellRect()
	{
		return new Rect(0, 0, 126, 126);//rect정보
	}

	public float GetCellHeight(int index)
	{
		return 0;
	}

	public GameObject GetCell(int index)
	{
		GameObject obj = null;

		// A new cell object is instantiated for every index the table requests, reading _items at
		// that index.
		obj = Instantiate(_listCell) as GameObject;

		NDItemCell cell = obj.GetComponent<NDItemCell>();
		cell.CellSorting = _sortingType;
		cell.SetItem(NDItemCell.CellType.LIST, index, 1.0f, _items[index]);

		return obj;
	}

	public void FocusCellIndex(int index)
	{
	}

	public void onCellClicked(dTableViewCell cell, int index)
	{
		dLog.Debug("cell click index : " + index);

		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDAvatarDetailView detailView = NDUIManager.Instance.FindView<NDAvatarDetailView>("NDAvatarDetailView");
		detailView.AddView(NDUIManager.Instance.UI_Content);
		// The detail view's SetInfo receives true here, while the evolution view passes false when
		// it shows an evolved result.
		detailView.SetInfo(_items[index], true);
	}
	#endregion
}
