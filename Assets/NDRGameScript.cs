/*
 * Runs one rhythm-game concert scene: it sets frame timing, background color and crowd audio on
 * start, then checks every fixed step for long-note holds, the start of character motion and the
 * end of the chart. Touches arrive through InputAction, which scales screen positions to the UI
 * panel and hands lane touches to MSJudgeManager. A finished song goes through
 * GameSuccesResultCall or EnterResult to the result panel, then through ResultNextStep and GameEnd
 * to a scene load. Most state lives in shared singletons (NDRGameDataManager,
 * NDRGameSkillDataManager, MSJudgeManager), and the CUR_SOUND_STATUS value there acts as the
 * play/pause/end switch that input and lifecycle callbacks obey.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// 인게임의 데이터,사운드,UI의 텍스트들을 관리하는 스크립트.
/// </summary>
public class NDRGameScript : MonoBehaviour
{       
    /// <summary>
    /// Cameras handed to NDMainLoadingScene.LoadScene when GameEnd leaves the scene.
    /// </summary>
    public Camera[] loadingCamGroup;
    public Camera defaultCam, nCamera;

    public GameObject characterCameraGroup;
    public GameObject[] cameraTarget;
    /// <summary>
    /// FixedUpdate treats index 0 as the normal stage and index 1 as the stage shown while any
    /// skill is active, so the array needs at least two entries.
    /// </summary>
    public GameObject[] stage;

    // Skill Effect (Active Notice)
    public GameObject[] _ReadyNoticeSkill_1; 
    public GameObject[] _ReadyNoticeSkill_2;
    public GameObject[] _ReadyNoticeSkill_3; 
    public GameObject[] _ActiveNoticeSkill_1; 
    public GameObject[] _ActiveNoticeSkill_2; 
    public GameObject[] _ActiveNoticeSkill_3;

    public MSNote.NoteDirection currentDirection;
    
    /// <summary>
    /// ConcertSuccess and ConcertFail trigger entries 0, 1 and 2, so three animators are expected
    /// here.
    /// </summary>
    public Animator[] chaAnim;
    public RuntimeAnimatorController[] mainChaAnimAsset, frChaAnimAsset, sionChaAnimAsset;
    public Animator[] skillGaugeGetAnim; 
    public Animator giftTextAnim; 
    public Animator coinTextAnim; 
    public Animator successResultAnim; 
    public Animator failResultAnim;
    
    /// <summary>
    /// The hit and hold sound methods only ever play element 0 of these arrays.
    /// </summary>
    public AudioClip[] touchSound; public AudioClip[] longNoteTouchSound;
    public AudioClip introSound; 
    public AudioClip concertSuccessSound; 
    public AudioClip concertFailSound; 
    public AudioClip skillReadySound; 
    public AudioClip skillActiveSound; 
    public AudioClip resultScoreSound; 
    public AudioClip getCoinSound; 
    public AudioClip getGiftSound;

    /// <summary>
    /// The effect source is shared by every one-shot helper below; the crowd source loops
    /// concertCrowd separately so it can be paused on its own.
    /// </summary>
    public AudioSource _audioSourceEffect; public AudioSource _audioSourceCrowd; 
    public AudioClip concertCrowd;

    public bool isResultSkip;

    /// <summary>
    /// Set together with isGameEnd when EnterResult opens the result panel.
    /// </summary>
    public bool isResultCall;
    public bool isGameEnd;

    public GameObject[] _directionEffect; 
    public GameObject[] _directionParticle;
    public GameObject _gameResultPanel; 
    public GameObject _gameContinuePanel; 
    public GameObject _gamePausePanel; 
    public GameObject _gameSettingPanel;
    public GameObject _gameSyncPanel;
    public GameObject _rawImage;
    /// <summary>
    /// Reset to 0 in Start.
    /// </summary>
    public int resultAniStep;
    public NDDoll MainDall;

    /// <summary>
    /// Flags used by ResultNextStep to gate result-screen clicks; a GameEnd call depends on
    /// isSuccessSkip4 (clear) or isFailSkip2 (fail).
    /// </summary>
    public bool isSuccessSkip1, isSuccessSkip2, isSuccessSkip3, isSuccessSkip4;
    public bool isFailSkip1, isFailSkip2;

    private Vector4 _BlackColor = new Vector4(0, 0, 0, 1);
    private Vector4 _ConcertBaseColor;
    public MSSound curSound;

    /// <summary>
    /// Set by GameSuccesResultCall so TimeOutGameEnd, which runs every fixed step, does not report
    /// the success again.
    /// </summary>
    private bool isGameEndCall;

    private float timeStemp;
    /// <summary>
    /// Counts consecutive fixed steps of a judged long-note hold; FixedUpdate fires the hold sound
    /// and combo update when it passes 20, then resets it.
    /// </summary>
    private int holdCount;

    /// <summary>
    /// Read by ResultNextStep to choose which success skip flag a click sets (values 1 to 4).
    /// </summary>
    public int ResultStep;
    /// <summary>
    /// Its sizeDelta is the reference size InputAction scales touch positions into.
    /// </summary>
    public RectTransform UIRectTransformPanel;

    private static NDRGameScript instance = null;

    /// <summary>
    /// Lazily returns the scene's component; if none exists, a bare GameObject with a new component
    /// is created, and that instance has none of the inspector references set.
    /// </summary>
    public static NDRGameScript Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<NDRGameScript>();

                if (instance == null)
                {
                    GameObject obj = new GameObject();
                    instance = obj.AddComponent<NDRGameScript>();

                    instance.name = "NDRGameScript";
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        // vSyncCount must be 0 for targetFrameRate to take effect; fixedDeltaTime 0.025 gives 40
        // FixedUpdate steps per second, which sets the pace of the hold counter.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        Time.fixedDeltaTime = 0.025f;
    }

    /// <summary>
    ///  Game 초기화.
    /// </summary>
    void Start()
    {
        // Skips all setup if the game has already been marked ended.
        if(!isGameEnd)
        { 
            curSound = GetComponent<MSSound>();

            isSuccessSkip1 = false;
            isSuccessSkip2 = false;
            isSuccessSkip3 = false;
            isSuccessSkip4 = false;

            isFailSkip1 = false;
            isFailSkip2 = false;

            isGameEndCall = false;

            Application.targetFrameRate = 60;
            isGameEnd = false;

            resultAniStep = 0;
            isResultSkip = false;
            // Stored volume defaults to 1.0 and graphic quality to 1 when nothing has been saved.
            NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME = PlayerPrefs.GetFloat("RGameSoundVolume", 1.0f);
            NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY = PlayerPrefs.GetInt("RGameGraphicQulity", 1);
           
            // setBGCameraColor must run before CrowdSound because it writes IS_REHEARSAL, which
            // CrowdSound reads.
            setBGCameraColor();
            CrowdSound();
        }
    }

    /// <summary>
    /// Starts the looping crowd clip at the effect volume, but only after the tutorial is cleared
    /// and outside rehearsal, and only when both the source and clip are assigned.
    /// </summary>
    private void CrowdSound() 
    {
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR && !NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL)
        {
            if (_audioSourceCrowd != null && concertCrowd != null) 
            {
                _audioSourceCrowd.loop = true;
                _audioSourceCrowd.volume = NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME;
                _audioSourceCrowd.clip = concertCrowd;
                _audioSourceCrowd.Play();
            }
        }
    }

    /// <summary>
    ///  배경 카메라 칼라 체인지.
    /// </summary>
    private void setBGCameraColor() 
    {
        // When a music selection exists, the game is flagged as in progress and IS_REHEARSAL is
        // derived from the game type; every branch assigns the same black color to the camera
        // background.
        if(NDGameManager.Instance.GameMusic != null)
        {
            NDGameManager.Instance.IsOnGame = true;

            if (NDGameManager.Instance.GameType == NDGame.Type.REHEARSAL)
            {
                NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL = true;
                _ConcertBaseColor = _BlackColor;
            }
            else { NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL = false; _ConcertBaseColor = _BlackColor; }
        }
        else if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            if (NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL) { _ConcertBaseColor = _BlackColor; }
            else { _ConcertBaseColor = _BlackColor; }
        }
        else
        {
            _ConcertBaseColor =  _BlackColor;
        }

        defaultCam.backgroundColor = _ConcertBaseColor;
    }

    void FixedUpdate()
    {
        // While a skill is active the skill stage replaces the normal one; otherwise the normal
        // stage is shown, and both quality branches do the same thing.
        if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_ANY_SKILL_ACTIVE) {
            if (stage != null) 
            {
                if (stage[0] != null)
                { stage[0].SetActive(false); }
                if (stage[1] != null)
                { stage[1].SetActive(true); }
            }
        }
        else 
        { 
            if (NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY == 0) 
            {
                if (stage != null)
                {
                    if (stage[0] != null)
                    { stage[0].SetActive(true); }
                    if (stage[1] != null)
                    { stage[1].SetActive(false); }
                }
            }
            else 
            {
                if (stage != null)
                {
                    if (stage[0] != null)
                    { stage[0].SetActive(true); }
                    if (stage[1] != null)
                    { stage[1].SetActive(false); }
                }
            }
        }

        NDRGameDataManager.Instance.R_GAME_DATA.maxCombo();

        // Checked every fixed step so the end of the song is detected without a separate event.
        TimeOutGameEnd();

        // The next note group to watch is one past the last destroyed one; a value of -2 or lower
        // is clamped to 0, e.g. -1 + 1 = 0 points at the first group.
        int lastIdx = NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX + 1;
        if (lastIdx < 0)
            lastIdx = 0;

        float sttTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
        List<List<MSNote>> list = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;

        if (list != null && list.Count != 0)
        {
            // Character motion starts 0.8 s before the first note, e.g. a first note at 3.0 s
            // starts it once CUR_TIME reaches 2.2 s; the call repeats on every later step.
            if (list[0][0].StartTime - 0.8f <= sttTime)
            {
                MSJudgeManager.Instance.setMotionStart();
            }
        }
        
        if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY && list != null)
        {
            // Index 0 selects the first skill slot, so an active first skill lets the hold check
            // run without a long-note touch.
            int _type = 0;
            if (NDRGameDataManager.Instance.R_GAME_DATA.IS_LONG_NOTE_TOUCHING || NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[_type])
            {
                if (lastIdx < list.Count)
                {
                    // 롱노트 중에,시작~마지막 롱노트 중인지 체크하여  사운드를 계속 출력하게 함.
                    if (list[lastIdx][0].Type == 2 && list[lastIdx][0].StartTime <= sttTime && sttTime <= list[lastIdx][2].EndTime)
                    {
                        // Only a judged hold counts; with 40 steps per second, holdCount passing
                        // 20 means 21 steps, about 0.525 s, between each hold sound and combo
                        // update.
                        if (MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_NONE)
                        {
                            holdCount++;
                            if (holdCount > 20)
                            {
                                Instance.longNoteHoldSound(MSJudgeManager.Instance.CUR_JUDGE_TYPE);

                                //콤보 개수 체크
                                if (MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_PERFECT ||
                                    MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_GREAT)
                                {
                                    // Perfect and Great during a hold add one combo; any other
                                    // judgment resets the combo to 0.
                                    NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO++;
                                }
                                else
                                {
                                    NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO = 0;
                                }
                                

                                // Clears the judge animation state before the next hold interval
                                // starts counting.
                                MSJudgeManager.Instance.initJudgeAni(null);
                                holdCount = 0;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///  마지막 노트의 종료 시간에서 0.3초가 지나면 게임이 종료된다.
    ///  악보 데이터가 없으면 음악 길이가 지났을 때 종료된다.
    /// </summary>
    private void TimeOutGameEnd() 
    {
        // With chart data, the end time is the EndTime of the last note in the last group; e.g. a
        // last note ending at 120.0 s ends the game once CUR_TIME reaches 120.3 s while playing.
        float sttTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
        List<List<MSNote>> list = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;
        if (list != null)
        {
            List<MSNote> last_note_list = list[list.Count - 1];
            MSNote last_note = last_note_list[last_note_list.Count - 1];
            float last_sttTime = last_note.EndTime;

            if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY && sttTime >= last_sttTime + 0.3f && isGameEndCall == false && NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
            {
                // A grade F goes straight to a failed result instead of the success path.
                if(!NDRGameDataManager.Instance.R_GAME_DATA.IS_GRADE_F)
                {
                    GameSuccesResultCall();
                }
                else
                {
                    EnterResult(false);
                }
            }
        }
        else // 악보 데이터가 없을 경우에 대한 게임 종료 Time.
        {
            // Without a chart, the song counts as done when CUR_TIME reaches MUSIC_LENGTH; this
            // branch does not check the tutorial flag.
            if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY && sttTime >= NDRGameDataManager.Instance.R_SOUND_DATA.MUSIC_LENGTH && isGameEndCall == false) 
            {
                GameSuccesResultCall();
            }
            
        }
    }

    /// <summary>
    ///  문제 없이 오디오,노트 정보가 끝났을 경우 콜백하는 함수. 
    ///  (공연 성공여부는 리절트 패널이 나오는 시점에 isAccomplishment로 기록된다.)
    /// </summary>
    public void GameSuccesResultCall()
    {
        // Marked first so the per-step TimeOutGameEnd check will not call this again.
        isGameEndCall = true;
        // This path always reports a clear; failure is decided elsewhere by calling
        // EnterResult(false).
        bool isClear = true;

        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            // Achievement progress and leaderboard score are only reported for an authenticated
            // local user; rehearsal and concert use separate achievement and leaderboard IDs.
            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                if (NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL)
                {
                    NPBinding.GameServices.ReportProgressWithGlobalID("rehearsal_success_1", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("rehearsal_success_10", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("rehearsal_success_30", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("rehearsal_success_60", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("rehearsal_success_100", 1, null);
                    NPBinding.GameServices.ReportScoreWithGlobalID("shake_fan_leaderboard_1", (long)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE, null);

                }
                else
                {
                    NPBinding.GameServices.ReportProgressWithGlobalID("concert_success_1", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("concert_success_10", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("concert_success_30", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("concert_success_60", 1, null);
                    NPBinding.GameServices.ReportProgressWithGlobalID("concert_success_100", 1, null);
                    NPBinding.GameServices.ReportScoreWithGlobalID("shake_fan_leaderboard_2", (long)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE, null);
                }

            }

            // Reached whether or not reporting happened, so the result panel opens even offline.
            EnterResult(isClear);
        }
        else
        {
            // In the tutorial, the server is told the tutorial ended and GameEnd runs in the
            // response callback regardless of status; without a selected song GameEnd runs at
            // once.
            if(NDGameManager.Instance.GameMusic != null)
            {
                NDGameManager.Instance.EndMusicGameTutorial(new dHttpPost.ResponseHandler(
                (int status, JObject json) =>
                {
                    GameEnd(isClear);
                }));
            }
            else
            {
                dLog.Error("just test mode tutorial done");
                GameEnd(isClear);
            }
        }
    }

    /// <summary>
    ///  Continue 패널을 띄워 이어하기 처리.
    /// </summary>
    public void EnterContinue() 
    {
        // An already visible continue panel means a pause is in progress, so a second request is
        // ignored.
        if (_gameContinuePanel.activeSelf == true)
        {
            return;
        }

        _ConcertBaseColor = _BlackColor;
        defaultCam.backgroundColor = _ConcertBaseColor;
        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;

        if (_gameContinuePanel != null) 
        {
            _gameContinuePanel.SetActive(true);
            // The panel's callback decides the outcome: continuing charges 50 cash, refills life
            // to the maximum, counts the continue and resumes play and crowd audio; declining goes
            // through ExitOption to a failed result.
            _gameContinuePanel.GetComponent<NDGameContinue>().Pause(null, (isContinue) =>
            {
                if (isContinue)
                {
                    NDAccountManager.Instance.MainUser.Cash -= 50;
                    NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_LIFE = NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_MAX_LIFE;
                    NDRGameDataManager.Instance.R_GAME_DATA.CONTINUE_CNT++;
                    setBGCameraColor();
                    NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PLAY;
                    _audioSourceEffect.volume = NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME;
                    CrowdSound();
                }
                else
                {
                    ExitOption();
                }
            });

            // Makes sure time is running so the panel can animate and the timers it relies on
            // advance.
            Time.timeScale = 1.0f;
        }

        if (_audioSourceCrowd != null) { _audioSourceCrowd.Pause(); }
    }

    /// <summary>
    /// Pauses play by setting the shared sound status to PAUSE, which also makes ReturnStatus block
    /// further input, and pauses the crowd loop.
    /// </summary>
    public void EnterOption()
    {
        _ConcertBaseColor = _BlackColor;
        defaultCam.backgroundColor = _ConcertBaseColor;
        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
        if (_gameSyncPanel != null) 
        {
            _gamePausePanel.SetActive(true);
        }
        if (_audioSourceCrowd != null) { _audioSourceCrowd.Pause(); }

    }

    /// <summary>
    /// Forwards a seek to the MSSound component found in Start; does nothing if none was found.
    /// </summary>
    public void setForceSoundPos(float time)
    {
        if (curSound != null)
        {
            curSound.setForceSyncTime(time);
        }
    }

    /// <summary>
    /// Option에 있는 [계속]버튼.
    /// </summary>
    public void ResumOption()
    {
        // Restores the background, switches the sound status back to PLAY, closes the pause panel
        // and restarts the crowd loop at the current volume.
        setBGCameraColor();
        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PLAY;
        _gamePausePanel.SetActive(false);
        _audioSourceEffect.volume = NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME;
        CrowdSound();
    }

    /// <summary>
    /// Closes the pause panel but leaves the sound status at PAUSE, unlike ResumOption.
    /// </summary>
    public void BatteryTest()
    {
        setBGCameraColor();
        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
        _gamePausePanel.SetActive(false);
    }

    /// <summary>
    /// Option에 있는 [종료]버튼.  [게임은 종료되고 결과값을 보여주는 패널로 넘어감]
    /// </summary>
    public void ExitOption()
    {
        setBGCameraColor();
        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
        _gamePausePanel.SetActive(false);
        // Leaving from the options always counts as a failed concert.
        EnterResult(false);
    }

    /// <summary>
    ///  스킬 상태를 초기화하고 결과 패널을 띄운다.
    /// </summary>
    public void EnterResult(bool isClear)
    {
        NDRGameSkillData final_s_data = NDRGameSkillDataManager.Instance.R_SKILL_DATA;

        // Clears all three skill slots so no skill timer or active state carries into the result
        // screen or the next game.
        for (int i = 0; i < 3; i++)
        {
            final_s_data.SKILL_TIME[i] = 0.0f;
            final_s_data.EACH_SKILL_STATUS[i] = NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;
            final_s_data.IS_SKILL_ACTIVE[i] = false;
        }
        final_s_data.IS_ANY_SKILL_ACTIVE = false;

        // The clear result is written to both data managers; ResultNextStep later reads
        // IS_ACCOMPLISHMENT to decide which skip flow applies.
        NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT = isClear;
        NDRJudgeDataCheckManager.Instance.R_GAME_IS_CLEAR = isClear;
        isGameEnd = true;
        isResultCall = true;

        // An active result panel makes ReturnStatus true, which stops InputAction and the
        // lifecycle pause handlers.
        _gameResultPanel.SetActive(true);
    }

    /// <summary>
    ///  공연 성공 모션과 사운드 플레이.
    /// </summary>
    public void ConcertSuccess()
    {
        // After 1.25 s the success sound plays and the three characters are triggered 0.1 s apart,
        // so the last one fires about 1.45 s after the call; the sound status turns END just
        // before that last trigger.
        StartCoroutine(dTimer.Start(1.25f, false, (repeatCount3, runTimer3) =>
        {
            playConcertSuccssSound();
            if (Instance.chaAnim[0] != null)
            {
                Instance.chaAnim[0].SetTrigger("gameSuccess");
                StartCoroutine(dTimer.Start(0.1f, false, (repeatCount2, runTimer2) =>
                {
                    Instance.chaAnim[1].SetTrigger("gameSuccess");
                    StartCoroutine(dTimer.Start(0.1f, false, (repeatCount1, runTimer1) =>
                    {
                        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.END;
                        Instance.chaAnim[2].SetTrigger("gameSuccess");
                    }));
                }));
            }
        }));
    }

    /// <summary>
    ///  공연 실패 모션과 사운드 플레이.
    /// </summary>
    public void ConcertFail()
    {
        // Same timing as ConcertSuccess with the fail sound and trigger, but it also checks that
        // the animator array itself is assigned.
        StartCoroutine(dTimer.Start(1.25f, false, (repeatCount3, runTimer3) =>
        {
            playConcertFailSound();
            if (Instance.chaAnim != null && Instance.chaAnim[0] != null)
            {
                Instance.chaAnim[0].SetTrigger("gameFail");
                StartCoroutine(dTimer.Start(0.1f, false, (repeatCount2, runTimer2) =>
                {
                    Instance.chaAnim[1].SetTrigger("gameFail");
                    StartCoroutine(dTimer.Start(0.1f, false, (repeatCount1, runTimer1) =>
                    {
                        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.END;
                        Instance.chaAnim[2].SetTrigger("gameFail");
                    }));
                }));
            }
        }));
    }
    /// <summary>
    ///  결과화면 도중 여러번 빈번하게 클릭했을 때, 버그현상이 발생하지 않게 차단.
    /// </summary>
    public void ResultNextStep()
    {
        // The clear flag chooses the flow: a clear advances through four result steps, a fail
        // needs two clicks.
        bool isClear = NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT;

        if (isClear)
        {
            // Each click starts a 0.5 s check; when the click happens at step 4, isSuccessSkip4 is
            // set at once, so that click's check calls GameEnd half a second later.
            StartCoroutine(dTimer.Start(0.5f, false, (repeatCount, runTimer) =>
            {
                if (isSuccessSkip4)
                {
                    GameEnd(isClear);
                }
            }));
            
            if (ResultStep == 1) 
            {
                isSuccessSkip1 = true;
            }
            else if (ResultStep == 2) 
            {
                isSuccessSkip2 = true;
            }
            else if (ResultStep == 3) 
            {
                isSuccessSkip3 = true;
            }
            else if (ResultStep == 4) 
            {
                isSuccessSkip4 = true;
            }
        }
        else
        {
            // The first click on a failed result only sets isFailSkip1; later clicks start a timer
            // that sets isFailSkip2 and a timer that calls GameEnd once that flag is set, so at
            // least two clicks are needed.
            if (isFailSkip1)
            {
                StartCoroutine(dTimer.Start(0.5f, false, (repeatCount, runTimer) =>
                {
                    isFailSkip2 = true;
                }));

                StartCoroutine(dTimer.Start(0.5f, false, (repeatCount, runTimer) =>
                {
                    if (isFailSkip2)
                    {
                        GameEnd(isClear);
                    }
                }));
            }
            isFailSkip1 = true;
        }
    }

   /// <summary>
    ///  게임씬 종료 처리. ( 결과보여주고 종료 [로딩->스테이지 ]
    /// </summary>
    public void GameEnd(bool isClear) 
    {
        // 결과창 사라짐 강제.
        _gameResultPanel.SetActive(false);
        // A clear after the tutorial loads the main loading scene; a clear of the tutorial itself
        // marks it done and reloads the game loading scene instead.
        if (isClear)
        {
            NDApplication.Instance.WorldState = NDWorldManager.State.RESULT;
            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
            //튜토리얼은 바로 종료 튜토 새로 시작하려면 씬 새로 필요
            if(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
                NDMainLoadingScene.LoadScene(true, loadingCamGroup);
            else
            {
                // Both tutorial flags are set before the reload so the next game session starts as
                // a normal concert.
                NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR = true;
                NDRGameTutorialManager.Instance.IS_TUTO_DONE = true;
                dSceneManager.LoadScene("NDRGameLoading", UnityEngine.SceneManagement.LoadSceneMode.Single);
            }
        }
        else 
        {
            // A failed result leaves through the loading scene only after the tutorial is cleared;
            // during the tutorial nothing is loaded here.
            NDApplication.Instance.WorldState = NDWorldManager.State.RESULT;
            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
            if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
                NDMainLoadingScene.LoadScene(true, loadingCamGroup);
        }
    }

    public void GameExit() 
    {
        GameEnd(false);
    }

    /// <summary>
    ///  Input Processing Class. A Class to Control All Touch Events that come from OS.
    ///  ND의 터치 스타일에 맞게 물리리듬을 커스텀화 했다. (좌표의 해상도 비율 처리.)
    /// </summary>
    public void InputAction(dAction action)
    {
        // ND 에서 밀린 해상도에 따른 좌표처리.
        float baseWidthRate = UIRectTransformPanel.sizeDelta.x / Camera.main.pixelWidth;
        // Converts pixels to panel units, e.g. a 720-wide panel on a 1440-pixel screen gives 0.5,
        // so a touch at x = 600 becomes 300.
        float baseHeightRate = UIRectTransformPanel.sizeDelta.y / Camera.main.pixelHeight;
        float cal_sHeight = Camera.main.pixelHeight;
        float cal_sWidth = Camera.main.pixelWidth;
        Vector2 convertPos = action.position;
        convertPos.x = action.position.x * baseWidthRate;
        convertPos.y = action.position.y * baseHeightRate;

        /// 튜토리얼이 클리어되지 않았고, 잠시 멈추었을 때,
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR == false && NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PAUSE) 
        {
            // Tutorial text taps are handled before ReturnStatus because that check returns true
            // while paused and would otherwise swallow them.
            int cur_sceneIdx = NDRGameTutorialManager.Instance.TUTO_STEP;
            if (NDRGameTutorialManager.Instance.IS_TUTO_TEXT_MODE[cur_sceneIdx])
            {
                if (action.phase == TouchPhase.Began)
                { NDRGameTutorialManager.Instance.OnClickScript(); }
            }
        }
        // Any open panel, a pause or the end of the song blocks the rest of the touch handling.
        if (ReturnStatus()) { return; }

        // Uses raw pixels with the origin at the bottom: above 85% of the height, e.g. y > 1632 on
        // a 1920-pixel screen, is the top strip, where a new touch opens the options.
        if (action.position.y > cal_sHeight * 0.85f)
        {
            if (action.phase == TouchPhase.Began)
            {
                if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS != MSSound.SoundStatus.PAUSE)
                {
                    EnterOption();
                }
            }
        }
        else if (convertPos.x >= 155f && convertPos.x < 485f && convertPos.y < 345f) // [기본 버튼 4등분 체계.]
        {
            // Touches inside the play area, panel x from 155 up to 485 and y below 345, are passed
            // to the judge manager with their finger ID; Stationary and Canceled phases are not
            // handled.
            switch (action.phase)
            {
                case TouchPhase.Began:
                    MSJudgeManager.Instance.addTouchPoint(TouchPhase.Began, action.fingerId, 1);
                    NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHING = true; // For BackGround Sound Touch Sound Process. 
                    NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN = true;
                    break;

                case TouchPhase.Moved:
                    MSJudgeManager.Instance.addTouchPoint(TouchPhase.Moved, action.fingerId, 1);
                    NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHING = true; // For BackGround Sound Touch Sound Process. 
                    NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN = false;
                    break;

                case TouchPhase.Ended:
                    MSJudgeManager.Instance.delTouchPoint(action.fingerId, 1);
                    NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHING = false;
                    NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN = false;
                    break;
            }
        }
        else // [기본 스킬 버튼 4등분 체계.]
        {
            // Outside the play area only a lift is handled, so a finger that slid out of the lanes
            // still has its touch point removed.
            if (action.phase == TouchPhase.Ended)
            {
                MSJudgeManager.Instance.delTouchPoint(action.fingerId, 1);
                NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHING = false;
                NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN = false;
            }
        }
    }

    /// <summary>
    ///  게임화면 음성들 정리.
    /// </summary>
    public void playConcertSuccssSound() { _audioSourceEffect.PlayOneShot(concertSuccessSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    /// <summary>
    /// The helpers below that call Stop first cut off any one-shot already playing on the shared
    /// source; the others layer on top of it.
    /// </summary>
    public void playConcertFailSound() { _audioSourceEffect.PlayOneShot(concertFailSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void noteTouchSound(MSJudgeManager.JudgeType curJudgeType) { _audioSourceEffect.Stop(); _audioSourceEffect.PlayOneShot(touchSound[0], NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void longNoteHoldSound(MSJudgeManager.JudgeType curJudgeType) { _audioSourceEffect.Stop(); _audioSourceEffect.PlayOneShot(longNoteTouchSound[0], NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void playSkillReadySound() { _audioSourceEffect.Stop(); _audioSourceEffect.PlayOneShot(skillReadySound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void playSkillActiveSound() { _audioSourceEffect.Stop(); _audioSourceEffect.PlayOneShot(skillActiveSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void playIntroSound() { _audioSourceEffect.Stop(); _audioSourceEffect.PlayOneShot(introSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void playResultScoreSound() { _audioSourceEffect.PlayOneShot(resultScoreSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void playGetCoinSound() { _audioSourceEffect.PlayOneShot(getCoinSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }
    public void playGetGiftSound() { _audioSourceEffect.PlayOneShot(getGiftSound, NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME); }

    /// <summary>
    /// Sets IS_MOTION_CHANGE half a second after being called.
    /// </summary>
    public void skillEndMotionChange() 
    {
        StartCoroutine(dTimer.Start(0.5f, false, (repeatCount, runTimer) =>
        {
            NDRGameDataManager.Instance.R_GAME_DATA.IS_MOTION_CHANGE = true;
        }));
    }

    #region MonoBehaviour
    private void OnEnable()
    {
        // The game is flagged as in progress as soon as this component is enabled.
        NDGameManager.Instance.IsOnGame = true;
    }

    private void OnDisable()
    {
        // Only an active game is paused; if a panel is already up or play is paused or ended,
        // disabling changes nothing here.
        if (ReturnStatus()) { return; }
        NDGameManager.Instance.IsOnGame = false;
        EnterOption();
        dLog.Debug("[NDRGameScript] OnDisable");
    }
    
    private void OnApplicationPause()
    {
        // Opens the options when the app is paused during play so the song does not continue in
        // the background; the ReturnStatus guard avoids reopening it.
        if (ReturnStatus()) { return; }
        EnterOption();
        dLog.Debug("[NDRGameScript] OnApplicationPause");
    }

    private void OnApplicationQuit()
    {
        if (ReturnStatus()) { return; }
        EnterOption();
        // Saves preferences on quit so volume and quality changes are kept.
        PlayerPrefs.Save();
        dLog.Debug("[NDRGameScript] OnApplicationQuit");
    }

    /// <summary>
    /// True when any overlay panel is visible or the sound status is PAUSE or END; input and
    /// lifecycle handlers use it as a single "not playing" test.
    /// </summary>
    private bool ReturnStatus()
    {
        if (_gameContinuePanel != null && _gameContinuePanel.activeSelf) { return true; }
        if (_gameResultPanel != null && _gameResultPanel.activeSelf) { return true; }
        if (_gamePausePanel != null && _gamePausePanel.activeSelf) { return true; }
        if (_gameSettingPanel != null && _gameSettingPanel.activeSelf) { return true; }
        if (_gameSyncPanel != null && _gameSyncPanel.activeSelf) { return true; }

        if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PAUSE) { return true; }
        if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.END) { return true; }

        return false;
    }

    private void OnDestroy() 
    {
        curSound = null;
        Destroy(curSound);
        // Puts the fixed step back to 0.02 s, Unity's default, since Awake changed it for this
        // scene.
        Time.fixedDeltaTime = 0.02f;
        dLog.Debug("[NDRGameScript] OnDestroy");
        NDGameManager.Instance.IsOnGame = false;

        characterCameraGroup = null;

        for (int i = 0; i < cameraTarget.Length; i++)
            cameraTarget[i] = null;
        cameraTarget = null;

        defaultCam = null; 
        nCamera = null;

        for (int i = 0; i < stage.Length; i++)
            stage[i] = null;
        stage = null;

        for (int i = 0; i < loadingCamGroup.Length; i++)
            loadingCamGroup[i] = null;
        loadingCamGroup = null;

        for (int i = 0; i < _ReadyNoticeSkill_1.Length; i++)
            _ReadyNoticeSkill_1[i] = null;
        _ReadyNoticeSkill_1 = null;
        
        for (int i = 0; i < _ReadyNoticeSkill_2.Length; i++)
            _ReadyNoticeSkill_2[i] = null;
        _ReadyNoticeSkill_2 = null;
        
        for (int i = 0; i < _ReadyNoticeSkill_3.Length; i++)
            _ReadyNoticeSkill_3[i] = null;
        _ReadyNoticeSkill_3 = null;
        
        for (int i = 0; i < chaAnim.Length; i++)
            chaAnim[i] = null;
        chaAnim = null;

		for (int i = 0; i < mainChaAnimAsset.Length; i++)
			mainChaAnimAsset[i] = null;
		mainChaAnimAsset = null;

		for (int i = 0; i < frChaAnimAsset.Length; i++)
			frChaAnimAsset[i] = null;
		frChaAnimAsset = null;

		for (int i = 0; i < sionChaAnimAsset.Length; i++)
			sionChaAnimAsset[i] = null;
		sionChaAnimAsset = null;

        successResultAnim = null;
        failResultAnim = null;

        for (int i = 0; i < touchSound.Length; i++)
            touchSound[i] = null;
        touchSound = null;

        for (int i = 0; i < longNoteTouchSound.Length; i++)
            longNoteTouchSound[i] = null;
        longNoteTouchSound = null;

        introSound = null;
        concertSuccessSound = null;
        concertFailSound = null;
        skillReadySound = null;
        skillActiveSound = null;
        resultScoreSound = null;

        _audioSourceEffect = null;
        _gameResultPanel = null;
        _gamePausePanel = null;
        _gameSettingPanel = null;
        _gameSyncPanel = null;
        _rawImage = null;

        introSound = null;
        skillReadySound = null;
        skillActiveSound = null;
     
        _audioSourceCrowd = null;
        concertCrowd = null;

        for (int i = 0; i < _directionEffect.Length; i++) 
            _directionEffect[i] = null;

        for (int i = 0; i < _directionParticle.Length; i++) 
            _directionParticle[i] = null;

        _gameResultPanel = null;
        _gamePausePanel = null;
        failResultAnim = null;

        // Releases the shared singletons that hold this game's data so the next session starts
        // empty.
        NDRGameDataManager.Instance.Release();
        NDRGameObjectManager.Instance.Release();

        NDRPreLoadNoteManager.Instance.Release();
        NDRPreLoadGameObjectManager.Instance.Release();
        MSJudgeManager.Instance.Release();
        NDRGameSkillDataManager.Instance.Release();
        NDRGameTutorialManager.Instance.Release();

        // Run last, after the references above are cleared, so assets they held can be unloaded.
        Resources.UnloadUnusedAssets();
    }

    #endregion
}
