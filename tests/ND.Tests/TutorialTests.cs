using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The rhythm-game tutorial (a startmusicgame answer with tutorialDone false) and the first-run UI tutorial (NDTutorialView).
[Collection("Engine")]
public class TutorialTests
{
    readonly ITestOutputHelper _out;
    public TutorialTests(ITestOutputHelper o) { _out = o; }
    static NDRSoundData Sound => NDRGameDataManager.Instance.R_SOUND_DATA;
    static NDRGameTutorialManager Tuto => NDRGameTutorialManager.Instance;
    static string Text => Object.FindObjectOfType<NDRGameTutoCanvasTextControl>()._TmTutoText.text;

    static void StartGame()
    {
        new GameSession();
        NDGameManager gm = NDGameManager.Instance;
        gm.SetValue(JObject.Parse("{'info':{'gameType':'CONCERT','stadium':{'uid':1,'name':'Hall','desc':''},'step':{'current':1,'total':3}}}"));
        gm.GetFriend(1, 1, (s, j, list) => gm.SelectFriend = list[0]);
        gm.GetAlbum((s, j, list) => { gm.SelectAlbum = list[0]; gm.SelectSong = list[0].ArrSong[0]; });
        NDInventoryManager.Instance.GetInventory((s, j) => { });
        Engine.Run(1f);
        gm.SelectUnit = NDInventoryManager.Instance.GetMyUnit()[0] ?? NDInventoryManager.Instance.GetMyUnit("1");
        NDUIManager.Instance.FindView<NDStoryDeckView>("NDStoryDeckView").btnGameTouch();
        Engine.Step();
        gm.GameMusic.IsTutorial = false;
        Engine.Run(3f);
        Input.touches = new Touch[0];
    }

    static void PlayTo(float time)
    {
        for (int i = 0; i < 3000 && Sound.CUR_TIME < time; i++) Engine.Step();
    }

    // frames until the tutorial stops the song for its text
    static void ToPause()
    {
        for (int i = 0; i < 3000 && Sound.CUR_SOUND_STATUS != MSSound.SoundStatus.PAUSE; i++) Engine.Step();
        Engine.Step();
    }

    static void Touch(string phase, int x = 400, int y = 200) => Player.Command("touch " + phase + " " + x + " " + y);

    static void Tap(float time) { PlayTo(time); Touch("Began"); Touch("Ended"); }

    void Click() { _out.WriteLine(Sound.CUR_TIME + " step " + Tuto.TUTO_STEP + ": " + Text.Replace("\n", " ")); Touch("Began", 1000); Touch("Ended", 1000); Engine.Step(); }

    [Fact]
    public void Explore()
    {
        StartGame();
        ToPause(); Click();
        Tap(1.49f);
        ToPause(); Click(); Click();
        ToPause(); Click(); Click(); Click();
        PlayTo(7.49f); Touch("Began"); PlayTo(8.49f); Touch("Ended");
        ToPause(); Click(); Click(); Click();
        PlayTo(10.29f); Touch("Began");
        for (int i = 0; i < 30; i++) { Player.Command("JoyStick Move"); Engine.Step(); }
        PlayTo(11.49f); Touch("Ended");
        ToPause(); Click(); Click();
        foreach (float t in new[] { 12.95f })
        {
            PlayTo(t); Touch("Began", 640, 600); Player.Command("JoyStick Begin"); Touch("Ended", 640, 600);
            Tap(t + 0.08f);
            var n = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[3][0];
            _out.WriteLine(t + " " + n.CurrentStatus + " d" + n.NOTE_DIRECTION + " " + n.NOTE_EVENT_TYPE + " " + MSJudgeManager.Instance.CUR_JUDGE_TYPE + " g " + NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_GAUGE[0] + " " + NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[0]);
        }
        _out.WriteLine("skill " + NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[0] + " t " + Sound.CUR_TIME + " step " + Tuto.TUTO_STEP + " clr " + string.Join(",", Tuto.IS_TUTO_STEP_CLEAR));
        ToPause(); Click(); Click(); Click(); Click();
        _out.WriteLine(Sound.CUR_TIME + " " + Sound.CUR_SOUND_STATUS + " step " + Tuto.TUTO_STEP);
        Player.Command("SkillGauge onActiveStaminaSkill");
        Engine.Step();
        _out.WriteLine(Sound.CUR_TIME + " " + Sound.CUR_SOUND_STATUS + " step " + Tuto.TUTO_STEP);
        ToPause(); Click(); Click(); Click(); Click();
        Tap(22.59f); Tap(23.19f); Tap(23.79f); Tap(24.39f);
        _out.WriteLine("perfect " + Tuto.tuto6StepPerfectCnt);
        ToPause(); Click(); Click();
        _out.WriteLine(Sound.CUR_TIME + " " + Sound.CUR_SOUND_STATUS + " step " + Tuto.TUTO_STEP + " clr " + NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR);
        Engine.Run(3f);
        _out.WriteLine(Sound.CUR_TIME + " " + Sound.CUR_SOUND_STATUS + " clr " + NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR + " notes " + NDRGameDataManager.Instance.MS_NOTE_LOAD.Note.Count + " len " + Sound.MUSIC_LENGTH);
    }

    string Say => NDUIManager.Instance.TutorialView == null ? "(gone)" : (NDUIManager.Instance.TutorialView.TextPanel.gameObject.activeSelf ? NDUIManager.Instance.TutorialView.Desc.text.Replace("\n", " ") : "-");

    void Lines(string lines)
    {
        foreach (string l in lines.Split('\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries))
        {
            Player.Command(l);
            if (!l.StartsWith("wait")) Engine.Run(0.5f);
            _out.WriteLine(l + "  => step " + NDAccountManager.Instance.MainUser.TutorialStep + " | " + Say);
            _out.WriteLine("   views " + string.Join(",", Resources.FindObjectsOfTypeAll<NDTutorialView>().Select(v => v.name + v.GetInstanceID() + ":" + v.gameObject.activeInHierarchy + ":" + (typeof(NDTutorialView).GetField("_bg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(v) != null))));
        }
    }

    [Fact]
    public void ExploreUI()
    {
        new GameSession(false);
        NDAccountManager.Instance.MainUser.UserId = "u2";
        Lines(System.IO.File.ReadAllText("/tmp/tuto/ui.txt"));
    }
}
