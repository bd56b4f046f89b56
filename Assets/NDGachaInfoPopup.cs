/*
 * Runs a popup that switches between a table of a gacha's drop costumes and a web page at the
 * gacha's URL. SetInfo stores the drop list and starts the table with the popup as its delegate,
 * and the delegate methods build each row from that list. The toggle button flips _isGachaList,
 * either hiding the table and showing a web view component or destroying that component and
 * showing the table again. The back button also destroys any web view before removing the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGachaInfoPopup : NDView, dTableViewDelegate
{
    [Space(10f)]
    public GameObject _gachaDropCell1;
    public dTableView _tblView;
    public TextMeshProUGUI _txtBtn;

    private NDGachaInfo _gachaInfo;
    private List<NDCostume> _dropItems;
    /// <summary>
    /// True while the table is shown; the button label then names the other mode.
    /// </summary>
    private bool _isGachaList = true;
    private dWebView _webView;
    
    protected override void OnDestroy ()
    {
        base.OnDestroy();

        _gachaDropCell1 = null;
        _tblView = null;
        _txtBtn = null;
        _gachaInfo = null;
        if(_webView != null) {
            Destroy(_webView);
            _webView = null;
        }
    }

    protected override void appearAnimationFinished (Transform parent)
    {
        base.appearAnimationFinished(parent);

        // tableview 스케일 문제 해결
        _tblView.invalidate();
    }

    public void SetInfo (NDGachaInfo gachaInfo)
    {
        _gachaInfo = gachaInfo;
        _isGachaList = true;
        _txtBtn.text = "ガチャ詳細";
        _tblView.gameObject.SetActive(true);

        // The list must be set before the table asks for cells, since GetCellCount and GetCell
        // read it.
        _dropItems = gachaInfo.GetGachaList();

        _tblView.Delegate = this;
        _tblView.Init();
    }

    public void OnClickBtn (int index)
    {
        switch(index) {
            // 뒤로가기
            case 0:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
                if(_webView != null) {
                    Destroy(_webView);
                    _webView = null;
                }
                RemoveView();
                break;

            // 전환 버튼
            default:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

                // 웹뷰 - 리스트
                if(_isGachaList) {
                    _isGachaList = false;
                    _txtBtn.text = "衣装リスト";
                    _tblView.gameObject.SetActive(false);

                    // An existing component on this object is reused before a new one is added.
                    _webView = gameObject.GetComponent<dWebView>();
                    if(_webView == null) {
                        _webView = gameObject.AddComponent<dWebView>();
                    }
                    // The four numbers are insets on the dialog canvas, turned into display size
                    // for the web view.
                    Vector4 size = dUtils.ConvertDisplaySize(NDUIManager.Instance.Dialog_Canvas, 40, 125, 40, 215);
                    _webView.InitWebView(_gachaInfo.Url, size);
                    _webView.LoadUrl();
                    // Returning false turns down close requests from the web view, so leaving it
                    // goes through this popup's buttons.
                    _webView.Engine.OnWebViewShouldClose += delegate(UniWebView webview) {
                        return false;
                    };
                }
                // 테이블뷰 - 리스트
                else {
                    _isGachaList = true;
                    _txtBtn.text = "ガチャ詳細";
                    _tblView.gameObject.SetActive(true);

                    if(_webView != null) {
                        Destroy(_webView);
                        _webView = null;
                    }
                }
                break;
        }
    }

    public int GetCellCount ()
    {
        return _dropItems.Count;
    }

    public Rect GetCellRect ()
    {
        // The width and height of 640 by 150 match the fixed row height below.
        return new Rect(0, 0, 640, 150);
    }

    public float GetCellHeight (int index)
    {
        return 150f;
    }

    public GameObject GetCell (int index)
    {
        GameObject cell = null;

        // A new cell is created from the prefab on every call and filled from the drop list at the
        // same index.
        cell = Instantiate(_gachaDropCell1) as GameObject;
        cell.GetComponent<NDGachaDropCell1>().SetInfo(_dropItems[index]);

        return cell;
    }

    /// <summary>
    /// Focus changes need no handling.
    /// </summary>
    public void FocusCellIndex (int index)
    {
    }

    /// <summary>
    /// Cell clicks are ignored; the rows are display only.
    /// </summary>
    public void onCellClicked (dTableViewCell cell, int index)
    {
    }
}
