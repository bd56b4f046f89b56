/*
 * Hosts an embedded web view and switches it between three pages chosen by a row of tab buttons.
 * btnMenuTouch loads the chosen page through InitWebView, then restyles the buttons so the
 * selected one is disabled and carries the gradient material. btnBackTouch steps the web view
 * back. The dWebView component is reused if present, added otherwise, and destroyed on RemoveView
 * or OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class NDArtistWebPopup : NDView {

	[Space(10)]
	public GameObject _viewButton;
    private int _selectView = 1;
	private dWebView _webView;

	override public void RemoveView(){
		gameObject.name = "NDArtistWebPopup";
		if(_webView != null){
			Destroy(_webView);
            _webView = null;
		}
		base.RemoveView();
	}

	override protected void OnDestroy () {
		base.OnDestroy ();
		_viewButton = null;
		if(_webView != null){
			Destroy(_webView);
			_webView = null;
		}
	}

	public void InitWebView(string url){
		string _viewUrl = url;

		Vector4 _viewSize = dUtils.ConvertDisplaySize (NDUIManager.Instance.Dialog_Canvas, 0, 0, 0, 100);

		// Reuses a dWebView already on the object, so switching tabs again doesn't add a second
		// component.
		_webView = gameObject.GetComponent<dWebView>();
		if (_webView == null)
			_webView = gameObject.AddComponent<dWebView>();
		_webView.InitWebView(_viewUrl, _viewSize);
		_webView.LoadUrl();

		// Returning false from this UniWebView handler keeps the web view from closing itself.
		_webView.Engine.OnWebViewShouldClose += (UniWebView webview) => {
			return false;
		};
	}

	/// <summary>
	/// Types 1, 2 and 3 select the three pages. Any other value loads nothing but is still stored,
	/// which leaves every button unchanged.
	/// </summary>
	public void btnMenuTouch(int type){
        if(type == 1){
            InitWebView(NDApplication.Instance.UrlTwitter);
        }else if(type == 2){
            InitWebView(NDApplication.Instance.UrlArtist);
        }else if(type == 3){
            InitWebView("http://m.youtube.com/");
        }

        _selectView = type;
        // Buttons are looked up by child name on each call.
        Button btnTwitter = _viewButton.transform.FindChild("btnTwitter").GetComponent<Button>();
        Button btnOfficial = _viewButton.transform.FindChild("btnOfficial").GetComponent<Button>();
        Button btnYoutube = _viewButton.transform.FindChild("btnYoutube").GetComponent<Button>();
        if(_selectView == 1){
            btnTwitter.interactable = false;
            btnOfficial.interactable = true;
            btnYoutube.interactable = true;
            btnTwitter.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
            btnOfficial.GetComponent<Image>().material = null;
            btnYoutube.GetComponent<Image>().material = null;
        }else if(_selectView == 2){
            btnTwitter.interactable = true;
            btnOfficial.interactable = false;
            btnYoutube.interactable = true;
            btnTwitter.GetComponent<Image>().material = null;
            btnOfficial.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
            btnYoutube.GetComponent<Image>().material = null;
        }else if(_selectView == 3){
            btnTwitter.interactable = true;
            btnOfficial.interactable = true;
            btnYoutube.interactable = false;
            btnTwitter.GetComponent<Image>().material = null;
            btnOfficial.GetComponent<Image>().material = null;
            btnYoutube.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
        }
	}

	/// <summary>
	/// Relies on InitWebView having run, because _webView is assigned only there.
	/// </summary>
	public void btnBackTouch(){
		_webView.GoBack();
	}
}
