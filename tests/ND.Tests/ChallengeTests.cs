/*
 * Tests challenge mode through the command strings a player's taps produce. Player.Command names
 * an object and a method, and Engine.Run then advances the engine so the screen that call opens is
 * built before it is checked. OpenChallenge and OpenHall start a new GameSession and walk either
 * to the stadium list or into the Hall, the third stadium. From there the tests read the cells'
 * labels and flags. The last test skips the UI and parses a stadium answer directly, to check how
 * stage order, tickets, clear counts and events are derived.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

// Challenge mode joined from the main view as the player joins it: the stadium list, a stadium's stages, starting a stage.
[Collection("Engine")]
public class ChallengeTests
{
    /// <summary>
    /// Collects the cells under the table's Content in hierarchy order, which is the order the rows
    /// are shown.
    /// </summary>
    static NDChallengeCell[] Cells(dTableView tbl) => tbl.Content.GetComponentsInChildren<NDChallengeCell>();

    /// <summary>
    /// Gives null when no default dialog is open, through the null-conditional call, instead of
    /// throwing.
    /// </summary>
    static string Dialog() => GameObject.Find("NDDefaultDialog(Clone)")?.GetComponent<NDDefaultDialog>().Descript.text;

    static NDChallengeView OpenChallenge()
    {
        new GameSession();
        Player.Command("NDMainView btnChallengeTouch");
        Engine.Run(2f);
        return View<NDChallengeView>();
    }

    static NDStageView OpenHall()
    {
        OpenChallenge();
        // Row names count from 1, so item at (3) is cells[2], the Hall.
        Player.Command("Content item at (3) OnClick");
        Engine.Run(2f);
        return View<NDStageView>();
    }

    [Fact]
    public void ChallengeListsTheUnlockedStadiumsAndTheNextLockedOne()
    {
        NDChallengeView view = OpenChallenge();

        NDChallengeCell[] cells = Cells(view._tblView);
        // The two unlocked stadiums are listed after Dome, the next locked one, which comes first.
        Assert.Equal(new[] { "Dome", "Arena", "Hall" }, cells.Select(c => c._txtStadiumTitle.text));
        Assert.Equal("5", view._txtTicket.text);
        Assert.True(cells[0]._objStadiumEnable.activeSelf);                     // locked
        Assert.Equal("", cells[0]._txtStadiumClear.text);
        Assert.True(cells[1]._objStadiumTagNew.activeSelf);                     // new
        Assert.Equal("ドロップ率2倍", cells[1]._txtStadiumTag.text);
        // Clear counts render as cleared over total. The Hall's 1 of 3 also sets the progress fill
        // to 1/3.
        Assert.Equal("0<#FFCC29>/2</color>", cells[1]._txtStadiumClear.text);
        Assert.False(cells[2]._objStadiumTagNew.activeSelf);                    // playing, one stage of three cleared
        Assert.Equal("コイン2倍", cells[2]._txtStadiumTag.text);
        Assert.Equal("1<#FFCC29>/3</color>", cells[2]._txtStadiumClear.text);
        Assert.Equal(1f / 3f, cells[2]._prsClear.fillAmount);
    }

    [Fact]
    public void StadiumShowsItsStagesAndAStageGoesOnToTheFriendChoice()
    {
        NDStageView view = OpenHall();

        NDChallengeCell[] cells = Cells(view._tblView);
        // Stages run highest first, so in this view item at (3) is Stage 1 and item at (1) is
        // Stage 3.
        Assert.Equal(new[] { "Stage 3", "Stage 2", "Stage 1" }, cells.Select(c => c._txtStageTitle.text));
        // Stage 2's 9 tickets exceed the 5 the user holds, which the refusal test relies on.
        Assert.Equal(new[] { "1", "9", "1" }, cells.Select(c => c._txtStageTicket.text));
        Assert.True(cells[0]._objStageEnable.activeSelf);
        Assert.Equal("コイン 率2倍", cells[1]._txtStageTag.text);
        // Stage 1 has its normal clear but not its S grade clear.
        Assert.True(cells[2]._objNClear.activeSelf);
        Assert.False(cells[2]._objSClear.activeSelf);
        Assert.Equal("c2001", ((NDCostume)cells[2].Stage.DropCostumes.Single()).CostumeId);
        // OnClickInfo on Stage 1 opens the drop popup, which lists the single drop costume, c2001.
        Player.Command("NDStageView/_tblView/Content/Content item at (3) OnClickInfo");   // the stage's drops
        Engine.Run(2f);
        Assert.Single(View<NDStorySelectDropPopup>()._tblView.Content.GetComponentsInChildren<NDItemCell>());
        Player.Command("NDStorySelectDropPopup RemoveView");
        Engine.Run(1f);

        Player.Command("NDStageView/_tblView/Content/Content item at (3) OnClick");
        Engine.Run(2f);
        // Starting Stage 1 marks the game as a challenge game and opens the story screen at the
        // friend choice, whose rows are named in lower case.
        Assert.True(NDGameManager.Instance.IsChallengeGame);
        Assert.Equal(1, NDGameManager.Instance.SelectChallengeStage.StadiumId);
        Assert.Equal("スタジアム 1-1", View<NDStoryView>()._txtTitleSub.text);
        Assert.NotNull(GameObject.Find("content item at (1)"));
    }

    [Fact]
    public void LockedStadiumsAndStagesAndTooFewTicketsAreRefusedWithAReason()
    {
        OpenChallenge();
        Player.Command("Content item at (1) OnClick");   // Dome, locked
        Engine.Run(1f);
        Assert.StartsWith("ストーリーで該当スタジアムを", Dialog());
        Player.Command("NDDefaultDialog(Clone) ButtonTapped true");
        Engine.Run(1f);

        Player.Command("Content item at (3) OnClick");
        Engine.Run(2f);
        Player.Command("NDStageView/_tblView/Content/Content item at (1) OnClick");   // Stage 3, locked
        Engine.Run(1f);
        Assert.Equal("前のステージをクリアする事でプレイ可能です。", Dialog());
        Player.Command("NDDefaultDialog(Clone) ButtonTapped true");
        Engine.Run(1f);
        Player.Command("NDStageView/_tblView/Content/Content item at (2) OnClick");   // Stage 2 costs 9 tickets, the user has 5
        Engine.Run(1f);
        Assert.StartsWith("チケットが不足しています。", Dialog());
        Player.Command("NDDefaultDialog(Clone) ButtonTapped true");
        Engine.Run(1f);
        // After every refusal the stage list is still on top and no story screen has opened.
        Assert.NotNull(View<NDStageView>());
        Assert.Null(View<NDStoryView>());
    }

    [Fact]
    public void StageRulesFromTheAnswer()
    {
        // Both stages are CONCERT stages, so the shared game manager gets a CONCERT banner entry
        // before the parse.
        NDGameManager.Instance.DicBanner[NDGame.Type.CONCERT] = "img.png";
        var stadium = new NDChallengeStadium();
        stadium.SetValue(JObject.Parse(@"{ 'stadiumNum': 7, 'status': 'PLAYING', 'name': 'Park', 'unlock': true, 'img': 'park.png', 'stageList': {
            '1': { 'gameType': 'CONCERT', 'event': 'FREEPLAY', 'ticket': 3, 'status': 'CLEAR', 'name': 'a', 'desc': '', 'unlock': true,
                   'clearLog': { 'stage': { 'normal': true, 'S_grade': true } } },
            '2': { 'gameType': 'CONCERT', 'event': 'EXP2X', 'ticket': 2, 'status': 'CLEAR', 'name': 'b', 'desc': '', 'unlock': false,
                   'clearLog': { 'stage': { 'normal': false, 'S_grade': false } } } } }"));

        // Stage keys '1' and '2' come out reversed, in the highest-first order of the stage list.
        Assert.Equal(new[] { 2, 1 }, stadium.Stages.Select(s => s.StageId));   // highest first
        // Stage 1 lists a ticket of 3, but its FREEPLAY event makes the parsed cost 0. Stage 2
        // keeps its 2.
        Assert.Equal(0, stadium.Stages[1].Ticket);                               // free play costs no ticket
        Assert.Equal(2, stadium.Stages[0].Ticket);
        // Both stages have status CLEAR, but stage 2 is locked, so only stage 1 counts, giving 1.
        Assert.Equal(1, stadium.AchieveCnt);                                     // a locked stage's clear does not count
        // Unlike Stages, events come out in stage-number order, stage 1 first.
        Assert.Equal(new[] { NDStage.EVENT.FREEPLAY, NDStage.EVENT.EXP2X }, stadium.Events);
        // stadiumNum 7 is copied into each stage as its StadiumId.
        Assert.Equal(7, stadium.Stages[0].StadiumId);
    }
}
