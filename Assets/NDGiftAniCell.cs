/*
 * Builds one reward icon for the gift-opening animation and plays its animation after a delay
 * staggered by row index. Each cell reports the end of its animation to the NDGiftAniPopup that
 * acts as the table delegate, and that popup waits for the last index.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class NDGiftAniCell : dTableViewCell
{
	public GameObject _viewItem = null;
	public GameObject _itemCell = null;
	public GameObject _costCell = null;

	int _index = 0;
	NDGift _gift = null;

	public void SetCell(int index, NDGift gift)
	{
		_index = index;
		_gift = gift;

		_viewItem.SetActive(false);
		// Starts hidden and at zero scale until the delayed timer fires.
		_viewItem.transform.localScale = new Vector3(0, 0, 1);

		DestroyAllChild(_viewItem);
		if (gift.GiftType == NDGift.Type.COSTUME)
		{
			NDItemCell cell = NDItemCell.Create(_itemCell, _viewItem);
			cell.SetItem(NDItemCell.CellType.NONE, 0, 1, gift.Costume);
		}
		else if (gift.GiftType == NDGift.Type.MATERIAL)
		{
			NDItemCell cell = NDItemCell.Create(_itemCell, _viewItem);
			cell.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 1, gift.Material);
			cell.SetMatCount(-1);
			cell.EnableMatName(false);
		}
		else
		{
			NDCostCell cell = NDCostCell.Create(_costCell, _viewItem);
			cell.SetItem(gift.GiftType, 0, 1, gift.Img, gift.Amount);
			cell.transform.SetAsFirstSibling();
		}

		// The delay grows by 0.2 s per row, so index 3 starts at 0.6 s.
		StartCoroutine(dTimer.Start(index * 0.2f, false, (count, timer) =>
		{
			_viewItem.SetActive(true);
			_viewItem.GetComponent<dAnimation>().AniCallBack = (step) =>
			{
				// Assumes the owning table's delegate is an NDGiftAniPopup.
				NDGiftAniPopup popup = _parent.Delegate as NDGiftAniPopup;
				popup.EndAniIndex(_index);
			};
			_viewItem.GetComponent<Animation>().Play();
		}));
	}

	public override void OnClick()
	{
	}
}
