/*
 * Runs the story screen: it swaps child views in and out of a content container (select, friend,
 * song, result, bonus) and sets titles, help links and world state to match. InitView rebuilds the
 * container and also drives world transitions. AddContents only swaps the content and waits for
 * OnResume if the view is inactive. AddView opens the result screens directly when the world is in
 * the RESULT state. Otherwise a caller must pick the first screen through InitView, as ReStartGame
 * does. RetryStadium rebuilds the back stack and animates the select view back in while UI input
 * is blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;

public class NDStoryView : NDView {
    public enum ViewType : int
    {
        SELECT = 0,
        FRIEND = 1,
        SONG = 2,
        RESULT_FRIEND = 3,
        RESULT_SCORE,
        RESULT_ITEM,
        RESULT_ITEM_LUCKY,
        BONUS,
    }

    /// <summary>
    /// Container that receives the current child view; it is emptied before each InitView.
    /// </summary>
    public GameObject _viewContents;
    /// <summary>
    /// Reference rect: the content is sized from this layout's rect, with 190 taken off the height
    /// outside the RESULT state.
    /// </summary>
    public GameObject _viewContentsLayout;
    public TextMeshProUGUI _txtTitle;
    public TextMeshProUGUI _txtTitleSub;
    /// <summary>
    /// Last screen requested; btnInfoTouch picks its help page from it and OnResume uses it to
    /// rebuild the content.
    /// </summary>
    private ViewType _viewType;
    public NDGameManager _game;
    /// <summary>
    /// Set when AddContents is called while the view is inactive, so that OnResume can replay it.
    /// </summary>
    private bool _isRefresh;

    #region Property
    public NDGameManager Game
    {
        get { return _game; }
    }
    #endregion

    public override void OnCreate()
    {
        _aniEnable = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _viewContents = null;
        _viewContentsLayout = null;
        _txtTitle = null;
        _txtTitleSub = null;
        _game = null;
    }

    /// <summary>
    /// Replays a deferred AddContents with the screen type stored by that call.
    /// </summary>
    public override void OnResume()
    {
        if (_isRefresh)
        {
            AddContents(_viewType);
            _isRefresh = false;
        }
    }

    /// <summary>
    /// Caches the game manager, which the title and help code depend on. In the RESULT state it
    /// restarts the main world facing forward and opens the friend result only when a recommended
    /// friend exists, else the item result.
    /// </summary>
    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        _game = NDGameManager.Instance;
        if (NDApplication.Instance.WorldState == NDWorldManager.State.RESULT)
        {
            NDDataManager<NDWorldManager>.Instance.StartMain(NDDoll.LookAt.FORWARD);
            if (_game.Result.RecommendFriend != null)
                InitView(ViewType.RESULT_FRIEND);
            else
                InitView(ViewType.RESULT_ITEM);
        }
    }

    /// <summary>
    /// Tears down the child view under the container immediately, then sets the world back to MAIN
    /// before the base removal. The main world is restarted here only while the user's tutorial
    /// step is 0.
    /// </summary>
    public override void RemoveView()
    {
        Transform trsView = dView.GetRootView(_viewContents.transform);
        trsView.GetComponent<NDView>().RemoveRootViewImmediate();
        RemoveAllChild(_viewContents);

        NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
        base.RemoveView();
        if (NDAccountManager.Instance.MainUser.TutorialStep == 0)
        {
            NDDataManager<NDWorldManager>.Instance.StartMain(NDDoll.LookAt.FORWARD);
        }
    }

    //---------------------------------------------------------------------

    //戻る
    public void BackToPreView(NDView curView)
    {
        curView.RemoveView();
    }

    public void BtnBackTouch()
    {
    }





    //---------------------------------------------------------------------

    public void btnInfoTouch()
    {
        // The popup is shown before the path is chosen. A type with no matching branch leaves the
        // path empty, so only UrlWeb is loaded. Example: SELECT with ACT_2 gives UrlWeb +
        // "help/storyact2".
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        NDGame.Type type = _game.GameType;

        NDFullWebPopup view = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
        view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

        string strUrl = string.Empty;
        if (_viewType == ViewType.SELECT)
        {
            if (type == NDGame.Type.ACT_1)
                strUrl = "help/storyact1";

            if (type == NDGame.Type.ACT_2)
                strUrl = "help/storyact2";

            if (type == NDGame.Type.PROMOTION)
                strUrl = "help/songgame";

            if (type == NDGame.Type.TRAINING)
                strUrl = "help/dancegame";

            if (type == NDGame.Type.REHEARSAL || type == NDGame.Type.CONCERT)
                strUrl = "help/musicgame";
        }
        else if (_viewType == ViewType.FRIEND)
        {
            strUrl = "help/selectfriend";
        }
        else if (_viewType == ViewType.SONG)
        {
            strUrl = "help/selectmusic";
        }
        else if (_viewType == ViewType.BONUS)
        {
            strUrl = "help/dailybonus";
        }
        else if (_viewType == ViewType.RESULT_FRIEND)
        {
            strUrl = "help/selectfriend";
        }
        else if (_viewType == ViewType.RESULT_ITEM)
        {
            strUrl = "help/dancegame";
        }
        else if (_viewType == ViewType.RESULT_ITEM_LUCKY)
        {
            strUrl = "help/dancegame";
        }
        else if (_viewType == ViewType.RESULT_SCORE)
        {
            strUrl = "help/resultstage";
        }

        

        view.InitWebView(NDApplication.Instance.UrlWeb + strUrl);
    }

    /// <summary>
    /// Full screen setup: it clears the container, records the type, sets titles and sizes the
    /// content, then builds the child view for that type. SONG and RESULT_ITEM_LUCKY have no branch
    /// here and are built only by AddContents.
    /// </summary>
    public void InitView(ViewType type)
    {
        RemoveAllChild(_viewContents);
        _viewType = type;
        InitTitle(type);

        RectTransform trsLayout = _viewContentsLayout.GetComponent<RectTransform>();
        RectTransform trsView = _viewContents.GetComponent<RectTransform>();
        // Outside RESULT this also starts the world's game coroutine and shrinks the content
        // height. Example: a layout 1280 high gives content 1090 high, anchored at the origin.
        if (NDApplication.Instance.WorldState != NDWorldManager.State.RESULT)
        {
            StartCoroutine(NDDataManager<NDWorldManager>.Instance.StartGame());

            Vector2 vecView = trsLayout.rect.size;
            vecView.y -= 190.0f;
            trsView.sizeDelta = vecView;
            trsView.anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            // In RESULT the size is copied inside a dTimer callback with 0.0 delay rather than
            // inline, so the layout rect is read when the callback runs.
            dTimer.Timer(0.0f, false, delegate (int repeatCount, dTimer runTimer) {
                trsView.sizeDelta = trsLayout.rect.size;
                trsView.anchoredPosition = trsLayout.anchoredPosition;
            });
        }

        if (type == ViewType.SELECT)
        {
            StartCoroutine(enableView());
            // A pending gacha flag is consumed once. The select animation popup is shown on the
            // overlap canvas with this view as its owner, instead of adding the select content
            // here.
            if (_game.OnGacha == true)
            {
                _game.OnGacha = false;
                NDStorySelectAniPopup view = NDUIManager.Instance.FindView<NDStorySelectAniPopup>("NDStorySelectAniPopup");
                view.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
                view.InitView(this, null);
            }
            else
            {
                AddContents(ViewType.SELECT);
            }
        }
        else if (type == ViewType.RESULT_FRIEND)
        {
            NDStoryResultFriendView view = NDUIManager.Instance.FindView<NDStoryResultFriendView>("NDStoryResultFriendView");
            view.Parent = this;
            view.AddRootView(_viewContents);
        }
        else if (type == ViewType.RESULT_SCORE)
        {
            NDStoryResultScoreView view = NDUIManager.Instance.FindView<NDStoryResultScoreView>("NDStoryResultScoreView");
            view.Parent = this;
            view.AddRootView(_viewContents);
        }
        else if (type == ViewType.RESULT_ITEM)
        {
            NDStoryResultItemView view = NDUIManager.Instance.FindView<NDStoryResultItemView>("NDStoryResultItemView");
            view.Parent = this;
            // This result view is attached with AddView, while the other screens in this method
            // use AddRootView.
            view.AddView(_viewContents);
        }
        else if (type == ViewType.BONUS)
        {
            // Bonus takes the full layout size at once and hides the bottom view, so it overrides
            // the reduced size set above.
            trsView.sizeDelta = trsLayout.rect.size;
            trsView.anchoredPosition = trsLayout.anchoredPosition;

            NDUIManager.Instance.RemoveBottomView();
            NDStoryBonusView view = NDUIManager.Instance.FindView<NDStoryBonusView>("NDStoryBonusView");
            view.Parent = this;
            view.AddRootView(_viewContents);
        }
        else if (type == ViewType.FRIEND)
        {
            NDStoryFriendView view = NDUIManager.Instance.FindView<NDStoryFriendView>("NDStoryFriendView");
            view.Parent = this;
            view.AddRootView(_viewContents);
        }
    }

    /// <summary>
    /// Swaps only the content, without world transitions. The type is stored before the active
    /// check, so a deferred call is replayed with the newest type.
    /// </summary>
    public void AddContents(ViewType type)
    {
        _viewType = type;
        if (isActiveAndEnabled == false)
        {
            _isRefresh = true;
            return;
        }

        InitTitle(type);

        //画面サイズセット
        Vector2 vecView;
        NDView view = null;
        Rect rtLayout = _viewContentsLayout.GetComponent<RectTransform>().rect;
        vecView = rtLayout.size;
        if (NDApplication.Instance.WorldState != NDWorldManager.State.RESULT)
        {
            vecView.y -= 190.0f;
            _viewContents.GetComponent<RectTransform>().sizeDelta = vecView;
            _viewContents.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            RectTransform trsLayout = _viewContentsLayout.GetComponent<RectTransform>();
            RectTransform trsView = _viewContents.GetComponent<RectTransform>();
            dTimer.Timer(0.0f, false, delegate (int repeatCount, dTimer runTimer) {
                trsView.sizeDelta = trsLayout.rect.size;
                trsView.anchoredPosition = trsLayout.anchoredPosition;
            });
        }

        // SELECT is initialised and attached with AddRootView, then returns early. The remaining
        // types go through AddView at the end and are resized to the container.
        if (type == ViewType.SELECT)
        {
            _aniEnable = false;
            view = NDUIManager.Instance.FindView <NDStorySelectView>("NDStorySelectView");
            view.GetComponent<NDStorySelectView>().InitView(this);
            view.AddRootView(_viewContents);
            return;
        }
        else if (type == ViewType.FRIEND)
        {
            _aniEnable = false;
            view = NDUIManager.Instance.FindView<NDStoryFriendView>("NDStoryFriendView");
            view.GetComponent<NDStoryFriendView>().Parent = this;
        }
        else if (type == ViewType.SONG)
        {
            // Only the song screen turns this view's animation flag on.
            _aniEnable = true;
            view = NDUIManager.Instance.FindView<NDStorySongView>("NDStorySongView");
            view.GetComponent<NDStorySongView>().Parent = this;
        }
        else if (type == ViewType.RESULT_SCORE)
        {
            _aniEnable = false;
            view = NDUIManager.Instance.FindView<NDStoryResultScoreView>("NDStoryResultScoreView");
            view.GetComponent<NDStoryResultScoreView>().Parent = this;
        }
        else if (type == ViewType.RESULT_ITEM)
        {
            _aniEnable = false;
            view = NDUIManager.Instance.FindView<NDStoryResultItemView>("NDStoryResultItemView");
            view.GetComponent<NDStoryResultItemView>().Parent = this;
        }
        else if (type == ViewType.RESULT_ITEM_LUCKY)
        {
            _aniEnable = false;
            view = NDUIManager.Instance.FindView<NDStoryResultItemLuckyView>("NDStoryResultItemLuckyView");
            view.GetComponent<NDStoryResultItemLuckyView>().Parent = this;
        }

        if (view != null)
        {
            view.AddView(_viewContents);
            // The child is sized to the container rect after attaching, so it fills the area
            // computed above.
            view.GetComponent<RectTransform>().sizeDelta = _viewContents.GetComponent<RectTransform>().rect.size;
        }
    }

    /// <summary>
    /// Waits until the end of the frame and starts the world's game coroutine only if the state is
    /// MAIN at that point. Callers from other states get no world start.
    /// </summary>
    private IEnumerator enableView()
    {
        yield return new WaitForEndOfFrame();

        if (NDApplication.Instance.WorldState == NDWorldManager.State.MAIN)
        {
            yield return StartCoroutine(NDDataManager<NDWorldManager>.Instance.StartGame());
        }
    }

    /// <summary>
    /// The subtitle is built as "&lt;stadium&gt;-&lt;stage&gt;", from the challenge stage ids for
    /// challenge games or else from the stadium UID and Step.First. Bonus clears it. Types without
    /// a branch keep the previous main title.
    /// </summary>
    public void InitTitle(ViewType type)
    {
        if (_game.IsChallengeGame)
        {
            _txtTitleSub.text = "スタジアム " + _game.SelectChallengeStage.StadiumId + "-" + _game.SelectChallengeStage.StageId;
        }
        else
        {
            _txtTitleSub.text = "スタジアム " + _game.Stadium.UID.ToString() + "-" + _game.Step.First.ToString();
        }

        if (type == ViewType.SELECT)
            _txtTitle.text = "ストーリー";
        else if (type == ViewType.FRIEND)
            _txtTitle.text = "フレンド選択";
        else if (type == ViewType.SONG)
            _txtTitle.text = "選曲";
        else if (type == ViewType.RESULT_FRIEND)
            _txtTitle.text = "フレンド追加";
        else if (type == ViewType.RESULT_SCORE)
            _txtTitle.text = "スタジアム結果";
        else if (type == ViewType.RESULT_ITEM_LUCKY)
            _txtTitle.text = "ボーナスアイテム";
        else if (type == ViewType.RESULT_ITEM)
            _txtTitle.text = "獲得したアイテム";
        else if (type == ViewType.BONUS)
        {
            _txtTitle.text = "デイリーボーナス";
            _txtTitleSub.text = string.Empty;
        }
    }

    public void ReStartGame()
    {
        // The callback ignores status and JSON. It sets the world to WORLD, then rebuilds the view
        // as SELECT for the four play types or BONUS for DAILYBONUS. Other types leave the view
        // unchanged.
        NDGameManager.Instance.StartGame(delegate (int status, JObject json)
        {
            NDApplication.Instance.WorldState = NDWorldManager.State.WORLD;
            switch (_game.GameType)
            {
                case NDGame.Type.CONCERT:
                case NDGame.Type.REHEARSAL:
                case NDGame.Type.PROMOTION:
                case NDGame.Type.TRAINING:
                    InitView(ViewType.SELECT);
                    break;
                case NDGame.Type.DAILYBONUS:
                    InitView(ViewType.BONUS);
                    break;
            }
        });
    }

    /// <summary>
    /// Coroutine that returns from a result screen to the stadium select screen for a retry.
    /// </summary>
    public IEnumerator RetryStadium(NDView preView)
    {
        // 再挑戦のスタートボタン前の状態に戻す
        NDStorySelectView selectView = NDUIManager.Instance.FindView<NDStorySelectView>("NDStorySelectView");
        selectView.InitView(this);

        // The view stack is emptied and refilled so that preView is on top and the select view
        // sits directly beneath it.
        Stack<Transform> stack = getViewStack(_viewContents.transform);
        stack.Clear();
        stack.Push(selectView.transform);   //再挑戦対象　
        stack.Push(preView.transform);      //一個前の画面

        // Waits 3 seconds after the world time change before switching to MAIN. enableView relies
        // on MAIN to start the game.
        NDDataManager<NDWorldManager>.Instance.ChangeTime(3, 1.0f);
        yield return new WaitForSeconds(3);
        NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;

        //ダンサー起動
        StartCoroutine(enableView());

        // Half speed during the slide-in. The 1.0 dTimer below restores a scale of 1.
        Time.timeScale = 0.5f;
        selectView.AniEnable = false;
        preView.RemoveView();

        _viewType = ViewType.SELECT;
        InitTitle(_viewType);

        bool onTouch = false;
        Vector2 vecView = selectView.GetComponent<RectTransform>().rect.size;
        // The select view starts one full width to the left at y 95 and slides to x 0. On
        // completion it restores the bottom view, resets the content to layout height minus 190,
        // removes the tween component and re-anchors at the origin.
        selectView.GetComponent<RectTransform>().anchoredPosition = new Vector2(-vecView.x, 95); ;
        selectView.gameObject.AddComponent<dAnimation>().MoveTo(0.3f, new Vector3(0, 95.0f, 0), iTween.LoopType.none, iTween.EaseType.easeInSine, 0.0f, delegate (int index) {
            NDUIManager.Instance.AddBottomView();
            Vector2 vecLayout = _viewContentsLayout.GetComponent<RectTransform>().rect.size;
            vecLayout.y -= 190.0f;
            _viewContents.GetComponent<RectTransform>().sizeDelta = vecLayout;
            _viewContents.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            Destroy(selectView.GetComponent<dAnimation>());
            selectView.AniEnable = true;
            selectView.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        });

        dTimer.Timer(1.0f, false, delegate (int repeatCount, dTimer runTimer) {
            Time.timeScale = 1;
            onTouch = true;
        });

        // The event system is disabled every frame until the timer sets onTouch, then re-enabled,
        // so touches are blocked for the whole transition.
        while (onTouch == false)
        {
            NDUIManager.Instance.UIEventSystem.enabled = false;
            yield return null;
        }
        NDUIManager.Instance.UIEventSystem.enabled = true;
    }
}
