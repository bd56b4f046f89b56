/*
 * Runs an eight-step tutorial along the song's timeline as a lazily created singleton. Each step
 * owns a time window bounded by the stamp constants. While a step is in text mode, OnPauseTime
 * checks that the previous step was cleared, pauses the sound at the step's window and loads its
 * first line, and OnClickScript walks the remaining lines before resuming play. Afterwards
 * setTutoStep follows the time and grades the step from counters filled by gameplay code, and a
 * failed step is replayed through OnTutoRetry.
 */
using System.Collections.Generic;
using UnityEngine;

public class NDRGameTutorialManager
{
    /// <summary>
    /// Windows are measured on the sound's CUR_TIME. Step N runs from stamp N up to stamp N+1, and
    /// step 7 runs from the last stamp onward. Example: a time of 11 lies in [10, 12), which is
    /// step 3.
    /// </summary>
    private const float _TIME_STAMP0_S_N = 1.0f;
    private const float _TIME_STAMP1_S_N = 3.8f;
    private const float _TIME_STAMP2_L1N = 7f;
    private const float _TIME_STAMP3_L2N = 10f;
    private const float _TIME_STAMP4_D_N = 12f;
    private const float _TIME_STAMP5_SKN = 15.8f;
    private const float _TIME_STAMP6_SPN = 22f;
    private const float _TIME_STAMP7_END = 26f;

    private bool _tutorialDone;
    /// <summary>
    /// Index of the current step, 0 to 7, used for scriptList, _isTutoStepClear and _isTextMode.
    /// </summary>
    private int _tutoStep;                                      // 0~7
    private int _scriptIdx = 1;
    /// <summary>
    /// One list of dialog lines per step, eight in all, filled by initScript.
    /// </summary>
    public List<List<string>> scriptList;
    private float tutoPrvStepLife;
    private float tutoPrvStepGuideProgress;
    private float[] _pauseTime;
    /// <summary>
    /// Set by setTutoStep while a step's window plays. OnPauseTime reads it in the following window
    /// to choose between pausing and retrying.
    /// </summary>
    private bool[] _isTutoStepClear;                            // status to clear step, length 8
    /// <summary>
    /// True while a step's lines are still to be shown. OnClickScript turns it off after the last
    /// line, and OnTutoRetry turns every entry back on.
    /// </summary>
    private bool[] _isTextMode;
    /// <summary>
    /// Current dialog line, read by the tutorial text canvas; it is empty between steps.
    /// </summary>
    public string _strTutorialScript;
    private int _prvTutoStep;
    /// <summary>
    /// Gameplay counters written outside this class, graded by setTutoStep and zeroed by
    /// OnTutoRetry.
    /// </summary>
    public int tuto0StepMissCnt;
    public int tuto1StepMissCnt;
    public int tuto2StepMissCnt;
    public int tuto3StepMissCnt;
    public int tuto3StepSwipeCnt;
    public int tuto4StepMissCnt;
    public int tuto6StepPerfectCnt;

    public NDRGameTutorialManager()
    {
        init();
    }

