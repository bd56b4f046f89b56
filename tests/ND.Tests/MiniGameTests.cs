using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

// The dance and song mini games and their tutorials: a challenge stage's deck start button (startminigame), the mini-game
// loading scene, the game itself, its result (endminigame) and the way back to the main scene.
[Collection("Engine")]
public class MiniGameTests
{
    // a returning user on the main view picks challenge stadium 2's stage (1: song lesson, 2: dance lesson), or as u12
    // (dance@example.com) its story stage, a dance lesson; a friend, a song (the first: 10 s; the third: the minute-long
    // lesson song) and the first unit's deck, as the stage, friend and song cells do, then taps the deck's start button
    static NDMiniLoadingScene Start(int stage, bool tutorial = false, int songAt = 0, NDSong song = null, bool story = false)
    {
        new GameSession();
        NDGameManager gm = NDGameManager.Instance;
        if (story) { NDAccountManager.Instance.MainUser.UserId = "u12"; gm.StartGame((s, j) => { }); }   // startgame: its story stage
        else gm.StartChallenge((s, j) => { });
        Engine.Run(1f);
        if (!story) gm.SetChallengeStage(gm.ChallengeStadiums.Find(x => x.StadiumId == 2).Stages.Find(x => x.StageId == stage));
        gm.GetFriend(1, stage, (s, j, friends) => gm.SelectFriend = friends[0]);
        gm.GetAlbum((s, j, albums) => { gm.SelectAlbum = albums[0]; gm.SelectSong = song ?? albums[0].ArrSong[songAt]; });
        Engine.Run(1f);
        NDUIManager.Instance.FindView<NDStoryDeckView>("NDStoryDeckView").AddView(NDUIManager.Instance.UI_Content);
        gm.SelectUnit = NDInventoryManager.Instance.GetMyUnit()[0];
        var (mini, dance) = (gm.GameMiniSong, gm.GameMiniDance);
        Player.Command("NDStoryDeckView btnGameTouch");
        Engine.Step();
        var loading = Object.FindObjectOfType<NDMiniLoadingScene>();
        for (int i = 0; i < 600 && gm.GameMiniSong == mini && gm.GameMiniDance == dance; i++) Engine.Step();   // startminigame's answer
        if (tutorial) (gm.GameType == NDGame.Type.PROMOTION ? (NDGame)gm.GameMiniSong : gm.GameMiniDance).IsTutorial = true;   // a user who hasn't played this lesson yet
        return loading;
    }

    // runs until the song game's clock reaches the note, then taps the way it asks (a trap the other way)
    static void Hit(NDGameSongBehaviour song, NDGameSongBehaviour.SongNote note, bool right = true)
    {
        for (int i = 0; i < 3000 && song.RemainTime < note.StartTime - 0.01f; i++) Engine.Step();
        bool up = (note.Position == 1) == (note.ItemValue < 5);
        Player.Command("NDMiniSongScene Touch " + (up == right ? 1 : 2));
    }

    static NDGameSongBehaviour Song()
    {
        Start(1);
        Engine.Run(6f);
        return Object.FindObjectOfType<NDGameSongBehaviour>();
    }

    [Fact]
    public void LoadingAfterStartminigameOpensTheSongLessonWithTheUsersAndFriendsDolls()
    {
        NDMiniLoadingScene loading = Start(1);
        NDDoll user = loading.User, friend = loading.Friend;
        Engine.Run(3f);

        Assert.Equal(NDGame.Type.PROMOTION, NDGameManager.Instance.GameType);
        var song = Object.FindObjectOfType<NDGameSongBehaviour>();
        Assert.Same(user, song.User);
        Assert.Same(friend, song.Friend);
        Assert.True(loading == null);
        Assert.Equal(100f, song.LifeMax);
        Assert.Equal(600f, song.NoteSpeed);
    }

    [Fact]
    public void LoadingASongWhoseDownloadFailsShowsAnErrorDialogWhoseOkGoesBackToMain()
    {
        var missing = new NDSong();
        missing.Init(JObject.Parse("{'songid': 's9', 'name': 'Gone', 'cover': 'img.png', 'purchased': true, 'cash': 0, 'sort': 9, 'difficulty': 1, 'asset': {'file': 'song/s9', 'ver': 1}, 'mp3': 's9.wav', 'note': 's9.bytes'}"));
        NDMiniLoadingScene loading = Start(1, song: missing);
        Engine.Run(3f);
        var dialog = View<NDDefaultDialog>("NDDefaultDialog(Clone)");
        Assert.Equal("MainCanvas", dialog.transform.parent.name);
        Assert.Equal("通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。", dialog.Descript.text);
        Player.Command("NDDefaultDialog(Clone) ButtonTapped true");
        Engine.Run(3f);
        Assert.True(loading == null);
        Assert.Null(Object.FindObjectOfType<NDGameSongBehaviour>());
        Assert.NotNull(Object.FindObjectOfType<NDMainView>());
    }

