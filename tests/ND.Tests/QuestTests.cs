/*
 * Drives the main view's quest, achievement, attendance, gift and coupon popups through
 * Player.Command text commands, advancing time with Engine.Run, then reads the texts and flags the
 * UI ends up with. Each test builds a new GameSession before its first command. Menu opens the top
 * menu and taps an entry by index, Cells gathers a table view's cells, and Rewards waits for the
 * reward popup's rows to animate before reading their amounts. Sent returns the body the game sent
 * under a given command name.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

// Daily quests, achievements, attendance, the gift box and the coupon, joined from the main view and its menu as the player joins them.
[Collection("Engine")]
public class QuestTests
{
    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so a hidden row is not counted,
    /// and cells come back in hierarchy order.
    /// </summary>
    static T[] Cells<T>(dTableView tbl) where T : Component => tbl.Content.GetComponentsInChildren<T>();

    /// <summary>
    /// Null when no default dialog is open, which lets a test tell that no dialog was shown.
    /// </summary>
    static string Dialog() => GameObject.Find("NDDefaultDialog(Clone)")?.GetComponent<NDDefaultDialog>().Descript.text;

    /// <summary>
    /// The waits let the menu appear before an entry is tapped and let the popup load afterwards;
    /// the tests use 2 for attendance, 3 for gifts, 5 for achievements and 15 for the coupon.
    /// </summary>
    static void Menu(int index)
    {
        Player.Command("NDMainTopView btnMenuTouch");
        Engine.Run(1f);
        Player.Command("NDTopMenuView btnMenuTouch " + index);
        Engine.Run(2f);
    }

    // the rewards the reward popup shows, once each row's animation has played
    static string[] Rewards()
    {
        NDGiftAniPopup ani = View<NDGiftAniPopup>();
        // The close button stays disabled while the rows animate, so checking it before and after
        // two seconds shows that the animation gates closing.
        Assert.False(ani._btnClose.interactable);
        Engine.Run(2f);
        Assert.True(ani._btnClose.interactable);
        return Cells<NDGiftAniCell>(ani._tblView).Select(c => c._viewItem.GetComponentInChildren<NDCostCell>()._txtCost.text).ToArray();
    }

    [Fact]
    public void DailyQuestRewardIsReceivedOnce()
    {
        new GameSession();
        Player.Command("NDMainView btnQuestTouch");
        Engine.Run(2f);
        NDQuestCell[] cells = Cells<NDQuestCell>(View<NDQuestPopup>()._tblView);
        Assert.Equal(new[] { "COMPLETE", "受け取る", "進行中" }, cells.Select(c => c._txtStatus.text));
        Assert.Equal(new[] { "GOLD", "ジェム", "フレンドポイント" }, cells.Select(c => c._txtName.text));
        Assert.Equal("2 / 5", cells[2]._txtProgress.text);
        // At 2 of 5 the quest is unfinished, so its receive button is disabled.
        Assert.False(cells[2]._btnOk.interactable);

        // Item numbering is 1-based here: (2) is cells[1], the row marked 受け取る.
        Player.Command("Content item at (2) btnOkTouch");
        Engine.Run(0.5f);
        Assert.Equal("MISSION SUCCESS\n", Dialog());
        Assert.Equal(new[] { "5" }, Rewards());
        // After receiving, the row turns COMPLETE and its button is hidden, so the same reward
        // can't be taken twice.
        Assert.Equal("COMPLETE", cells[1]._txtStatus.text);
        Assert.False(cells[1]._btnOk.gameObject.activeSelf);
    }

    [Fact]
    public void AchievementRewardRemovesItsRowAndGameCenterNeedsASignIn()
    {
        new GameSession();
        Menu(5);
        NDAchievementPopup popup = View<NDAchievementPopup>();
        NDAchievementCell[] cells = Cells<NDAchievementCell>(popup._tblView);
        Assert.Equal(new[] { "進行中", "クリア！" }, cells.Select(c => c._txtStatus.text));
        Assert.Equal("チケット", cells[1]._txtName.text);

        Player.Command("Content item at (2) btnOkTouch");
        Engine.Run(0.5f);
        Assert.Equal(new[] { "3" }, Rewards());
        // Closing the reward popup refreshes the list, and the cleared achievement's row is gone.
        Player.Command("NDGiftAniPopup RemoveView");
        Engine.Run(1f);
        Assert.Equal(new[] { "Play a song" }, Cells<NDAchievementCell>(popup._tblView).Select(c => c._txtDesc.text));

        Player.Command("NDAchievementPopup btnGameCenterTouch");   // the user is not signed in to the game services
        Engine.Run(1f);
        Assert.Equal(0, PlayerPrefs.GetInt("pref_gameservice_login"));

        // The achievement popup's menu button leads back to the three-row quest popup.
        Player.Command("NDAchievementPopup btnMenuTouch");
        Engine.Run(2f);
        Assert.Null(View<NDAchievementPopup>());
        Assert.Equal(3, Cells<NDQuestCell>(View<NDQuestPopup>()._tblView).Length);
    }

    [Fact]
    public void AttendanceMarksTheDaysAttended()
    {
        // This session starts at the logo view instead, so the login flow runs and opens
        // attendance by itself.
        new GameSession(false);
        Player.Command("NDLogoView btnStartTouch");   // the login's attendance opens by itself, today's mark pops in
        Engine.Run(2.5f);
        NDAttendancePopup popup = View<NDAttendancePopup>();
        Assert.Equal("4月 1日", popup._txtTime.text);
        Assert.Equal(new[] { true, false, false }, popup._viewAttendance.Take(3).Select(d => d.transform.Find("imgGet").gameObject.activeSelf));
        Player.Command("NDAttendancePopup RemoveView");
        Engine.Run(1f);

        Menu(2);
        // Opening it again from the menu shows day two: two days marked, and days three to seven
        // dimmed by imgBlack.
        Assert.Equal("4月 2日", popup._txtTime.text);
        Assert.Equal(new[] { true, true, false, false, false, false, false }, popup._viewAttendance.Select(d => d.transform.Find("imgGet").gameObject.activeSelf));
        Assert.Equal(new[] { false, false, true, true, true, true, true }, popup._viewAttendance.Select(d => d.transform.Find("imgBlack").gameObject.activeSelf));
        Assert.Equal(new[] { "100", "10", "50", "200", "1", "300", "30" }, popup._viewAttendance.Select(d => d.GetComponentInChildren<NDCostCell>()._txtCost.text));

        Player.Command("NDAttendancePopup RemoveView");
        Engine.Run(1f);
        // Once the popup closes, the account holds no attendance data and the top menu stays open.
        Assert.Null(NDAccountManager.Instance.Attend);
        Assert.NotNull(View<NDTopMenuView>());
    }

    [Fact]
    public void GiftBoxListsHistoryReceivesOneThenAllThenHasNone()
    {
        new GameSession();
        Menu(3);
        NDGiftPopup popup = View<NDGiftPopup>();
        Assert.Equal(new[] { "Event gift", "Welcome gift" }, Cells<NDGiftCell>(popup._tblView).Select(c => c._txtDesc.text));   // newest first
        Assert.Equal(new[] { "2時 前", "3日 前 " }, Cells<NDGiftCell>(popup._tblView).Select(c => c._txtTime.text));   // before the server's time
        Assert.Equal("1/1", popup._txtPage.text);

        // The menu button switches to the history tab, whose row shows a date and has neither a
        // receive button nor receive-all.
        Player.Command("NDGiftPopup btnMenuTouch");
        Engine.Run(2f);
        NDGiftCell history = Cells<NDGiftCell>(popup._tblView).Single();
        Assert.Equal("2023/11/14", history._txtTime.text);
        Assert.False(history._btnOk.gameObject.activeSelf);
        Assert.False(popup._btnReceiveAll.gameObject.activeSelf);

        Player.Command("NDGiftPopup btnMenuTouch");
        Engine.Run(2f);
        // Item (1) is the newest gift, Event gift, worth 10.
        Player.Command("Content item at (1) btnOkTouch");
        Engine.Run(0.5f);
        Assert.Equal(new[] { "10" }, Rewards());
        Player.Command("NDGiftAniPopup RemoveView");
        Engine.Run(1f);
        Assert.Equal(new[] { "Welcome gift" }, Cells<NDGiftCell>(popup._tblView).Select(c => c._txtDesc.text));   // the rows refilled from the gifts that remain

        Player.Command("NDGiftPopup btnReceiveAllTouch");
        Engine.Run(0.5f);
        Assert.Equal(new[] { "100" }, Rewards());
        Player.Command("NDGiftAniPopup RemoveView");
        Engine.Run(1f);
        Assert.Empty(Cells<NDGiftCell>(popup._tblView));

        // With every gift already received, receive-all shows the NO GIFTS dialog.
        Player.Command("NDGiftPopup btnReceiveAllTouch");
        Engine.Run(1f);
        Assert.Equal("NO GIFTS", Dialog());
    }

    [Fact]
    public void CouponCodeIsSentAsANicknameChangeAndThePopupCloses()
    {
        new GameSession();
        Menu(15);
        Assert.Equal("", View<NDCouponPopup>()._editCoupon.text);
        // Sets the input field's text directly.
        Player.Command("_editCoupon set_text ABC123");
        Player.Command("NDCouponPopup btnOkTouch");
        Engine.Run(2f);
        Assert.Equal("ABC123", (string)Sent("changenick")["nick"]);   // the first commit's coupon popup sends ChangeNick
        Assert.Null(View<NDCouponPopup>());
        Assert.NotNull(View<NDTopMenuView>());
    }
}