    static NDRGameTutorialManager _instance = null;
    /// <summary>
    /// Created on first access. Release clears it, so the next access builds a freshly initialised
    /// manager.
    /// </summary>
    public static NDRGameTutorialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NDRGameTutorialManager();
            }
            return _instance;
        }
    }

    public bool IS_TUTO_DONE
    {
        get { return _tutorialDone; }
        set { _tutorialDone = value; }
    }

    public int TUTO_STEP
    {
        get { return _tutoStep; }
        set { _tutoStep = value; }
    }

    public float[] PAUSE_TIME
    {
        get { return _pauseTime; }
        set { _pauseTime = value; }
    }

    public bool[] IS_TUTO_STEP_CLEAR
    {
        get { return _isTutoStepClear; }
        set { _isTutoStepClear = value; }
    }

    public bool[] IS_TUTO_TEXT_MODE
    {
        get { return _isTextMode; }
        set { _isTextMode = value; }
    }

    public float TS0_S_N
    {
        get { return _TIME_STAMP0_S_N; }
    }

    public float TS1_S_N
    {
        get { return _TIME_STAMP1_S_N; }
    }

    public float TS2_L1N
    {
        get { return _TIME_STAMP2_L1N; }
    }

    public float TS3_L2N
    {
        get { return _TIME_STAMP3_L2N; }
    }

    public float TS4_D_N
    {
        get { return _TIME_STAMP4_D_N; }
    }

    public float TS5_SKN
    {
        get { return _TIME_STAMP5_SKN; }
    }

    public float TS6_SPN
    {
        get { return _TIME_STAMP6_SPN; }
    }

    public float TS7_END
    {
        get { return _TIME_STAMP7_END; }
    }

    /// <summary>
    /// Resets to step 0 with no step cleared and every step in text mode, so each step's lines are
    /// shown when it is first reached.
    /// </summary>
    public void init()
    {
        initScript();

        _tutoStep                           = 0;
        _isTutoStepClear                    = new bool[8];
        for (int i = 0; i < _isTutoStepClear.Length; i++)
        {
            _isTutoStepClear[i]             = false;
        }

        _isTextMode                         = new bool[8];
        for (int i = 0; i < _isTextMode.Length; i++)
        {
            _isTextMode[i]                  = true;
        }

        _tutorialDone                       = false;
    }

    /// <summary>
    /// Entry 0 of each list appears when the step pauses, and the rest appear one per click. Step 0
    /// has a single line, so its first click ends the step.
    /// </summary>
    private void initScript()
    {
        scriptList                      = new List<List<string>>();

        List<string> tmpScript          = new List<string>();
        tmpScript.Add("いよいよコンサートだね！\nリズムに合わせ流れてくる\nノートをタップしてみろ。");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript                       = new List<string>();
        tmpScript.Add("判定には\n\nPERFECT\nGREAT\nGOOD\nMISS\n\nの4種類があるんだ。");
        tmpScript.Add("GREAT以上の判定じゃないと\nコンボが増えないから注意して！");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript                       = new List<string>();
        tmpScript.Add("次はロングノート！");
        tmpScript.Add("ロングノート開始と同時に\nギュットタップし続け、\n最後のノートが出たら指を離せ。");
        tmpScript.Add("さあ、やってみて。");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript                       = new List<string>();
        tmpScript.Add("今度はロングノートをタップし\nその状態でタップ中の指を\n振ってみて。");
        tmpScript.Add("たくさん振るほど、\nボーナススコアが増えるんだ。");
        tmpScript.Add("実際にやってみて。");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript = new List<string> {
            "次は方向ノート！", 
            "ノートをタップしたまま、\n方向に合わせて動かしてみて。"
        };
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript                       = new List<string>();
        tmpScript.Add("方向ノートはスキルゲージを\n増やしてくれるぞ。");
        tmpScript.Add("ゲージが溜まると\nスキルが発動されるんだ。\n方向によって様々な\n特殊効果もあるよ〜");
        tmpScript.Add("スキルの詳細は...\n口で説明するのも面倒だから、\nガイドページを見るんだ！");
        tmpScript.Add("それじゃ、活性化された\nUP方向ボタンをタップし、\nスキルを発動させてみて〜");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript                       = new List<string>();
        tmpScript.Add("最後は特殊ノートだ！");
        tmpScript.Add("特殊ノートとはプレイ中に\nランダムで登場するノートの事。\nコインとギフト、回復の\n3種類があるんだ。");
        tmpScript.Add("但し、PERFECT以外だと\nGETは不可能。集中が大事だ！");
        tmpScript.Add("もう一度練習してみてね〜");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
        
        tmpScript                       = new List<string>();
        tmpScript.Add("よし！よくやった。");
        tmpScript.Add("これからは実戦あるのみ。頑張れよ〜");
        scriptList.Add(tmpScript);
        tmpScript                       = null;
    }

    public void OnClickScript()
    {
        if (scriptList != null)
        {
            if (scriptList.Count > 0)
            {
                if (scriptList[_tutoStep] != null)
                {
                    if (scriptList[_tutoStep].Count > _scriptIdx)
                    {
                        if(scriptList[_tutoStep][_scriptIdx] != null)
                        {
                            _strTutorialScript = string.Empty + scriptList[_tutoStep][_scriptIdx];
                        }
                        _scriptIdx++;
                    }
                    else
                    {
                        // Ending a step resets the line index and leaves text mode, so the driver
                        // script switches to setTutoStep. Play resumes for every step except 5 and
                        // 7. Step 5 leaves the sound status as it is, and step 7 calls the success
                        // result instead.
                        _strTutorialScript      = string.Empty;
                        _scriptIdx              = 1;
                        _isTextMode[_tutoStep]  = false;
                        
                        if (_tutoStep != 5 && _tutoStep != 7)
                        {
                            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PLAY;
                        }
                        else if (_tutoStep == 7)
                        {
                            NDRGameScript.Instance.GameSuccesResultCall();
                        }
                    }
                }
                else
                {
                    _strTutorialScript = string.Empty;
                }
            }
            else
            {
                _strTutorialScript = string.Empty;
            }
        }
    }

    /// <summary>
    /// Called each tick while the current step is in text mode. It loads the step's first line and
    /// finds the window holding curTime. If the step before that window was not cleared, it replays
    /// that step from its start; otherwise it pauses the sound once the current step reaches its
    /// own window.
    /// </summary>
    public void OnPauseTime(float curTime)
    {
        _strTutorialScript = string.Empty + scriptList[_tutoStep][0];
        if (_TIME_STAMP0_S_N <= curTime && curTime < _TIME_STAMP1_S_N)
        {
            if (_tutoStep == 0)
            {
                NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
            }
        }
        else if (_TIME_STAMP1_S_N <= curTime && curTime < _TIME_STAMP2_L1N)
        {
            // Here _tutoStep is the step of this window, already set by setTutoStep, so _tutoStep
            // - 1 is the step just played. Example: at time 4 with step 1, a miss in step 0 gives
            // OnTutoRetry(1.0, 1), which rewinds to step 0 at time 1.0.
            if (!_isTutoStepClear[_tutoStep - 1])
            {
                OnTutoRetry(_TIME_STAMP0_S_N, _tutoStep);
            }
            else
            {
                if (_tutoStep == 1)
                {
                    NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
                }
            }
        }
        else if (_TIME_STAMP2_L1N <= curTime && curTime < _TIME_STAMP3_L2N)
        {
            if (!_isTutoStepClear[_tutoStep - 1])
            {
                OnTutoRetry(_TIME_STAMP1_S_N, _tutoStep);
            }
            else
            {
                if (_tutoStep == 2)
                {
                            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
                }
            }
        }
        else if (_TIME_STAMP3_L2N <= curTime && curTime < _TIME_STAMP4_D_N)
        {
            if (!_isTutoStepClear[_tutoStep - 1])
            {
                OnTutoRetry(_TIME_STAMP2_L1N, _tutoStep);
            }
            else
            {
                if (_tutoStep == 3)
                {
                            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
                }
            }
        }
        else if (_TIME_STAMP4_D_N <= curTime && curTime < _TIME_STAMP5_SKN)
        {
            if (!_isTutoStepClear[_tutoStep - 1])
            {
                OnTutoRetry(_TIME_STAMP3_L2N, _tutoStep);
            }
            else
            {
                if (_tutoStep == 4)
                {
                            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
                }
            }
        }
        else if (_TIME_STAMP5_SKN <= curTime && curTime < _TIME_STAMP6_SPN)
        {
            // Entering step 5 also requires the first skill to be in RSS_READY. Otherwise step 4
            // is replayed from its start.
            if (!_isTutoStepClear[_tutoStep - 1] || NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[0] != NDRGameSkillData.R_SKILL_STATUS.RSS_READY)
            {
                OnTutoRetry(_TIME_STAMP4_D_N, _tutoStep);
            }
            else
            {
                if (_tutoStep == 5)
                {
                            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
                }
            }
        }
        else if (_TIME_STAMP6_SPN <= curTime && curTime < _TIME_STAMP7_END)
        {
            // Step 5 is always graded as cleared, so no check guards the entry to step 6.
            if (_tutoStep == 6)
            {
                        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
            }
        }
        else if (_TIME_STAMP7_END <= curTime)
        {
            // Step 7 opens only if step 6 scored at least one PERFECT; otherwise step 6 is
            // replayed from its start.
            if (!_isTutoStepClear[_tutoStep - 1])
            {
                OnTutoRetry(_TIME_STAMP6_SPN, _tutoStep);
            }
            else
            {
                if (_tutoStep == 7)
                {
                            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
                }
            }
        }
    }

    /// <summary>
    /// Called each tick once the current step's text is done. It sets the step from curTime and
    /// regrades it from the counters, so the grade held when the next window begins reflects the
    /// counters at the end of this window.
    /// </summary>
    public void setTutoStep(float curTime)
    {
        if (_TIME_STAMP0_S_N <= curTime && curTime < _TIME_STAMP1_S_N)
        {
            _tutoStep = 0;

            if (tuto0StepMissCnt == 0)
            {
                _isTutoStepClear[_tutoStep] = true;
            }
            else
            {
                _isTutoStepClear[_tutoStep] = false;
            }
        }
        else if (_TIME_STAMP1_S_N <= curTime && curTime < _TIME_STAMP2_L1N)
        {
            _tutoStep = 1;

            if (tuto1StepMissCnt == 0)
            {
                _isTutoStepClear[_tutoStep] = true;
            }
            else
            {
                _isTutoStepClear[_tutoStep] = false;
            }
        }
        else if (_TIME_STAMP2_L1N <= curTime && curTime < _TIME_STAMP3_L2N)
        {
            _tutoStep = 2;

            if (tuto2StepMissCnt == 0)
            {
                _isTutoStepClear[_tutoStep] = true;
            }
            else
            {
                _isTutoStepClear[_tutoStep] = false;
            }
        }
        else if (_TIME_STAMP3_L2N <= curTime && curTime < _TIME_STAMP4_D_N)
        {
            // Step 3 needs at least 25 swipes and no miss, so 24 swipes fail it even without a
            // miss.
            _tutoStep = 3;

            if (tuto3StepSwipeCnt < 25)
            {
                _isTutoStepClear[_tutoStep] = false;
            }
            else if (tuto3StepMissCnt == 0)
            {
                _isTutoStepClear[_tutoStep] = true;
            }
            else
            {
                _isTutoStepClear[_tutoStep] = false;
            }
        }
        else if (_TIME_STAMP4_D_N <= curTime && curTime < _TIME_STAMP5_SKN)
        {
            _tutoStep = 4;

            if (tuto4StepMissCnt == 0)
            {
                _isTutoStepClear[_tutoStep] = true;
            }
            else
            {
                _isTutoStepClear[_tutoStep] = false;
            }
        }
        else if (_TIME_STAMP5_SKN <= curTime && curTime < _TIME_STAMP6_SPN)
        {
            // Steps 5 and 7 are always graded as cleared.
            _tutoStep                       = 5;
            _isTutoStepClear[_tutoStep]     = true;
        }
        else if (_TIME_STAMP6_SPN <= curTime && curTime < _TIME_STAMP7_END)
        {
            // Step 6 clears with at least one PERFECT, whatever the misses.
            _tutoStep = 6;

            if (tuto6StepPerfectCnt == 0)
            {
                _isTutoStepClear[_tutoStep] = false;
            }
            else
            {
                _isTutoStepClear[_tutoStep] = true;
            }
        }
        else if (_TIME_STAMP7_END <= curTime)
        {
            _tutoStep                       = 7;
            _isTutoStepClear[_tutoStep]     = true;
        }
    }

    /// <summary>
    /// Rewinds so step curTutoStep - 1 plays again from time. It restores full life, zeros the
    /// judgment counts, resets the judge's last checked note and moves the sound to time. It also
    /// stops and empties the first skill, puts every step back in text mode and sets every note
    /// back to NORMAL so it can be judged again.
    /// </summary>
    public void OnTutoRetry(float time, int curTutoStep)
    {
        NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_LIFE    = NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_MAX_LIFE;
        NDRGameDataManager.Instance.R_GAME_DATA.PERFECT_CNT         = 0;
        NDRGameDataManager.Instance.R_GAME_DATA.GREAT_CNT           = 0;
        NDRGameDataManager.Instance.R_GAME_DATA.GOOD_CNT            = 0;

        MSJudgeManager.Instance.resetlastCheckedNote();

        NDRGameDataManager.Instance.R_SOUND_DATA.PAUSE_TIME         = time;
        NDRGameScript.Instance.setForceSoundPos(time);

        NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[0] = false;
        NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[0] = NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;
        NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_GAUGE[0] = 0f;
        
        for (int i = 0; i < _isTextMode.Length; i++)
        {
            _isTextMode[i] = true;
        }

        // With the step set to the retried one and the sound at its stamp, the next OnPauseTime
        // call pauses there and shows that step's lines again.
        _tutoStep = curTutoStep - 1;

        List<List<MSNote>> noteList = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;

        if (noteList != null)
        {
            for (int i = 0; i < noteList.Count; i++)
            {
                for (int j = 0; j < noteList[i].Count; j++)
                {
                    NDRGameDataManager.Instance.MS_NOTE_LOAD.Note[i][j].CurrentStatus = MSNote.eNoteStatus.NORMAL;
                }
            }
        }

        // Counters are zeroed last, so the replayed step is graded only on the new attempt.
        tuto0StepMissCnt        = 0;
        tuto1StepMissCnt        = 0;
        tuto2StepMissCnt        = 0;
        tuto3StepMissCnt        = 0;
        tuto3StepSwipeCnt       = 0;
        tuto4StepMissCnt        = 0;
        tuto6StepPerfectCnt     = 0;
    }

    ~NDRGameTutorialManager()
{
    }

    public void Release()
{
    _instance = null;
}
}
