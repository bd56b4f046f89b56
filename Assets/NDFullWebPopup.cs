/*
 * Shows a web page in a full-screen popup through a dWebView component on this GameObject, reusing
 * the component if one is already attached. The page can close the popup by returning "close" from
 * evaluated JavaScript. RemoveView destroys the component before the base view removal runs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NDFullWebPopup : NDView
{
	dWebView _webView;

	public bool UseJavaScript = false;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (_webView != null)
		{
			GameObject.Destroy(_webView);
			_webView = null;
		}
	}

	public void InitWebView(string url)
	{
		// This is reset on every call, so a caller that wants the closePanel() path must set
		// UseJavaScript after calling InitWebView.
		UseJavaScript = false;
		string uri = url;
		Vector4 margins = dUtils.ConvertDisplaySize(NDUIManager.Instance.Dialog_Canvas, 0, 0, 0, 100);

		_webView = gameObject.GetComponent<dWebView>();
		if (_webView == null)
		{
			_webView = gameObject.AddComponent<dWebView>();
		}
		_webView.InitWebView(uri, margins);
		_webView.LoadUrl();
		_webView.Engine.OnWebViewShouldClose += (webview) =>
		{
			return false;
		};
		_webView.Engine.OnEvalJavaScriptFinished += (webView, result) =>
		{
			if (result == "close")
			{
				RemoveView();
			}
		};
	}

	public void btnBackTouch()
	{
		if (UseJavaScript)
		{
			_webView.Engine.EvaluatingJavaScript("closePanel()");
		}
		else
		{
			_webView.GoBack();
		}
	}

	public override void RemoveView()
	{
		name = "NDFullWebPopup";
		if (_webView != null)
		{
			GameObject.Destroy(_webView);
			_webView = null;
		}
		base.RemoveView();
	}
}
