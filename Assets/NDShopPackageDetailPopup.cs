/*
 * Shows one album package in a popup and lets the user buy it with gems. InitView stores the
 * album, fills in the text and the two network images, arranges the buttons by purchase state and
 * reloads the table. The table's delegate methods then build one song cell per entry of the
 * album's song list. btnBuyTouch either runs a confirm-then-buy chain through NDPurchasePopup and
 * NDShopManager, or offers to jump to the shop's gem tab. InitView must run before the table asks
 * for cells, since every delegate method reads _album.
 */
using UnityEngine;
using UnityEngine.UI;


using TMPro;
using Newtonsoft.Json.Linq;

public class NDShopPackageDetailPopup : NDView, dTableViewDelegate
{
    public Image		_imgCover;
    public Image		_imgBanner;
    public TextMeshProUGUI	_txtTitle;
    public TextMeshProUGUI	_txtDesc;
    public TextMeshProUGUI	_txtPrice;

    public Button		_btnBuy;
    public Button		_btnCancel;
    public Button		_btnOk;

    // TableView
    private NDAlbum             _album = null;

    [Header("TableView")]
    [Space(5.0f)]
    public dTableView		_tblView;
    public GameObject		_cell;


    public override void OnStart()
    {
        // Registering as delegate here lets the table call back into GetCellCount and GetCell once
        // InitView invalidates it.
        _tblView.Delegate = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _imgCover = null;
        _imgBanner = null;
        _txtTitle = null;
        _txtDesc = null;
        _txtPrice = null;
        _btnBuy = null;
        _btnCancel = null;
        _btnOk = null;
        _album = null;

        _tblView = null;
        _cell = null;
    }

    public void InitView(NDAlbum album)
    {
        _album = album;

        _txtTitle.text = album.Name;
        _txtDesc.text = album.Desc;
        _txtPrice.text = album.Cash.ToString();

        // The image path is appended to the CDN prefix, and the requested size is the Image's
        // current sizeDelta, so the download matches the layout slot.
        _imgCover.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + album.Img, new Vector2(_imgCover.rectTransform.sizeDelta.x, _imgCover.rectTransform.sizeDelta.y));
        _imgBanner.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + album.Banner, new Vector2(_imgBanner.rectTransform.sizeDelta.x, _imgBanner.rectTransform.sizeDelta.y));

        // An owned album keeps only the cancel button and moves it to x = 0 to center it. An
        // unowned one restores buy and ok and puts cancel back at x = -150 beside them. Both
        // branches set every value, so reusing the popup for another album keeps nothing from the
        // previous one.
        if (_album.Purchased == true)
        {
            _btnBuy.gameObject.SetActive(false);
            _btnOk.gameObject.SetActive(false);
            //center
            Vector3 pos = new Vector3();
            pos = _btnCancel.GetComponent<RectTransform>().localPosition;
            pos.x = 0;
            _btnCancel.GetComponent<RectTransform>().localPosition = pos;
        }
        else
        {
            _btnBuy.gameObject.SetActive(true);
            _btnOk.gameObject.SetActive(true);
            //origin
            Vector3 pos = new Vector3();
            pos = _btnCancel.GetComponent<RectTransform>().localPosition;
            pos.x = -150;
            _btnCancel.GetComponent<RectTransform>().localPosition = pos;
        }

        _tblView.invalidate();
    }

    public void btnBuyTouch()
    {
        dLog.Debug("btnBuyTouch");

        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // The purchase path needs all three: not yet owned, a positive price, and a price within
        // the user's gem balance. For example, Cash 300 with a balance of 250 falls to the
        // shortage dialog, and so does any other failing case, including a zero price.
        if(_album.Purchased == false && _album.Cash > 0 && _album.Cash <= NDAccountManager.Instance.MainUser.Cash)
        {
            NDPurchasePopup purchasePopup = NDUIManager.Instance.FindView<NDPurchasePopup>("NDPurchasePopup");
            purchasePopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            purchasePopup.SetInfo(NDPurchasePopup.PURCHASE_TYPE.JEM, _album.Cash.ToString(), (isOk, popup) => {
                if (isOk == true)
                {
                    // The confirm popup is removed at once, before the server call, so it is not
                    // left open while the request runs.
                    popup.RemoveViewImmediate();

                    //package 구매
                    NDShopManager.Instance.BuyPackage(_album.UId, (status, json) =>
                    {
                        // Only status 1 updates local state. The album and each of its songs are
                        // flagged purchased so other views see ownership without refetching, and
                        // then NotifyRefresh is raised.
                        if (status == 1)
                        {
                            _album.Purchased = true;
                            foreach(NDSong song in _album.ArrSong)
                            {
                                song.Purchased = true;
                            }
                            _album.NotifyRefresh();

                            NDDefaultDialog.Create(_album.Name + "\n購入 成功!", true, (dlg2, isOk2) => {
                                // Closing the success dialog also closes this popup.
                                RemoveViewImmediate();
                                dlg2.RemoveView();
                            });
                        };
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
            //젬 부족
            NDDefaultDialog.Create("ジェムが不足しています。\n購入しますか?", false, (dlg2, isOk2) => {
                if (isOk2 == true)
                {
                    // This popup closes first. The shop view opens only after GetShopList answers,
                    // so its initView reads the refreshed lists; the 2 selects the gem tab.
                    RemoveViewImmediate();

                    NDShopManager.Instance.GetShopList((status, json) => {
                        NDShopView shopView = NDUIManager.Instance.FindView<NDShopView>("NDShopView");
                        shopView.AddRootView(NDUIManager.Instance.UI_Content, 2);
                    });
                }

                // This runs for both answers, so the dialog closes whether or not the user chose
                // to go to the shop.
                dlg2.RemoveView();
            });
        }
    }


    public int GetCellCount()
    {
        return _album.ArrSong.Count;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public float GetCellHeight(int index)
    {
        return 0.0f;
    }

    public GameObject GetCell(int index)
    {
        // Each call instantiates a fresh copy of the prefab and hands it the song at that index,
        // so index must be below ArrSong.Count.
        GameObject obj = (GameObject)Instantiate(_cell);
        NDShopPackageDetailCell script = obj.GetComponent<NDShopPackageDetailCell>();
        script.SetCell(index, _album.ArrSong[index]);

        return obj;
    }

    public void FocusCellIndex(int index)
    {
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }
}
