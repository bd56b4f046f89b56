using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Story mode: stage select, helper friend, song, deck and start, results, daily bonus and episodes, as the player joins them.
[Collection("Engine")]
public class StoryTests : System.IDisposable
{
    public void Dispose() => Restart();   // the next test's game starts at the logo

    /// <summary>
    /// Views are found by their type's name in the UI manager.
    /// </summary>
    static T Find<T>() where T : NDView => NDUIManager.Instance.FindView<T>(typeof(T).Name);

    /// <summary>
    /// Null when no object has that name or it has no TMP_Text.
    /// </summary>
    static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>()?.text;

    /// <summary>
    /// Each tap first waits for any request it sent, then runs 3 s of frames by default for views
    /// and animations to finish.
    /// </summary>
    static void Tap(string line, float wait = 3f)
    {
        Player.Command(line);
        Settle();
        Engine.Run(wait);
    }

    // answers come over real HTTP: frames run on while a request is pending (its connect view is out of the pool), up to 10 s
    static void Settle()
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        NDUIManager ui = Object.FindObjectOfType<NDUIManager>();   // none in the story's scenes
        // No UI manager or no connect view leaves nothing to wait for.
        NDConnectView connect = ui ? ui.FindView<NDConnectView>("NDConnectView") : null;
        // Running out of time does not fail the test by itself; the assertions after it do.
        while (connect && connect.transform.parent != ui.Contents.transform && clock.ElapsedMilliseconds < 10000)
            Engine.Step();
    }

    // what the game's own restart does (NDApplication.ShowDialog): an earlier test's view stacks go, the world is at the logo again
    static void Restart()
    {
        // ViewStack is static, so views pushed in an earlier test would otherwise still be on it.
        dView.ViewStack.Clear();
        System.Environment.SetEnvironmentVariable("ND_API_URL", GameSession.Server.Url);   // before the application reads it
        World = NDWorldManager.State.LOGO;
    }

    static NDWorldManager.State World
    {
        // NDApplication is reached by name in NDView's assembly; a missing type or property throws
        // a NullReferenceException here.
        set { System.Type app = typeof(NDView).Assembly.GetType("NDApplication"); app.GetProperty("WorldState").SetValue(app.GetProperty("Instance").GetValue(null), value); }
    }

    // a returning user on the main view right after login (its answer holds the decks), then opened story mode
    static void OpenStory()
    {
        // Restart comes first so the URL and the logo state are in place before the session
        // starts.
        Restart();
        new GameSession();
        // The login answer has to be in before the story button is tapped.
        Settle();
        Tap("NDMainView btnStoryTouch");
    }

    [Fact]
    public void StoryButtonOpensStageSelectWithProgressFanDropsAndBanner()
    {
        OpenStory();

        var select = Find<NDStorySelectView>();
        Assert.True(select.isActiveAndEnabled);
        Assert.Equal("ストーリー", Find<NDStoryView>()._txtTitle.text);
        Assert.Equal("スタジアム 1-1", Find<NDStoryView>()._txtTitleSub.text);
        Assert.Equal(3, select._viewProgress.transform.childCount);
        Assert.True(select._viewProgress.transform.Find("imgProgress1/imgEffect").gameObject.activeSelf);
        Assert.Equal("40", select._txtFanCur.text);
        Assert.Equal("100", select._txtFanNext.text);
        // Fill is current over next fans: 40 / 100 = 0.4, compared to three decimal places.
        Assert.Equal(0.4f, select._prgFan.fillAmount, 3);
        Assert.Equal("コンサート", Text("txtDesc"));
        Assert.Single(select._viewDropItems.transform.Cast<Transform>());

        Tap("NDStorySelectView btnInfoYouch", 1f);
        Assert.NotNull(GameObject.Find("Drops item at (0)"));
        Assert.NotNull(GameObject.Find("DropMaterials item at (0)"));
    }

    [Fact]
    public void StartShowsHelperFriendsThenTheirSongsThenTheDeck()
    {
        OpenStory();

        Tap("NDStorySelectView btnStartTouch");
        Assert.Equal("フレンド選択", Find<NDStoryView>()._txtTitle.text);
        var cell = GameObject.Find("content item at (1)").GetComponent<NDStoryFriendCell>();
        Assert.Equal("Friend", cell._txtName.text);   // the latest login first
        Assert.Equal("ランク 3", cell._txtRank.text);
        Assert.Equal("Mika", GameObject.Find("content item at (2)").GetComponent<NDStoryFriendCell>()._txtName.text);

        Tap("content item at (2) OnClick");
        // Item (2) is Mika, whose user id is u3; the same id goes out as frienduid below.
        Assert.Equal("u3", NDGameManager.Instance.SelectFriend.UserId);
        Assert.Equal("選曲", Find<NDStoryView>()._txtTitle.text);
        var song = GameObject.Find("content item at (1)").GetComponent<NDStorySongCell>();
        Assert.Equal("First Song", song._txtName.text);
        Assert.Equal("選択", song._txtSelect.text);

        Tap("content item at (1) btnSelectTouch");
        Assert.Equal("s1", NDGameManager.Instance.SelectSong.UId);
        Assert.True(Find<NDStoryDeckView>().isActiveAndEnabled);
        // With no choice made, the deck holds unit 1st.
        Assert.Equal("1st", NDGameManager.Instance.SelectUnit.UnitId);
        Tap("NDStoryDeckView btnGameTouch", 1f);
        Assert.Equal("u3", (string)GameSession.Sent("startmusicgame")["frienduid"]);   // the helper chosen
    }

    // the deck's start (startmusicgame) loads the rhythm game, the chart is played through the touch lines and the concert ends
    // as the game ends it: endmusicgame, the result panel skipped, the main scene loaded at the story's results
    static void PlayConcert()
    {
        OpenStory();
        Tap("NDStorySelectView btnStartTouch");
        Tap("content item at (1) OnClick");
        Tap("content item at (1) btnSelectTouch");
        Tap("NDStoryDeckView btnGameTouch", 1f);
        RhythmGameTests.PlayChart();
        Engine.Run(2f);
        Tap("_dAniSuccess OnAniEvent 1", 1.5f);   // the result animation's event
        for (int i = 0; i < 6; i++) Tap("_gameResultPanel onResultSkip", 1.5f);
        Engine.Run(5f);
    }

    [Fact]
    public void DeckStartOfALessonSendsStartminigameAndLoadsTheMiniGame()
    {
        OpenStory();
        // PROMOTION makes the stage a lesson: its description is ボーカルレッスン and the deck's start
        // goes to the mini game.
        NextStage("'gameType': 'PROMOTION', 'drops': {'item': [], 'material': []}", NDStoryView.ViewType.SELECT);
        Assert.Equal("ボーカルレッスン", Text("txtDesc"));
        Tap("NDStorySelectView btnStartTouch");
        Tap("content item at (1) OnClick");
        Tap("content item at (1) btnSelectTouch");

        Tap("NDStoryDeckView btnGameTouch", 1f);

        // startminigame's answer gives the game id game2 and the mini song.
        Assert.Equal("game2", NDGameManager.Instance.GameId);
        Assert.NotNull(NDGameManager.Instance.GameMiniSong);
        Assert.StartsWith("NDMini", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);   // loading, then the song game
    }

    [Fact]
    public void DeckStartPlaysTheConcertWhoseResultsOfferTheHelperThenShowItemsExpLuckyDropsAndScore()
    {
        PlayConcert();
        Assert.Equal("game1", (string)GameSession.Sent("endmusicgame")["gameid"]);   // startmusicgame's game, ended

        Assert.Equal("フレンド追加", Find<NDStoryView>()._txtTitle.text);
        Assert.Equal("Rival", Find<NDStoryResultFriendView>()._txtName.text);

        Tap("NDStoryResultFriendView btnStartTouch");
        var items = Find<NDStoryResultItemView>();
        Assert.Equal("獲得したアイテム", Find<NDStoryView>()._txtTitle.text);
        Assert.Equal("100", items._txtCoin.text);
        Assert.Equal("20", items._txtExpCur.text);
        Assert.Equal("130", items._txtExpRemain.text);
        Assert.Equal(2, items._tblView.Content.transform.childCount);   // the costume and the materials
        Assert.True(Find<NDLevelupAniPopup>().isActiveAndEnabled);
        Tap("NDLevelupAniPopup RemoveView", 1f);   // its full-screen close button

        Tap("NDStoryResultItemView btnOkTouch");
        Assert.Equal("ボーナスアイテム", Find<NDStoryView>()._txtTitle.text);
        Assert.NotNull(GameObject.Find("LuckyGifts item at (0)"));

        Tap("NDStoryResultItemLuckyView btnOkTouch");
        var score = Find<NDStoryResultScoreView>();
        Assert.Equal("スタジアム結果", Find<NDStoryView>()._txtTitle.text);
        // The fans went from the selection's 40 to 60 after the concert, against the same next of
        // 100.
        Assert.Equal("60", score._txtFanCur.text);
        Assert.Equal("100", score._txtFanNext.text);
    }

    /// <summary>
    /// One banner for each game type and act, all the same image.
    /// </summary>
    const string Banners = "'bannerInfo': {'CONCERT': 'img.png', 'REHEARSAL': 'img.png', 'PROMOTION': 'img.png', 'TRAINING': 'img.png', 'DAILYBONUS': 'img.png', 'ACT_1': 'img.png', 'ACT_2': 'img.png'}";

    // the stage the server gives next (a startgame answer, as NDHttpPost hands it to the game manager), shown as the story button shows it
    static void NextStage(string info, NDStoryView.ViewType view)
    {
        // info is spliced into the 'info' object as more properties, in the same single-quoted
        // form with no leading or trailing comma; around it the stage is game4 at Hall, step 2 of
        // 3 and 40 of 100 fans.
        NDGameManager.Instance.SetValue(JObject.Parse("{'info': {'gameid': 'game4', 'stadium': {'uid': 1, 'name': 'Hall', 'desc': 'A hall'}, " +
            "'step': {'current': 2, 'total': 3}, 'fan': {'current': 40, 'next': 100}, " + info + "}, " + Banners + "}"));
        // InitView shows the stage as the given view; the 2 s let its banners and popups appear.
        Find<NDStoryView>().InitView(view);
        Engine.Run(2f);
    }

    // a user signs in by e-mail on a new device, then opens story mode: the server's startgame for that user gives the stage
    static void SignInAndOpenStory(string email)
    {
        Restart();
        new GameSession(false);
        // Cleared, so only the e-mail sign-in below tells the server who the user is.
        NDAccountManager.Instance.MainUser.UserId = NDAccountManager.Instance.MainUser.UserEmail = string.Empty;
        // The steps are joined by '|' and split back, with the e-mail after set_text, so an
        // address must not contain '|'.
        foreach (string line in ("NDLogoView btnSignTouch|NDLogoInfoPopup btnAgreeTouch|NDLoginPopup btnLoginSignTouch 1|_editEmail set_text " + email +
            "|_editPass set_text secret|NDLoginSignPopup btnOkTouch|NDAttendancePopup RemoveView|NDMainView btnStoryTouch").Split('|'))
            Tap(line, 1f);
        Engine.Run(2f);
    }

    [Fact]
    public void EpisodePlaysItsDialoguesAndChoiceThenSendsEndstory()
    {
        SignInAndOpenStory("act@example.com");                            // startgame: act 1, episode 1
        Assert.Equal("First day", Text("txtEpisode"));
        // This NPC's count of 3 is what the second choice below finds short of its 10.
        Assert.Equal("3", GameObject.Find("NPCs item at (1)").GetComponent<NDStorySelectNPCCell>()._txtConunt.text);

        // 6 s for the story scene to load and show its first line.
        Tap("NDStorySelectView btnStartTouch", 6f);
        var story = Object.FindObjectOfType<NDStoryManager>();
        Assert.Equal("Mina", story.Name.text);
        Assert.Equal("Let's go, Player!", story.Desc.text);
        Tap("NDStoryScene Next", 1f);
        Assert.Equal("Where to?", story.Desc.text);

        Tap("NDStoryScene Next", 1f);
        Assert.True(story.SelectPanel.gameObject.activeSelf);
        Assert.Equal("親密度 +5", story.SelectPanel.Find("1/select/Text").GetComponent<TMP_Text>().text);
        Assert.Equal("親密度 不足", story.SelectPanel.Find("2/select/Text").GetComponent<TMP_Text>().text);   // needs 10, has 3
        // Choice 1, the one the count of 3 allows.
        Tap("NDStoryScene Select 1", 1f);
        Assert.Equal("To the stage", story.Desc.text);
        Tap("NDStoryScene YesOrNo True", 1f);
        Assert.Equal("Off to the stage!", story.Desc.text);

        Tap("NDStoryScene Next", 6f);
        Assert.Equal(10, NDGameManager.Instance.Result.Gold);                    // endstory answered
        Assert.Equal("獲得したアイテム", Find<NDStoryView>()._txtTitle.text);   // back to the story's results
    }

    [Fact]
    public void EpisodeTestPopupPlaysTheChosenEpisodeThenGoesBackToTheMainScene()
    {
        OpenStory();
        Tap("NDStoryView RemoveView", 1f);
        Tap("NDMainView btnEpisodeTestTouch", 1f);

        Tap("NDEpisodeTestPopup btnNormalTouch storyNormal1-1", 6f);   // startstorytest2: act 1, episode 1_1
        var story = Object.FindObjectOfType<NDStoryManager>();
        Assert.Equal("Test episode", story.Desc.text);
        Assert.True(NDGameManager.Instance.GameStory.GetValue()["ending"].Value<bool>());

        Tap("NDStoryScene Next", 3f);                                     // a test episode ends without endstory
        Assert.Null(Object.FindObjectOfType<NDStoryManager>());
        Assert.NotNull(Object.FindObjectOfType<NDUIManager>());
    }

    [Fact]
    public void DailyBonusShowsTheDropsAndReceivesThemThenGoesToTheMainView()
    {
        SignInAndOpenStory("bonus@example.com");                          // startgame: the daily bonus stage
        var bonus = Find<NDStoryBonusView>();
        Assert.Equal("デイリーボーナス", Find<NDStoryView>()._txtTitle.text);
        Assert.Equal("FREE", bonus._txtPrice.text);
        Assert.NotNull(bonus._viewItems[0].GetComponentInChildren<NDCostCell>());
        Assert.NotNull(bonus._viewItems[1].GetComponentInChildren<NDItemCell>());

        Tap("NDStoryBonusView btnStartTouch", 2f);                         // receivedailybonus
        var dialog = Object.FindObjectOfType<NDDefaultDialog>();
        Assert.Equal("デイリーボーナスをもらいました", dialog.Descript.text);
        dialog.ButtonTapped(true);
        Engine.Run(3f);
        Assert.True(Object.FindObjectOfType<NDMainView>().isActiveAndEnabled);
    }

    [Fact]
    public void DailyBonusAlreadyReceivedSaysSoAndOffersTheGemBonus()
    {
        OpenStory();
        // A bonus with a price of 30 rather than a free one: the view shows the price and the
        // already-received dialog opens.
        NextStage("'gameType': 'DAILYBONUS', 'dailyBonus': {'drops': [], 'price': 30}", NDStoryView.ViewType.BONUS);

        var bonus = Find<NDStoryBonusView>();
        Assert.Equal("30", bonus._txtPrice.text);
        var dialog = Object.FindObjectOfType<NDDefaultDialog>();
        Assert.StartsWith("既にデイリーボーナスを受取りました", dialog.Descript.text);
        dialog.ButtonTapped(true);
        Engine.Run(1f);

        Tap("NDStoryBonusView btnBuyBonusTouch", 1f);                     // for gems: asks first
        Object.FindObjectOfType<NDDefaultDialog>().ButtonTapped(true);
        Engine.Run(2f);                                                    // receivedailybonus, type CASH
        Assert.True(bonus._viewBonus.activeSelf);
        Assert.Equal("100", bonus._viewBonus.transform.Find("item").GetComponentInChildren<NDCostCell>()._txtCost.text);
        Tap("_viewBonus OnAniEvent 1", 1f);                                // the box's animation ends
        Assert.Equal("デイリーボーナスをもらいました", Object.FindObjectOfType<NDDefaultDialog>().Descript.text);
    }

    [Fact]
    public void RouletteSpinsToTheNextStagesGameThenShowsTheStageSelect()
    {
        OpenStory();
        // Set before the stage is shown so the roulette runs; the popup clears it.
        NDGameManager.Instance.OnGacha = true;
        NextStage("'gameType': 'REHEARSAL', 'drops': {'item': [], 'material': []}", NDStoryView.ViewType.SELECT);

        var roulette = Find<NDStorySelectAniPopup>();
        Assert.True(roulette.isActiveAndEnabled);
        Assert.False(NDGameManager.Instance.OnGacha);
        Assert.True(roulette._viewSlot.activeSelf);                       // all eleven banners loaded: the slot spins
        // Each btnNextTouch moves the roulette one step: first it stops, then it closes.
        Tap("NDStorySelectAniPopup btnNextTouch", 1f);
        Assert.True(roulette._viewSlotFinish.activeSelf);                 // stops on the stage's game
        Tap("NDStorySelectAniPopup btnNextTouch", 1f);
        Assert.False(roulette.isActiveAndEnabled);
        Assert.Equal("リハーサル", Text("txtDesc"));
    }

    [Fact]
    public void LockedSongsAskForGemsOrTheAlbum()
    {
        OpenStory();
        Tap("NDStorySelectView btnStartTouch");
        Tap("content item at (1) OnClick");

        var song = GameObject.Find("content item at (2)").GetComponent<NDStorySongCell>();
        // The song is sold alone for gems, at the price on its cell.
        Assert.Equal("x30", song._txtCash.text);
        Assert.True(song._viewCash.activeSelf);
        Tap("content item at (2) btnSelectTouch", 1f);                      // 30 gems of 100: asks to buy
        Assert.True(Find<NDPurchasePopup>().isActiveAndEnabled);
        Assert.False(Find<NDStoryDeckView>().isActiveAndEnabled);
        Find<NDPurchasePopup>().RemoveView();
        Engine.Run(1f);

        Tap("Albums item at (1) OnClick", 2f);                             // the second album, not bought
        Assert.True(GameObject.Find("Albums item at (1)").GetComponent<NDStorySongFlipCell>()._viewLock.activeSelf);
        var locked = GameObject.Find("content item at (1)").GetComponent<NDStorySongCell>();
        Assert.Equal("Third Song", locked._txtName.text);
        Assert.Equal("購入", locked._txtSelect.text);
        Tap("content item at (1) btnSelectTouch", 1f);                      // sold only with its album
        Assert.True(Find<NDShopPackageDetailPopup>().isActiveAndEnabled);
    }

    [Fact]
    public void FanInfoPopupAfterARetriedConcertLeadsToChallenges()
    {
        OpenStory();
        NDGameManager.Instance.IsRetryConcert = true;   // a failed concert was retried (endmusicgame: failedScene 1)
        // Showing the stage select with the retry flag set brings up the fan info popup.
        Find<NDStoryView>().InitView(NDStoryView.ViewType.SELECT);
        Engine.Run(2f);
        Assert.True(Find<NDStoryFanInfoPopup>().isActiveAndEnabled);

        Tap("NDStoryFanInfoPopup btnGoTouch 2", 2f);                       // startchallenge
        Assert.True(Find<NDChallengeView>().isActiveAndEnabled);
    }

    [Fact]
    public void RefusedStartgameShowsTheServersReasonAndStaysOnTheMainView()
    {
        Restart();
        new GameSession();
        NDAccountManager.Instance.MainUser.UserId = "u9";   // a user the server can't start a stage for

        // 2 s for startgame's refusal to come back as a dialog.
        Tap("NDMainView btnStoryTouch", 2f);
        var dialog = Object.FindObjectOfType<NDDefaultDialog>();
        Assert.Equal("ステージを開始できません", dialog.Descript.text);
        dialog.ButtonTapped(true);
        Engine.Run(1f);
        Assert.False(Find<NDStoryView>().isActiveAndEnabled);
        Assert.True(Find<NDMainView>().isActiveAndEnabled);
    }

    [Fact]
    public void NoHelperFriendsAtAStadiumLeavesTheFriendListEmpty()
    {
        OpenStory();
        // Stadium 9 is one the server has no helpers for; the rest of the stage is left out.
        NDGameManager.Instance.SetValue(JObject.Parse("{'info': {'gameType': 'CONCERT', 'stadium': {'uid': 9, 'name': 'Tower', 'desc': ''}}}"));

        Tap("NDStorySelectView btnStartTouch");                            // getingamefriend: "list" is empty
        Assert.Empty(NDGameManager.Instance.ArrFriend);
        Assert.True(Find<NDStoryFriendView>().isActiveAndEnabled);
        Assert.Equal(0, Find<NDStoryFriendView>()._tblView.Content.transform.childCount);

        int answered = -1;
        // The answer is an empty list, not null: Count is read without a check, and -1 would mean
        // no answer came.
        NDGameManager.Instance.GetFriend(9, 1, (status, json, friends) => answered = friends.Count);   // a challenge stage's helpers
        Engine.Run(1f);
        Assert.Equal(0, answered);
    }

    // a concert from the deck's start that fails: the fail panel counts the fans lost, then the story's results to the stage score
    static NDStoryResultScoreView FailConcert()
    {
        OpenStory();
        Tap("NDStorySelectView btnStartTouch");
        Tap("content item at (1) OnClick");
        Tap("content item at (2) btnSelectTouch", 1f);
        Tap("NDPurchasePopup OnClickBtn True", 1f);                        // 30 gems for the second song
        Tap("NDStoryDeckView btnGameTouch", 1f);                          // startmusicgame: game9
        Engine.Run(12f);                                                   // no note tapped: the life runs out
        Tap("_gameContinuePanel Cancel", 2f);                             // the concert ends failed (endmusicgame: clear false, failedScene 1)
        // The failed ending sets the retry flag before any result is shown.
        Assert.True(NDGameManager.Instance.IsRetryConcert);
        Tap("_dAniFail OnAniEvent 1", 5f);
        Assert.Equal("-10", Object.FindObjectOfType<NDRGameInResultScript>().minus_fans_f.text);   // counted to the answer's earningFan
        Tap("_gameResultPanel onResultSkip", 1.5f);
        Tap("_gameResultPanel onResultSkip", 5f);                         // the main scene again, at the story's results
        Assert.Equal("獲得したアイテム", Find<NDStoryView>()._txtTitle.text);   // no helper to befriend: straight to the items
        Tap("NDStoryResultItemView btnOkTouch");

        var score = Find<NDStoryResultScoreView>();
        Assert.True(score._viewAniStageFail.activeSelf);
        Tap("_viewAniStageFail OnAniEvent 1", 1f);                        // the fail animation's end
        Assert.True(score._viewContinueBtn.activeSelf);
        return score;
    }

    [Fact]
    public void FailedConcertOffersARetryForGemsThatGoesBackToTheStage()
    {
        var score = FailConcert();
        Assert.Equal(1, score._viewExpItems.transform.childCount);         // what a retry keeps

        // True takes the retry; 10 s for retryConcert's answer and the stage select to come back.
        Tap("NDStoryResultScoreView btnRetryTouch True", 10f);            // retryConcert, 50 gems
        Assert.Equal("ストーリー", Find<NDStoryView>()._txtTitle.text);
        // The stage select is back inside the story view's contents.
        Assert.Equal(Find<NDStoryView>()._viewContents.transform, Find<NDStorySelectView>().transform.parent);
        Assert.True(Find<NDStoryFanInfoPopup>().isActiveAndEnabled);      // how to get fans before trying again

        Tap("NDStoryFanInfoPopup RemoveView", 1f);                        // retryConcert's info: the concert again, not the failed scene's story
        Tap("NDStorySelectView btnStartTouch");
        Tap("content item at (1) OnClick");
        Tap("content item at (1) btnSelectTouch");
        Tap("NDStoryDeckView btnGameTouch", 1f);
        // One startmusicgame from the failed concert and one from this start; no startstory means
        // the failed scene was not played.
        Assert.Equal(2, GameSession.Server.Requests.Count(r => r.Cmd == "startmusicgame"));
        Assert.DoesNotContain(GameSession.Server.Requests, r => r.Cmd == "startstory");
    }

    [Fact]
    public void GivingUpAfterAFailedConcertPlaysTheFailedSceneThenGoesToTheMainView()
    {
        FailConcert();

        Tap("NDStoryResultScoreView btnRetryTouch False", 6f);             // the story scene with endmusicgame's failed scene
        var story = Object.FindObjectOfType<NDStoryManager>();
        Assert.Equal("Mina", story.Name.text);
        Assert.Equal("Don't mind it, Player. The fans will come back next time!", story.Desc.text);
        Tap("NDStoryScene Next", 3f);                                     // an ending: no endstory
        Assert.Null(Object.FindObjectOfType<NDStoryManager>());
        Assert.True(Find<NDStoryFanInfoPopup>().isActiveAndEnabled);      // over the main view: how to get fans
    }
}
