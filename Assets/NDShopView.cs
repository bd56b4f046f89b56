/*
 * Shop screen with two tabs, packages and gems, that share one table. _selectView picks the tab: 1
 * shows the package list with package cells, and any other value shows the cash list with gem
 * cells. AddRootView and AddView attach the view, send the world back home, set the bottom bar and
 * back button, and call initView. initView reloads both lists from NDShopManager, restyles the tab
 * buttons and invalidates the table; the tab buttons call btnMenuTouch, which reruns it.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using TMPro;

public class NDShopView : NDView, dTableViewDelegate
{
    public GameObject		_viewButton;
    public Button		_btnBack;

    private List<NDAlbum>       _arrPackage;
    private List<NDShopCash>	_arrCash;

    [Space(5.0f)]
    [Header("TableView")]
    public dTableView		_tblView;
    public GameObject		_cellPackage;
    public GameObject		_cellGem;

    /// <summary>
    /// 1 means the package tab and 2 the gem tab; initView styles only those two values.
    /// </summary>
    private int _selectView = 1;
    public int SelectView
    {
        set
        {
            _selectView = value;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _viewButton = null;
        _tblView = null;
        _cellPackage = null;
        _cellGem = null;
        _arrPackage = null;
        _arrCash = null;
    }

    public void AddRootView(GameObject parent, int selectView)
    {
        base.AddRootView (parent);

        NDDataManager<NDWorldManager>.Instance.ReturnHome(NDDoll.LookAt.LEFT, null);
        NDUIManager.Instance.AddBottomView();

        // A root shop view never shows the back button.
        _btnBack.gameObject.SetActive(false);

        initView(selectView);
    }

    public void AddView(GameObject parent, int selectView, bool backEnable)
    {
        base.AddView (parent);

        NDDataManager<NDWorldManager>.Instance.ReturnHome(NDDoll.LookAt.LEFT, null);

        initView(selectView);

        // This runs after initView, so its interactable setting overrides the one initView chose.
        // With backEnable true the package tab is always locked, and with selectView 2 both tabs
        // end up non-interactive. With backEnable false the package tab is enabled even when
        // selectView is 1.
        Button btnPackage = _viewButton.transform.Find("btnPackage").GetComponent<Button>();
        if (backEnable == true)
        {
            NDUIManager.Instance.RemoveBottomView();

            _btnBack.gameObject.SetActive(true);
                
            btnPackage.interactable = false;
            
        }
        else
        {
            NDUIManager.Instance.AddBottomView();

            _btnBack.gameObject.SetActive(false);
                
            btnPackage.interactable = true;
        }
    }


    public void initView(int selectView)
    {
        _selectView = selectView;

        _tblView.Delegate = this;

        // Both lists are re-read on every initView, so a tab switch also picks up any data
        // NDShopManager has refreshed since the last call.
        _arrPackage = NDShopManager.Instance.GetPackage;
        _arrCash = NDShopManager.Instance.GetCash;

        Button btnPackage = _viewButton.transform.Find("btnPackage").GetComponent<Button>();
        TextMeshProUGUI txtPackage = btnPackage.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        Button btnGem = _viewButton.transform.Find("btnGem").GetComponent<Button>();
        TextMeshProUGUI txtGem = btnGem.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        // The selected tab is made non-interactive and given the gradient material, while the
        // other is enabled with its material cleared. Values other than 1 and 2 leave both buttons
        // as they were.
        if (_selectView == 1)
        {
            btnPackage.interactable = false;
            btnPackage.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_1_1"); //material 에서 하려니 계속 correctness 오류가 발생

            btnGem.interactable = true;
            btnGem.GetComponent<Image>().material = null;
        }
        else if (_selectView == 2)
        {
            btnPackage.interactable = true;
            btnPackage.GetComponent<Image>().material = null;

            btnGem.interactable = false;
            btnGem.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_1_1");
        }

        // Invalidating after the lists and _selectView are set makes the table rebuild with the
        // new tab's count and cell type.
        _tblView.invalidate();
    }

    public void btnMenuTouch(int selectView)
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        initView(selectView);
    }

    public void btnInfoTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        NDFullWebPopup popup = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
        popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
        popup.InitWebView(NDApplication.Instance.UrlWeb + "help/shop");
    }

    public void PurchaseSuccess()
    {
        // Waits half a second, once (the false), before playing the top bar's cash animation.
        dTimer.Timer(0.5f, false, (repeatCount, runTimer) => {
            NDMainTopView mainTopView = NDUIManager.Instance.FindView<NDMainTopView>("NDMainTopView");
            mainTopView.AniBuyCash();
        });
    }

    //########################################
    // dTableViewDelegate
    //########################################
    public int GetCellCount()
    {
        // This reads the same _selectView as GetCell, so the row count always comes from the list
        // GetCell indexes into.
        if (_selectView == 1)
        {
            return _arrPackage.Count;
        }
        else
        {
            return _arrCash.Count;
        }
    }

    public Rect GetCellRect()
    {
        // The package cell's rect is used for both tabs, so gem cells are laid out at the package
        // cell size.
        return _cellPackage.GetComponent<RectTransform>().rect;
    }

    public float GetCellHeight(int index)
    {
        return 0.0f;
    }

    public GameObject GetCell(int index)
    {
        if (_selectView == 1)
        {
            // package cell
            GameObject obj = (GameObject)Instantiate(_cellPackage);
            NDShopPackageCell script = obj.GetComponent<NDShopPackageCell>();
            // The index is bounded by _arrPackage.Count from GetCellCount while tab 1 is active.
            script.SetCell(index, _arrPackage[index]);

            return obj;
        }
        else
        {
            // gem cell
            GameObject obj = (GameObject)Instantiate(_cellGem);
            NDShopGemCell script = obj.GetComponent<NDShopGemCell>();
            // Any tab value other than 1 builds gem cells from the cash list.
            script.SetCell(index, _arrCash[index]);

            return obj;
        }
    }

    public void FocusCellIndex(int index)
    {
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }
}
