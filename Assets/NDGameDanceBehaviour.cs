/*
 * Runs a call-and-response rhythm minigame in Unity. A non-player doll dances a generated wave of
 * notes on the judge buttons, then the player taps the same buttons at the same offsets; when the
 * fever gauge is full, a timed fever round of free taps follows. Update drives play off a per-turn
 * clock (_deltaTime). The playNPC, playUser and playFever coroutines set that clock to -1 while
 * they stage a phase and back to 0 when play resumes, so the turn switch at _lastTime fires once.
 * Judge and JudgeLong grade taps and long-note releases against the list loadData builds, changing
 * the inherited Score, Combo, Life and FeverCount. The order is valueInit, startReady, then
 * playNPC and playUser in turn, with playFever inserted when the gauge fills, until Update or a
 * menu action starts gameEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Json = Newtonsoft.Json.Linq;
using JToken = Newtonsoft.Json.Linq.JToken;
using Newtonsoft.Json.Linq;
using TMPro;
using Reaktion;

/// <summary>
/// Holds inspector-set scene references and the per-wave note state; note timing and the wave flow
/// live in Update and the coroutines below.
/// </summary>
public class NDGameDanceBehaviour : NDGameBehaviour
{
    /// <summary>
    /// Sprite tables indexed directly by the code. TextBoardSprite is indexed by the
    /// TextBoardBGColor values. JudgeButtonSprite uses 0 for the watching turn, 1 for the player
    /// turn, 2 for fever, 3 to 5 for the special fever markers, 6 after a multi-tap fever note is
    /// hit once, and 4 + UseItem (7 to 9) for item notes.
    /// </summary>
    [Space(20)]
    public Sprite[] TextBoardSprite;
    public Sprite[] JudgeButtonSprite;
    [Header("Objects")]
    public Image[] JudgeButton;
    public Image[] FeverButton;
    public Image[] EffectButton;
    public Image FeverImage;
    public GameObject FeverCover;
    public Animation ComboText;
    public TextMeshProUGUI ComboTextNum;
    public NDDoll UserDoll;
    public NDDollNPC NPCDoll;
    public NDDoll FriendDoll;
    public GameObject World;
    public GameObject MainCamera;
    public GameObject CoinGet;
    public GameObject GiftGet;
    public TextMeshProUGUI TextBoard;
    public Image TextBoardBg;
    public TextMeshProUGUI GameText1;
    public TextMeshProUGUI GameText2;
    public TextMeshProUGUI ReadyBoard;
    public GameObject JudgeEffect;
    public GameObject JudgeText;
    public GameObject LongNoteGuide;
    public GameObject ButtonLayer;
    public GameObject JudgeLayer;
    public GameObject ConditionLayer;
    /// <summary>
    /// Shown whenever the fever gauge is full or a fever round is running; Update toggles them
    /// every frame.
    /// </summary>
    public NDGameDanceFeverEffect[] FeverEffect;
    public NDGameViewing Viewing;
    public NDGameTopbar Topbar;
    public NDGameMenu Menu;
    public NDGameContinue ContinueView;
    public GameObject Warning;
    public NDGameDanceTutorial TutorialComp;

    [Space(20)]
    public int GameDifficulty = 1;
    /// <summary>
    /// Inclusive bounds for how many notes loadData spreads over one wave. Outside Debug mode,
    /// playNPC overwrites them from the difficulty row.
    /// </summary>
    public int GameNoteMin = 3;
    public int GameNoteMax = 5;
    public int GameNoteMaxCount = 20;
    /// <summary>
    /// Seconds a fever note stays tappable before Update forces its judgement. valueInit sets it to
    /// 1.1 plus PlusNoteInvisibleSec.
    /// </summary>
    public float FeverLimitTime = 1f;
    public float GameSpeed = 1f;
    /// <summary>
    /// Cumulative thresholds tested against Random.value when a fever note appears. Below [3] gives
    /// a penalty note (-2). Below [1]+[3] gives a note needing two taps (11). Below [2]+[1]+[3]
    /// gives one needing three taps (12). Anything higher is a plain note.
    /// </summary>
    public float[] FeverNoteRate = new float[] { 90f, 0f, 0f, 10f };
    /// <summary>
    /// Chance per free slot that loadData starts a long note instead of a tap.
    /// </summary>
    public float LongNoteRate = 0.2f;
    /// <summary>
    /// Seconds between fever note steps; each note's start is jittered within one gap.
    /// </summary>
    public float FeverNoteGap = 0.66f;


    /// <summary>
    /// Turn clock in seconds, advanced by Update. A value of -1 means stopped, which is how the
    /// coroutines freeze note spawning and turn switching while they stage a phase.
    /// </summary>
    float _deltaTime;
    /// <summary>
    /// Clock value at which Update ends the current turn. float.MaxValue means no wave is running,
    /// which also stops RemainTime from accruing.
    /// </summary>
    float _lastTime;
    /// <summary>
    /// True during the player's copy phase and during fever, false while the NPC demonstrates. It
    /// selects which half of Update's note loop runs and which coroutine the turn switch starts.
    /// </summary>
    bool _isYourTurn;
    /// <summary>
    /// Gate checked by Judge and JudgeLong, so taps do nothing while a phase is being staged.
    /// </summary>
    bool _isInteractable;
    /// <summary>
    /// Set by any miss. While it is false, playNPC raises GameDifficulty before each wave;
    /// startReady is the only place that clears it.
    /// </summary>
    bool _hasMiss;
    /// <summary>
    /// Set by makeJudge on a MISS. The next hit forces happy faces with Emotion instead of
    /// TryEmotion and clears it.
    /// </summary>
    bool _lastFail;

    AudioSource _source;

    /// <summary>
    /// Alpha for FeverCover's images, eased between 0.58 and 1 in Update depending on Combo.
    /// </summary>
    float _coverOpacity = 1f;

    /// <summary>
    /// Indices into TextBoardSprite for textBoardDisplay's color argument; Green keeps the default
    /// 0.
    /// </summary>
    readonly int TextBoardBGColorRed = 1;
    readonly int TextBoardBGColorGreen;
    readonly int TextBoardBGColorYellow = 2;

    /// <summary>
    /// _curNotes is the note list of the running wave or fever batch. _curButtons collects the
    /// notes the NPC has shown, so playUser can restyle their buttons and later phases can destroy
    /// their long-note guides.
    /// </summary>
    List<DanceNote> _curNotes = new List<DanceNote>();
    List<DanceNote> _curButtons = new List<DanceNote>();
    /// <summary>
    /// Fever button indices that currently hold a live note, so a new fever note never lands on an
    /// occupied button.
    /// </summary>
    Dictionary<int, DanceNote> _feverButtons = new Dictionary<int, DanceNote>();

    /// <summary>
    /// Zero-based wave counter. It is -1 before the first wave and int.MaxValue once the game is
    /// ending, which makes Update return at its top.
    /// </summary>
    int _curPlay = -1;
    /// <summary>
    /// Last button the pointer entered while a long note was held; JudgeLong requires it to equal
    /// the tail's Position.
    /// </summary>
    int _cacheIndex = -1;
    /// <summary>
    /// List index and head note of the long note being held. Its tail is the next list entry,
    /// because loadData adds each tail straight after its head.
    /// </summary>
    Pair<int, DanceNote> _judgeLong;

    NDGameMiniDance _data;

	/// <summary>
	/// One note of a wave. IsJudge is a state code: 0 waiting; -1 shown by the NPC or live in
	/// fever; 4 long head past its time; 1, 2 and 3 hit as GOOD, GREAT and PERFECT; 5 missed or
	/// resolved; -2, 11 and 12 special fever notes.
	/// </summary>
	public class DanceNote
	{
		/// <summary>
		/// 1 tap, 2 long-note head, 3 long-note tail.
		/// </summary>
		public int Type;
		/// <summary>
		/// Index into JudgeButton. Fever notes get it only when Update makes them appear.
		/// </summary>
		public int Position;
		/// <summary>
		/// Time on the turn clock. loadData gives NoteEnd the same value; JudgeLong times releases
		/// against the tail's NoteEnd.
		/// </summary>
		public float NoteStart;
		public float NoteEnd;
		public int IsJudge;
		/// <summary>
		/// 1 plain, 3 coin, 4 gift, 5 heal. Judge pays coin and gift only on PERFECT, and heal on
		/// any hit grade.
		/// </summary>
		public int UseItem;
		/// <summary>
		/// Grade of a long note's head press. JudgeLong counts and scores it again when the release
		/// is judged.
		/// </summary>
		public NDGame.NoteGageType SelectScore;
		/// <summary>
		/// Guide object spawned when the note's guide appears; it is destroyed once the note is
		/// judged.
		/// </summary>
		public GameObject JudgeEffect;
		/// <summary>
		/// Connector guide from a long head to its tail; only set on heads.
		/// </summary>
		public GameObject LongNote;

		public DanceNote()
        {
			IsJudge = 0;
		}
	}

	/// <summary>
	/// Exposes the live note list. Replacing it swaps the list that Update, Judge and JudgeLong
	/// iterate.
	/// </summary>
	public List<DanceNote> GameNotes
    {
        get
        {
            return _curNotes;
        }
        set
        {
            _curNotes = value;
        }
    }

    /// <summary>
    /// -1 before the first wave and int.MaxValue once the game is ending.
    /// </summary>
    public int CurrentWave
    {
        get
        {
            return _curPlay;
        }
    }

    /// <summary>
    /// Setting -1 stops the turn clock, and with it all note activity in Update.
    /// </summary>
    public float DeltaTime
    {
        get
        {
            return _deltaTime;
        }
        set
        {
            _deltaTime = value;
        }
    }

    /// <summary>
    /// Puts the scene into its idle pre-game state: clocks stopped (-1 and float.MaxValue), camera
    /// motion off, combo text hidden at zero scale, menus and buttons hidden. startReady repeats
    /// the button reset before play starts.
    /// </summary>
    void Start()
    {
        RemainTime = -1f;
        _deltaTime = -1f;
        _lastTime = float.MaxValue;
        // The song plays from the main camera's AudioSource, which gameEnd, Pause, the continue
        // dialog and the resume resync also use.
        _source = MainCamera.GetComponent<AudioSource>();
        MainCamera.transform.parent.GetComponent<CameraSwitcher>().enabled = false;
        MainCamera.GetComponent<JitterMotion>().enabled = false;
        ComboText.transform.localScale = Vector3.zero;
        ComboTextNum.transform.localScale = Vector3.zero;

        Menu.gameObject.SetActive(false);

        ReadyBoard.gameObject.SetActive(false);

        Warning.SetActive(false);

        Viewing.gameObject.SetActive(false);

        for(int i = 0; i < FeverButton.Length; i++)
        {
            // Uses the inspector FeverLimitTime. startReady assigns it again after valueInit may
            // have changed the limit.
            FeverButton[i].GetComponent<NDGameDanceFeverButton>().RemainTime = FeverLimitTime;
            FeverButton[i].gameObject.SetActive(false);

            EffectButton[i].enabled = false;

            JudgeButton[i].gameObject.SetActive(false);
        }

        FeverCover.gameObject.SetActive(false);
    }

	/// <summary>
	/// Drops references to scene objects, sprites and note lists when the behaviour is destroyed.
	/// The lists become null, so nothing may iterate them afterwards.
	/// </summary>
	void OnDestroy()
	{
        for (int i = 0; i < TextBoardSprite.Length; i++)
        {
            TextBoardSprite[i] = null;
        }
        for (int i = 0; i < JudgeButtonSprite.Length; i++)
        {
            JudgeButtonSprite[i] = null;
        }
        for (int i = 0; i < JudgeButton.Length; i++)
        {
            JudgeButton[i] = null;
        }
        for (int i = 0; i < FeverButton.Length; i++)
        {
            FeverButton[i] = null;
        }
        for (int i = 0; i < EffectButton.Length; i++)
        {
            EffectButton[i] = null;
        }
        FeverImage = null;
        FeverCover = null;
        ComboText = null;
        ComboTextNum = null;
        UserDoll = null;
        NPCDoll = null;
        FriendDoll = null;
        World = null;
        MainCamera = null;
        CoinGet = null;
        GiftGet = null;
        TextBoard = null;
        TextBoardBg = null;
        GameText1 = null;
        GameText2 = null;
        ReadyBoard = null;
        JudgeEffect = null;
        JudgeText = null;
        LongNoteGuide = null;
        ButtonLayer = null;
        JudgeLayer = null;
        ConditionLayer = null;
        for (int i = 0; i < FeverEffect.Length ; i++)
        {
            FeverEffect[i] = null;
        }
        Viewing = null;
        Topbar = null;
        Menu = null;

        _source = null;

        _curNotes.Clear();
        _curNotes = null;
        _curButtons.Clear();
        _curButtons = null;
        _feverButtons.Clear();
        _feverButtons = null;

        _data = null;
        _judgeLong = null;
    }

    /// <summary>
    /// Loads match settings from NDGameManager unless Debug is set, in which case the inspector
    /// values stay. It waits out a running tutorial, resets the counters and top bar, then starts
    /// startReady.
    /// </summary>
    IEnumerator valueInit()
    {
        if(!Debug)
        {
            _data = NDGameManager.Instance.GameMiniDance;

            Tutorial = _data.IsTutorial;
        }

        // Polls once a frame and continues only after Tutorial turns false.
        if(Tutorial)
        {
            TutorialComp.StartTutorial = true;

            while(Tutorial)
            {
                yield return null;
            }
        }
        else
        {
            TutorialComp.gameObject.SetActive(false);
        }

        if(!Debug)
        {
            _source.clip = NDGameManager.Instance.SelectSong.Mp3Asset.Bundle;
            // Game length is the song length; Update ends the game once RemainTime exceeds it.
            GameRemainTime = _source.clip.length;

            // Item caps for the whole game. loadData decrements them each time their item band is
            // rolled.
            LifeMax = Life = _data.Hp;
            GiftMaxCount = ((JToken)_data.JsonItemDrop["item"]).Value<int>();
            CoinMaxCount = ((JToken)_data.JsonItemDrop["coin"]).Value<int>();
            HealMaxCount = ((JToken)_data.JsonItemDrop["recovery"]).Value<int>();

            FeverLimitTime = 1.1f + _data.PlusNoteInvisibleSec;

            PerfectScore = _data.NoteScoreInfo[NDGame.NoteGageType.PERFECT];
            GreatScore = _data.NoteScoreInfo[NDGame.NoteGageType.GREAT];
            GoodScore = _data.NoteScoreInfo[NDGame.NoteGageType.GOOD];

            PerfectHeal = _data.RecoveryInfo[NDGame.NoteGageType.PERFECT];
            GreatHeal = _data.RecoveryInfo[NDGame.NoteGageType.GREAT];
            GoodHeal = _data.RecoveryInfo[NDGame.NoteGageType.GOOD];

            MistakeGreatValue = _data.DecreaseHpInfo[NDGame.NoteGageType.GREAT];
            MistakeGoodValue = _data.DecreaseHpInfo[NDGame.NoteGageType.GOOD];
            MistakeMissValue = _data.DecreaseHpInfo[NDGame.NoteGageType.MISS];

            // Example: Stage 1 gives 0. startReady clears _hasMiss before the first playNPC, which
            // adds one, so wave one reads ArrDifficulty[0].
            GameDifficulty = _data.Stage - 1;
        }
        
        FeverCount = 0f;
        _curPlay = -1;
        Combo = 0;
        Score = 0f;

        countInit();
        Topbar.Reset();

        // Started as a separate coroutine, so valueInit finishes here.
        StartCoroutine(startReady());
    }

    /// <summary>
    /// Plays the scripted intro with UI input blocked: opening view, camera intro, READY, then GO.
    /// After that it restores input, marks the game as running and starts the first wave.
    /// </summary>
    IEnumerator startReady()
    {
        // Disabling the EventSystem stops UI taps until the intro has finished.
        EventSystem evt = FindObjectOfType<EventSystem>();
        evt.enabled = false;

        Viewing.gameObject.SetActive(true);
        Viewing.Opening();

        for(int i = 0; i < FeverButton.Length; i++)
        {
            FeverButton[i].GetComponent<NDGameDanceFeverButton>().RemainTime = FeverLimitTime;
            FeverButton[i].gameObject.SetActive(false);

            EffectButton[i].enabled = false;

            JudgeButton[i].gameObject.SetActive(false);
        }

        FeverCover.gameObject.SetActive(false);

        
        GetComponent<NDGameDanceFeverDirection>().Start();

        MainCamera.GetComponent<Animation>().Play("minigame_camera_intro", PlayMode.StopAll);

        // A UniRx timer, tied to this object's lifetime by AddTo, moves the player doll to its
        // play spot three seconds in, while the camera intro runs.
        Observable.Timer(System.TimeSpan.FromSeconds(3.0d))
            .Subscribe(_ =>
            {
                UserDoll.transform.localPosition = new Vector3(-1.4f, 0f, 2.01f);
                UserDoll.transform.rotation = Quaternion.Euler(new Vector3(0f, 140f, 0f));
            })
            .AddTo(this);

        GameText1.gameObject.SetActive(false);
        GameText2.gameObject.SetActive(false);

        // The waits of 1.5 s, 1 s and 1 s put READY at 1.5 s, GO at 2.5 s and the first wave at
        // 3.5 s.
        yield return new WaitForSeconds(1.5f);

        GameText1.gameObject.SetActive(true);
        GameText1.GetComponent<Animation>().Play("minigame_ready", PlayMode.StopAll);

        yield return new WaitForSeconds(1f);

        GameText2.gameObject.SetActive(true);
        GameText2.GetComponent<Animation>().Play("minigame_go", PlayMode.StopAll);

        yield return new WaitForSeconds(1f);

        Viewing.gameObject.SetActive(false);

        GameText1.gameObject.SetActive(false);
        GameText2.gameObject.SetActive(false);

        // FeverCover becomes visible once play starts; from here Update fades its images by combo.
        FeverCover.gameObject.SetActive(true);

        evt.enabled = true;

        _hasMiss = false;
        // RemainTime 0 instead of -1 marks the game as running, which enables Pause and the resume
        // resync. It starts accruing only once playNPC sets _lastTime.
        RemainTime = 0f;
        StartCoroutine(playNPC());
    }

    /// <summary>
    /// Runs a fever round. It stops the turn clock, clears long-note guides, switches every button
    /// to fever style and shows the FEVER TIME banner outside the tutorial. It then spawns fever
    /// batches until Update drains FeverCount to zero, restores the buttons and hands back to
    /// playNPC.
    /// </summary>
    IEnumerator playFever()
    {
        // Stopping the clock first keeps Update from triggering another turn switch during the
        // banner waits.
        _deltaTime = -1f;
        _isInteractable = false;
        _isYourTurn = false;

        _feverButtons.Clear();

        foreach (DanceNote tmp in _curButtons)
        {
            if(tmp.LongNote != null)
            {
                Destroy(tmp.LongNote);
                tmp.LongNote = null;
            }
        }

        for (int i = 0; i < JudgeButton.Length; i++)
        {
            // Sprite 2 and animator Fever 1 give every button the fever look; child 0 stays hidden
            // until playNPC shows it again.
            JudgeButton[i].sprite = JudgeButtonSprite[2];
            JudgeButton[i].gameObject.SetActive(true);
            JudgeButton[i].GetComponent<Animator>().SetInteger("Fever", 1);

            EffectButton[i].enabled = false;
            EffectButton[i].GetComponent<Animator>().SetInteger("Fever", 1);

            JudgeButton[i].transform.GetChild(0).gameObject.SetActive(false);
        }

        if(!Tutorial)
        {
            GetComponent<NDGameDanceFeverDirection>().ActiveDirection(null);

            yield return new WaitForSeconds(1f);

            ReadyBoard.gameObject.SetActive(true);

            ReadyBoard.enableVertexGradient = false;
            // The fever banner uses a gradient face texture in place of the vertex gradient;
            // playNPC restores the vertex gradient and clears the texture.
            ReadyBoard.fontSharedMaterial.SetTexture("_FaceTex", Resources.Load<Texture>("Game/Dance/minigame_ui_font_gradient_fever"));

            ReadyBoard.text = "FEVER TIME !!";
            ReadyBoard.GetComponent<Animation>().Play("minigame_ui_fevertime", PlayMode.StopAll);
        }
		// The fever sound plays in the tutorial too; only the direction and banner are skipped
		// there.
		_source.PlayOneShot(FeverEffectSound);

		yield return new WaitForSeconds(1.5f);

        // _isFever turns on only after the 1.5 s wait, so Update's fever branch and the gauge
        // drain start from here.
        _isFever = true;
        ReadyBoard.gameObject.SetActive(false);

		// Update clears _curNotes once FeverCount reaches zero, which ends the inner loop. Each
		// outer pass loads a new batch and restarts the clock at 0.
		while (FeverCount > 0f)
        {
            _curButtons.Clear();
            _curNotes = loadData();
            _deltaTime = 0f;
            while (_curNotes.Count > 0)
            {
                // Runs on the first frame of a batch only: marks the turn as the player's and
                // opens input.
                if (!_isYourTurn)
                {
                    _isYourTurn = true;

                    _curButtons.Clear();

                    _isInteractable = true;

                    for (int i = 0; i < JudgeButton.Length; i++)
                    {
                        JudgeButton[i].sprite = JudgeButtonSprite[2];
                        JudgeButton[i].gameObject.SetActive(true);
                    }
                }
				
				yield return null;
			}
        }

        FeverCount = 0f;
        _isInteractable = false;

        for (int i = 0; i < JudgeButton.Length; i++)
        {
            JudgeButton[i].sprite = JudgeButtonSprite[2];
            JudgeButton[i].gameObject.SetActive(true);
            JudgeButton[i].GetComponent<Animator>().SetInteger("Fever", 0);

            FeverButton[i].gameObject.SetActive(false);

            EffectButton[i].GetComponent<Animator>().SetInteger("Fever", 0);
            EffectButton[i].enabled = false;
        }

        ReadyBoard.gameObject.SetActive(true);

        ReadyBoard.text = "FEVER END";

        // The banner is hidden in the direction's completion callback rather than after a fixed
        // wait.
        GetComponent<NDGameDanceFeverDirection>().InactiveDirection(() =>
        {
            ReadyBoard.gameObject.SetActive(false);
        });

        yield return new WaitForSeconds(1f);

        StartCoroutine(playNPC());
        FeverCount = 0f;
    }

    /// <summary>
    /// Starts the next wave with the NPC demonstrating. It raises the difficulty if no miss has
    /// been recorded, resets the flags, turns the camera, resets the buttons to sprite 0 and
    /// announces the wave. It then loads the difficulty row and a new note list, and 0.75 s later
    /// restarts the clock.
    /// </summary>
    IEnumerator playNPC()
    {
        if(!_hasMiss)
        {
            GameDifficulty++;
        }
        // The banner shows _curPlay + 1, so the first wave reads WAVE 1.
        _curPlay++;
        _deltaTime = -1f;
        _isYourTurn = false;
        _isFever = false;
        _isInteractable = false;

        // The camera turns to y -330 for the NPC turn; playUser turns it to 330 for the player's.
        iTween.RotateTo(MainCamera, iTween.Hash("y", -330, "time", 0.5f));

        for (int i = 0; i < JudgeButton.Length; i++)
        {
            // Sprite 0 marks the watching turn. Buttons are shown so the NPC's notes can flash on
            // them.
            JudgeButton[i].sprite = JudgeButtonSprite[0];
            JudgeButton[i].gameObject.SetActive(true);
            JudgeButton[i].transform.GetChild(0).gameObject.SetActive(true);
        }

        FeverCover.gameObject.SetActive(true);

        // Long-note guides from the previous player turn are still in the scene, so they are
        // destroyed here.
        foreach (DanceNote tmp in _curButtons)
        {
            if (tmp.LongNote != null)
            {
                Destroy(tmp.LongNote);
                tmp.LongNote = null;
            }
        }
        _curButtons.Clear();

        if(!Tutorial)
        {
            ReadyBoard.gameObject.SetActive(true);

            ReadyBoard.enableVertexGradient = true;
            ReadyBoard.fontSharedMaterial.SetTexture("_FaceTex", null);
            ReadyBoard.text = "WAVE " + (_curPlay + 1);

            yield return new WaitForSeconds(0.5f);

            ReadyBoard.gameObject.SetActive(false);

            StartCoroutine(textBoardDisplay("SION'S TURN!", TextBoardBGColorYellow));

            if (!Debug)
            {
                // GameDifficulty counts from 1 at this point, so the row index is one less.
                NDGameMiniDanceDifficulty diffVal = _data.ArrDifficulty[GameDifficulty - 1];
                GameNoteMin = diffVal.NoteCount.First;
                GameNoteMax = diffVal.NoteCount.Second;
                // FeverGauge pairs the gauge capacity with the gain per hit. FeverTime is extended
                // by PlusFeverSec.
                FeverMaxCount = diffVal.FeverGauge.First;
                FeverAmount = diffVal.FeverGauge.Second;
                FeverTime = diffVal.FeverTime + _data.PlusFeverSec;
                GameSpeed = diffVal.GameSpeed;
                GiftRate = diffVal.ItemRate;
                CoinRate = diffVal.CoinRate;
                HealRate = diffVal.RecoveryRate;
                FeverNoteRate = diffVal.FeverNote;
                LongNoteRate = diffVal.LongNoteRate;

                FeverNoteGap = diffVal.FeverNoteGap;
            }

            // _lastTime 6.25 leaves one second after the 5.25 s span over which loadData spreads
            // the notes.
            _curNotes = loadData();
            _lastTime = 6.25f;
        }

        yield return new WaitForSeconds(0.75f);

        // The song starts on the first wave and keeps playing across later turns.
        if (!_source.isPlaying)
        {
            _source.Play();
        }
        // Restarting the clock at 0 begins note spawning for this wave.
        _deltaTime = 0f;
    }

    /// <summary>
    /// Hands the same note list to the player. Outside the tutorial it announces the turn, turns
    /// the camera and waits 0.75 s. It then opens input, switches the buttons to sprite 1, puts
    /// long-note guides into mode 1 and restarts the clock at 0, so the note times replay from the
    /// start.
    /// </summary>
    IEnumerator playUser()
    {
        _deltaTime = -1f;
        _isYourTurn = true;

        if(!Tutorial)
        {
            StartCoroutine(textBoardDisplay("YOUR TURN!", TextBoardBGColorYellow));

            iTween.RotateTo(MainCamera, iTween.Hash("y", 330, "time", 0.5f));

            yield return new WaitForSeconds(0.75f);
        }

        _isInteractable = true;

        // Clears any long note still armed from an earlier turn, so a stray release does nothing.
        _judgeLong = null;

        for (int i = 0; i < JudgeButton.Length; i++)
        {
            // Every button gets sprite 1; the loop over _curButtons repeats this for the buttons
            // with shown notes and sets their long-note guides to mode 1.
            JudgeButton[i].sprite = JudgeButtonSprite[1];
        }

        foreach (DanceNote tmp in _curButtons)
        {
            JudgeButton[tmp.Position].sprite = JudgeButtonSprite[1];
            if (tmp.LongNote != null)
            {
                tmp.LongNote.GetComponent<NDGameDanceLongNote>().SetMode(1);
            }
        }

        _deltaTime = 0f;
    }

    /// <summary>
    /// Stops play and tears down fever and note visuals. It sends the result JSON to
    /// NDGameManager.EndMiniGame and waits until Viewing.Result is filled by the callback. It then
    /// runs the ending (game-service reports, automatic camera cuts, doll poses and reactions) and,
    /// once Viewing.Result is null again, loads the result scene.
    /// </summary>
    IEnumerator gameEnd(bool isSuccess)
    {
		_source.Pause();

		// float.MaxValue and -1 stop RemainTime and the turn clock, so Update neither ends nor
		// advances anything while the ending runs.
		_lastTime = float.MaxValue;
        RemainTime = -1f;
        _deltaTime = -1f;
        _isYourTurn = false;
        _isInteractable = false;

        Warning.SetActive(false);

        TextBoard.transform.parent.gameObject.SetActive(false);
        GameText1.gameObject.SetActive(false);
        GameText2.gameObject.SetActive(false);

        ReadyBoard.gameObject.SetActive(false);

        // A fever in progress gets the same button reset as the end of playFever, plus a 1 s wait
        // for the direction to close.
        if(_isFever)
        {
            FeverCount = 0f;
            _isInteractable = false;

            for (int i = 0; i < JudgeButton.Length; i++)
            {
                JudgeButton[i].sprite = JudgeButtonSprite[2];
                JudgeButton[i].gameObject.SetActive(true);
                FeverButton[i].gameObject.SetActive(false);
                EffectButton[i].enabled = false;
            }

            GetComponent<NDGameDanceFeverDirection>().InactiveDirection(() =>
            {
            });

            yield return new WaitForSeconds(1f);
        }

        FeverCover.SetActive(false);
        FeverImage.gameObject.SetActive(false);

        for (int i = 0; i < JudgeButton.Length; i++)
        {
            JudgeButton[i].gameObject.SetActive(false);
            EffectButton[i].enabled = false;
        }

        // Guides and connectors still in the scene are destroyed; the note list itself is left as
        // it is.
        foreach(DanceNote note in _curButtons)
        {
            if(note.LongNote != null)
            {
                Destroy(note.LongNote);
            }
            if(note.JudgeEffect != null)
            {
                Destroy(note.JudgeEffect);
            }
        }

        Viewing.gameObject.SetActive(true);
        // Viewing.Ending receives the outcome and the top bar.
        Viewing.Ending(isSuccess, Topbar);

        // Payload: the clear flag, item and coin counts from _itemCount, the continues used, and
        // the per-grade score objects under normal.
        Json.JObject jobj = new Json.JObject();
        jobj["clear"] = isSuccess;

        int itemCount = 0;
        // A missing key writes 0 through the ternary.
        jobj["item"] = (_itemCount.TryGetValue((int)NDGameBehaviour.SpecialNote.GIFT, out itemCount) ? itemCount : 0);
        jobj["coin"] = (_itemCount.TryGetValue((int)NDGameBehaviour.SpecialNote.COIN, out itemCount) ? itemCount : 0);
        jobj["continue"] = Continue;

        Json.JObject scoreJObj = new Json.JObject();
        foreach (KeyValuePair<string, Json.JObject> tmp in _scoreCount)
        {
            scoreJObj[tmp.Key] = tmp.Value;
        }

        jobj["normal"] = scoreJObj;

        // Status 1 stores the server's gameresult for the wait below. Any other status sends the
        // world back to the main scene instead of showing a result.
        NDGameManager.Instance.EndMiniGame(jobj, (int status, Json.JObject json) =>
        {
            if(status == 1)
            {
                Viewing.Result = ((JToken)json["gameresult"]).Value<Json.JObject>();
            }
            else
            {
                NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
                NDMainLoadingScene.LoadScene(true, Menu.Cameras);
            }
        });
        yield return new WaitForSeconds(2f);

        // Polls each frame until the callback has set the result.
        while(Viewing.Result == null)
        {
            yield return null;
        }

        // Progress and leaderboard reports go out only when the local game-services user is
        // authenticated; the score is cast to long.
        if(NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            NPBinding.GameServices.ReportProgressWithGlobalID("dancelesson_success_1", 1, null);
            NPBinding.GameServices.ReportProgressWithGlobalID("dancelesson_success_10", 1, null);
            NPBinding.GameServices.ReportProgressWithGlobalID("dancelesson_success_30", 1, null);
            NPBinding.GameServices.ReportProgressWithGlobalID("dancelesson_success_60", 1, null);
            NPBinding.GameServices.ReportProgressWithGlobalID("dancelesson_success_100", 1, null);

            NPBinding.GameServices.ReportScoreWithGlobalID("shake_fan_leaderboard_4", (long)Score, null);
        }

        // Once the results arrive, the camera rig switches to automatic cuts. The dolls line up
        // facing the same way: the user at the origin, the NPC at x 2 and the friend at x -2.
        MainCamera.GetComponent<JitterMotion>().enabled = true;
        CameraSwitcher csw = MainCamera.transform.parent.GetComponent<CameraSwitcher>();
        csw.enabled = true;

        // One frame passes after CameraSwitcher is enabled before StartAutoChange is called.
        yield return null;

        csw.StartAutoChange();
        MainCamera.transform.localPosition = new Vector3(0f, 4f, -4f);
        MainCamera.transform.localRotation = Quaternion.Euler(new Vector3(30f, 0f, 0f));

        UserDoll.transform.localPosition = Vector3.zero;
        UserDoll.transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));

        NPCDoll.transform.localPosition = new Vector3(2f, 0f, 3f);
        NPCDoll.transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));

        FriendDoll.transform.localPosition = new Vector3(-2f, 0f, 3f);
        FriendDoll.transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));
        FriendDoll.gameObject.SetActive(true);

        // Each doll gets a Success or Fail trigger. Its animator callback picks happy or smile on
        // success, otherwise dizzy, surprise or sad with equal odds.
        UserDoll.BaseAnimator.SetTrigger(isSuccess ? "Success" : "Fail");
        UserDoll.BaseAnimator.GetBehaviour<dAnimatorCallback>().Callback += 
            (AnimatorStateInfo info) =>
            {
                if(isSuccess)
                {
                    UserDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile");
                }
                else
                {
                    string emotion = "face_emotion_dizzy";
                    int num = Random.Range(0, 3);
                    if(num == 1)
                    {
                        emotion = "face_emotion_surprise";
                    }
                    else if(num == 2)
                    {
                        emotion = "face_emotion_sad";
                    }
                    UserDoll.Emotion(emotion);
                }
            };

        // The reactions are staggered by random gaps of 0 to 0.5 s between dolls.
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));


        FriendDoll.BaseAnimator.SetTrigger(isSuccess ? "Success" : "Fail");
        FriendDoll.BaseAnimator.GetBehaviour<dAnimatorCallback>().Callback += 
            (AnimatorStateInfo info) =>
            {
                if(isSuccess)
                {
                    FriendDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile");
                }
                else
                {
                    string emotion = "face_emotion_dizzy";
                    int num = Random.Range(0, 3);
                    if(num == 1)
                    {
                        emotion = "face_emotion_surprise";
                    }
                    else if(num == 2)
                    {
                        emotion = "face_emotion_sad";
                    }
                    FriendDoll.Emotion(emotion);
                }
            };

        yield return new WaitForSeconds(Random.Range(0f, 0.5f));


        NPCDoll.BaseAnimator.SetTrigger(isSuccess ? "Success" : "Fail");
        NPCDoll.BaseAnimator.GetBehaviour<dAnimatorCallback>().Callback += 
            (AnimatorStateInfo info) =>
            {
                if(isSuccess)
                {
                    NPCDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile");
                }
                else
                {
                    string emotion = "face_emotion_dizzy";
                    int num = Random.Range(0, 3);
                    if(num == 1)
                    {
                        emotion = "face_emotion_surprise";
                    }
                    else if(num == 2)
                    {
                        emotion = "face_emotion_sad";
                    }
                    NPCDoll.Emotion(emotion);
                }
            };

        // Waits until Viewing.Result goes back to null before loading the result scene.
        while (Viewing.Result != null)
        {
            yield return null;
        }

        NDApplication.Instance.WorldState = NDWorldManager.State.RESULT;
        NDMainLoadingScene.LoadScene(true, Menu.Cameras);
    }

    /// <summary>
    /// Triggers the label animation and sets the text and background sprite; color indexes
    /// TextBoardSprite. It yields once and ends.
    /// </summary>
    IEnumerator textBoardDisplay(string text, int color)
    {
        TextBoard.transform.parent.GetComponent<Animator>().SetTrigger("LabelText");

        // Example: color 2 (Yellow) selects TextBoardSprite[2].
        TextBoardBg.sprite = TextBoardSprite[color];
        TextBoard.text = text;

        yield return null;
    }

    /// <summary>
    /// Per-frame driver, in this order: game-over and continue checks, note spawning and timeout
    /// judging for the current phase, HUD updates, clock advance, and the turn switch when the
    /// clock passes _lastTime.
    /// </summary>
    void Update()
    {
		// int.MaxValue means gameEnd has started, so every later frame returns here.
		if (_curPlay != int.MaxValue)
		{
            // A continue is offered only when life is gone, the account's tutorial step is 0 and
            // this is not a challenge game. It costs 50 cash and refills Life to LifeMax.
            if (Life <= 0f && NDAccountManager.Instance.MainUser.TutorialStep == 0 && !NDGameManager.Instance.IsChallengeGame)
            {
                if (NDAccountManager.Instance.MainUser.Cash >= 50)
                {
                    ContinueView.Pause(_source, (bool isContinue) =>
                    {
                        if (isContinue)
                        {
                            NDAccountManager.Instance.MainUser.Cash -= 50;
                            Life = LifeMax;
                            Continue++;
                        }
                        else
                        {
                            _curPlay = int.MaxValue;
                            // isSuccess needs life left and play time past the song length. A
                            // declined continue only happens with Life at or below 0, so it is
                            // false here.
                            bool isSuccess = (Life > 0 && RemainTime > GameRemainTime);

                            // StopAllCoroutines halts any phase coroutine mid-wait, so none can
                            // start a new turn after the ending begins.
                            StopAllCoroutines();
                            StartCoroutine(gameEnd(isSuccess));
                        }
                    });
                }
                else
                {
                    _curPlay = int.MaxValue;
                    bool isSuccess = (Life > 0 && RemainTime > GameRemainTime);

                    StopAllCoroutines();
                    StartCoroutine(gameEnd(isSuccess));
                    return;
                }
            }
			else if (Life <= 0f || RemainTime > GameRemainTime)
			{
                // Without a continue offer, running out of life fails and outlasting the song
                // succeeds.
                _curPlay = int.MaxValue;
                bool isSuccess = (Life > 0 && RemainTime > GameRemainTime);

                StopAllCoroutines();
                StartCoroutine(gameEnd(isSuccess));
                return;
            }
		}
		else
		{
			return;
		}

		// Nothing below spawns or judges notes while the clock is stopped at -1.
		if (_deltaTime > -1f)
        {
            if(!_isFever)
            {
                List<DanceNote> curNotes = _curNotes;

                for (int i = 0; i < curNotes.Count; i++)
                {
                    // NPC turn: each note whose time has passed is shown once (IsJudge 0 to -1).
                    // The NPC dances it, its button flashes, and the note joins _curButtons.
                    if (!_isYourTurn)
                    {
                        DanceNote curNote = curNotes[i];
                        if (curNote.IsJudge == 0 && curNote.NoteStart < _deltaTime)
                        {
                            curNote.IsJudge = -1;
                            
                            GameObject judge = GameObject.Instantiate(JudgeEffect);
                            if (curNote.Type == 1)
                            {
                                judge.name = string.Format("[{0}]", curNote.NoteStart);

                                // Animator trigger names are 1-based with two digits: Position 0
                                // fires minigame_dance_01.
                                NPCDoll.BaseAnimator.SetTrigger(string.Format("minigame_dance_{0:D2}", curNote.Position + 1));

                                Image btn = JudgeButton[curNote.Position];
                                btn.gameObject.SetActive(true);

                                judge.GetComponent<NDGameJudgeEffect>().GuideAnimation(btn, 0, false);

                                _source.PlayOneShot(NoteEffectSound);
                            }
                            else if (curNote.Type == 2)
                            {
                                judge.name = string.Format("[{0} ~ ", curNote.NoteStart);

                                GameObject longNote = GameObject.Instantiate(LongNoteGuide);
                                NDGameDanceLongNote ldl = longNote.GetComponent<NDGameDanceLongNote>();
                                // A long head draws its guide to the following entry, its tail,
                                // lasting the tail's time minus the head's.
                                ldl.SetParent(JudgeButton[curNote.Position].gameObject, curNote.Position, curNotes[i + 1].Position, curNotes[i + 1].NoteStart - curNote.NoteStart);
                                ldl.SetMode(0);

                                curNote.LongNote = longNote;

                                Image btn = JudgeButton[curNote.Position];
                                btn.gameObject.SetActive(true);

                                judge.GetComponent<NDGameJudgeEffect>().GuideAnimation(btn, 0, true);

                                _source.PlayOneShot(NoteEffectSound);

                                btn = JudgeButton[curNotes[i + 1].Position];
                                btn.gameObject.SetActive(true);
                            }
							else if (curNote.Type == 3)
							{
								judge.name = string.Format(" ~ {0}]", curNote.NoteEnd);

								Image btn = JudgeButton[curNote.Position];

								judge.GetComponent<NDGameJudgeEffect>().GuideAnimation(btn, 1, true);

								_source.PlayOneShot(NoteEffectSound);
							}

							// Every shown note presses its button: Pressed now, PointerUp on the
							// next frame.
							JudgeButton[curNote.Position].GetComponent<Animator>().SetTrigger("Pressed");

                            // The one-frame UniRx delay lets the press animation start before it
                            // is released.
                            Observable.TimerFrame(1)
                                .Subscribe(_ => {
                                    JudgeButton[curNote.Position].GetComponent<Animator>().SetTrigger("PointerUp");
                                });

                            _curButtons.Add(curNote);
                        }
                    }
                    else
                    {
                        // Player turn: each note's guide appears 0.5 s before its time (IsJudge -1
                        // to 0). Once its time passes, a long head moves to 4. Any note still at 0
                        // or 4 more than 0.5 s late is judged automatically, which lands outside
                        // every hit window.
                        DanceNote curNote = curNotes[i];
                        if (curNote.IsJudge == -1 && curNote.NoteStart - 0.5f < _deltaTime)
                        {
                            curNote.IsJudge = 0;

                            GameObject judge = GameObject.Instantiate(JudgeEffect);
                            if (curNote.Type == 1)
                            {
                                judge.name = string.Format("[{0}]", curNote.NoteStart);

                                judge.GetComponent<NDGameJudgeEffect>().PlayAnimation(JudgeButton[curNote.Position], curNote.UseItem, false);

                                if (curNote.UseItem > 1)
                                {
                                    // Item notes show an overlay: UseItem 3, 4 and 5 select
                                    // JudgeButtonSprite 7, 8 and 9.
                                    EffectButton[curNote.Position].sprite = JudgeButtonSprite[4 + curNote.UseItem];
                                    EffectButton[curNote.Position].SetNativeSize();

                                    EffectButton[curNote.Position].enabled = true;
                                }
                            }
							else
							{
								judge.name = string.Format("[{0} ~ {1}]", curNote.NoteStart, curNote.NoteEnd);

								// Long notes use guide style 2 for a head and 3 for a tail.
								judge.GetComponent<NDGameJudgeEffect>().PlayAnimation(JudgeButton[curNote.Position], (curNote.Type == 2 ? 2 : 3), true);
							}

							curNote.JudgeEffect = judge;
                        }

                        // The head check comes first, so a head at 0 past its time moves to 4
                        // instead of being timed out on that frame.
                        if (curNote.IsJudge == 0 && curNote.Type == 2 && curNote.NoteStart < _deltaTime)
                        {
                            curNote.IsJudge = 4;

                            GameObject longNote = curNote.LongNote;
                            NDGameDanceLongNote ldl = longNote.GetComponent<NDGameDanceLongNote>();
                            ldl.Reset();
                        }
                        else if (curNote.IsJudge == 0 || curNote.IsJudge == 4)
                        {
                            // Example: a note at 2.0 s is force-judged on the first frame after
                            // 2.5 s.
                            if (_deltaTime - curNote.NoteStart > 0.5f)
                            {
                                Judge(curNote.Position);
                            }
                        }
                    }
                }
            }
            else
            {
                // Fever drains the gauge at FeverMaxCount / FeverTime per second, so a full gauge
                // lasts FeverTime seconds. Example: capacity 100 and 5 s drain 20 per second.
                FeverCount -= Time.smoothDeltaTime * (FeverMaxCount / FeverTime);
                if(FeverCount > 0f)
                {
                    List<DanceNote> curNotes = _curNotes;
                    for (int i = 0; i < curNotes.Count; i++)
                    {
                        DanceNote curNote = curNotes[i];
                        if (curNote.IsJudge == 0 && curNote.NoteStart < _deltaTime)
                        {
                            curNote.IsJudge = -1;

                            // Rerolls random positions until it finds one not held in
                            // _feverButtons.
                            int pos = UnityEngine.Random.Range(0, JudgeButton.Length);
                            DanceNote tmp;
                            while(_feverButtons.TryGetValue(pos, out tmp))
                            {
                                pos = UnityEngine.Random.Range(0, JudgeButton.Length);
                            }
                            // The position is taken before the note's type is rolled; Judge frees
                            // it when the note resolves.
                            _feverButtons[pos] = curNote;
                            curNote.Position = pos;

                            GameObject judge = GameObject.Instantiate(JudgeEffect);
                            judge.name = string.Format("[{0}]", curNote.NoteStart);
                            judge.GetComponent<NDGameJudgeEffect>().JudgeAnimation(JudgeButton[curNote.Position], "PERFECT", 1);
                            curNote.JudgeEffect = judge;

                            EffectButton[curNote.Position].enabled = false;

                            JudgeButton[curNote.Position].GetComponent<Animator>().SetInteger("Fever", 2);
                            EffectButton[curNote.Position].GetComponent<Animator>().SetInteger("Fever", 2);

                            // The fever button at this position appears with the RemainTime that
                            // startReady gave it.
                            FeverButton[curNote.Position].gameObject.SetActive(true);

                            // Example with [1]=0.1, [2]=0.05 and [3]=0.1: rnd 0.07 gives -2, 0.15
                            // gives 11, 0.22 gives 12, and 0.5 stays a plain -1 note.
                            float rnd = UnityEngine.Random.value;
                            if(rnd < FeverNoteRate[3])
                            {
                                curNote.IsJudge = -2;
                                EffectButton[curNote.Position].sprite = JudgeButtonSprite[3];
                                EffectButton[curNote.Position].SetNativeSize();

                                EffectButton[curNote.Position].enabled = true;
                            }
                            else if(rnd < FeverNoteRate[1] + FeverNoteRate[3])
                            {
                                curNote.IsJudge = 11;
                                EffectButton[curNote.Position].sprite = JudgeButtonSprite[4];
                                EffectButton[curNote.Position].SetNativeSize();

                                EffectButton[curNote.Position].enabled = true;
                            }
                            else if(rnd < FeverNoteRate[2] + FeverNoteRate[1] + FeverNoteRate[3])
                            {
                                curNote.IsJudge = 12;
                                EffectButton[curNote.Position].sprite = JudgeButtonSprite[5];
                                EffectButton[curNote.Position].SetNativeSize();

                                EffectButton[curNote.Position].enabled = true;
                            }
                        }
                        else if (curNote.IsJudge < 0 || curNote.IsJudge > 10)
                        {
                            // Live fever notes (-1, -2, 11, 12) older than FeverLimitTime go to
                            // Judge, which resolves them as expired.
                            if (_deltaTime - curNote.NoteStart > FeverLimitTime)
                            {
                                Judge(curNote.Position);
                            }
                        }
                    }
                }
                else
                {
                    // Emptying the list ends playFever's inner loop.
                    _curNotes.Clear();
                }
            }
        }

        // FeverCover images whose names do not contain Bonus share the eased alpha.
        var images = FeverCover.GetComponentsInChildren<Image>();

        // Opacity moves one unit per second; starting from 1, it reaches the 0.58 floor after 0.42
        // s of combo.
        if (Combo > 0)
        {
            _coverOpacity -= Time.smoothDeltaTime;
            if(_coverOpacity < 0.58f)
            {
                _coverOpacity = 0.58f;
            }
        }
        else
        {
            _coverOpacity += Time.smoothDeltaTime;
            if(_coverOpacity > 1f)
            {
                _coverOpacity = 1f;
            }
        }

        foreach(Image tmp in images)
        {
            if(!tmp.name.Contains("Bonus"))
            {
                tmp.color = new Color(1f, 1f, 1f, _coverOpacity);
            }
        }

        // The warning shows below 30 percent life, for example 29 of 100.
        Warning.SetActive(Life / LifeMax < 0.3f);

        FeverImage.fillAmount = FeverCount / FeverMaxCount;
        for(int i = 0; i < FeverEffect.Length; i++)
        {
            FeverEffect[i].gameObject.SetActive(FeverCount >= FeverMaxCount || _isFever);
        }

        if (_deltaTime > -1f)
        {
            // Both clocks advance by smoothDeltaTime, so turn timing follows smoothed frame time
            // rather than the song position.
            _deltaTime += Time.smoothDeltaTime;
        }
        // RemainTime counts play time only while waves are running (_lastTime set).
        if(_lastTime != float.MaxValue)
        {
            RemainTime += Time.smoothDeltaTime;
        }

        // Turn switch: NPC to player, player to NPC, or into fever when the gauge is full at the
        // end of either turn. A running fever is skipped because playFever manages its own end.
        // Each coroutine stops the clock at once, so this fires a single time.
        if(_deltaTime > _lastTime && !Tutorial)
        {
            if(FeverCount < FeverMaxCount && !_isFever)
            {
                if(!_isYourTurn)
                {
                    StartCoroutine(playUser());
                }
                else
                {
                    StartCoroutine(playNPC());
                }
            }
            else if(!_isFever)
            {
                StartCoroutine(playFever());
            }
        }
    }
    
    /// <summary>
    /// Resolves a tap on button index against the first matching note at that position in
    /// _curNotes, by player-turn rules or fever rules. Update also calls it for notes that time
    /// out.
    /// </summary>
    public void Judge(int index)
    {
        // Taps on hidden buttons, or while input is closed, do nothing.
        if(_isInteractable && JudgeButton[index].gameObject.activeSelf)
        {
            List<DanceNote> curNotes = _curNotes;

            if(!_isFever)
            {
                JudgeButton[index].GetComponent<Animator>().SetTrigger("Pressed");

                EffectButton[index].enabled = false;
                

                for (int i = 0; i < curNotes.Count; i++)
                {
                    // Only waiting notes (0) and long heads past their time (4) can be hit; the
                    // loop stops after the first match.
                    if (curNotes[i].IsJudge == 0 || curNotes[i].IsJudge == 4)
                    {
                        if (curNotes[i].Position == index)
                        {
                            // Combo multiplier tiers: below 10 ×1, 10–19 ×1.1, 20–39 ×1.15, 40–59
                            // ×1.2, 60 and up ×1.25. Example: Combo 25 and PerfectScore 100 give
                            // 115.
                            float comboMul = 1f;

                            if (Combo < 10)
                            {
                                comboMul = 1f;
                            }
                            else if (Combo < 20)
                            {
                                comboMul = 1.1f;
                            }
                            else if (Combo < 40)
                            {
                                comboMul = 1.15f;
                            }
                            else if (Combo < 60)
                            {
                                comboMul = 1.2f;
                            }
                            else
                            {
                                comboMul = 1.25f;
                            }

                            // Windows on the absolute offset: under 0.2 s PERFECT, under 0.3
                            // GREAT, under 0.4 GOOD, otherwise MISS. Gauge gain is 100, 90 and 80
                            // percent of FeverAmount.
                            float diff = Mathf.Abs(_deltaTime - curNotes[i].NoteStart);
                            float judgeScore = -1f;

                            GameObject judgeObject = null;

                            if (diff < 0.2f)
                            {
                                // comboMul was taken before this increment, so the hit that brings
                                // Combo to 10 still scores ×1.
                                Combo++;

                                curNotes[i].IsJudge = 3;

                                FeverCount += FeverAmount * 1.0f;

                                // After a miss the happy faces are forced with Emotion; otherwise
                                // TryEmotion is used.
                                if (!_lastFail)
                                {
                                    UserDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                                    FriendDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                                    NPCDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                                }
                                else
                                {
                                    UserDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                                    FriendDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                                    NPCDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                                    _lastFail = false;
                                }

                                // A long head scores nothing yet. Its grade is kept in
                                // SelectScore, and _judgeLong arms JudgeLong for the release.
                                if (curNotes[i].Type == 2)
                                {
                                    curNotes[i].SelectScore = NDGame.NoteGageType.PERFECT;

                                    // _judgeLong stores the list index, so JudgeLong finds the
                                    // tail at index + 1.
                                    _judgeLong = new Pair<int, DanceNote>(i, curNotes[i]);

                                    if (curNotes[i].LongNote != null)
                                    {
                                        curNotes[i].LongNote.GetComponent<NDGameDanceLongNote>().Reset();
                                    }
                                }
                                else
                                {
                                    judgeScore = PerfectScore * comboMul;
                                    Score += PerfectScore * comboMul;
                                    countScore(NDGame.NoteGageType.PERFECT, comboMul);
                                }

                                // Coins and gifts pay only on PERFECT. Heal notes add PerfectHeal
                                // here, or GreatHeal and GoodHeal below, capped at LifeMax.
                                if (curNotes[i].UseItem > 1)
                                {
                                    if (curNotes[i].UseItem == 3)
                                    {
                                        _source.PlayOneShot(GetCoinEffectSound);

                                        countItem(NDGameBehaviour.SpecialNote.COIN);
                                        Topbar.TakeItem("coin");

                                        judgeObject = GameObject.Instantiate(CoinGet);
                                    }
                                    else if (curNotes[i].UseItem == 4)
                                    {
                                        _source.PlayOneShot(GetGiftEffectSound);

                                        countItem(NDGameBehaviour.SpecialNote.GIFT);
                                        Topbar.TakeItem("gift");

                                        judgeObject = GameObject.Instantiate(GiftGet);
                                    }
                                    else if (curNotes[i].UseItem == 5)
                                    {
                                        countItem(NDGameBehaviour.SpecialNote.HEAL);
                                        Topbar.TakeItem("life");
                                        Life += PerfectHeal;

                                        if (Life > LifeMax)
                                        {
                                            Life = LifeMax;
                                        }
                                    }
                                }

                                makeJudge(curNotes[i].Position, "BONUS", "PERFECT");

                                _source.PlayOneShot(NoteEffectSound);
                            }
                            else if (diff < 0.3f)
                            {
                                Combo++;

                                curNotes[i].IsJudge = 2;

                                FeverCount += FeverAmount * 0.9f;

                                if (curNotes[i].Type == 2)
                                {
                                    curNotes[i].SelectScore = NDGame.NoteGageType.GREAT;

                                    _judgeLong = new Pair<int, DanceNote>(i, curNotes[i]);

                                    if (curNotes[i].LongNote != null)
                                    {
                                        curNotes[i].LongNote.GetComponent<NDGameDanceLongNote>().Reset();
                                    }
                                }
                                else
                                {
                                    judgeScore = GreatScore * comboMul;
                                    Score += GreatScore * comboMul;
                                    countScore(NDGame.NoteGageType.GREAT, comboMul);
                                }

                                // On GREAT and GOOD only heal items pay; coin and gift notes pay
                                // nothing.
                                if (curNotes[i].UseItem > 1 && curNotes[i].UseItem == 5)
                                {
                                    countItem(NDGameBehaviour.SpecialNote.HEAL);
                                    Topbar.TakeItem("life");
                                    Life += GreatHeal;

                                    if (Life > LifeMax)
                                    {
                                        Life = LifeMax;
                                    }
                                }

                                makeJudge(curNotes[i].Position, "BONUS", "GREAT");

                                _source.PlayOneShot(NoteEffectSound);
                            }
                            else if (diff < 0.4f)
                            {
                                Combo++;

                                curNotes[i].IsJudge = 1;

                                FeverCount += FeverAmount * 0.8f;

                                if (curNotes[i].Type == 2)
                                {
                                    curNotes[i].SelectScore = NDGame.NoteGageType.GOOD;

                                    _judgeLong = new Pair<int, DanceNote>(i, curNotes[i]);

                                    if (curNotes[i].LongNote != null)
                                    {
                                        curNotes[i].LongNote.GetComponent<NDGameDanceLongNote>().Reset();
                                    }
                                }
                                else
                                {
                                    judgeScore = GoodScore * comboMul;
                                    Score += GoodScore * comboMul;
                                    countScore(NDGame.NoteGageType.GOOD, comboMul);
                                }

                                if (curNotes[i].UseItem > 1 && curNotes[i].UseItem == 5)
                                {
                                    countItem(NDGameBehaviour.SpecialNote.HEAL);
                                    Topbar.TakeItem("life");
                                    Life += GoodHeal;

                                    if (Life > LifeMax)
                                    {
                                        Life = LifeMax;
                                    }
                                }

                                makeJudge(curNotes[i].Position, "BONUS", "GOOD");

                                _source.PlayOneShot(NoteEffectSound);
                            }
                            else
                            {
                                // A miss resets the combo, records _hasMiss so difficulty stops
                                // rising, and shakes the three layers.
                                Combo = 0;

                                countScore(NDGame.NoteGageType.MISS, 1f);

                                curNotes[i].IsJudge = 5;

                                makeJudge(curNotes[i].Position, null, "MISS");

                                _hasMiss = true;

                                iTween.ShakePosition(ButtonLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                iTween.ShakePosition(JudgeLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                iTween.ShakePosition(ConditionLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));

                                // Missing a long head also misses its tail (entry i + 1), counting
                                // two misses, and removes the tail guide and the connector.
                                if (curNotes[i].LongNote != null)
                                {
                                    countScore(NDGame.NoteGageType.MISS, 1f);

                                    curNotes[i + 1].IsJudge = 5;
                                    makeJudge(curNotes[i + 1].Position, null, "MISS");

                                    Destroy(curNotes[i + 1].JudgeEffect);
                                    curNotes[i + 1].JudgeEffect = null;
                                    Destroy(curNotes[i].LongNote);
                                    curNotes[i].LongNote = null;
                                }
                            }

                            // judgeScore stays -1 for misses and long heads, so combo text, the
                            // gauge clamp and the dance trigger run only for scored taps.
                            if (judgeScore > -1)
                            {
                                if (ComboText.isPlaying)
                                {
                                    ComboText.Rewind();
                                    ComboTextNum.GetComponent<Animation>().Rewind();
                                }
                                else
                                {
                                    ComboText.Play("minigame_ui_bonus_txt", PlayMode.StopSameLayer);
                                    ComboTextNum.GetComponent<Animation>().Play("minigame_ui_bonus_num", PlayMode.StopSameLayer);
                                }
                                ComboTextNum.text = Combo.ToString();

                                if (FeverCount > FeverMaxCount)
                                {
                                    FeverCount = FeverMaxCount;
                                }

                                UserDoll.BaseAnimator.SetTrigger(string.Format("minigame_dance_{0:D2}", curNotes[i].Position + 1));
                                JudgeButton[index].GetComponent<Animator>().SetTrigger("PointerUp");

                                if (judgeObject != null)
                                {
                                    judgeObject.transform.SetParent(CoinGet.transform.parent, false);
                                    judgeObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                                    judgeObject.GetComponent<Animation>().Play("minigame_item_get", PlayMode.StopAll);
                                    Destroy(judgeObject, 2f);
                                }
                            }

                            // The judged note's guide is removed in every outcome.
                            Destroy(curNotes[i].JudgeEffect);
                            curNotes[i].JudgeEffect = null;

                            break;
                        }
                    }
                }
            }
            else
            {
                // Fever rules. Inside FeverLimitTime, 12 steps to 11 and 11 to -1 (isDrain keeps
                // the button held). A -1 note scores PerfectScore without the combo multiplier,
                // and -2 shakes the layers and drains the gauge. Past the limit the note expires
                // as 5.
                for (int i = 0; i < curNotes.Count; i++)
                {
                    if (curNotes[i].IsJudge < 0 || curNotes[i].IsJudge > 10)
                    {
                        if (curNotes[i].Position == index)
                        {
                            float diff = Mathf.Abs(_deltaTime - curNotes[i].NoteStart);

                            bool isDrain = false;

                            if (diff < FeverLimitTime)
                            {
                                if(curNotes[i].IsJudge == 11)
                                {
                                    GameObject judgeObject = GameObject.Instantiate(JudgeEffect);
                                    judgeObject.GetComponent<NDGameJudgeEffect>().JudgeAnimation(JudgeButton[curNotes[i].Position], "GOOD", 2);

                                    EffectButton[curNotes[i].Position].sprite = JudgeButtonSprite[6];

                                    curNotes[i].IsJudge = -1;

                                    isDrain = true;

                                    _source.PlayOneShot(NoteEffectSound);
                                }
                                else if(curNotes[i].IsJudge == 12)
                                {
                                    GameObject judgeObject = GameObject.Instantiate(JudgeEffect);
                                    judgeObject.GetComponent<NDGameJudgeEffect>().JudgeAnimation(JudgeButton[curNotes[i].Position], "GOOD", 2);

                                    EffectButton[curNotes[i].Position].sprite = JudgeButtonSprite[4];

                                    curNotes[i].IsJudge = 11;

                                    isDrain = true;

                                    _source.PlayOneShot(NoteEffectSound);
                                }
                                else if (curNotes[i].IsJudge == -1)
                                {
                                    curNotes[i].IsJudge = 3;

                                    countScore(NDGame.NoteGageType.PERFECT, 1f);
                                    countScore(NDGame.NoteGageType.PERFECT, -1f);

                                    // Fever hits change neither Combo nor the combo multiplier.
                                    Score += PerfectScore;

                                    if (!_lastFail)
                                    {
                                        UserDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                                        FriendDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                                        NPCDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                                    }
                                    else
                                    {
                                        UserDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                                        FriendDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                                        NPCDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                                        _lastFail = false;
                                    }

                                    // Sets both animators' Fever parameter to 3 and hides the
                                    // fever button, the same finishing step used for penalties and
                                    // expired notes.
                                    JudgeButton[curNotes[i].Position].GetComponent<Animator>().SetInteger("Fever", 3);
                                    FeverButton[curNotes[i].Position].gameObject.SetActive(false);
                                    EffectButton[curNotes[i].Position].GetComponent<Animator>().SetInteger("Fever", 3);

                                    makeJudge(curNotes[i].Position, "BONUS", null);

                                    _source.PlayOneShot(NoteEffectSound);

                                    UserDoll.BaseAnimator.SetTrigger(string.Format("minigame_dance_{0:D2}", curNotes[i].Position + 1));
                                    NPCDoll.BaseAnimator.SetTrigger(string.Format("minigame_dance_{0:D2}", curNotes[i].Position + 1));
                                    FriendDoll.BaseAnimator.SetTrigger(string.Format("minigame_dance_{0:D2}", curNotes[i].Position + 1));
                                }
                                else if (curNotes[i].IsJudge == -2)
                                {
                                    iTween.ShakePosition(ButtonLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                    iTween.ShakePosition(JudgeLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                    iTween.ShakePosition(ConditionLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));

                                    // The penalty equals 0.1 s of drain: with capacity 100 over 5
                                    // s, 2 points.
                                    FeverCount -= 0.1f * (FeverMaxCount / FeverTime);
                                    curNotes[i].IsJudge = 5;

                                    JudgeButton[curNotes[i].Position].GetComponent<Animator>().SetInteger("Fever", 3);
                                    FeverButton[curNotes[i].Position].gameObject.SetActive(false);
                                    EffectButton[curNotes[i].Position].GetComponent<Animator>().SetInteger("Fever", 3);
                                }
                            }
                            else
                            {
                                // Expired multi-tap notes shake the layers; plain and penalty
                                // notes expire quietly.
                                if(curNotes[i].IsJudge > 10)
                                {
                                    iTween.ShakePosition(ButtonLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                    iTween.ShakePosition(JudgeLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                    iTween.ShakePosition(ConditionLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                                }

                                curNotes[i].IsJudge = 5;

                                JudgeButton[curNotes[i].Position].GetComponent<Animator>().SetInteger("Fever", 3);
                                FeverButton[curNotes[i].Position].gameObject.SetActive(false);
                                EffectButton[curNotes[i].Position].GetComponent<Animator>().SetInteger("Fever", 3);
                            }

                            // Freeing the position in _feverButtons lets Update place a new note
                            // there; notes still needing taps keep it.
                            if(!isDrain)
                            {
                                _feverButtons.Remove(curNotes[i].Position);
                                Destroy(curNotes[i].JudgeEffect);
                                curNotes[i].JudgeEffect = null;
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Records the button under the pointer only while a long note is held, for JudgeLong's tail
    /// check.
    /// </summary>
    public void PointerEnter(int index)
    {
        if(_judgeLong != null)
        {
            _cacheIndex = index;
        }
    }
    
    /// <summary>
    /// Finishes a held long note by judging the release against the tail, the entry after the head.
    /// Releasing off the tail button, or more than 0.4 s from its time, misses both ends. Otherwise
    /// the release grade is counted and scored, the head's stored grade is scored as well, the
    /// combo rises by one and the gauge gains FeverAmount.
    /// </summary>
    public void JudgeLong(int index)
    {
        if(_isInteractable)
        {
            if(!_isFever)
            {
                JudgeButton[index].GetComponent<Animator>().SetTrigger("PointerUp");
            }

            // Without an armed long note, the call only plays the button release outside fever.
            if (_judgeLong != null)
            {
                // The tail is the entry after the head, as loadData lays them out.
                DanceNote curNote = _curNotes[_judgeLong.First + 1];

                float comboMul = 1f;

                if (Combo < 10)
                {
                    comboMul = 1f;
                }
                else if (Combo < 20)
                {
                    comboMul = 1.1f;
                }
                else if (Combo < 40)
                {
                    comboMul = 1.15f;
                }
                else if (Combo < 60)
                {
                    comboMul = 1.2f;
                }
                else
                {
                    comboMul = 1.25f;
                }

                // The release is timed against the tail's NoteEnd, which equals its NoteStart.
                float diff = Mathf.Abs(_deltaTime - curNote.NoteEnd);
                float judgeScore = -1f;

                // _cacheIndex keeps its last value until PointerEnter changes it, so the pointer
                // must last have entered the tail's button.
                if (curNote.Position != _cacheIndex || diff > 0.4f)
                {
                    Combo = 0;

                    countScore(NDGame.NoteGageType.MISS, 1f);
                    countScore(NDGame.NoteGageType.MISS, 1f);

                    _judgeLong.Second.IsJudge = 5;
                    curNote.IsJudge = 5;

                    _hasMiss = true;

                    iTween.ShakePosition(ButtonLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                    iTween.ShakePosition(JudgeLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));
                    iTween.ShakePosition(ConditionLayer, iTween.Hash("x", 0.07f, "y", 0.07f, "time", 0.5f));

                    makeJudge(_judgeLong.Second.Position, null, "MISS");
                    makeJudge(curNote.Position, null, "MISS");
                }
                else
                {
                    // Example: head GREAT, release within 0.2 s, Combo 12 (×1.1), PerfectScore
                    // 100, GreatScore 80. That gives 110 here plus 88 for the head below, 198 in
                    // all.
                    if (diff < 0.2f)
                    {
                        countScore(NDGame.NoteGageType.PERFECT, comboMul);
                        // The release grade and the head's SelectScore are both counted, two
                        // entries per completed long note.
                        countScore(_judgeLong.Second.SelectScore, comboMul);

                        Score += PerfectScore * comboMul;

                        judgeScore = PerfectScore;

                        _judgeLong.Second.IsJudge = 3;
                        curNote.IsJudge = 3;

                        if (!_lastFail)
                        {
                            UserDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                            FriendDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                            NPCDoll.TryEmotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                        }
                        else
                        {
                            UserDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);
                            FriendDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                            NPCDoll.Emotion(Random.value < 0.5f ? "face_emotion_happy" : "face_emotion_smile", 2f);

                            _lastFail = false;
                        }

                        _source.PlayOneShot(NoteEffectSound);

                        makeJudge(curNote.Position, "BONUS", "PERFECT");
                    }
                    else if (diff < 0.3f)
                    {
                        countScore(NDGame.NoteGageType.GREAT, comboMul);
                        countScore(_judgeLong.Second.SelectScore, comboMul);

                        Score += GreatScore * comboMul;

                        judgeScore = GreatScore;

                        _judgeLong.Second.IsJudge = 3;
                        curNote.IsJudge = 3;

                        _source.PlayOneShot(NoteEffectSound);

                        makeJudge(curNote.Position, "BONUS", "GREAT");
                    }
                    else if (diff < 0.4f)
                    {
                        countScore(NDGame.NoteGageType.GOOD, comboMul);
                        countScore(_judgeLong.Second.SelectScore, comboMul);

                        Score += GoodScore * comboMul;

                        judgeScore = GoodScore;

                        _judgeLong.Second.IsJudge = 3;
                        curNote.IsJudge = 3;

                        _source.PlayOneShot(NoteEffectSound);

                        makeJudge(curNote.Position, "BONUS", "GOOD");
                    }
                }

                // judgeScore stays -1 on a miss, and for an offset of exactly 0.4 s, which no
                // branch takes; combo and gauge updates are then skipped.
                if (judgeScore > -1)
                {
                    Combo++;

                    switch(_judgeLong.Second.SelectScore)
                    {
                    case NDGame.NoteGageType.PERFECT:
                        Score += PerfectScore * comboMul;
                        break;
                    case NDGame.NoteGageType.GREAT:
                        Score += GreatScore * comboMul;
                        break;
                    case NDGame.NoteGageType.GOOD:
                        Score += GoodScore * comboMul;
                        break;
                    }

                    if (ComboText.isPlaying)
                    {
                        ComboText.Rewind();
                        ComboTextNum.GetComponent<Animation>().Rewind();
                    }
                    else
                    {
                        ComboText.Play("minigame_ui_bonus_txt", PlayMode.StopSameLayer);
                        ComboTextNum.GetComponent<Animation>().Play("minigame_ui_bonus_num", PlayMode.StopSameLayer);
                    }
                    ComboTextNum.text = Combo.ToString();

                    // Full FeverAmount regardless of grade, then clamped to FeverMaxCount.
                    FeverCount += FeverAmount;
                    if (FeverCount > FeverMaxCount)
                    {
                        FeverCount = FeverMaxCount;
                    }

                    // PointerUp goes to the button the pointer was last over, which is the tail
                    // here.
                    JudgeButton[_cacheIndex].GetComponent<Animator>().SetTrigger("PointerUp");
                    UserDoll.BaseAnimator.SetTrigger(string.Format("minigame_dance_{0:D2}", curNote.Position + 1));
                }

                // The guide and connector are destroyed and _judgeLong is cleared in every
                // outcome, so later releases are ignored until another head is hit.
                Destroy(curNote.JudgeEffect);
                Destroy(_curNotes[_judgeLong.First].LongNote);

                _curNotes[_judgeLong.First].LongNote = null;
                curNote.JudgeEffect = null;
                _judgeLong = null;
            }
        }
    }

    /// <summary>
    /// Builds one note list. Outside fever it picks a count between GameNoteMin and GameNoteMax and
    /// splits 5.25 s into equal slots, one note per slot. It may turn two slots into a long note,
    /// rolls item drops, then moves taps off the positions reserved between long-note ends. In
    /// fever it lays plain taps at jittered FeverNoteGap steps across FeverTime.
    /// </summary>
    List<DanceNote> loadData()
    {
        List<DanceNote> oList = new List<DanceNote>();

        if (!_isFever)
        {
            // Example: a count of 5 gives 1.05 s slots, so note 2 falls between 2.1 and 3.15 s.
            // Slots keep the notes in time order.
            int noteCount = Random.Range(GameNoteMin, GameNoteMax + 1);
            float timerSplit = 5.25f / noteCount;

            Dictionary<int, bool> dict = new Dictionary<int, bool>();

            for (int j = 0; j < noteCount; j++)
            {
                // The j + 1 check leaves room for the tail in the next slot.
                if (Random.value < LongNoteRate && j + 1 < noteCount)
                {
                    DanceNote longNote = new DanceNote();
                    longNote.Type = 2;

                    // Heads use only positions 0, 2, 5 and 7, with equal odds.
                    int rNum = Random.Range(0, 4);
                    if (rNum == 1)
                    {
                        rNum = 2;
                    }
                    else if (rNum == 2)
                    {
                        rNum = 5;
                    }
                    else if (rNum == 3)
                    {
                        rNum = 7;
                    }

                    longNote.Position = rNum;
                    longNote.UseItem = 1;
                    longNote.NoteStart = longNote.NoteEnd = Random.Range(j * timerSplit, timerSplit * (j + 1));

                    // Item roll on cumulative bands: heal, then gift, then coin. A cap is
                    // decremented whenever its band is rolled, and the item is given only if the
                    // count was above 0 before that. With HealMaxCount 1, the first heal roll
                    // gives an item and later ones do not.
                    float itemRnd = Random.value;
                    if (itemRnd < HealRate)
                    {
                        if ((HealMaxCount--) > 0)
                        {
                            longNote.UseItem = 5;
                        }
                    }
                    else if (itemRnd < GiftRate + HealRate)
                    {
                        if ((GiftMaxCount--) > 0)
                        {
                            longNote.UseItem = 4;
                        }
                    }
                    else if (itemRnd < CoinRate + GiftRate + HealRate)
                    {
                        if ((CoinMaxCount--) > 0)
                        {
                            longNote.UseItem = 3;
                        }
                    }

                    oList.Add(longNote);

                    // The tail takes the next slot, so the loop skips it.
                    j++;

                    longNote = new DanceNote();
                    longNote.Type = 3;

                    // Each tail goes to one of two positions paired with its head: 0 with 2 or 5,
                    // 2 with 0 or 7, 5 with 0 or 7, 7 with 2 or 5.
                    int prevPos = rNum;
                    rNum = Random.Range(0, 2);
                    if (prevPos == 0)
                    {
                        rNum = rNum == 0 ? 2 : 5;
                    }
                    else if (prevPos == 2)
                    {
                        rNum = rNum == 0 ? 0 : 7;
                    }
                    else if (prevPos == 5)
                    {
                        rNum = rNum == 0 ? 0 : 7;
                    }
                    else if (prevPos == 7)
                    {
                        rNum = rNum == 0 ? 2 : 5;
                    }
                    longNote.Position = rNum;
                    longNote.UseItem = 1;
                    longNote.NoteStart = longNote.NoteEnd = Random.Range(j * timerSplit, timerSplit * (j + 1));

                    itemRnd = Random.value;
                    if (itemRnd < HealRate)
                    {
                        if ((HealMaxCount--) > 0)
                        {
                            longNote.UseItem = 5;
                        }
                    }
                    else if (itemRnd < GiftRate + HealRate)
                    {
                        if ((GiftMaxCount--) > 0)
                        {
                            longNote.UseItem = 4;
                        }
                    }
                    else if (itemRnd < CoinRate + GiftRate + HealRate)
                    {
                        if ((CoinMaxCount--) > 0)
                        {
                            longNote.UseItem = 3;
                        }
                    }

                    oList.Add(longNote);
                }
                else
                {
                    DanceNote tNote = new DanceNote();
                    tNote.Type = 1;
                    tNote.Position = Random.Range(0, JudgeButton.Length);
                    tNote.NoteStart = tNote.NoteEnd = Random.Range(j * timerSplit, timerSplit * (j + 1));
                    tNote.UseItem = 1;

                    float itemRnd = Random.value;
                    if (itemRnd < HealRate)
                    {
                        if ((HealMaxCount--) > 0)
                        {
                            tNote.UseItem = 5;
                        }
                    }
                    else if (itemRnd < GiftRate + HealRate)
                    {
                        if ((GiftMaxCount--) > 0)
                        {
                            tNote.UseItem = 4;
                        }
                    }
                    else if (itemRnd < CoinRate + GiftRate + HealRate)
                    {
                        if ((CoinMaxCount--) > 0)
                        {
                            tNote.UseItem = 3;
                        }
                    }
                    

                    oList.Add(tNote);
                }
            }

            dict.Clear();
            // Each head and tail pair reserves one position: 0–2 reserves 1, 0–5 reserves 3, 2–7
            // reserves 4, and 5–7 reserves 6. A head's tail is oList[i + 1].
            for (int i = 0; i < oList.Count; i++)
            {
                if (oList[i].Type == 2)
                {
                    int curPos = oList[i].Position;
                    int nextPos = oList[i + 1].Position;

                    if (curPos == 0 && nextPos == 2 || curPos == 2 && nextPos == 0)
                    {
                        dict[1] = true;
                    }
                    else if (curPos == 0 && nextPos == 5 || curPos == 5 && nextPos == 0)
                    {
                        dict[3] = true;
                    }
                    else if (curPos == 2 && nextPos == 7 || curPos == 7 && nextPos == 2)
                    {
                        dict[4] = true;
                    }
                    else if (curPos == 5 && nextPos == 7 || curPos == 7 && nextPos == 5)
                    {
                        dict[6] = true;
                    }
                }
            }
            // Taps are rerolled here until they land outside every reserved position, replacing
            // the positions picked above.
            for (int i = 0; i < oList.Count; i++)
            {
                if (oList[i].Type == 1)
                {
                    int rPos = Random.Range(0, JudgeButton.Length);

                    while (dict.ContainsKey(rPos))
                    {
                        rPos = Random.Range(0, JudgeButton.Length);
                    }

                    oList[i].Position = rPos;
                }
            }
        }
        else
        {
			// Example: gap 0.66 and FeverTime 5 give steps 0, 0.66 … 4.62, eight notes. The note
			// for step 0.66 starts between 0.58 and 1.24 s. Positions are chosen when each note
			// appears.
			for (float i = 0f; i < FeverTime; i += FeverNoteGap)
			{
				DanceNote tNote = new DanceNote();
				tNote.Type = 1;
				tNote.NoteStart = i - 0.08f + Random.Range(0f, FeverNoteGap);

				oList.Add(tNote);
			}
		}

        return oList;
    }

    /// <summary>
    /// Shows a judgement at button pos and applies life loss. judge spawns the bonus effect (style
    /// 2 in fever, 1 otherwise), and text spawns the grade label outside fever. Outside fever,
    /// GREAT, GOOD and MISS subtract MistakeGreatValue, MistakeGoodValue and MistakeMissValue from
    /// Life; PERFECT subtracts nothing.
    /// </summary>
    void makeJudge(int pos, string judge, string text)
    {
        if (!string.IsNullOrEmpty(judge))
        {
            GameObject judgeObject = GameObject.Instantiate(JudgeEffect);
            judgeObject.GetComponent<NDGameJudgeEffect>().JudgeAnimation(JudgeButton[pos], judge, _isFever ? 2 : 1);
        }
        if (!_isFever && !string.IsNullOrEmpty(text))
        {
            GameObject textObject = GameObject.Instantiate(JudgeText);
            textObject.GetComponent<NDGameJudgeText>().SetJudge(JudgeButton[pos], text);
        }

        if(!_isFever)
        {
            float value = -1f;

            if (text == "GREAT")
            {
                value = MistakeGreatValue;
            }
            else if (text == "GOOD")
            {
                value = MistakeGoodValue;
            }
            else if (text == "MISS")
            {
                value = MistakeMissValue;

                // A miss sets _lastFail and gives the three dolls independent faces, each dizzy,
                // surprise or sad with one-third odds.
                _lastFail = true;
               
                for (int i = 0; i < 3; i++)
                {
                    string emotion = "face_emotion_dizzy";
                    int num = Random.Range(0, 3);
                    if (num == 1)
                    {
                        emotion = "face_emotion_surprise";
                    }
                    else if (num == 2)
                    {
                        emotion = "face_emotion_sad";
                    }

                    if(i == 0)
                    {
                        UserDoll.Emotion(emotion, 2f);
                    }
                    else if(i == 1)
                    {
                        FriendDoll.Emotion(emotion, 2f);
                    }
                    else
                    {
                        NPCDoll.Emotion(emotion, 2f);
                    }
                }
            }

            // -1 stands for no penalty, so only a value above -1 is subtracted.
            if (value > -1f)
            {
                Life -= value;
            }
        }
    }

    /// <summary>
    /// Ignored during the tutorial and while the continue dialog is open. Going to the background
    /// opens the pause menu; coming back resyncs RemainTime while the game is running (RemainTime
    /// above -1).
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (Tutorial || ContinueView.gameObject.activeSelf)
        {
            return;
        }

        if (pause)
        {
            Pause();
        }
        else
        {
            if(_source != null && RemainTime > -1f)
            {
                // Example: an AudioSource at 42.5 s sets RemainTime to 42.5.
                RemainTime = _source.time;
            }
        }
    }

    /// <summary>
    /// Opens the pause menu on the song's AudioSource once the game is running; the menu's callback
    /// ends the game as a failure. It does nothing during the tutorial.
    /// </summary>
    public void Pause()
    {
        if (Tutorial)
        {
            return;
        }

        if (RemainTime > -1f)
        {
            Menu.Pause(_source, () =>
            {
                StopAllCoroutines();
                StartCoroutine(gameEnd(false));
            });
        }
    }

    /// <summary>
    /// Ends the game at once as a failure, after stopping every running phase coroutine.
    /// </summary>
    public void Exit()
    {
        StopAllCoroutines();
        StartCoroutine(gameEnd(false));
    }
}
