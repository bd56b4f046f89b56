/*
 * Shows a titled web page inside a dialog by attaching one dWebView component to this object and
 * loading the given URL; RemoveView destroys that component again, so the next InitWebView creates
 * a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDLogoInfoWebPopup : NDView
{
	public TextMeshProUGUI _txtTitle;

	private dWebView _webView;


	public void InitWebView(string url, string title)
	{
		string strUrl = url;

		_txtTitle.text = title;

		Vector4 size = dUtils.ConvertDisplaySize(NDUIManager.Instance.Dialog_Canvas, 0, 0, 0, 100);

		_webView = gameObject.GetComponent<dWebView>();
		if(_webView == null)
		{
			_webView = gameObject.AddComponent<dWebView>();
		}

		_webView.InitWebView(strUrl, size);
		_webView.LoadUrl();

		// Returning false from this UniWebView event keeps the web view from closing itself, so
		// RemoveView is what takes it down.
		_webView.Engine.OnWebViewShouldClose += (UniWebView webview) =>
		{
			return false;
		};
	}

	public override void RemoveView()
	{
		gameObject.name = "NDLogoInfoWebPopup";
		if(_webView != null)
		{
			Destroy(_webView);
			_webView = null;
		}

		base.RemoveView();
	}
}