    [Fact]
    public void SongLessonJudgesTapsScoresItemsAndSendsTheResultThenGoesBackToMain()
    {
        NDGameSongBehaviour song = Song();
        Assert.True(song.RemainTime >= 0f);
        var note = song.GameNotes.First(n => n.JudgeValue == 0 && n.StartTime > song.RemainTime + 0.2f);
        Hit(song, note);

        Assert.Equal(1, note.JudgeValue);
        Assert.Equal("PERFECT", song.Judge.text);
        Assert.Equal(1, song.Combo);
        Assert.Equal(100f, song.Score);
        Assert.Equal(10f, song.FeverCount);

        Engine.Run(10f);   // the song ends: the result viewer waits for endminigame's answer, then counts it up
        Assert.True(song.Viewing.EndingSuccessView.activeSelf);
        Engine.Run(8f);
        Assert.Equal("150", song.Viewing.NewFans.text);
        Player.Command("Viewing Skip");
        Engine.Run(3f);
        Assert.True(song == null);
        Assert.NotNull(Object.FindObjectOfType<NDMainView>() ?? (Object)Object.FindObjectOfType<NDStoryView>());
    }

    [Fact]
    public void SongLessonFeverStartsWhenTheGaugeIsFullEveryFeverNoteToTheLastScoresPerfectAndIsSentWhileNormalNotesPassUnjudged()
    {
        NDGameSongBehaviour song = Song();
        song.FeverCount = song.FeverMaxCount;
        Engine.Step();
        Assert.True(song.IsFever);
        float start = song.RemainTime, life = song.Life, score = song.Score;
        var fever = song.GameNotes.Where(n => n.Type == 2).ToList();
        Assert.Equal(6, fever.Count);
        fever.ForEach(n => Hit(song, n));
        Assert.Equal(score + 600f, song.Score);   // the last one too, before the fever ends
        Assert.True(song.IsFever);
        Assert.Contains(song.GameNotes, n => n.Type == 1 && n.StartTime > start && n.StartTime + 0.3f < song.RemainTime);   // normal notes passed in the fever
        Assert.Equal(life, song.Life);   // and were no miss
        Assert.Equal(0, song.Combo);
        Engine.Run(1f);
        Assert.False(song.IsFever);
        Assert.Equal(0f, song.FeverCount);
        Assert.DoesNotContain(song.GameNotes, n => n.Type == 2);
        Engine.Run(12f);   // the song ends: endminigame counts the judges by combo multiplier ("-1": the fever's hits)
        Assert.Equal(6, Sent("endminigame")["result"]["normal"]["-1"]["PERFECT"].Value<int>());
    }

    [Fact]
    public void SongLessonMissesCostLifeTrapsWantTheOtherWayAndItemsCount()
    {
        NDGameSongBehaviour song = Song();
        song.GameNotes.ForEach(n => n.ItemValue = 0);
        var notes = song.GameNotes.Where(n => n.StartTime > song.RemainTime + 0.2f).Take(3).ToList();
        notes[0].ItemValue = 5;   // a trap above the line: tap down
        notes[1].ItemValue = 2;   // a coin
        Hit(song, notes[0]);
        Assert.Equal("PERFECT", song.Judge.text);
        Hit(song, notes[1]);
        Engine.Step();
        Assert.Equal("1", song.Topbar.TxtCoin.text);
        float life = song.Life;
        Hit(song, notes[2], right: false);
        Assert.Equal("MISS", song.Judge.text);
        Assert.Equal(0, song.Combo);
        Assert.Equal(life - 10f, song.Life);

        Player.Command("NDMiniSongScene Touch 1");   // no note near: nothing is judged
        Assert.Equal(life - 10f, song.Life);
    }

