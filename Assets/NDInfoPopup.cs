/*
 * Information menu whose buttons open policy and terms web pages in NDFullWebPopup. When the menu
 * colour theme is enabled, Awake restyles the close button and every menu button, and each menu
 * button must have children named "Image" and "Text".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDInfoPopup : NDView
{
	public GameObject[] _btnMenus = null;
	public GameObject _btnClose = null;

	protected override void Awake()
	{
		base.Awake();

		if (NDColor.CodeEnabled_Menu)
		{
			foreach (GameObject target in _btnMenus)
			{
				target.GetComponent<Image>().material = NDColor.Material_MenuButton;
				target.transform.FindChild("Image").GetComponent<Image>().material = NDColor.Material_MenuButtonImage;
				target.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().color = NDColor.Color_MenuButtonText;
			}

			_btnClose.GetComponent<Image>().material = NDColor.Material_MenuCloseButton;
		}
	}

	/// UI EVENT
	public void btnMenuTouch(int type)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDFullWebPopup view = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
		view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

		// The page path is appended to NDApplication's web base URL. A type outside 1 to 4 still
		// shows the popup but loads nothing.
		if (type == 1)
		{
			view.InitWebView(NDApplication.Instance.UrlWeb + "privacy");
		}
		else if (type == 2)
		{
			view.InitWebView(NDApplication.Instance.UrlWeb + "useterms");
		}
		else if (type == 3)
		{
			view.InitWebView(NDApplication.Instance.UrlWeb + "ecommers");
		}
		else if (type == 4)
		{
			view.InitWebView(NDApplication.Instance.UrlWeb + "license");
		}
	}
}
