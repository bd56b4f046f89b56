/*
 * Shows one banner in a table view and opens its notice page when tapped. SetCell stores the
 * banner and loads its image from the asset CDN at the image rect's current size; OnClick sends
 * the stored Idx as the id in the notice URL, so SetCell must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDMainBannerCell : dTableViewCell
{
	public Image _imgBanner;

	private NDBanner _banner;


	public void SetCell(NDBanner banner)
	{
		_banner = banner;
		_imgBanner.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + banner.Img, new Vector2(_imgBanner.rectTransform.sizeDelta.x, _imgBanner.rectTransform.sizeDelta.y));
	}

	public override void OnClick()
	{
		NDFullWebPopup webPopup = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
		webPopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

		JObject json = new JObject();
		json["id"] = _banner.Idx;

		webPopup.InitWebView(NDApplication.Instance.GetUrlAddJson(NDApplication.Instance.UrlNotice, json));
	}
}
