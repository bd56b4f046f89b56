/*
 * Shows the privacy and terms notice before a first login or signup, and routes the agree button
 * by the flag InitView stores. The two link buttons open the shared web popup on the dialog canvas
 * with a page under UrlWeb. When the flag is set, agreeing opens the login popup as a root view;
 * otherwise this popup closes and the parent logo view's Login starts.
 */
using UnityEngine;
using TMPro;

public class NDLogoInfoPopup : NDView
{
	private NDLogoView _parent;
	private bool _isSign;


	protected override void OnDestroy()
	{
		base.OnDestroy();
		_parent = null;
	}

	public void InitView(NDLogoView parent, bool isSign)
	{
		_parent = parent;
		_isSign = isSign;
	}

	public void btnPrivacyTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDLogoInfoWebPopup v = NDUIManager.Instance.FindView<NDLogoInfoWebPopup>("NDLogoInfoWebPopup");
		v.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		v.InitWebView(NDApplication.Instance.UrlWeb + "privacy", "プライバシーポリシー");
	}

	public void btnTermTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDLogoInfoWebPopup v = NDUIManager.Instance.FindView<NDLogoInfoWebPopup>("NDLogoInfoWebPopup");
		v.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		v.InitWebView(NDApplication.Instance.UrlWeb + "useterms", "利用規約");
	}

	public void btnAgreeTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		if(_isSign)
		{
			NDLoginPopup popup = NDUIManager.Instance.FindView<NDLoginPopup>("NDLoginPopup");
			popup.AddRootView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		}
		else
		{
			RemoveRootViewImmediate();

			_parent.Login();
		}
	}
}
