/*
 * Shop cell for one album package bought with gems. SetCell registers the cell with its NDAlbum,
 * so album refreshes re-run SetCell through notifyRefresh, and OnDestroy unregisters it. Tapping
 * the cell opens the detail popup. The buy button either confirms and buys through NDShopManager
 * or offers to call initView(2) on the shop view.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NDShopPackageCell : dTableViewCell
{
	public TMPro.TextMeshProUGUI _txtName;
	public TMPro.TextMeshProUGUI _txtDesc;
	public Button _btnBuy;
	public Image _imgCover;
	private int _index;
	private NDAlbum _album;

	public void SetCell(int index, NDAlbum album)
	{
		this._index = index;
		this._album = album;
		this._album.AddComponent(this);
		this._txtName.text = album.Name;
		this._txtDesc.text = album.Desc;
		this._imgCover.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + this._album.Img, new Vector2(this._imgCover.rectTransform.sizeDelta.x, this._imgCover.rectTransform.sizeDelta.y));
		// Purchased albums hide the buy button; otherwise the price goes into viewCount/txtPrice.
		if (this._album.Purchased)
		{
			this._btnBuy.gameObject.SetActive(false);
		}
		else
		{
			TMPro.TextMeshProUGUI component = this._btnBuy.transform.FindChild("viewCount/txtPrice").GetComponent<TMPro.TextMeshProUGUI>();
			component.text = album.Cash.ToString();
		}
	}

	public override void OnClick()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		NDShopPackageDetailPopup detailPopup = NDUIManager.Instance.FindView<NDShopPackageDetailPopup>("NDShopPackageDetailPopup");
		// The popup is added to the dialog canvas before it is given the album.
		detailPopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		detailPopup.InitView(this._album);
	}

	public void btnBuyTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		// Every check must pass, so an album that is already purchased or has a zero price also
		// falls to the shortage dialog. For example, a price of 300 against 250 gems shows it.
		if (!this._album.Purchased && this._album.Cash > 0 && this._album.Cash <= NDAccountManager.Instance.MainUser.Cash)
		{
			NDPurchasePopup purchasePopup = NDUIManager.Instance.FindView<NDPurchasePopup>("NDPurchasePopup");
			purchasePopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			purchasePopup.SetInfo(NDPurchasePopup.PURCHASE_TYPE.JEM, this._album.Cash.ToString(), delegate(bool isOk, NDPurchasePopup popup)
			{
				if (isOk)
				{
					popup.RemoveViewImmediate();
					// Only status 1 marks the album purchased, hides the button and shows success;
					// other statuses show nothing.
					NDShopManager.Instance.BuyPackage(this._album.UId, delegate(int status, JObject json)
					{
						if (status == 1)
						{
							this._album.Purchased = true;
							this._btnBuy.gameObject.SetActive(false);
							NDDefaultDialog.Create(this._album.Name + "\n購入 成功!", true, delegate(NDDefaultDialog dlg2, bool isOk2)
							{
								dlg2.RemoveView();
							});
						}
					});
				}
				else
				{
					popup.RemoveView();
				}
			});
		}
		else
		{
			NDDefaultDialog.Create("ジェムが不足しています。\n購入しますか?", false, delegate(NDDefaultDialog dlg2, bool isOk2)
			{
				if (isOk2)
				{
					(this._parent.Delegate as NDShopView).initView(2);
				}
				dlg2.RemoveView();
			});
		}
	}

	protected override void notifyRefresh(object source)
	{
		// Only refreshes whose source is an NDAlbum redraw the cell.
		if (source.GetType() == typeof(NDAlbum))
		{
			this.SetCell(this._index, this._album);
		}
	}

	protected override void OnDestroy()
	{
		if (this._album != null)
		{
			this._album.RemoveComponent(this);
		}
		base.OnDestroy();
	}
}
