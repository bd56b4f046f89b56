/*
 * Feeds written-out server answers straight to the account manager and the game manager, the same
 * calls the HTTP hooks make, and checks the fields they fill, with no views or taps. The login
 * answer goes through RefreshData and then SetValue on the account manager. Two startgame answers
 * go through SetValue on one game manager, and the second brings story state the first lacked.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The user and the story state that the game builds from the server's answers (the same calls NDHttpPost's hooks make).
[Collection("Engine")]
public class GameDataTests
{
    [Fact]
    public void AccountFromLoginAnswer()
    {
        // Login and init come nested in one answer, as the server returns them together.
        // JObject.Parse accepts the single quotes.
        JObject data = JObject.Parse(@"{
            'login': { 'status': 1, 'userid': 'u100', 'email': 'miku@example.jp' },
            'init': { 'serverTS': 1500000000, 'usertag': '123456789', 'maincostume': '1st', 'tutorialStep': 20,
                'profile': { 'nick': 'ミク', 'comment': 'よろしく', 'level': 7, 'cost': 40 },
                'cash': 120, 'gold': 3000, 'friendPoint': 15, 'ticket': 2, 'totalFan': 900, 'maxInventory': 50, 'cashDeck': 1,
                'exp': { 'current': 30, 'next': 120 }, 'dialog': { 'dailyMission': false, 'achivement': true } } }");
        NDAccountManager.Instance.RefreshData(data);
        // SetValue's true is the only success signal checked; the fields below show what both
        // calls together filled in.
        Assert.True(NDAccountManager.Instance.SetValue(data));

        NDAccount user = NDAccountManager.Instance.MainUser;
        Assert.Equal("u100", user.UserId);
        // The id and e-mail are kept in PlayerPrefs as well, not only on the user object.
        Assert.Equal("u100", PlayerPrefs.GetString(NDAccount.PREF_USERID));
        Assert.Equal("miku@example.jp", PlayerPrefs.GetString(NDAccount.PREF_USEREMAIL));
        Assert.Equal("ミク", user.UserName);
        Assert.Equal("123456789", user.UserTag);
        Assert.Equal(7, user.Level);
        Assert.Equal(120, user.Cash);
        Assert.Equal(3000, user.Gold);
        Assert.Equal(2, user.TicketChallenge);
        Assert.Equal(50, user.MaxInventory);
        Assert.Equal(20, user.TutorialStep);
        // Third is current over next: 30 / 120 = 0.25.
        Assert.Equal(0.25f, user.Exp.Third);
        Assert.Equal(1500000000L, NDAccountManager.Instance.ServerTime);
        // Of the two dialog flags only achivement is true, and ArrDialog's first entry is the
        // message checked here.
        Assert.Equal("クエスト達成！", NDAccountManager.Instance.ArrDialog[0]);
    }

    [Fact]
    public void StoryStateFromStartgameAnswer()
    {
        NDGameManager game = NDGameManager.Instance;
        // The banner map is keyed by game type, so GameBannerUrl below picks the CONCERT entry,
        // c.png.
        Assert.True(game.SetValue(JObject.Parse(@"{ 'startgame': { 'status': 1 },
            'bannerInfo': { 'CONCERT': 'c.png', 'REHEARSAL': 'r.png', 'PROMOTION': 'p.png', 'TRAINING': 't.png', 'DAILYBONUS': 'd.png' },
            'info': { 'gameType': 'CONCERT', 'gameid': 'g1', 'stadium': { 'uid': 3, 'name': 'ドーム', 'desc': '' },
                'step': { 'current': 2, 'total': 5 }, 'fan': { 'current': 400, 'next': 1000 },
                'drops': { 'item': [], 'material': [ 'CASUAL_1' ] } } }")));
        Assert.Equal(NDGame.Type.CONCERT, game.GameType);
        Assert.Equal(NDGame.GameName_CONCERT, game.GameName);
        Assert.Equal("g1", game.GameId);
        Assert.Equal(3, game.Stadium.UID);
        // Step keeps the answer's current and total as First and Second, so 2 and 5.
        Assert.Equal(2, game.Step.First);
        Assert.Equal(5, game.Step.Second);
        Assert.Equal(1000, game.Fan.Second);
        // The material string CASUAL_1 gives an NDMaterial whose Type is CASUAL.
        Assert.Equal(MATERIAL_TYPE.CASUAL, ((NDMaterial)game.ArrDropMaterial[0]).Type);
        Assert.Equal("c.png", game.GameBannerUrl());
        // A CONCERT answer has no act or episode, so no story is set.
        Assert.Null(game.GameStory);

        // The same manager takes an ACT_1 answer; its return value is not checked here.
        game.SetValue(JObject.Parse(@"{ 'startgame': { 'status': 1 }, 'info': { 'gameType': 'ACT_1', 'act': 1, 'episode': '3',
            'npc': { 'sion': { 'DEFAULT': { 'name': 'シオン' } }, 'mio': { 'DEFAULT': { 'name': 'ミオ' } } }, 'npc_intimacy': { 'sion': 20 } } }"));
        Assert.Equal(NDGame.Type.ACT_1, game.GameType);
        Assert.Equal("3", game.GameStory.Episode);
        // Both sion and mio are listed as npc, but only sion has an npc_intimacy value, and the
        // single possible NPC is sion's.
        Assert.Equal("シオン", Assert.Single(game.GameStory.PossibleNPC()).Name);
    }
}
