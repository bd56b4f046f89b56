using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The rhythm game from the deck's start (startmusicgame): loading the chart and song from the CDN, touches judged by
// timing, score, combo and life, pause, the result sent with endmusicgame, continue after a fail.
[Collection("Engine")]
public class RhythmGameTests
{
    /// <summary>
    /// Expression-bodied, so each read goes through the current manager instance rather than a
    /// cached one.
    /// </summary>
    static NDRGameData Game => NDRGameDataManager.Instance.R_GAME_DATA;
    static NDRSoundData Sound => NDRGameDataManager.Instance.R_SOUND_DATA;

    // the stage, friend, song and unit the story screens leave behind, then the deck's start button; runs to the game scene
    // (with no event notes, which the story's drop rates place at random, unless a test's answer handler keeps them)
    static void StartGame(System.Action<NDGameMusic> answered = null, bool newSession = true)
    {
        // Any handler a test passes replaces this one, so its concert keeps the drop rates as they
        // were answered.
        answered ??= music => music.DropRate["item"] = music.DropRate["coin"] = music.DropRate["recovery"] = 0;
        if (newSession) new GameSession();
        NDGameManager gm = NDGameManager.Instance;
        gm.SetValue(JObject.Parse("{'info':{'gameType':'CONCERT','stadium':{'uid':1,'name':'Hall','desc':''},'step':{'current':1,'total':3}}}"));
        // Both callbacks take the first entry; the wait below lets both answers set their
        // selections before the unit is chosen.
        gm.GetFriend(1, 1, (s, j, list) => gm.SelectFriend = list[0]);
        gm.GetAlbum((s, j, list) => { gm.SelectAlbum = list[0]; gm.SelectSong = list[0].ArrSong[0]; });
        Engine.Run(1f);
        // Falls back to unit "1" when the first slot is empty.
        gm.SelectUnit = NDInventoryManager.Instance.GetMyUnit()[0] ?? NDInventoryManager.Instance.GetMyUnit("1");
        NDUIManager.Instance.FindView<NDStoryDeckView>("NDStoryDeckView").btnGameTouch();
        // One frame only, so the handler changes the answered music before the chart loads and its
        // drop rates place any event notes.
        Engine.Step();                                                           // startmusicgame answered
        answered?.Invoke(NDGameManager.Instance.GameMusic);
        Engine.Run(3f);
        // No touch from the story screens carries into the first game frame.
        Input.touches = new Touch[0];
    }

    // frames until the song has played to the given time (chart times less the loader's 0.2 s sync)
    static void PlayTo(float time)
    {
        // The 2000-frame cap keeps a paused or stopped song from hanging the test; the caller's
        // checks then fail instead.
        for (int i = 0; i < 2000 && Sound.CUR_TIME < time; i++) Engine.Step();
    }

    static void Tap(float time)
    {
        PlayTo(time);
        // Down and up in the same frame at x 400, on the lane side; x 1000 is the skill side.
        Player.Command("touch Began 400 200");
        Player.Command("touch Ended 400 200");
    }

    // the stick: a finger on it points the next direction note's way (pixels from the screen's middle, low edge)
    static void Stick(int x, int y)
    {
        // The finger must be down before the joystick's Begin reads it.
        Player.Command("touch Began " + x + " " + y);
        Player.Command("JoyStick Begin");
        Player.Command("touch Ended " + x + " " + y);
    }

    // plays the whole chart: each note on time, the direction notes with the stick pointing their way, the long note held
    internal static void PlayChart()
    {
        Tap(0.99f);
        Tap(1.79f);
        // Each pair points the stick toward the direction note due at that time.
        foreach (var (t, x, y) in new[] { (2.6f, 640, 600), (3.4f, 1100, 202), (4.2f, 640, 0), (5.0f, 100, 202) })
        {
            // The stick is set 0.05 s ahead so it already points the note's way when the tap
            // lands.
            PlayTo(t - 0.05f);
            Stick(x, y);
            Tap(t + 0.03f);                                                      // judged 0.1 s on, with the stick's way
        }
        // The long note is held for one second, from its start to its end.
        PlayTo(5.79f);
        Player.Command("touch Began 400 200");
        PlayTo(6.79f);
        Player.Command("touch Ended 400 200");
        Tap(7.59f);
        Tap(8.39f);
    }

