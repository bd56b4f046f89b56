/*
 * Shop cell for one cash item. SetCell fills the name, description, images and localized price
 * from an NDShopCash. The buy button runs a chain of confirm, purchase and result dialogs through
 * NDShopManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NDShopGemCell : dTableViewCell
{
	public TMPro.TextMeshProUGUI _txtName;
	public TMPro.TextMeshProUGUI _txtDesc;
	public Button _btnBuy;
	public Image _imgCover;
	public Image _imgBanner;

	private NDShopCash _cash;

	public NDShopGemCell()
	{
	}

	public void SetCell(int index, NDShopCash cash)
	{
		this._cash = cash;
		this._txtName.text = cash.Title;
		this._txtDesc.text = cash.Desc;
		// The image is requested from the asset CDN at the cover's current sizeDelta.
		this._imgCover.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + this._cash.Img, new Vector2(this._imgCover.rectTransform.sizeDelta.x, this._imgCover.rectTransform.sizeDelta.y));
		// Without a banner path, the banner object is hidden.
		if (!string.IsNullOrEmpty(this._cash.Banner))
		{
			this._imgBanner.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + this._cash.Banner, new Vector2(this._imgBanner.rectTransform.sizeDelta.x, this._imgBanner.rectTransform.sizeDelta.y));
		}
		else
		{
			this._imgBanner.gameObject.SetActive(false);
		}
		TMPro.TextMeshProUGUI component = this._btnBuy.transform.FindChild("txtPrice").GetComponent<TMPro.TextMeshProUGUI>();
		component.text = cash.GetLocalizedPrice();
	}

	public override void OnClick()
	{
	}

	public void btnBuyTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		// The analytics event is sent on the tap, before the user confirms.
		NDTapjoyManager.Instance.SendEvent(NDTapjoy.Category.Purchase, NDTapjoy.EventName.P3);
		NDDefaultDialog.Create(this._cash.Title.ToString() + "\n\n選択した商品を購入しますか？", false, delegate(NDDefaultDialog dlg, bool isOk)
		{
			if (isOk)
			{
				// The confirm dialog stays open until the purchase callback returns and is closed
				// there.
				NDShopManager.Instance.BuyProduct(this._cash.PackageId, delegate(bool isSuccess)
				{
					dlg.RemoveView();
					if (!isSuccess)
					{
						NDDefaultDialog.Create(this._cash.Title.ToString() + "\n\n購入に失敗しました。", true, delegate(NDDefaultDialog dlg2, bool isOk2)
						{
							dlg2.RemoveView();
						});
					}
					else
					{
						NDDefaultDialog.Create(this._cash.Title.ToString() + "\n購入に成功しました。", true, delegate(NDDefaultDialog dlg2, bool isOk2)
						{
							if (isOk2)
							{
								// Reached only when the user presses OK on the success dialog. The
								// shop is told only if the Delegate of _parent is an NDShopView.
								NDShopView shopView = this._parent.Delegate as NDShopView;
								if (shopView != null)
								{
									shopView.PurchaseSuccess();
								}
							}
							dlg2.RemoveView();
						});
					}
				});
			}
			else
			{
				dlg.RemoveView();
			}
		});
	}
}