    [Fact]
    public void SongLessonPausesAndItsExitEndsTheGameAsFailed()
    {
        NDGameSongBehaviour song = Song();
        Player.Command("NDMiniSongScene Pause");
        Assert.True(song.Menu.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Player.Command("Menu Resume");
        Assert.Equal(1f, Time.timeScale);
        Player.Command("NDMiniSongScene Pause");
        NDAccountManager.Instance.MainUser.UserId = "u13";   // a user whose endminigame the server refuses
        Player.Command("Menu Exit");
        Engine.Run(3f);
        Assert.True(song.Viewing.EndingFailView.activeSelf);
        Assert.Equal(-1f, song.RemainTime);
        Player.Command("NDDefaultDialog(Clone) ButtonTapped true");
        Engine.Run(3f);
        Assert.True(song == null);   // back to the main view, not stuck on the ending screen
    }

    [Fact]
    public void SongLessonEndsFailedWhenLifeRunsOut()
    {
        NDGameSongBehaviour song = Song();
        song.Life = 5f;
        Engine.Run(3f);   // the next note passes untouched: MISS costs 10
        Assert.True(song.Viewing.EndingFailView.activeSelf);
    }

    static void Next(string text)
    {
        Assert.Equal(text, Object.FindObjectOfType<NDGameSongTutorial>().Descript.text);
        Player.Command("TutorialComp Touch");
        Engine.Step();
    }

    [Fact]
    public void SongTutorialTeachesNotesTrapsJudgesFeverAndItemsThenStartsTheLesson()
    {
        Start(1, tutorial: true);
        Engine.Run(3f);
        var song = Object.FindObjectOfType<NDGameSongBehaviour>();
        Assert.True(song.Tutorial);
        Assert.Equal(16, song.GameNotes.Count);
        Next("ノートがラインの上にあれば上を、\n下にあれば下をタップだ。");
        for (int i = 0; i < 4; i++) Hit(song, song.GameNotes[i]);
        Assert.Equal(4, song.Combo);
        Engine.Run(2f);
        Next("障害物が出たら\n反対方向をタップして避けてね。");
        Hit(song, song.GameNotes[4]);
        Hit(song, song.GameNotes[5]);
        Assert.Equal(6, song.Combo);
        Engine.Run(3f);
        Next("間違ったらHPが減るぞ〜");
        Next("判定には\n\nPERFECT\nGREAT\nGOOD\nMISS\n\nの4種類がある。");
        Next("GREAT以上の判定じゃないと\nコンボを繋げられないから\n注意するんだ！");
        Hit(song, song.GameNotes[6]);
        Hit(song, song.GameNotes[7]);   // the gauge is full: the tutorial stops the notes
        Engine.Step();
        Assert.Equal(-1f, song.RemainTime);
        Next("ゲージが満タンになると\nフィーバータイムが始まるぞ!");
        Next("ノートが出る方向に合わせ\nタップを維持するんだ！\n全部スコア獲得に繋がるから\n頑張ってタップしたまえ！");
        Assert.True(song.IsFever);
        Assert.Equal(20, song.GameNotes.Count(n => n.Type == 2));
        Engine.Run(6f);
        Next("よくやった。次は特殊ノートに\nついて説明してやる。");
        Next("特殊ノートには、プレイに役立つ\n様々な特殊機能があるぞ。");
        Next("ギフトとコイン、そして回復の\n3種類のノートがあるんだ。");
        song.Life = 98f;   // a tutorial's misses cost nothing: a fall as a lesson's would leave
        foreach (var note in song.GameNotes.Skip(10).Where(n => n.StartTime > song.RemainTime + 0.1f).ToList()) Hit(song, note);
        Assert.Equal(100f, song.Life);   // the heal note tops up to the scene's full gauge, no further
        Engine.Run(9f);
        Next("それじゃ、最初から\nおさらいの練習をしてみようか？");

        Assert.False(song.Tutorial);
        Assert.False(song.TutorialComp.gameObject.activeSelf);
        Engine.Run(4f);   // the lesson itself: its own notes, from the start
        Assert.True(song.RemainTime > 0f && song.RemainTime < 2f);
        Assert.Equal(0f, song.Score);
        Assert.DoesNotContain(song.GameNotes, n => n.StartTime == 26f);
    }

    // runs until the user's turn reaches the note the NPC danced, then taps its button
    static void Tap(NDGameDanceBehaviour dance, NDGameDanceBehaviour.DanceNote note)
    {
        for (int i = 0; i < 3000 && dance.DeltaTime < note.NoteStart - 0.01f; i++) Engine.Step();
        Player.Command("NDMiniDanceScene Judge " + note.Position);
    }

    // a short note whose button no other note of the wave uses
    static NDGameDanceBehaviour.DanceNote First(NDGameDanceBehaviour dance) =>
        dance.GameNotes.First(n => n.Type == 1 && dance.GameNotes.Count(m => m.Position == n.Position) == 1);

    // the first wave, once the NPC's turn began, is one short step on button 3 half a second in (the waves are random)
    static NDGameDanceBehaviour OneStepWave()
    {
        Engine.Run(3f);
        var dance = Object.FindObjectOfType<NDGameDanceBehaviour>();
        for (int i = 0; i < 3000 && dance.TextBoard.text != "SION'S TURN!"; i++) Engine.Step();
        dance.GameNotes = new List<NDGameDanceBehaviour.DanceNote> { new NDGameDanceBehaviour.DanceNote { Type = 1, Position = 3, NoteStart = 0.5f, NoteEnd = 0.5f, UseItem = 1 } };
        return dance;
    }

    static NDGameDanceBehaviour UsersTurn(NDGameDanceBehaviour dance)
    {
        for (int i = 0; i < 3000 && !(dance.TextBoard.text == "YOUR TURN!" && dance.DeltaTime >= 0f); i++) Engine.Step();
        return dance;
    }

    [Fact]
    public void DanceStageOpensTheDanceLessonNpcDancesTheStepsTheUserRepeatsThemFeverFollowsAndTheResultIsSentWithItsHits()
    {
        NDDoll user = Start(2).User;
        Engine.Run(5f);
        var dance = Object.FindObjectOfType<NDGameDanceBehaviour>();
        Assert.Equal(NDGame.Type.TRAINING, NDGameManager.Instance.GameType);
        Assert.Same(user, dance.UserDoll);   // the loading scene's doll
        Assert.Same(user.gameObject, dance.GetComponent<NDGameDanceFeverDirection>().UserDoll);
        Assert.Equal("80", dance.Viewing.BestFans_Opening.text);
        Assert.Equal("SION'S TURN!", dance.TextBoard.text);
        Assert.Equal(0, dance.CurrentWave);
        Assert.InRange(dance.GameNotes.Count, 3, 5);

        Start(2, songAt: 2);
        dance = OneStepWave();
        dance.GameNotes.AddRange(new[] { 4, 5 }.Select(p => new NDGameDanceBehaviour.DanceNote { Type = 1, Position = p, NoteStart = p - 2.5f, NoteEnd = p - 2.5f, UseItem = 1 }));
        UsersTurn(dance);
        foreach (var note in dance.GameNotes.ToList()) Tap(dance, note);
        Assert.All(dance.GameNotes, n => Assert.Equal(3, n.IsJudge));
        Assert.Equal(3, dance.Combo);
        Assert.True(dance.Score >= 300f);
        Assert.Equal(dance.FeverMaxCount, dance.FeverCount);   // three steps fill the gauge: the fever comes at the turn's end

        for (int i = 0; i < 3000 && !dance.IsFever; i++) Engine.Step();
        int hits = 0;
        for (int i = 0; i < 3000 && dance.IsFever; i++, Engine.Step())
            foreach (var note in dance.GameNotes.Where(n => n.IsJudge == -1).ToList())   // a bonus lit on its button: tap it
            {
                Player.Command("NDMiniDanceScene Judge " + note.Position);
                hits += note.IsJudge == 3 ? 1 : 0;
            }
        Assert.True(hits > 0);

        dance.MistakeMissValue = 0f;   // the later waves pass untouched
        Engine.Run(60f);   // the lesson song (a minute) ends: result viewer, endminigame
        Assert.True(dance.CurrentWave >= 2);
        Assert.True(dance.Viewing.EndingSuccessView.activeSelf);
        Assert.Equal("150", dance.Viewing.NewFans.text);
        Assert.Equal(hits, Sent("endminigame")["result"]["normal"]["-1"]["PERFECT"].Value<int>());   // the fever's hits
        Player.Command("Viewing Skip");
        Engine.Run(3f);
        Assert.True(dance == null);
    }

    [Fact]
    public void DanceLessonWrongButtonJudgesNothingAndTheStepItMissesCostsLife()
    {
        Start(2);
        var dance = UsersTurn(OneStepWave());
        var note = dance.GameNotes[0];
        float life = dance.Life;
        for (int i = 0; i < 3000 && dance.DeltaTime < note.NoteStart - 0.01f; i++) Engine.Step();
        Assert.True(dance.JudgeButton[0].gameObject.activeSelf);
        Player.Command("NDMiniDanceScene Judge 0");   // button 0 on button 3's beat
        Engine.Step();
        Assert.Equal(0, note.IsJudge);
        Assert.Equal(life, dance.Life);
        for (int i = 0; i < 3000 && dance.DeltaTime < note.NoteStart + 0.6f; i++) Engine.Step();   // its time passes: MISS
        Assert.Equal(5, note.IsJudge);
        Assert.Equal(0, dance.Combo);
        Assert.True(dance.Life < life);
    }

    [Fact]
    public void DanceLessonPauseMenuExitEndsTheGameAsFailed()
    {
        Start(2);
        Engine.Run(3f);
        var dance = UsersTurn(Object.FindObjectOfType<NDGameDanceBehaviour>());
        Player.Command("NDMiniDanceScene Pause");
        Assert.True(dance.Menu.gameObject.activeSelf);
        NDAccountManager.Instance.MainUser.UserId = "u13";   // a user whose endminigame the server refuses
        Player.Command("Menu Exit");
        Engine.Run(3f);
        Assert.True(dance.Viewing.EndingFailView.activeSelf);
        Assert.Equal("Not saved", Object.FindObjectOfType<NDDefaultDialog>().Descript.text);
        Player.Command("NDDefaultDialog(Clone) ButtonTapped true");
        Engine.Run(3f);
        Assert.True(dance == null);   // back to the main view, not stuck on the ending screen
        Assert.NotNull(Object.FindObjectOfType<NDMainView>());
    }

    [Fact]
    public void StoryDanceLessonAtNoLifeOffersAContinueForGemsAndEndsWithTooFew()
    {
        Start(2, story: true);
        Engine.Run(5f);
        var dance = Object.FindObjectOfType<NDGameDanceBehaviour>();
        dance.Life = 0f;
        Engine.Step();
        Assert.Equal("100", dance.ContinueView.TxtCurrentGem.text);   // the continue screen: the gems held
        Player.Command("ContinueView Continue");
        Assert.Equal(dance.LifeMax, dance.Life);
        Assert.Equal(50, NDAccountManager.Instance.MainUser.Cash);

        NDAccountManager.Instance.MainUser.Cash = 10;   // under the 50 a continue costs: the lesson ends
        dance.Life = 0f;
        Engine.Run(8f);
        Assert.False(dance.ContinueView.gameObject.activeSelf);
        Assert.True(dance.Viewing.EndingFailView.activeSelf);
        Assert.Equal(1, Sent("endminigame")["result"]["continue"].Value<int>());
        Assert.Equal("0", dance.Viewing.NewFans_Fail.text);   // a failed lesson wins no fans
    }

    [Fact]
    public void DanceTutorialShowsTheStepsThenLetsTheUserRepeatThem()
    {
        Start(2, tutorial: true);
        Engine.Run(3f);
        var dance = Object.FindObjectOfType<NDGameDanceBehaviour>();
        var tuto = dance.TutorialComp;
        Assert.True(dance.Tutorial);
        Assert.Equal("ダンスレッスンでは、\n私が先に踊るからそれを良く見て\n真似ればいいさ。簡単だろう？", tuto.Descript.text);
        Player.Command("TutorialComp Touch");
        Engine.Step();
        Assert.Equal("ダンスレッスンでは\nボタンに表記された数字を\nよく覚えるのが一番重要だぞ。", tuto.Descript.text);
        Engine.Run(7.5f);   // the NPC dances the tutorial's steps
        foreach (string text in new[] { "数字を思い出しながら", "ノートには2種類", "中でも特殊ノート", "種類は全部で3種" })
        {
            Player.Command("TutorialComp Touch");
            Engine.Step();
            Assert.StartsWith(text, tuto.Descript.text);
        }
        Player.Command("TutorialComp Touch");   // now the user's turn: let pass untouched, it is told off and dances again
        Engine.Run(7.5f);
        Assert.Equal("違う！そうじゃない！\n気を引き締めてもう一度だ！", tuto.Descript.text);
        Player.Command("TutorialComp Touch");
        Engine.Step();
        var note = First(dance);
        Tap(dance, note);
        Assert.True(dance.Score > 0f);
        Engine.Run(7.5f);
        Assert.Equal("ショートノートは1度タップすれば\nOKだけどロングノートは違う。", tuto.Descript.text);
    }
}
