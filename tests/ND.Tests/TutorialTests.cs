using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tutorials of a user in the first run (the server's u2: tutorialStep 10): the UI tutorial (NDTutorialView) over the
// main screens, and the rhythm-game tutorial that its first concert plays (startmusicgame: tutorialDone false).
[Collection("Engine")]
public class TutorialTests
{
    static NDRSoundData Sound => NDRGameDataManager.Instance.R_SOUND_DATA;
    static NDRGameTutorialManager Tuto => NDRGameTutorialManager.Instance;
    /// <summary>
    /// This is valid only while the tutorial's text canvas exists; with none, FindObjectOfType
    /// gives null and reading the text throws.
    /// </summary>
    static string Text => Object.FindObjectOfType<NDRGameTutoCanvasTextControl>()._TmTutoText.text;
    static NDTutorialView View => NDUIManager.Instance.TutorialView;

    // the player's input lines as given (a wait for each stretch of frames), kept to replay in the player (in /tmp/tuto)
    readonly List<string> _input = new List<string>();

    /// <summary>
    /// xUnit makes a new instance per test, so each test starts with an empty input list; creating
    /// an existing directory does nothing.
    /// </summary>
    public TutorialTests() => System.IO.Directory.CreateDirectory("/tmp/tuto");

    void Do(string line)
    {
        // Every command is recorded before it runs, so the kept input matches what the player was
        // sent.
        _input.Add(line);
        Player.Command(line);
    }

    /// <summary>
    /// The invariant culture keeps '.' as the separator, and "0.####" keeps at most four decimals:
    /// 1.5 f gives "wait 1.5".
    /// </summary>
    void Wait(float seconds) => Do("wait " + seconds.ToString("0.####", CultureInfo.InvariantCulture));

    // frames until the song reaches the time (or the tutorial stops it), given as one wait
    void PlayTo(float time)
    {
        // The first frame is always stepped, so a call made while the song is paused still moves
        // on; after that, a pause ends the run. The cap of 3000 frames is 50 s at 60 fps.
        int n = 0;
        for (; n < 3000 && Sound.CUR_TIME < time && (n == 0 || Sound.CUR_SOUND_STATUS != MSSound.SoundStatus.PAUSE); n++) Engine.Step();
        Frames(n);
    }

    /// <summary>
    /// The time is floored to four decimals so the recorded wait is never longer than the frames
    /// stepped: 90 frames give 1.5, 1 frame gives 0.0166.
    /// </summary>
    void Frames(int n) => _input.Add("wait " + (System.Math.Floor(n * 10000.0 / 60) / 10000).ToString(CultureInfo.InvariantCulture));   // n frames

    // the user's turn of the dance lesson: each step on its button at its time, a long step held to the next one's button
    void DanceTurn(NDGameDanceBehaviour dance)
    {
        var notes = dance.GameNotes.ToList();
        // Stepping stops 0.01 s before the time, when DeltaTime turns negative, or after 3000
        // frames.
        void To(float time) { int n = 0; for (; n < 3000 && dance.DeltaTime >= 0f && dance.DeltaTime < time - 0.01f; n++) Engine.Step(); Frames(n); }
        for (int i = 0; i < notes.Count; i++)
        {
            // A type 3 note gets no press of its own. A type 2 note takes the next note as its
            // end, so it must not be the last note.
            if (notes[i].Type == 3) continue;
            To(notes[i].NoteStart);
            Do("NDMiniDanceScene Judge " + notes[i].Position);
            if (notes[i].Type != 2) continue;
            To(notes[i + 1].NoteEnd);
            Do("NDMiniDanceScene PointerEnter " + notes[i + 1].Position);
            Do("NDMiniDanceScene JudgeLong " + notes[i + 1].Position);
        }
    }

    void Tap(float time) { PlayTo(time); Do("touch Began 400 200"); Do("touch Ended 400 200"); }

    // a tap beside the lanes: the tutorial's next line (the song goes on after its last)
    void Next() { Do("touch Began 1000 200"); Do("touch Ended 1000 200"); }

    // signs in as the tutorial user (loginemail answers u2), then story, its first friend and song, the deck's start
    void ToConcert(string email = "tuto@example.com")
    {
        new GameSession(false);
        Tuto.Release();                                                           // the tutorial's state anew, as in a new run
        NDAccountManager.Instance.MainUser.UserId = NDAccountManager.Instance.MainUser.UserEmail = string.Empty;   // a new device
        foreach (string l in ("NDLogoView btnSignTouch|wait 1|NDLogoInfoPopup btnAgreeTouch|wait 1|NDLoginPopup btnLoginSignTouch 1|wait 1|_editEmail set_text " + email +
            "|_editPass set_text secret|NDLoginSignPopup btnOkTouch|wait 3|NDAttendancePopup RemoveView|wait 1|NDMainBottomView OnClickBtn 1|wait 2|NDMainBottomView OnClickBtn 0|wait 2|NDMainView btnStoryTouch|wait 2|" +
            (email == "tuto@example.com" ? "NDStorySelectAniPopup btnNextTouch|wait 1|NDStorySelectAniPopup btnNextTouch|wait 1|" : "") +   // u2's game roulette
            "NDStorySelectView btnStartTouch|wait 2|content item at (1) OnClick|wait 2|content item at (1) btnSelectTouch|wait 2|NDStoryDeckView btnGameTouch|wait 4").Split('|'))
            Do(l);
    }

    // the rhythm tutorial's 8 steps from its first line (the song stopped at 1 s), its last line's tap: tutorialdone
    void PlayRhythmTutorial()
    {
        // The first line shows while the song is paused at 1 s.
        Assert.StartsWith("いよいよコンサートだね！", Text);
        Next();
        // This tap lands just before the 1.5 s note.
        Tap(1.49f);                                                               // step 0: a tap note
        PlayTo(4f);
        Assert.Equal(1, Tuto.TUTO_STEP);
        Assert.StartsWith("判定には", Text);
        // Each Next reads one line; the count matches the step's lines, and the song goes on after
        // the last one.
        Next(); Next();
        PlayTo(7.1f);
        Assert.Equal("次はロングノート！", Text);
        Next(); Next(); Next();
        PlayTo(7.49f); Do("touch Began 400 200"); PlayTo(8.49f); Do("touch Ended 400 200");   // step 2: the long note held
        PlayTo(10.1f);
        Assert.Equal(3, Tuto.TUTO_STEP);
        Next(); Next(); Next();
        PlayTo(10.29f); Do("touch Began 400 200");                               // step 3: held and swung 25 times
        for (int i = 0; i < 25; i++) Do("JoyStick Move");
        PlayTo(11.49f); Do("touch Ended 400 200");
        Assert.True(Tuto.tuto3StepSwipeCnt >= 25);
        PlayTo(12.1f);
        Assert.Equal("次は方向ノート！", Text);
        Next(); Next();
        PlayTo(12.95f); Do("touch Began 640 600"); Do("JoyStick Begin"); Do("touch Ended 640 600");   // step 4: the UP note with the stick up
        Tap(13.03f);
        PlayTo(15.9f);
        // The skill has to be ready before step 5, which waits for it.
        Assert.Equal(NDRGameSkillData.R_SKILL_STATUS.RSS_READY, NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[0]);
        Assert.Equal(5, Tuto.TUTO_STEP);
        for (int i = 0; i < 4; i++) Next();
        Wait(1f);
        Assert.Equal(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);        // step 5 waits for the skill
        Do("SkillGauge onActiveStaminaSkill");
        Assert.True(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[0]);
        PlayTo(22.1f);
        Assert.Equal("最後は特殊ノートだ！", Text);
        for (int i = 0; i < 4; i++) Next();
        foreach (float t in new[] { 22.59f, 23.19f, 23.79f, 24.39f }) Tap(t);   // step 6: coin and gift notes, PERFECT
        Assert.True(Tuto.tuto6StepPerfectCnt > 0);
        // Either a coin or a gift note collected is enough.
        Assert.Equal(1, NDRJudgeDataCheckManager.Instance.GIFT_NOTE_GET_CNT + NDRJudgeDataCheckManager.Instance.COIN_NOTE_GET_CNT > 0 ? 1 : 0);
        PlayTo(26.1f);
        Assert.Equal("よし！よくやった。", Text);
        Next(); Next();                                                           // tutorialdone, then the concert itself
    }

    // the song after its tutorial (the s1 chart: taps, four direction notes with the stick's way, a long note), then the result's skips
    void PlaySong()
    {
        Tap(0.99f); Tap(1.79f);
        foreach (var (t, x, y) in new[] { (2.6f, 640, 600), (3.4f, 1100, 202), (4.2f, 640, 0), (5.0f, 100, 202) })
        {
            // The direction is given 0.05 s before the note and the tap 0.03 s after it.
            PlayTo(t - 0.05f); Do($"touch Began {x} {y}"); Do("JoyStick Begin"); Do($"touch Ended {x} {y}");
            Tap(t + 0.03f);
        }
        PlayTo(5.79f); Do("touch Began 400 200"); PlayTo(6.79f); Do("touch Ended 400 200");
        Tap(7.59f); Tap(8.39f);
        PlayTo(9f); Wait(1f);
        Do("_dAniSuccess OnAniEvent 1");
        // Six skips, 1.5 s apart, get through the result screens.
        for (int i = 0; i < 6; i++) { Wait(1.5f); Do("_gameResultPanel onResultSkip"); }
    }

    [Fact]
    public void TheFirstConcertPlaysTheRhythmTutorialStepByStepThenTheSong()
    {
        ToConcert();
        Assert.Equal("u2", NDAccountManager.Instance.MainUser.UserId);
        Assert.False(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR);
        Assert.Equal(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);        // stopped at 1 s for the first line
        // Precision 1 compares to one decimal, so a time within about .05 s of 1 s passes.
        Assert.Equal(1f, Sound.CUR_TIME, 1);
        var none = MSNote.NoteEventType.NONE;                                      // the tutorial chart shipped in Resources: its last notes coins and gifts
        // Only the first note of each row is checked.
        Assert.Equal(new[] { none, none, none, none, MSNote.NoteEventType.COIN, MSNote.NoteEventType.COIN, MSNote.NoteEventType.GIFT, MSNote.NoteEventType.GIFT },
            NDRGameDataManager.Instance.MS_NOTE_LOAD.Note.Select(n => n[0].NOTE_EVENT_TYPE));
        PlayRhythmTutorial();
        Wait(3f);
        Do("show");
        // The input is written before the asserts below, so it is kept even when one of them
        // fails.
        System.IO.File.WriteAllLines("/tmp/tuto/rhythm-tutorial-input.txt", _input);
        Assert.True(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR);
        Assert.True(NDGameManager.Instance.GameMusic.IsTutorial);                // tutorialdone answered
        Assert.Equal(9, NDRGameDataManager.Instance.MS_NOTE_LOAD.Note.Count);    // the song's own chart
        Assert.Equal(10f, Sound.MUSIC_LENGTH);
    }

    // a miss in a step sends the song back to the step's start with its lines again; the skill step's button waits for its lines
    [Fact]
    public void AMissedStepIsPlayedAgainAndTheSkillWaitsForItsLines()
    {
        ToConcert();
        Next();
        // No tap is given, so the note is missed.
        PlayTo(2f);                                                               // the 1.5 s note passes untouched
        Assert.Equal(1, Tuto.tuto0StepMissCnt);
        // The step's end finds the miss and sends the song back.
        PlayTo(3.9f);
        Assert.Equal(0, Tuto.TUTO_STEP);                                          // not cleared: back to 1 s
        Assert.Equal(1f, Sound.CUR_TIME, 1);
        Assert.Equal(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);
        Assert.StartsWith("いよいよコンサートだね！", Text);
        // Going back also resets the miss count.
        Assert.Equal(0, Tuto.tuto0StepMissCnt);
        // One more frame is needed before the note object shows again.
        Engine.Step();
        Assert.True(NDRPreLoadNoteManager.Instance._NOTE_OBJ[0].activeInHierarchy);   // the missed note shows again

        // The state is set directly: a non-empty script means a line is still showing.
        Tuto.TUTO_STEP = 5;                                                       // the skill step with a line still showing
        Tuto._strTutorialScript = "x";
        NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[0] = NDRGameSkillData.R_SKILL_STATUS.RSS_READY;
        Do("SkillGauge onActiveStaminaSkill");
        // The skill is refused while the line shows, and the song stays paused.
        Assert.False(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[0]);
        Assert.Equal(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);
    }

    // the known user u1 (tutorialStep 0, tutorialDone true) gets neither tutorial; an unknown id is still a new user
    [Fact]
    public void AReturningUserPlaysNoTutorialAndAnUnknownIdIsNew()
    {
        // Any email other than the tutorial one skips the roulette taps in the script.
        ToConcert("player@example.com");
        Assert.Equal("u1", NDAccountManager.Instance.MainUser.UserId);
        Assert.Equal(0, NDAccountManager.Instance.MainUser.TutorialStep);
        // No clone of the tutorial view was made for this user.
        Assert.DoesNotContain(Object.FindObjectsOfType<NDTutorialView>(), v => v.name.Contains("(Clone)"));
        Assert.True(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR);
        Assert.Null(Object.FindObjectOfType<NDRGameTutoCanvasTextControl>());      // its canvas off (Awake)
        Wait(2f);
        Assert.NotEqual(MSSound.SoundStatus.PAUSE, Sound.CUR_SOUND_STATUS);     // past 1 s: no stop for lines

        // A new session with an id the server does not know.
        new GameSession(false);
        NDAccountManager.Instance.MainUser.UserId = "u7";
        Do("NDLogoView btnStartTouch");
        Wait(3f);
        Assert.NotNull(Object.FindObjectOfType<NDStoryIntro>());                 // login answered -100: the intro of a new user
    }

    // the next input a user gives the tutorial: its line read (a tap on its text), else its copy of a button, a dialog's OK,
    // or the draw scene's steps
    string NextStep()
    {
        // The first match wins, so the draw scene and the popups are answered before the
        // tutorial's own text or buttons.
        if (Object.FindObjectOfType<NDGachaScene>() != null)   // the draw: its animations' events, the item's panel, the way back
            return "_aniGacha1 OnAniEvent 0|_aniGacha3 OnAniEvent 0|_aniGacha3 OnAniEvent 1|NDGachaScene OnClick|_aniGacha3 OnAniEvent 2|NDGachaScene OnClick|wait 5";
        if (Object.FindObjectOfType<NDStorySelectAniPopup>() != null) return "NDStorySelectAniPopup btnNextTouch";   // the stage's game roulette
        if (Object.FindObjectOfType<NDLevelupAniPopup>() != null) return "NDLevelupAniPopup RemoveView";   // the level-up's full-screen close
        if (Object.FindObjectOfType<NDAvatarAnimation>() != null) return "_dAni OnAniEvent 0|NDAvatarAnimation OnPointerDown";   // the enchant's animation, to its end
        // Comparing with true makes a missing view count as false rather than throw.
        if (GameSession.View<NDAvatarEnchantView>()?._touchBg.activeSelf == true) return "NDAvatarEnchantView OnPointerDown";   // the levels counting up: skipped
        if (GameObject.Find("NDDefaultDialog(Clone)") != null) return "NDDefaultDialog(Clone) ButtonTapped true";   // a message's OK (the day's bonus)
        if (View.TextPanel.gameObject.activeSelf) return "NDTutorialView(Clone) EventListener action";
        // The first button whose own name or parent's name ends in "(Clone)" is taken.
        Button b = View.GetComponentsInChildren<Button>().FirstOrDefault(x => x.name.EndsWith("(Clone)") || x.transform.parent.name.EndsWith("(Clone)"));
        // When only the parent is the copy, the command names the button by its path under it.
        if (b != null) return (b.name.EndsWith("(Clone)") ? "" : b.transform.parent.name + "/") + b.name + " OnPointerClick";   // a copied cell's button
        if (Object.FindObjectOfType<NDPurchasePopup>() != null) return "NDPurchasePopup OnClickBtn true";
        // "wait 1" means nothing else matched; the loop counts it as an idle round.
        return "wait 1";
    }

    // u2 signs in on the start button (the id the device kept): the tutorial's copy over the top canvas walks the gacha
    // (a free single draw), the style menu (stats, skills, equip) and home, then the story button; the game roulette's close turns the
    // top canvas on again (step 21: OnEnable), the stage's fans, its start, a friend, a song, the deck's start: the first concert
    // (rhythm tutorial, song); the results (step 22: friend request; 23 after the level-up: items, fans), step 30: the style menu's setting
    // (the stage's costume B_5_1 equipped), the enchant (B_5_1 with three G_17_1); step 40: the second stage, a dance lesson with its
    // tutorial, its results; step 50: the restyle of B_5_1, a new face; step 60: the stadium's last concert, its bonus; step 70: the
    // challenge's stadiums; each line is kept
    [Fact]
    public void TheFirstRunTutorialLeadsThroughTheMainScreensToItsEnd()
    {
        new GameSession(false);
        Tuto.Release();                                                           // the rhythm tutorial's state anew, as in a new run
        NDAccountManager.Instance.MainUser.UserId = "u2";
        foreach (string l in "NDLogoView btnStartTouch|wait 3|NDAttendancePopup RemoveView|wait 2".Split('|')) Do(l);
        Assert.Equal(10, NDAccountManager.Instance.MainUser.TutorialStep);
        Assert.Equal("NDTutorialView(Clone)", View.name);
        Assert.Equal("Top_Canvas", View.transform.parent.name);
        var said = new List<string> { View.Desc.text };
        var lesson = new List<string>();                                          // the dance lesson's tutorial lines
        try
        {
            string tapped = null;                                                 // a line tapped again and again: the tutorial stuck
            (object danced, int wave) = (null, 0);                                // the dance turn last played
            // The loop ends after 800 rounds, after five idle rounds in a row, or once
            // TutorialStep is no longer positive.
            for (int i = 0, idle = 0; i < 800 && idle < 5 && NDAccountManager.Instance.MainUser.TutorialStep > 0; i++)   // until the tutorial's end (step -10)
            {
                if (Object.FindObjectOfType<NDRGameScript>() != null || Object.FindObjectOfType<NDRGameLoadingScript>() != null)   // the first concert: the rhythm tutorial when it stops for its first line, then the song
                {
                    // The game and loading scenes come before the UI checks; continue keeps
                    // NextStep from running while they are up.
                    bool game = Object.FindObjectOfType<NDRGameScript>() != null, clear = NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR;
                    if (game && !clear && Object.FindObjectOfType<NDRGameTutoCanvasTextControl>() != null && Sound.CUR_SOUND_STATUS == MSSound.SoundStatus.PAUSE) PlayRhythmTutorial();
                    else if (game && clear && Sound.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY) PlaySong();
                    else Wait(0.1f);
                    continue;
                }
                var dance = Object.FindObjectOfType<NDGameDanceBehaviour>();
                if (dance != null || Object.FindObjectOfType<NDMiniLoadingScene>() != null)   // the dance lesson: its tutorial's lines, the user's turns, the result
                {
                    // A lesson line is recorded only when it differs from the last one recorded.
                    if (dance != null && dance.Tutorial && dance.TutorialComp.Descript.text != lesson.LastOrDefault()) lesson.Add(dance.TutorialComp.Descript.text);
                    if (dance == null) Wait(0.5f);
                    else if (dance.Viewing.EndingSuccessView.activeSelf || dance.Viewing.EndingFailView.activeSelf) { Do("Viewing Skip"); Wait(3f); }
                    else if (dance.Tutorial && dance.TutorialComp.EnterMark.activeSelf && dance.TutorialComp.Descript.gameObject.activeSelf) { Do("TutorialComp Touch"); Wait(0.2f); }
                    else if (dance.DeltaTime >= 0f && dance.JudgeButton[0].sprite == dance.JudgeButtonSprite[1] && (danced, wave) != (dance.GameNotes, dance.CurrentWave))
                    {
                        (danced, wave) = (dance.GameNotes, dance.CurrentWave);
                        DanceTurn(dance);
                    }
                    else Wait(0.2f);
                    continue;
                }
                // A tutorial line is recorded only when it differs from the last one said.
                if (View.TextPanel.gameObject.activeSelf && View.Desc.text != said.Last()) said.Add(View.Desc.text);
                string l = NextStep();
                bool tap = l.EndsWith("EventListener action");
                // A round is idle when nothing matched or when the same line is tapped twice in a
                // row; for example, three taps on one line count 0, 1, 2.
                idle = l == "wait 1" || tap && tapped == View.Desc.text ? idle + 1 : 0;
                tapped = tap ? View.Desc.text : null;
                // Every command that is not a wait gets half a second after it.
                foreach (string x in l.Split('|')) { Do(x); if (!x.StartsWith("wait")) Wait(0.5f); }
            }
        }
        finally { NDShopManager.Instance.GetGachaItem.Clear(); }                // the draw's items: not kept for the next test
        System.IO.File.WriteAllLines("/tmp/tuto/ui-input.txt", _input);
        Assert.Equal("それにしても...何その無様な格好？おまけに...素足なの？！", said[0]);
        Assert.Contains("今回だけ特別にGEMを支給してやるからね！", said);               // after the gacha menu opened (enter_gacha_view)
        Assert.Contains("衣装を選択すると、ステータスが上昇する様子が見えるはず。", said);   // a costume cell tapped in the style menu
        Assert.Contains("ダンススキルは、コンサートの際に発動するスキルをサポートする役割を持つ。", said);   // the skill row flipped
        Assert.Contains("どう？！女神様からの特別な贈り物だ〜", said);                  // the costume equipped
        Assert.Contains("歌で一番大事なものと言えば、やはり発声だね！", said);            // step 21, after the roulette
        Assert.Contains("目標のFAN数を達成する事で、最後のコンサートから次のステージに移行する事ができるぞ！", said);
        Assert.Contains("まずは、無料プレイ可能な曲の中から一番簡単そうな曲を選んでみよう。", said);   // a friend's cell tapped: the songs
        Assert.Contains("曲に合わせてスタイルを変更する事もできるぞ。", said);                 // a song's select: the deck
        Assert.Contains("一緒にプレイしてくれたフレンドに、フレンド申込をする事ができるぞ！", said);   // step 22: the rhythm tutorial, the song, its result
        Assert.Contains("今回のステージで獲得した衣装だ！", said);                           // step 23: the level-up popup closed
        Assert.Contains("今回のステージで獲得したFANの数だ。じっくり集めてステージクリアを目指すように！", said);
        Assert.Contains("さて、今度は獲得した衣装を着てみるとするか？", said);              // step 30: back on the main view, the style menu
        Assert.Contains("おほん、スタイリッシュボタンを選択してみて！", said);                // the drop B_5_1 equipped, then the enchant
        Assert.Contains("少し〜だけステータスが上がったね！だからと言って練習をさぼったら...後は分かるよね？", said);   // step 31: B_5_1 enchanted (expup)
        // The lesson's last line must be its review line.
        Assert.Equal("それじゃ、最初から\nおさらいの練習をしてみようか？", lesson.Last());   // step 41: the dance stage's lesson taught, then played
        Assert.Contains("「確認」をタップしてリ・スタイルを続けて。\nリ・スタイルされた衣装は各アイテム別に\n確認できるよ。", said);   // step 50: B_5_1, at its max level, restyled
        Assert.Equal("B_5_2", NDInventoryManager.Instance.GetMyCostume("cu5").CostumeId);
        Assert.Equal("TYPE_2_M", NDInventoryManager.Instance.GetMyUnit("1st").Face.Type);   // step 51: the face changed
        Assert.Contains("スタジアムをクリアするとボーナス報酬を獲得できるぞ。", said);      // step 63: the stadium's last concert, its day's bonus
        Assert.Equal("では、GEM獲得で\n沢山練習しておくんだぞ！", said.Last());           // step 70: the challenge's stadium with the vocal lesson
        Assert.NotNull(GameSession.View<NDStageView>());
        Assert.Equal(-10, NDAccountManager.Instance.MainUser.TutorialStep);      // the end (tutorialstart -1), its view gone
        // Unity's == treats a destroyed object as null, which Assert.Null would not.
        Assert.True(View == null);

        // The second cell of the stage view, then a friend, a song and the deck's start.
        foreach (string l in "NDStageView/_tblView/Content/Content item at (2) OnClick|wait 2|content item at (1) OnClick|wait 2|content item at (1) btnSelectTouch|wait 2|NDStoryDeckView btnGameTouch|wait 6".Split('|'))
            Do(l);                                                                // the vocal lesson it points to: a lesson of its own tutorial
        Assert.True(Object.FindObjectOfType<NDGameSongBehaviour>().Tutorial);
        Assert.Equal("ノートがラインの上にあれば上を、\n下にあれば下をタップだ。", Object.FindObjectOfType<NDGameSongTutorial>().Descript.text);
    }
}