    [Fact]
    public void LoadingDownloadsChartAndSongAndPlacesTheNotes()
    {
        StartGame();

        Assert.NotNull(Object.FindObjectOfType<NDRGameScript>());
        Assert.Equal(9, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note.Count);
        Assert.Equal(10f, Sound.MUSIC_LENGTH);                                   // the WAV's length
        Assert.Equal(9, Object.FindObjectsOfType<MSGameNoteComponent>().Length);
        // 0 for a plain note; the four direction notes carry 1 to 4.
        Assert.Equal(new[] { 0, 0, 1, 2, 3, 4, 0, 0, 0 }, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note.Select(n => n[0].NOTE_DIRECTION));
        Assert.Equal(3, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[6].Count);   // the long note: start, middle, end
        Assert.Equal(MSSound.SoundStatus.READY, Sound.CUR_SOUND_STATUS);
        // 3.1 s passes the 3 s count-in by a margin of one tenth.
        Engine.Run(3.1f);
        Assert.Equal(MSSound.SoundStatus.PLAY, Sound.CUR_SOUND_STATUS);          // after the 3 s count-in
        Assert.True(Sound.CUR_TIME > 0f);
    }

    [Fact]
    public void DropRatesPlaceEventNotesThatCountWhenHitAndAreSent()
    {
        // The handler leaves the rates as answered and seeds Random, so the same notes turn into
        // event notes every run.
        StartGame(music => Random.InitState(7));                                 // the story concert's rates: 25 % each
        var notes = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;
        int Count(MSNote.NoteEventType type) => notes.Count(n => n[0].NOTE_EVENT_TYPE == type);
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Count(MSNote.NoteEventType.GIFT), Count(MSNote.NoteEventType.COIN), Count(MSNote.NoteEventType.HEAL) });   // at most 2 of 9 each
        Assert.Equal(MSNote.NoteEventType.NONE, notes[6][0].NOTE_EVENT_TYPE);   // the long note never

        PlayChart();
        var judge = NDRJudgeDataCheckManager.Instance;
        // Every note is hit, so each collected count equals the placed count.
        Assert.Equal(Count(MSNote.NoteEventType.GIFT), judge.GIFT_NOTE_GET_CNT);
        Assert.Equal(Count(MSNote.NoteEventType.COIN), judge.COIN_NOTE_GET_CNT);
        Assert.Equal(Count(MSNote.NoteEventType.HEAL), judge.HEAL_NOTE_GET_CNT);
        // Past the last note, then a second for the song to end and the result to be sent.
        PlayTo(9f);
        Engine.Run(1f);
        var sent = GameSession.Sent("endmusicgame");
        Assert.Equal(Count(MSNote.NoteEventType.GIFT), (int)sent["result"]["item"]);   // endmusicgame's counts
        Assert.Equal(Count(MSNote.NoteEventType.COIN), (int)sent["result"]["coin"]);
    }

    [Fact]
    public void TouchesAreJudgedByTimingAndFeedComboLifeAndScore()
    {
        StartGame();

        Tap(0.99f);                                                              // on time
        Assert.Equal(MSJudgeManager.JudgeType.JT_PERFECT, MSJudgeManager.Instance.CUR_JUDGE_TYPE);
        Assert.Equal(1, Game.R_GAME_COMBO);
        Engine.Run(0.1f);
        Assert.Equal("1", Object.FindObjectOfType<NDRSetComboText>().txtCombo.text);   // the HUD's combo
        Assert.NotNull(GameObject.Find("Judge/Perfect"));
        Tap(1.98f);                                                              // 0.2 s late: good, the combo breaks
        Assert.Equal(MSJudgeManager.JudgeType.JT_GOOD, MSJudgeManager.Instance.CUR_JUDGE_TYPE);
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("Judge2/Good"));                         // the other judge text takes the next turn
        Assert.Equal(0, Game.R_GAME_COMBO);
        PlayTo(3.0f);                                                            // the UP note passes untouched: a miss
        Assert.Equal(MSNote.eNoteStatus.FAIL, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[2][0].CurrentStatus);
        Assert.True(Game.R_CHARACTER_LIFE < 100);
        foreach (float t in new[] { 3.39f, 4.19f, 4.99f }) Tap(t);               // direction notes with no stick: good
        Assert.Equal(MSJudgeManager.JudgeType.JT_GOOD, MSJudgeManager.Instance.CUR_JUDGE_TYPE);
        PlayTo(5.79f);                                                           // the long note, held to its end
        Player.Command("touch Began 400 200");
        PlayTo(6.79f);
        Player.Command("touch Ended 400 200");
        Assert.Equal(340f, Game.R_GAME_SCORE);                                  // perfect 100, 4 good 10, the long note 100 + 100
        Engine.Run(0.2f);
        Assert.Equal("340", Object.FindObjectOfType<NDRSetScoreScript>().score.text);
    }

    [Fact]
    public void TouchesOutsideTheLanesOrAwayFromANoteJudgeNothing()
    {
        StartGame();

        PlayTo(0.99f);
        Player.Command("touch Began 1000 200");                                  // the skill side of the screen
        Player.Command("touch Ended 1000 200");
        Assert.Equal(MSNote.eNoteStatus.NORMAL, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[0][0].CurrentStatus);
        Tap(1.4f);                                                               // 0.4 s before the next note
        Assert.Equal(MSNote.eNoteStatus.NORMAL, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[1][0].CurrentStatus);
        // Neither touch was judged, so no combo started.
        Assert.Equal(0, Game.R_GAME_COMBO);
    }

    [Fact]
    public void DirectionNotesFillTheSkillGaugesAndASkillButtonFiresOnlyWhenReady()
    {
        StartGame();
        var skills = NDRGameSkillDataManager.Instance.R_SKILL_DATA;
        Assert.False(NDRGameScript.Instance._ReadyNoticeSkill_1[0].activeSelf);   // no notice before a skill
        // Clicking the skill button with an empty gauge must not activate the skill.
        Player.Command("Stamina OnPointerClick");                                // an empty gauge: nothing
        Assert.False(skills.IS_SKILL_ACTIVE[0]);

        PlayTo(2.55f);
        Stick(640, 600);                                                         // up: the stamina skill's note
        Tap(2.63f);
        Engine.Run(0.2f);
        Assert.Equal(MSJudgeManager.JudgeType.JT_PERFECT, MSJudgeManager.Instance.CUR_JUDGE_TYPE);
        // A single perfect stamina note fills the gauge to 1, which makes the skill ready.
        Assert.Equal(1f, skills.SKILL_GAUGE[0]);
        Assert.Equal(NDRGameSkillData.R_SKILL_STATUS.RSS_READY, skills.EACH_SKILL_STATUS[0]);
        Assert.True(NDRGameScript.Instance._ReadyNoticeSkill_1[0].activeSelf);
        Player.Command("Stamina OnPointerClick");                                // the skill button
        Assert.True(skills.IS_SKILL_ACTIVE[0]);
        Assert.True(NDRGameScript.Instance._ActiveNoticeSkill_1[0].activeSelf);
        Engine.Run(0.1f);
        Assert.True(NDRGameScript.Instance.stage[1].activeSelf);               // the skill stage
        Assert.False(NDRGameScript.Instance.stage[0].activeSelf);
        Assert.NotNull(GameObject.Find("AutoPlay/_objAutoPlayMark"));          // stamina plays the notes itself
        PlayTo(3.6f);                                                            // while it lasts notes play themselves
        // Note 3 is the direction note at 3.4 s, which nobody touched.
        Assert.Equal(MSNote.eNoteStatus.SUCCESS, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[3][0].CurrentStatus);
        PlayTo(8f);
        Assert.False(skills.IS_SKILL_ACTIVE[0]);                                 // 5 s on
    }

    [Fact]
    public void TopOfTheScreenPausesAndResumeGoesOn()
    {
        StartGame();
        PlayTo(0.5f);

        // y 700 is the top of the screen, where a touch pauses instead of judging.
        Player.Command("touch Began 640 700");
        Player.Command("touch Ended 640 700");
        var game = NDRGameScript.Instance;
        Assert.True(game._gamePausePanel.activeSelf);
        Assert.Equal(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);
        float at = Sound.CUR_TIME;
        Engine.Run(1f);
        // While paused the song time does not move.
        Assert.Equal(at, Sound.CUR_TIME);
        Player.Command("_gamePausePanel EnterSettingDialog");
        Engine.Run(0.1f);
        Player.Command("_gameSettingPanel optionEffectSound false");
        Player.Command("_gameSettingPanel optionOk");
        Assert.Equal(0.9f, Sound.EFFECT_SOUND_VOLUME, 3);
        Assert.True(game._gamePausePanel.activeSelf);
        Player.Command("_gamePausePanel EnterSyncDialog");
        Engine.Run(0.1f);
        Player.Command("_gameSyncPanel onSyncPlus");
        Player.Command("_gameSyncPanel onSyncConfirm");
        Assert.Equal(0.01f, NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync, 3);   // the notes come 0.01 s later
        Assert.Equal(0.01f, PlayerPrefs.GetFloat("RGameUserNoteSync"), 3);
        // PlayerPrefs outlive the test, so the sync goes back to 0 before other tests load notes.
        PlayerPrefs.SetFloat("RGameUserNoteSync", 0f);
                Player.Command("_gamePausePanel ResumGame");
        Engine.Run(0.5f);
        Assert.False(game._gamePausePanel.activeSelf);
        Assert.True(Sound.CUR_TIME > at);

        Player.Command("touch Began 640 700");                                   // paused again and left: the concert fails
        Player.Command("touch Ended 640 700");
        Player.Command("_gamePausePanel ExitGame");
        Engine.Run(1f);
        // The fail animation's event leads on to the result panel.
        Player.Command("_dAniFail OnAniEvent 1");
        for (int i = 0; i < 2; i++) { Engine.Run(1.5f); Player.Command("_gameResultPanel onResultSkip"); }
        Engine.Run(5f);
        int cash = NDAccountManager.Instance.MainUser.Cash;
        // Same session, so the account, cash included, carries over from the failed concert.
        StartGame(newSession: false);                                            // the next concert from the story's deck
        PlayChart();
        Assert.Equal(Game.R_CHARACTER_MAX_LIFE, Game.R_CHARACTER_LIFE);          // its notes all hit; the first's went with it
        // No continue was bought, so no gems were spent.
        Assert.Equal(cash, NDAccountManager.Instance.MainUser.Cash);
        Assert.False(NDRGameScript.Instance._gameContinuePanel.activeSelf);
    }

    [Fact]
    public void SongEndSendsTheResultAndGoesBackToTheStory()
    {
        StartGame();
        PlayChart();
        PlayTo(9f);
        Engine.Run(1f);
        var game = NDRGameScript.Instance;
        Assert.True(game._gameResultPanel.activeSelf);
        Assert.True(Game.IS_ACCOMPLISHMENT);
        Assert.NotNull(NDGameManager.Instance.Result);                          // endmusicgame answered
        Assert.Equal("A", NDGameManager.Instance.GameMusic.Grade);
        Player.Command("_dAniSuccess OnAniEvent 1");                             // the result animation's event
        var result = Object.FindObjectOfType<NDRGameInResultScript>();
        for (int i = 0; i < 3; i++) { Engine.Run(1.5f); Player.Command("_gameResultPanel onResultSkip"); }
        Assert.Equal("10", result.total_fans_s.text);                            // endmusicgame's earningFan
        // 11 = 8 single notes + the long note's 3 parts, all hit in a row.
        Assert.Equal("11", result.max_combo_s.text);
        for (int i = 0; i < 3; i++) { Engine.Run(1.5f); Player.Command("_gameResultPanel onResultSkip"); }
        Engine.Run(3f);
        Assert.Null(Object.FindObjectOfType<NDRGameScript>());
        Assert.NotNull(Object.FindObjectOfType<NDMainLoadingScene>() ?? (Object)Object.FindObjectOfType<NDUIManager>());
        Assert.False(NDGameManager.Instance.IsOnGame);                          // the game scene's OnDestroy ended the game
        // 0.02 is Unity's default fixed step; after the game scene is gone it must be back there.
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    [Fact]
    public void ResultUnskippedCountsUpFewerFansThanItsStepsToTheirNumber()
    {
        StartGame();
        PlayChart();
        PlayTo(9f);
        Engine.Run(1f);
        Player.Command("_dAniSuccess OnAniEvent 1");
        var result = Object.FindObjectOfType<NDRGameInResultScript>();
        Engine.Run(8f);                                                          // 10 fans, counted up in steps of a ninetieth
        Assert.Equal("10", result.total_fans_s.text);
        Assert.Equal("11", result.max_combo_s.text);
    }

    [Fact]
    public void LifeAtZeroOffersAContinueForGems()
    {
        StartGame();
        int cash = NDAccountManager.Instance.MainUser.Cash;

        // 3 misses × 25 = 75 lost, leaving 25; the fourth miss brings life to 0.
        PlayTo(3f);                                                              // three notes missed: 25 each of 100
        Assert.Equal(25f, Game.R_CHARACTER_LIFE);
        Assert.False(NDRGameScript.Instance._gameContinuePanel.activeSelf);
        PlayTo(3.8f);                                                            // the fourth
        Engine.Run(0.2f);
        var game = NDRGameScript.Instance;
        Assert.True(game._gameContinuePanel.activeSelf);
        Assert.Equal(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);
        Player.Command("_gameContinuePanel Continue");
        // A continue costs 50 gems and refills life to its maximum.
        Assert.Equal(cash - 50, NDAccountManager.Instance.MainUser.Cash);
        Assert.Equal(Game.R_CHARACTER_MAX_LIFE, Game.R_CHARACTER_LIFE);
        Assert.Equal(1, Game.CONTINUE_CNT);
        Assert.Equal(MSSound.SoundStatus.PLAY, Sound.CUR_SOUND_STATUS);
    }

    [Fact]
    public void LifeAtZeroWithoutGemsOrACancelEndsTheConcertFailed()
    {
        StartGame();
        NDAccountManager.Instance.MainUser.Cash = 10;                           // under the 50 a continue costs

        PlayTo(3.8f);
        Engine.Run(0.2f);
        var game = NDRGameScript.Instance;
        // Without enough gems the continue is never offered and the result shows at once.
        Assert.False(game._gameContinuePanel.activeSelf);
        Assert.True(game._gameResultPanel.activeSelf);
        Assert.False(Game.IS_ACCOMPLISHMENT);
        Assert.False(NDGameManager.Instance.Result == null);                    // endmusicgame sent, clear false
        NDAccountManager.Instance.MainUser.Cash = 100;

        StartGame();
        PlayTo(3.8f);
        Engine.Run(0.2f);
        // Declining the continue ends the concert failed, the same as having too few gems.
        Player.Command("_gameContinuePanel Cancel");
        Assert.True(NDRGameScript.Instance._gameResultPanel.activeSelf);
        Assert.False(Game.IS_ACCOMPLISHMENT);
    }
}
