/*
 * Shows the challenge stadiums in a dTableView and acts as that table's delegate. AddView or
 * AddRootView attach the view and then call initView. initView takes the stadium list from the
 * game manager, trims it, sizes the table with or without the banner and asks the table to
 * rebuild. The table then calls GetCellCount and GetCell to build NDChallengeCell rows, and calls
 * onCellClicked on a tap. An unlocked stadium opens its stage view; a locked one shows an
 * explanatory dialog. OnclickBtn handles the back and web buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class NDChallengeView : NDView, dTableViewDelegate
{
    [Space(10)]
    public dTableView _tblView;
    public GameObject _cell;

    [Space(10)]
    public TextMeshProUGUI _txtTicket;

    public Image _imgBanner;

    /// <summary>
    /// The list object returned by NDGameManager.Instance.ChallengeStadiums. initView removes
    /// entries from this object directly rather than building a new list.
    /// </summary>
    private List<NDChallengeStadium> _challengeStadiums = null;
    //-------------------------------------------------------------------------------------------------------
    protected override void OnDestroy()
    {
        base.OnDestroy();

        _tblView = null;
        _cell = null;
        _txtTicket = null;
        _imgBanner = null;

        _challengeStadiums = null;
    }
    //-------------------------------------------------------------------------------------------------------
    public void AddView(GameObject parent, bool isBanner)
    {
        base.AddView(parent);

        initView(isBanner);
    }
    //-------------------------------------------------------------------------------------------------------
    public void AddRootView(GameObject parent, bool isBanner)
    {
        base.AddRootView(parent);

        initView(isBanner);
    }
    //-------------------------------------------------------------------------------------------------------
    private void initView(bool isBanner)
    {
        _challengeStadiums = NDGameManager.Instance.ChallengeStadiums;

        // cnt starts at one more than the number of unlocked stadiums. The backward loop keeps
        // that many entries counting from the end and removes the rest. For example, 5 stadiums
        // with 2 unlocked gives cnt 3: indices 4, 3 and 2 are kept, and 1 and 0 are removed.
        int cnt = 1;
        for(int i=0; i< _challengeStadiums.Count; i++)
        {
            NDChallengeStadium stadium = _challengeStadiums[i];
            if (stadium.UnLock == true) cnt++;
        }

        // Walking backwards keeps the loop index valid while entries are removed.
        for(int i= _challengeStadiums.Count - 1; i>=0; i--)
        {
            NDChallengeStadium stadium = _challengeStadiums[i];

            if (cnt <= 0)
            {
                _challengeStadiums.Remove(stadium);
            }

            cnt--;
        }

        _txtTicket.text = NDAccountManager.Instance.MainUser.TicketChallenge.ToString();

        RectTransform rt = _tblView.transform as RectTransform;
        // With the banner shown, the table height drops from 680 to 500 so the banner fits; the
        // width stays 700.
        if (isBanner == true)
        {
            rt.sizeDelta = new Vector2(700, 500);
            _imgBanner.gameObject.SetActive(true);
        }
        else
        {
            rt.sizeDelta = new Vector2(700, 680);
            _imgBanner.gameObject.SetActive(false);
        }

        // The delegate must be set before invalidate, since the rebuild calls back into
        // GetCellCount and GetCell.
        _tblView.Delegate = this;
        _tblView.invalidate();

        if (NDAccountManager.Instance.MainUser.TutorialStep > 0)
        {
            // The callback fires the tutorial event "step7-3", then clears itself, so later table
            // reloads do not repeat it. It is registered only while the tutorial step is above
            // zero.
            _tblView.FinishCallBack = (bool isFirst, int lastIndex) =>
            {
                NDUIManager.Instance.TutorialView.EventListener("step7-3");
                _tblView.FinishCallBack = null;
            };
        }
    }
    //-------------------------------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------------------------
    public void OnclickBtn(int index)
    {
        // Index 0 returns to the main view as the root content. Index 1 opens the full-screen web
        // popup.
        switch (index)
        {
            case 0: // 戻るボタン
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
                NDMainView ndview = NDUIManager.Instance.FindView<NDMainView>("NDMainView");
                ndview.AddRootView(NDUIManager.Instance.UI_Content);
                break;
            case 1: // WEB
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                NDFullWebPopup webView = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
                webView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                // The URL is the base web URL with the PRACTICEMODE_1 path constant appended.
                webView.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.PRACTICEMODE_1);
                break;
        }
    }
    //-------------------------------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------------------------
    public int GetCellCount()
    {
        // Reflects the list after initView trimmed it, so the table builds one row per remaining
        // stadium.
        return _challengeStadiums.Count;
    }
    //-------------------------------------------------------------------------------------------------------
    public Rect GetCellRect()
    {
        // Every cell uses the same fixed 600 by 190 rect.
        return new Rect(0, 0, 600, 190);
    }
    //-------------------------------------------------------------------------------------------------------
    public float GetCellHeight(int index)
    {
        return 0f;
    }
    //-------------------------------------------------------------------------------------------------------
    public GameObject GetCell(int index)
    {
        // Each call instantiates a fresh copy of the _cell template and fills it with the stadium
        // at index, which runs from 0 to GetCellCount minus one.
        GameObject cell = Instantiate(_cell);
        cell.GetComponent<NDChallengeCell>().SetStadium(_challengeStadiums[index]);

        return cell;
    }
    //-------------------------------------------------------------------------------------------------------
    public void FocusCellIndex(int index)
    {
    }
    //-------------------------------------------------------------------------------------------------------
    public void onCellClicked(dTableViewCell cell, int index)
    {
        dLog.Debug("onCellClicked : " + index);

        // The cast relies on every cell coming from GetCell, which always attaches an
        // NDChallengeCell.
        NDChallengeCell ndcell = cell as NDChallengeCell;

        if (ndcell.Stadium.UnLock == true)
        {
            NDStageView ndview = NDUIManager.Instance.FindView<NDStageView>("NDStageView");
            ndview.AddView(NDUIManager.Instance.UI_Content);
            ndview.SetInfo(ndcell.Stadium);
        }
        else
        {
            // The dialog only closes itself; OK and cancel behave the same.
            System.Action<NDDefaultDialog, bool> callback = (NDDefaultDialog dlg, bool isOk) =>
            {
                dlg.RemoveView();
            };

            NDDefaultDialog.Create("ストーリーで該当スタジアムを\nクリア後、練習モードでのプレイが\n可能になります。", callback);
        }
    }
}
