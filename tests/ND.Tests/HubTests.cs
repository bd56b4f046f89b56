/*
 * Plays the app's hub as a player would: each test boots a fresh GameSession, sends input lines
 * with Tap and reads views back with View, checking both the text on screen and what reached the
 * server through Server.Requests and Sent. FirstStart stops at the logo and wipes the kept user id
 * and e-mail, so the start button takes the new-user path. Menu opens the top menu and presses one
 * of its numbered buttons. The order of taps matters: a command can only name a popup that is
 * already up, and the waits after taps let server answers and animations finish first.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

// The logo, login and sign-up, the main hub with its bars and menus, settings, the web and record popups, the common
// dialogs and the master data, joined as the player joins them.
[Collection("Engine")]
public class HubTests
{
    /// <summary>
    /// Looks the dialog up by its clone name, returning its text or null when none is open. The
    /// tests use the null to tell that a dialog has closed.
    /// </summary>
    static string Dialog() => View<NDDefaultDialog>("NDDefaultDialog(Clone)")?.Descript.text;

    // a first start: no user id or e-mail kept on the device
    static void FirstStart()
    {
        // False leaves the session at the logo view, before the start button's login.
        new GameSession(false);
        // This runs after the boot and overwrites the u1 id GameSession set. Both values become
        // empty strings, not null.
        NDAccountManager.Instance.MainUser.UserId = NDAccountManager.Instance.MainUser.UserEmail = string.Empty;
        // With 0 the sign-up question is still owed, and the first test sees it once the main
        // scene is reached.
        PlayerPrefs.SetInt(NDAccount.PREF_USEREMAIL_INVITE, 0);   // never asked to sign up
    }

    /// <summary>
    /// The index is the top menu button's number; the tests use 7 for settings, 11 for the account
    /// menu and 12 for the artist page.
    /// </summary>
    static void Menu(int index)
    {
        Tap("NDMainTopView btnMenuTouch");
        Tap("NDTopMenuView btnMenuTouch " + index);
    }

    [Fact]
    public void FirstStartAgreesToTheTermsAndANewUserPlaysTheIntroThenIsAskedOnceToSignUp()
    {
        FirstStart();
        // The version text shows before any login.
        Assert.Equal("Version 1.0.0", View<NDLogoView>()._txtVersion.text);
        Tap("NDLogoView btnStartTouch");
        Tap("NDLogoInfoPopup btnTermTouch");
        Assert.Equal("利用規約", View<NDLogoInfoWebPopup>()._txtTitle.text);
        Tap("NDLogoInfoWebPopup RemoveView");
        // Three seconds give the login request, its new-user answer and the intro scene time to
        // arrive.
        Tap("NDLogoInfoPopup btnAgreeTouch", 3f);

        Assert.NotNull(View<NDStoryIntro>("NDIntroScene"));   // login answered -100: a user the server doesn't know
        Assert.Equal("u100", NDAccountManager.Instance.MainUser.UserId);   // with an id of its own
        // The intro story's first conversation has the input_name transition, which later brings
        // up the name input.
        Assert.Equal("input_name", (string)NDGameManager.Instance.GameStory.GetValue()["conversation"][0]["transition"]);
        // Fourteen NextAnimation steps plus three seconds take the intro through to the story
        // scene checked below.
        for (int i = 0; i < 14; i++) Tap("NDIntroScene NextAnimation");
        Engine.Run(3f);   // the story fades in at its location
        Assert.Null(View<NDStoryIntro>("NDIntroScene"));
        var story = Object.FindObjectOfType<NDStoryManager>();
        Assert.Equal("Welcome! What's your name?", story.Desc.text);

        Tap("NDStoryScene Next");   // the name input comes up
        // The path reaches the edit field inside the instantiated prefab; set_text is the text
        // setter called by name.
        Tap("input_name(Clone)/view/viewSub/Nick/editNick set_text Star");
        Tap("input_name(Clone)/view/btnOk OnPointerClick", 2f);   // validnick
        Assert.Null(GameObject.Find("input_name(Clone)"));
        Assert.Equal("Nice to meet you, Star!", story.Desc.text);
        Tap("NDStoryScene Next", 5f);   // changenick, the loading scene, the main scene
        Assert.StartsWith("皆様の大切なプレイデータを安全に保護し", Dialog());   // the login answer had no e-mail: sign up?
        // True is the dialog's yes, which opens the sign-up popup.
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Assert.Equal("アカウント作成", View<NDLoginSignPopup>()._txtTitle.text);
        Tap("NDLoginSignPopup RemoveView");
        // The attendance popup waits behind the sign-up popup and is closed after it.
        Tap("NDAttendancePopup RemoveView");
        Assert.Equal("Star", View<NDMainTopView>()._txtNick.text);
        Tap("NDMainBottomView OnClickBtn 4", 2f);
        Tap("NDMainBottomView OnClickBtn 0", 2f);   // the main view again: asked once only
        Assert.Null(Dialog());
    }

    [Fact]
    public void ProfileEditChangesTheNickAndTheComment()
    {
        new GameSession();
        Tap("NDMainTopView btnUserTouch");
        Tap("NDUserInfoView btnEditTouch");
        // The quoted empty string in a command line sets an empty text.
        Tap("_editNick set_text \"\"");   // an empty nick and comment are left as they were
        Tap("_editComment set_text \"\"");
        Tap("NDUserInfoEditPopup btnOkTouch", 2f);
        Assert.Null(View<NDUserInfoEditPopup>());
        // Player and Hello are the values the session started with.
        Assert.Equal(new[] { "Player", "Hello" }, new[] { View<NDUserInfoView>()._txtUserName.text, View<NDUserInfoView>()._txtUserMessage.text });

        Tap("NDUserInfoView btnEditTouch");
        Tap("_editNick set_text Star");
        Tap("_editComment set_text Hi all");
        Tap("NDUserInfoEditPopup btnOkTouch", 2f);   // changenick, then changecomment
        Assert.Null(View<NDUserInfoEditPopup>());
        var info = View<NDUserInfoView>();
        Assert.Equal(new[] { "Star", "Hi all" }, new[] { info._txtUserName.text, info._txtUserMessage.text });
        // The account manager's user changes too, not just the label.
        Assert.Equal("Star", NDAccountManager.Instance.MainUser.UserName);
    }

    [Fact]
    public void LoginMenuLogsInByEmailAfterAShortAddressIsRefused()
    {
        FirstStart();
        Tap("NDLogoView btnSignTouch");
        Tap("NDLogoInfoPopup btnAgreeTouch");
        var menu = View<NDLoginPopup>();
        // With no e-mail kept, the login popup offers login and password reset only.
        Assert.True(menu._btnLogin.activeSelf && menu._btnPassReset.activeSelf);
        Assert.False(menu._btnSign.activeSelf || menu._btnPassChange.activeSelf);

        Tap("NDLoginPopup btnLoginSignTouch 1");
        var sign = View<NDLoginSignPopup>();
        Assert.Equal("ログイン", sign._txtTitle.text);
        // a@b has three characters, under the five the message asks for.
        Tap("_editEmail set_text a@b");
        Tap("_editPass set_text secret");
        Tap("NDLoginSignPopup btnOkTouch");
        Assert.Equal("メールアドレスは、5文字以上を入力してください。", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        // OK only closes the dialog; the login popup keeps its fields for a second try.
        Assert.Null(Dialog());

        Tap("_editEmail set_text player@example.com");
        Tap("NDLoginSignPopup btnOkTouch", 3f);
        Tap("NDAttendancePopup RemoveView");
        // The e-mail login gives the user the id u1.
        Assert.Equal("u1", NDAccountManager.Instance.MainUser.UserId);
        Assert.NotNull(View<NDMainView>());
        Menu(11);   // the login answer gave the e-mail back: the menu changes the password or logs out
        Assert.True(menu._btnPassChange.activeSelf && menu._btnLogout.activeSelf);
        Assert.False(menu._btnLogin.activeSelf || menu._btnSign.activeSelf);
    }

    [Fact]
    public void AccountMenuSignsUpResetsAndChangesThePassword()
    {
        new GameSession();
        Menu(11);
        var menu = View<NDLoginPopup>();
        // A returning user with no e-mail sees both login and sign-up.
        Assert.True(menu._btnLogin.activeSelf && menu._btnSign.activeSelf);

        Tap("NDLoginPopup btnLoginSignTouch 2");
        Assert.Equal("アカウント作成", View<NDLoginSignPopup>()._txtTitle.text);
        Tap("_editEmail set_text me@example.com");
        Tap("_editPass set_text secret1");
        // The confirmation differs from the password, so the next OK is refused.
        Tap("_editPassConfirm set_text secret2");
        Tap("NDLoginSignPopup btnOkTouch");
        Assert.Equal("パスワードが合っていません。", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Tap("_editPassConfirm set_text secret1");
        Tap("NDLoginSignPopup btnOkTouch", 2f);
        Assert.Equal("Registered", Dialog());   // status 80
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Assert.Null(View<NDLoginSignPopup>());   // back to the main view

        Menu(11);
        // Button 3 is the password reset, which needs only the e-mail.
        Tap("NDLoginPopup btnLoginSignTouch 3");
        Tap("_editEmail set_text me@example.com");
        Tap("NDLoginSignPopup btnOkTouch", 2f);
        // Only the start of the message is compared.
        Assert.StartsWith("登録メールアドレス宛てに", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");

        Tap("NDLoginPopup btnLoginSignTouch 4");
        // The change form hides the e-mail field and asks for the current password.
        Assert.False(View<NDLoginSignPopup>()._editEmail.gameObject.activeSelf);
        Tap("_editCurPass set_text secret1");
        Tap("_editPass set_text newpass");
        Tap("_editPassConfirm set_text newpass");
        Tap("NDLoginSignPopup btnOkTouch", 2f);
        Assert.Null(View<NDLoginSignPopup>());
    }

    [Fact]
    public void MainHubShowsItsBannerAndOpensItsPopups()
    {
        new GameSession();
        var main = View<NDMainView>();
        Assert.Equal("5", main._numChallenge.text);
        var banner = main._tblView.Content.GetComponentsInChildren<NDMainBannerCell>().Single();
        // A texture on the banner means its image request finished during the session's waits.
        Assert.NotNull(banner._imgBanner.GetComponent<dSprite>()._rawImage.texture);   // loaded from the CDN

        Tap("NDMainView btnEpisodeTestTouch");
        Assert.NotNull(View<NDEpisodeTestPopup>());
        Tap("NDEpisodeTestPopup RemoveView");
        Tap("NDMainView btnInfoTouch");
        Assert.NotNull(View<NDFullWebPopup>());
        Tap("NDFullWebPopup RemoveView");
        Tap("NDMainView btnChallengeTouch", 2f);
        Assert.NotNull(View<NDChallengeView>());
        // The challenge view replaces the main view instead of opening over it.
        Assert.Null(View<NDMainView>());
    }

    [Fact]
    public void TopAndBottomBarsShowTheUserAndSwitchViews()
    {
        new GameSession();   // the start button's login, to the main view
        Assert.NotNull(View<NDMainView>());
        var top = View<NDMainTopView>();
        // The session's user: nick Player, rank 1, 1000 gold, 100 cash and 0 of 100 exp.
        Assert.Equal(new[] { "Player", "ランク 1", "1000", "100", "0/100" }, new[] { top._txtNick.text, top._txtLevel.text, top._txtGold.text, top._txtCash.text, top._txtExp.text });

        Tap("NDMainBottomView OnClickBtn 4", 2f);
        Assert.NotNull(View<NDShopView>());
        Tap("NDMainBottomView OnClickBtn 0", 2f);
        Assert.NotNull(View<NDMainView>());
        Tap("NDMainBottomView OnClickBtn 2");   // the camera: recording is not ready here, so nothing records
        Assert.False(NDCamManager.Instance.IsRecording);
        // The top bar's shop button reaches the same view as bottom button 4.
        Tap("NDMainTopView btnShopTouch", 2f);
        Assert.NotNull(View<NDShopView>());
    }

    [Fact]
    public void TopMenuShowsItsBadgesAndOpensEachPopup()
    {
        new GameSession();
        Tap("NDMainTopView btnMenuTouch");
        var menu = View<NDTopMenuView>();
        Assert.True(menu._viewBadgeGift.activeSelf);   // badge.gift 1
        Assert.False(menu._viewBadgeMission.activeSelf);
        Assert.True(menu._viewTopMenuSub.transform.Find("btnGameInfo").gameObject.activeSelf);
        // Each pair is a top menu button index and its popup's object name. The top menu must
        // still be up after each popup closes, so the next index can be pressed.
        foreach (var (index, popup) in new[] { (5, "NDAchievementPopup"), (6, "NDRankPopup"), (7, "NDSettingPopup"), (10, "NDFriendMenuPopup"), (14, "NDInfoPopup"), (12, "NDArtistWebPopup") })
        {
            Tap("NDTopMenuView btnMenuTouch " + index, 2f);
            Assert.True(GameObject.Find(popup) != null, popup);
            Tap(popup + " RemoveView");
            Assert.NotNull(View<NDTopMenuView>());
        }

        // The message is added as a login answer's dialog flag would add it, and the top bar shows
        // it when it comes back.
        NDAccountManager.Instance.ArrDialog.Add("クエスト達成！");
        Tap("NDTopMenuView RemoveView");
        Tap("NDMainBottomView OnClickBtn 3", 2f);
        Tap("NDMainBottomView OnClickBtn 0", 0.5f);   // the top bar comes back and shows the server's message
        Assert.Equal("クエスト達成！", View<NDTopMessageDialog>("NDTopMessageDialog(Clone)")._txtDesc.text);
        // After five seconds the message dialog has removed itself.
        Engine.Run(5f);
        Assert.Null(View<NDTopMessageDialog>("NDTopMessageDialog(Clone)"));
    }

    [Fact]
    public void SettingsKeepTheirValuesWithinBoundsAndSendThePushChoice()
    {
        new GameSession();
        Menu(7);
        var setting = View<NDSettingPopup>();
        Tap("NDSettingPopup btnBgmTouch true");
        Assert.Equal("100 %", setting._txtBgmValue.text);   // already at the top
        Tap("NDSettingPopup btnBgmTouch false");
        Tap("NDSettingPopup btnFxTouch false");
        // Each press moves a value by 10 points, so 100 becomes 90 for both, and the music volume
        // becomes 0.9.
        Assert.Equal(new[] { "90 %", "90 %" }, new[] { setting._txtBgmValue.text, setting._txtFxValue.text });
        // The precision of 3 compares to three decimals, so a float near 0.9 passes.
        Assert.Equal(0.9f, NDSoundManager.Instance.AudioBgm.volume, 3);
        Tap("NDSettingPopup btnGameSyncTouch 1");
        Tap("NDSettingPopup btnGameSyncTouch 1");
        Tap("NDSettingPopup btnGameSyncTouch 0");   // back to the value on opening
        Assert.Equal("0", setting._txtGameSyncValue.text);
        Tap("NDSettingPopup btnGameGraphicTouch 2");
        // After choosing 2, btnH is no longer pressable.
        Assert.False(setting._view4_gamegraphic.transform.Find("btnH").GetComponent<UnityEngine.UI.Button>().interactable);
        Tap("NDSettingPopup btnPushTouch");
        // The push toggle flips the choice, and btnOn becomes pressable.
        Assert.True(setting._viewPush.transform.Find("btnOn").GetComponent<UnityEngine.UI.Button>().interactable);
        Tap("NDSettingPopup RemoveView", 2f);   // pushonoff answered, then it closes
        Assert.Null(View<NDSettingPopup>());
        // The kept push choice is 0; the default of 1 would show if nothing had been saved.
        Assert.Equal(0, PlayerPrefs.GetInt(NDAccount.PREF_SETTING_PUSH, 1));
    }

    [Fact]
    public void WebPopupsOpenTheirPagesAndTheRecordPopupHasNoFaceCam()
    {
        new GameSession();
        Menu(12);
        Tap("NDArtistWebPopup btnMenuTouch 2");
        var buttons = View<NDArtistWebPopup>()._viewButton.transform;
        // Button 2 opens the official site, whose button is then disabled while the others stay
        // pressable.
        Assert.False(buttons.Find("btnOfficial").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.True(buttons.Find("btnTwitter").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Equal("http://artist-site.example/", View<UniWebView>("NDArtistWebPopup").url);   // the official site
        Tap("NDArtistWebPopup RemoveView");
        Tap("NDTopMenuView btnMenuTouch 14");
        Tap("NDInfoPopup btnMenuTouch 4");
        Assert.Equal("http://web.game-server.example/license", View<UniWebView>("NDFullWebPopup").url);
        Tap("NDFullWebPopup RemoveView");
        Tap("NDInfoPopup RemoveView");
        Tap("NDTopMenuView RemoveView");

        Tap("NDMainView btnRecordTouch");
        Tap("NDRecordPopup OnClickBtn 2");   // Everyplay is not supported here: the face cam never starts
        Assert.Equal("セルフィーOFF", View<NDRecordPopup>()._txtCam.text);
        Tap("NDRecordPopup OnClickBtn 0");
        Assert.Null(View<NDRecordPopup>());
    }

    [Fact]
    public void BackKeyAsksBeforeQuitting()
    {
        new GameSession();
        // Escape stands for the device's back key.
        Tap("key Escape");
        Assert.Equal("アプリを終了しますか？", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped false");
        Assert.Null(Dialog());
        // No leaves the app running, and the engine records no quit.
        Assert.False(Engine.QuitRequested);
        Tap("key Escape");
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ConnectViewCoversARequestAndARefusedRequestOffersARetry()
    {
        new GameSession();
        Player.Command("NDMainView btnChallengeTouch");
        // Player.Command runs without a wait, so the connect view is still up, directly under the
        // current canvas.
        Assert.True(View<NDConnectView>().transform.parent == NDUIManager.Instance.CurrentCanvas.transform);
        Engine.Run(2f);
        Assert.Null(View<NDConnectView>());

        int answers = 0;
        // The callback only counts answers; the request has no parameters.
        NDHttpPost.Post("nosuchcommand", null, (status, json) => answers++);   // the server refuses it (404)
        Engine.Run(2f);
        Assert.Equal("通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true", 2f);   // OK retries, and is refused again
        Assert.NotNull(Dialog());
        // A refused request never calls back, not even after the retry.
        Assert.Equal(0, answers);
    }

    [Fact]
    public void LoginAsksForTheGameInfoAgainWhenTheFirstAnswerFailed()
    {
        new GameSession(false);
        // GameSession set the flag to false before the boot; it is set to false again here, after
        // the boot's fetch.
        typeof(NDLogoView).GetField("_gameinfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);   // as after a refused getgameinfo
        Tap("NDLogoView btnStartTouch", 3f);
        Tap("NDAttendancePopup RemoveView");
        Assert.NotNull(View<NDMainTopView>());
        // Two getgameinfo requests: one from the boot and one from the start button, because the
        // flag was false.
        Assert.Equal(2, Server.Requests.Count(r => r.Cmd == "getgameinfo"));
    }

    [Fact]
    public void LoadingSceneLeadsBackToTheMainScene()
    {
        new GameSession();
        // With no screenshot passed, Step advances a single frame.
        NDMainLoadingScene.LoadScene((RenderTexture)null);
        Engine.Step();
        var loading = Object.FindObjectOfType<NDMainLoadingScene>();
        // The loading scene has replaced the main scene's UI manager.
        Assert.Null(Object.FindObjectOfType<NDUIManager>());
        bool black = false;
        // Steps at most ten frames, watching for a black background, and stops early once the
        // loading object is gone.
        for (int i = 0; i < 10 && loading != null; i++, Engine.Step()) black |= loading._imgBg.color.Equals(Color.black);   // no screenshot
        Assert.True(black);
        Engine.Run(1f);
        // The == operator is used because a destroyed Unity object equals null only through
        // Unity's own operator.
        Assert.True(loading == null);
        Assert.NotNull(Object.FindObjectOfType<NDUIManager>());
    }

    [Fact]
    public void MasterDataIsFetchedWhenTheDevicesVersionIsOlder()
    {
        // Deleting the kept costume file means the master data must be fetched again.
        string costumes = dUtils.GetWritablePath(NDInventoryManager.PREFIX_COSTUME + ".json");
        File.Delete(costumes);
        new GameSession();
        // The skill version is kept as 1; a -1 here would mean it was never saved.
        Assert.Equal(1, PlayerPrefs.GetInt(NDInventoryManager.VERSION_SKILL, -1));
        Assert.Equal("Star Top", (string)JObject.Parse(File.ReadAllText(costumes))["data"]["getcostumeinfo"]["list"]["c1001"]["name"]);

        File.Delete(costumes);   // an e-mail login starts the device afresh: fetched again
        Menu(11);
        Tap("NDLoginPopup btnLoginSignTouch 1");
        Tap("_editEmail set_text player@example.com");
        Tap("_editPass set_text secret");
        Tap("NDLoginSignPopup btnOkTouch", 3f);
        Assert.True(File.Exists(costumes));
    }

    [Fact]
    public void PushTokenIsSentWhenItChangesAndErrorReportsGoOutWhenTheAppPauses()
    {
        new GameSession();
        // The flags reach non-public members, since onTokenReceived is not public.
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
        // NDApplication is found by name in the app's assembly.
        System.Type type = typeof(NDUIManager).Assembly.GetType("NDApplication");
        object app = type.GetProperty("Instance").GetValue(null);
        Assert.Null(PlayerPrefs.GetString("pref_notification", null));   // no push service here: the start got no token
        type.GetMethod("onTokenReceived", flags).Invoke(app, new object[] { "token1", null });   // as a push service would answer
        // Sent waits up to five seconds for the push request.
        Assert.Equal("token1", (string)Sent("push")["pushkey"]);
        type.GetMethod("onTokenReceived", flags).Invoke(app, new object[] { "token1", null });   // the same token: not sent again

        dLog.Analyze("bad answer", new System.Exception("bad"));   // as a handler's catch queues it
        Tap("NDSocket OnApplicationPause true");
        // The pause sends the queued report, whose error list holds the message.
        Assert.Contains(Sent("errorreport")["error"], e => (string)e["msg"] == "bad answer");
        Assert.Single(Server.Requests, r => r.Cmd == "push");   // the repeated token would have come before the report
    }
}
