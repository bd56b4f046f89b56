/*
 * Gift box popup that pages through either unclaimed gifts or the receipt history, fetched from
 * the server one page at a time. It lets the player claim one gift or all gifts on the page.
 * _curMenu selects the list (2 for unclaimed, 1 for history), and btnMenuTouch flips it, resets to
 * page 1 and reloads. Every server reply sets _curPage and _totalPage from its paging object and
 * rebuilds the table from the returned list. Claims open NDGiftAniPopup to animate what was
 * received, and RemoveView waits for an inventory refresh before the view closes.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NDGiftPopup : NDView, dTableViewDelegate
{
    public Button _btnMenu = null;
    public Button _btnClose = null;
    public Button _btnReceiveAll = null;
    public TextMeshProUGUI _txtPage = null;

    int _curPage = 0;
    int _totalPage = 0;
	int _curMenu = 0;

    List<NDGift> _arrGift = null;

    [Header("TableView")]
    [Space(5)]
    public dTableView _tblView = null;
    public GameObject _cell = null;

	public int CurPage
	{
		get
		{
			return _curPage;
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _btnMenu = null;
        _btnClose = null;
        _btnReceiveAll = null;
        _txtPage = null;
        _tblView = null;
        _cell = null;
        if (_arrGift != null)
        {
            _arrGift.Clear();
            _arrGift = null;
        }
    }

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        _tblView.Delegate = this;
        _tblView.Init();

		// _curMenu starts at 1, so the btnMenuTouch call below flips it to 2 and opens page 1 of
		// the unclaimed list.
		_totalPage = 1;
		_curMenu = 1;
		btnMenuTouch();
    }

    public override void RemoveView()
	{
		// The view stays open until the inventory reply arrives, and is then removed whatever the
		// reply's status.
		NDInventoryManager.Instance.GetInventory((status, json) =>
		{
            base.RemoveView();
		});
	}

    void GetGiftList()
    {
        // {"page":1}
        JObject jsonData = new JObject();
        jsonData["page"] = _curPage;
        NDAccountManager.Instance.GetGiftList(jsonData, (status, json, value) =>
        {
            _arrGift = value;
            initPage(json);
            _tblView.Init();
            _tblView.invalidate();
        });
    }

    void GetHistoryList()
    {
        // {"page":1}
        JObject jsonData = new JObject();
        jsonData["page"] = _curPage;
        NDAccountManager.Instance.GetHistoryList(jsonData, (status, json, value) =>
        {
            _arrGift = value;
            initPage(json);
            _tblView.Init();
            _tblView.invalidate();
        });
    }

    void initPage(JObject json)
    {
        // Expects paging.current and paging.total in every reply. These values drive the page
        // label and the limits in btnPageTouch.
        _curPage = json["paging"]["current"].Value<int>();
        _totalPage = json["paging"]["total"].Value<int>();
        _txtPage.text = _curPage.ToString() + "/" + _totalPage.ToString();
    }

    /// UI EVENT
    public void btnReceiveAllTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // An empty page shows a notice instead of calling the server.
        if (_arrGift.Count <= 0)
        {
            NDDefaultDialog.Create("NO GIFTS", true, (dlg, isOk) =>
            {
                dlg.RemoveView();
            });
            return;
        }

        // {"giftuid":"<string>","page":1} , 
        // ""=一括受け取り
        JObject jsonData = new JObject();
        jsonData["giftuid"] = string.Empty;
        jsonData["page"] = _curPage;
        NDAccountManager.Instance.ReceiveGift(jsonData, (status, json, desc, value) =>
        {
            if (status == 1)
            {
                // The claimed gifts are cloned before _arrGift is replaced by the new page,
                // because the animation popup still needs the old entries.
                List<NDGift> newArrGift = new List<NDGift>();
                foreach(NDGift gift in _arrGift)
                {
                    NDGift clone = gift.Clone() as NDGift;
                    newArrGift.Add(clone);
                }

                _arrGift = value;
                initPage(json);
                _tblView.Init();
                _tblView.invalidate();

                // The animation popup is opened from a zero-delay dTimer callback after the table
                // has been rebuilt. Passing this as parent makes that popup rebuild this table
                // when it closes.
                dTimer.Timer(0, false, (count, timer) =>
                {
                    NDGiftAniPopup dialog = NDUIManager.Instance.FindView<NDGiftAniPopup>("NDGiftAniPopup");
                    dialog.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
                    dialog.InitView(newArrGift, this);
                });
            }
        });
    }

    public void btnReceiveTouch(NDGift gift)
    {
        // {"giftuid":"<string>","page":1}
        JObject jsonData = new JObject();
        jsonData["giftuid"] = gift.UId;
        jsonData["page"] = _curPage;
        NDAccountManager.Instance.ReceiveGift(jsonData, (status, json, desc, value) =>
        {
            if (status == 1)
            {
                initPage(json);
                // The clone is taken before the loop below because the tapped gift comes from a
                // cell of this table. It is therefore an entry of _arrGift, and SetValue can
                // overwrite it.
                NDGift target = gift.Clone() as NDGift;
                List<NDGift> arrGift = new List<NDGift>();
                arrGift.Add(target);

                // 수령넌 삭제
                int index = 0;
                // Copies the server's refreshed page onto the existing entries in order, so each
                // bound cell redraws through NotifyRefresh without a table rebuild. Extra entries
                // in either list are left untouched.
                foreach(NDGift newValue in value)
                {
                    if (index >= _arrGift.Count)
                    {
                        break;
                    }
                    NDGift orgValue = _arrGift[index];
                    orgValue.SetValue(newValue);
                    orgValue.NotifyRefresh();
                    index++;
                }

                // Drops the last row when the page shrinks. For example, with 3 local entries and
                // 2 returned, the first two are overwritten and the third is destroyed; with 10
                // local and 10 returned, nothing is removed.
                if (_arrGift.Count < 10 || value.Count < _arrGift.Count)
                {
                    NDGift removeTarget = _arrGift[_arrGift.Count - 1];
                    removeTarget.NotifyDestroy();
                    _arrGift.Remove(removeTarget);

                    // If that empties the page, the server's list replaces it and the table is
                    // rebuilt.
                    if (_arrGift.Count <= 0)
                    {
                        _arrGift = value;
                        _tblView.Init();
                        _tblView.invalidate();
                    }
                }

                NDGiftAniPopup dialog = NDUIManager.Instance.FindView<NDGiftAniPopup>("NDGiftAniPopup");
                dialog.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
                // No parent is passed, so closing the animation does not rebuild this table; the
                // rows were already updated in place.
                dialog.InitView(arrGift, null);
            }
        });
    }

	public void btnMenuTouch()
	{
		_curPage = 1;
		// The menu button is labelled with the other list, the one the next tap switches to. The
		// close button sits at x -160 while receive-all is shown and at x 0 for history.
		if (_curMenu == 1)
        {
            _curMenu = 2;
            _btnMenu.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().text = "受取履歴";
            _btnClose.GetComponent<RectTransform>().localPosition = new Vector3(-160, -410, 0);
            _btnReceiveAll.gameObject.SetActive(true);
            GetGiftList();
        }
        else
        {
            _curMenu = 1;
            _btnMenu.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().text = "プレゼント";
            _btnClose.GetComponent<RectTransform>().localPosition = new Vector3(0, -410, 0);
            _btnReceiveAll.gameObject.SetActive(false);
            GetHistoryList();
        }
	}

    public void btnPageTouch(bool isNext)
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // A page change reloads the list that matches _curMenu; requests outside 1 to _totalPage
        // are ignored.
        if (isNext == false)
        {
            if (_curPage > 1)
            {
                _curPage--;

				if (_curMenu == 1)
					GetHistoryList();
				else
                    GetGiftList();
            }
        }
        else
        {
            if (_curPage < _totalPage)
            {
                _curPage++;

				if (_curMenu == 1)
					GetHistoryList();
				else
                    GetGiftList();
            }
        }
    }

	/// TableView
	public int GetCellCount()
	{
		return _arrGift.Count;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public float GetCellHeight(int index)
	{
			return 0;
	}

	public GameObject GetCell(int index)
	{
		GameObject resource = Instantiate(_cell);
		NDGiftCell cell =  resource.GetComponent<NDGiftCell>();
        cell.SetCell(index, _arrGift[index]);
		return resource;
	}
	
	public void FocusCellIndex(int index)
	{
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
}
