/*
 * Drives the post-concert result screen and shows either a success panel or a fail panel,
 * depending on R_GAME_DATA.IS_ACCOMPLISHMENT. Start hooks the intro animation callbacks. It then
 * calls initResult, either inside the EndMusicGame server callback or right away when there is no
 * GameMusic. Once NDRGameScript.Instance.isResultCall is set, FixedUpdate calls onSuccessResult or
 * onFailResult on every physics tick, using either local judge data or the server's GameMusic. The
 * success view moves through NDRGameScript.Instance.ResultStep 0 to 4: each step counts a value up
 * over about 90 ticks, then waits intervalSkipTime before setting the next step. The fail view
 * counts the lost fans down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDRGameInResultScript : MonoBehaviour
{
    /// <summary>
    /// Set to true by onFailResult once the fan count-down has reached its final value.
    /// </summary>
    public bool AutoEndFlag;
    /// <summary>
    /// Grade sprites in the order S, A, B, C; both grade methods index entries 0 to 3.
    /// </summary>
    public Sprite[] spGrade;

    [HeaderAttribute(" ")]
    [HeaderAttribute("Result Success")]

    public Animator _resultNewRecord; 
    public dAnimation _dAniSuccess;

    /// <summary>
    /// Four panels revealed one by one as ResultStep advances; indices 0 to 3 are used directly, so
    /// the array needs at least four entries.
    /// </summary>
    public GameObject[] _stepPanel;

    public GameObject result_success;
    public Image albumCover_s;
    public TextMeshProUGUI songName_s;
    public TextMeshProUGUI albumName_s;
    public Image concert_grade_s;
    /// <summary>
    /// One object per difficulty star; initResult activates the first song.Difficulty entries.
    /// </summary>
    public GameObject[] difficulty_s;

    public GameObject imgNewRecord;
    public TextMeshProUGUI total_fans_s;
    public TextMeshProUGUI best_record_s;
    public TextMeshProUGUI pefect_num_s;
    public TextMeshProUGUI great_num_s;
    public TextMeshProUGUI good_num_s;
    public TextMeshProUGUI miss_num_s;
    public TextMeshProUGUI max_combo_s;
    public TextMeshProUGUI bonus_fans_s;

    [HeaderAttribute(" ")]
    [HeaderAttribute("Result Fail")]

    public dAnimation _dAniFail;

    public GameObject result_fail;
    public Image albumCover_f;
    public TextMeshProUGUI songName_f;
    public TextMeshProUGUI albumName_f;
    public Image concert_grade_f;
    public GameObject[] difficulty_f;

    public TextMeshProUGUI minus_fans_f;
    public TextMeshProUGUI best_record_f;
    
    //phase time
    float phase1_s_interval = 90f;
    /// <summary>
    /// Phase intervals are the number of ticks a count should take, e.g. 900 fans / 90 gives a step
    /// of 10 per tick.
    /// </summary>
    float phase1_f_interval = 90f;

    float phase2_s_interval = 90f;

    float phase3_s_interval = 90f;

    /// <summary>
    /// Seconds to wait after a phase's count finishes before ResultStep is advanced.
    /// </summary>
    float intervalSkipTime = 1.0f;

    //minusScore
    float minusFan;
    
    /// <summary>
    /// Copy of NDRGameScript.Instance.isResultCall, refreshed at the start of every FixedUpdate.
    /// </summary>
    bool aniflag;
    /// <summary>
    /// Set 0.5 s after step 1 of either intro animation; it gates skipping and the move from
    /// ResultStep 0 to 1.
    /// </summary>
    bool preAniEnd;

    /// <summary>
    /// Becomes true only after the EndMusicGame callback has run initResult, so FixedUpdate's
    /// server branch never reads GameMusic results earlier.
    /// </summary>
    bool isServerDataSetDone;

    /// <summary>
    /// Filled from local data by setClientDataResult or from server data by setServerDataResult; on
    /// a fail result it holds the (negative) fan change.
    /// </summary>
    public int gainFanNumber;
    public int _PerfectCnt;
    public int _GreatCnt;
    public int _GoodCnt;
    public int _MissCnt;
    public string strGrade;
    public int _FanScore;

    //성공 카운팅 애니
    int rStep1;
    /// <summary>
    /// Per-tick increment for the total-fan count; recomputed each tick from gainFanNumber.
    /// </summary>
    float rStepVal1;
    int rSoundStep1;
    /// <summary>
    /// Kept as floats so fractional per-tick steps such as 2.5 accumulate instead of being lost to
    /// truncation.
    /// </summary>
    float rStep2_Perfect;
    float rStep2_Great;
    float rStep2_Good;
    float rStep2_Miss;
    float rStepVal2;
    int rSoundStep2;
    int rStep3;
    float rStepVal3;
    int rSoundStep3;

    /// <summary>
    /// Lets the "high_score" animator trigger fire only once, because the new-record check runs on
    /// every tick of step 1.
    /// </summary>
    bool newRecordFlag;
    /// <summary>
    /// Each flag makes its phase start the next-step timer only once, since onSuccessResult keeps
    /// running every tick after the count ends.
    /// </summary>
    bool phase_Done1;
    bool phase_Done2;
    bool phase_Done3;


    //실패 카운팅 애니
    int minusScoreStep;
    /// <summary>
    /// Tick counter that limits the fail count-down sound to one tick in five.
    /// </summary>
    int soundTH;

    /// <summary>
    /// Turns true 3.5 s after the fail panel first appears; the count-down does not start until
    /// then.
    /// </summary>
    bool isFailSoundStart;

    /// <summary>
    /// Shows all four step panels and fills song and album details plus difficulty stars on both
    /// panels, then reports the outcome to NDRGameScript. When a song is selected the album is
    /// dereferenced as well, so the two must be selected together.
    /// </summary>
    private void initResult()
    {
        newRecordFlag = true;
        _stepPanel[0].SetActive(true);
        _stepPanel[1].SetActive(true);
        _stepPanel[2].SetActive(true);
        _stepPanel[3].SetActive(true);
        aniflag = NDRGameScript.Instance.isResultCall;

        NDSong song = NDGameManager.Instance.SelectSong;
        NDAlbum album = NDGameManager.Instance.SelectAlbum;

        if (song != null)
        {
            //success UI Init Value
            albumCover_s.sprite = NDRPreLoadGameObjectManager.Instance.albumCoverSprite;
            // Concatenating with "" turns a null Name into an empty label instead of throwing.
            songName_s.text = "" + song.Name;
            albumName_s.text = "[" + album.Name + "]";
            for (int i = 0; i < difficulty_s.Length; i++)
            {
                // Example: Difficulty 3 with five star objects shows stars 0 to 2 and hides 3 and
                // 4.
                if (i < song.Difficulty)
                {
                    difficulty_s[i].SetActive(true);
                }
                else
                {
                    difficulty_s[i].SetActive(false);
                }
            }

            //fail UI Init Value
            albumCover_f.sprite = NDRPreLoadGameObjectManager.Instance.albumCoverSprite;
            songName_f.text = "" + song.Name;
            albumName_f.text = "[" + album.Name + "]";
            for (int i = 0; i < difficulty_f.Length; i++)
            {
                if (i < song.Difficulty)
                {
                    difficulty_f[i].SetActive(true);
                }
                else
                {
                    difficulty_f[i].SetActive(false);
                }
            }
        }
        // The outcome call comes after the labels are set, so both panels are already populated
        // when NDRGameScript reacts.
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT)
        {
            NDRGameScript.Instance.ConcertSuccess();
        }
        else
        {
            NDRGameScript.Instance.ConcertFail();
        }
    }

    void Start()
    {
        // Step 1 of the intro animation marks its end; preAniEnd follows 0.5 s later so skipping
        // and the first count cannot start mid-animation.
        _dAniSuccess.AniCallBack = new dAnimation.didAniCallBack(delegate (int step)
        {
            switch (step)
            {
                case 1:
                    StartCoroutine(dTimer.Start(0.5f, false, delegate (int repeatCount3, dTimer runTimer3)
                    {
                        preAniEnd = true;
                    }));
                    break;
            }
        });

        _dAniFail.AniCallBack = new dAnimation.didAniCallBack(delegate (int step)
        {
            switch (step)
            {
                case 1:
                    StartCoroutine(dTimer.Start(0.5f, false, delegate (int repeatCount3, dTimer runTimer3)
                    {
                        preAniEnd = true;
                    }));
                    break;
            }
        });

        NDGameMusic data = NDGameManager.Instance.GameMusic;
        if (data != null)
        {
            // On a failed concert the sound status is set to PAUSE before the result request is
            // sent.
            if (NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT == false)
            {
                NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PAUSE;
            }

            // initResult runs only when the server answers, and isServerDataSetDone is set after
            // it, so FixedUpdate's server branch waits for the whole initialisation.
            NDGameManager.Instance.EndMusicGame(delegate (int status, JObject json)
            {
                initResult();
                isServerDataSetDone = true;
            });
        }
        else
        {
            // Without GameMusic there is no server round trip; FixedUpdate then takes its
            // client-data branch.
            initResult();
        }

        
    }

    /// <summary>
    /// Ignored until the intro animation has settled; after that NDRGameScript decides how far to
    /// jump.
    /// </summary>
    public void onResultSkip()
    {
        if(preAniEnd == true)
        {
            NDRGameScript.Instance.ResultNextStep();
        }
    }

    /// <summary>
    /// Reads local scoring; float scores are truncated to int by the casts.
    /// </summary>
    void setClientDataResult()
    {
        _FanScore = (int)NDRJudgeDataCheckManager.Instance.FAN_SCORE;
        gainFanNumber = (int)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE;

        _PerfectCnt = NDRGameDataManager.Instance.R_GAME_DATA.PERFECT_CNT;
        _GreatCnt = NDRGameDataManager.Instance.R_GAME_DATA.GREAT_CNT;
        _GoodCnt = NDRGameDataManager.Instance.R_GAME_DATA.GOOD_CNT;
        _MissCnt = NDRGameDataManager.Instance.R_GAME_DATA.MISS_CNT;
    }

    /// <summary>
    /// Needs GameMusic to be non-null; the grade letter is only read here.
    /// </summary>
    void setServerDataResult()
    {
        _FanScore = NDGameManager.Instance.GameMusic.FanScore;
        gainFanNumber = NDGameManager.Instance.GameMusic.EarningFan;
        strGrade = NDGameManager.Instance.GameMusic.Grade;

        _PerfectCnt  = NDGameManager.Instance.GameMusic.NoteCountInfo[NDGame.NoteGageType.PERFECT];
        _GreatCnt = NDGameManager.Instance.GameMusic.NoteCountInfo[NDGame.NoteGageType.GREAT];
        _GoodCnt = NDGameManager.Instance.GameMusic.NoteCountInfo[NDGame.NoteGageType.GOOD];
        _MissCnt = NDGameManager.Instance.GameMusic.NoteCountInfo[NDGame.NoteGageType.MISS];
    }

    /// <summary>
    /// Computes a grade locally as a weighted hit ratio. Example with default weights: 100 notes,
    /// 80 perfect, 10 great, 5 good gives 80 + 7 + 2 = 89, so devVal is 0.89. That clears 0.8 but
    /// not 0.9, so spGrade[1] is shown.
    /// </summary>
    void calcGradeAndDataSuccessFromClientData()
    {
        setClientDataResult();

        float perfect = _PerfectCnt;
        float great = _GreatCnt;
        float good = _GoodCnt;
        float total = NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteTotalCount;

        NDGameMusic data = NDGameManager.Instance.GameMusic;

        // Default per-judgement weights, replaced by the server's GradeGageInfo when GameMusic
        // exists.
        float perVal = 1;
        float greVal = 0.7f;
        float gooVal = 0.4f;

        if (data != null)
        {
            perVal = data.GradeGageInfo[NDGame.NoteGageType.PERFECT];
            greVal = data.GradeGageInfo[NDGame.NoteGageType.GREAT];
            gooVal = data.GradeGageInfo[NDGame.NoteGageType.GOOD];
        }

        float temVal = (perfect * perVal) + (great * greVal) + (good * gooVal);

        // With zero total notes this is NaN when nothing was hit, so no sprite is set, or Infinity
        // otherwise, which picks spGrade[0].
        float devVal = temVal / total;

        // Thresholds are checked from highest to lowest; gradeCValue takes the S percentage from
        // GradeInfo divided by 100, e.g. 90 becomes 0.9.
        float gradeCValue = 0.9f;
        float gradeBValue = 0.8f;
        float gradeAValue = 0.6f;
        float gradeSValue = 0.5f;

        if (data != null)
        {
            gradeCValue = data.GradeInfo[NDGame.GradeType.S] / 100f;
            gradeBValue = data.GradeInfo[NDGame.GradeType.A] / 100f;
            gradeAValue = data.GradeInfo[NDGame.GradeType.B] / 100f;
            gradeSValue = data.GradeInfo[NDGame.GradeType.C] / 100f;
        }

        // A ratio below the last threshold assigns no sprite and leaves whatever concert_grade_s
        // already shows.
        if (devVal >= gradeCValue)
            concert_grade_s.sprite = spGrade[0];
        else if (devVal >= gradeBValue)
            concert_grade_s.sprite = spGrade[1];
        else if (devVal >= gradeAValue)
            concert_grade_s.sprite = spGrade[2];
        else if (devVal >= gradeSValue)
            concert_grade_s.sprite = spGrade[3];

        result_success.SetActive(true);
        result_fail.SetActive(false);


    }

    void calcGradeAndDataSuccessFromServerData()
    {
        setServerDataResult();

        // Any letter other than S, A, B or C leaves the grade sprite unchanged.
        if (strGrade == "S")
            concert_grade_s.sprite = spGrade[0];
        else if (strGrade == "A")
            concert_grade_s.sprite = spGrade[1];
        else if (strGrade == "B")
            concert_grade_s.sprite = spGrade[2];
        else if (strGrade == "C")
            concert_grade_s.sprite = spGrade[3];

        result_success.SetActive(true);
        result_fail.SetActive(false);
    }

    /// <summary>
    /// Runs on every tick while results are shown; each call redraws the panel for the current
    /// ResultStep and advances that step's count by one increment.
    /// </summary>
    void onSuccessResult()
    {
        // Clamped so the later ulong casts for display never see a negative fan count.
        if (gainFanNumber < 0)
        {
            gainFanNumber = 0;
        }

        NDGameMusic data = NDGameManager.Instance.GameMusic;
        // With no server data the grade and counts are recomputed from local data on every tick.
        if (data == null)
        {
            calcGradeAndDataSuccessFromClientData();
        }
        
        int current = gainFanNumber;
        // Fallback best score, used only when no song is selected.
        int best = 15;

        // Step 0 shows only the first panel and waits for preAniEnd before starting the fan count.
        if (NDRGameScript.Instance.ResultStep == 0)
        {
            _stepPanel[0].SetActive(true);
            _stepPanel[1].SetActive(false);
            _stepPanel[2].SetActive(false);
            _stepPanel[3].SetActive(false);

            if(preAniEnd == true)
            {
                NDRGameScript.Instance.ResultStep = 1;
            }
        }
        else if (NDRGameScript.Instance.ResultStep == 1)
        {
            _stepPanel[0].SetActive(true);
            _stepPanel[1].SetActive(true);
            _stepPanel[2].SetActive(false);
            _stepPanel[3].SetActive(false);

            
            // Example: 450 fans / 90 gives 5 per tick; with fewer than 90 fans the ratio is at
            // most 1, so the count goes up by 1 per tick.
            rStepVal1 = ((float)gainFanNumber / phase1_s_interval);
            // The loop runs while rStep1 is still ≤ the target, so the last value shown can pass
            // it by one step; the else branch then shows the exact comma-formatted total.
            if (rStep1 <= gainFanNumber && NDRGameScript.Instance.isSuccessSkip1 == false)
            {
                if (rStepVal1 > 1)
                    rStep1 += (int)rStepVal1;
                else
                    rStep1 += 1;
                total_fans_s.text = "" + rStep1;

                // A sound plays on every third tick, and never when there are no fans to count.
                if (rSoundStep1++ % 3 == 0 && gainFanNumber != 0)
                {
                    NDRGameScript.Instance.playResultScoreSound();
                }
            }
            else 
            {
                total_fans_s.text = "" + dUtils.getComma((ulong)gainFanNumber);

                if (phase_Done1 == false)
                {
                    phase_Done1 = true;
                    // Step 2 begins intervalSkipTime seconds after the count finishes.
                    StartCoroutine(dTimer.Start(intervalSkipTime, false, delegate (int repeatCount, dTimer runTimer)
                    {
                        NDRGameScript.Instance.ResultStep = 2;
                    }));
                }
            }

            // With a selected song, the server's IsBestFan decides whether this is a new record;
            // without GameMusic it never is.
            if (NDGameManager.Instance.SelectSong != null)
            {
                best = NDGameManager.Instance.SelectSong.BestScore;

                if (NDGameManager.Instance.GameMusic == null || NDGameManager.Instance.GameMusic.IsBestFan == false)
                {
                    imgNewRecord.SetActive(false);
                    best_record_s.text = "" + dUtils.getComma((ulong)best);
                }
                else
                {
                    imgNewRecord.SetActive(true);

                    if (newRecordFlag == true)
                    {
                        newRecordFlag = false;
                        _resultNewRecord.SetTrigger("high_score");
                    }

                    best_record_s.text = "" + dUtils.getComma((ulong)current);
                }
            }
            else
            {
                // With no selected song, the current fans are compared against the fallback best
                // of 15.
                if (current <= best)
                {
                    best_record_s.text = "" + dUtils.getComma((ulong)best);
                    imgNewRecord.SetActive(false);
                }
                else
                {
                    if (newRecordFlag == true)
                    {
                        newRecordFlag = false;

                        _resultNewRecord.SetTrigger("high_score");
                    }

                    best_record_s.text = "" + dUtils.getComma((ulong)current);
                    imgNewRecord.SetActive(true);
                }
            }
        }
        else if (NDRGameScript.Instance.ResultStep == 2)
        {
            total_fans_s.text = "" + dUtils.getComma((ulong)gainFanNumber);
            _stepPanel[0].SetActive(true);
            _stepPanel[1].SetActive(true);
            _stepPanel[2].SetActive(true);
            _stepPanel[3].SetActive(false);

            int perfect = _PerfectCnt;
            int great = _GreatCnt;
            int good = _GoodCnt;
            int miss = _MissCnt;



            // Example: 270 perfects / 90 gives 3 per tick. Great, good and miss use their own step
            // when ≥ 90 and 1 per tick otherwise.
            rStepVal2 = ((float)perfect / phase2_s_interval);
            
            // All four counters advance only inside this perfect-driven loop, so with zero
            // perfects every count jumps straight to its final value.
            if (rStep2_Perfect <= perfect && perfect != 0 && NDRGameScript.Instance.isSuccessSkip2 == false)
            {
                rStep2_Perfect += rStepVal2;
                pefect_num_s.text = "" + (int)rStep2_Perfect;

                if (rStep2_Great < great)
                {
                    if (great >= 90)
                    {
                        rStep2_Great += ((float)great / phase2_s_interval);
                    }
                    else
                    {
                        rStep2_Great += 1;
                    }

                    great_num_s.text = "" + (int)rStep2_Great;
                }
                else
                {
                    great_num_s.text = "" + great;
                }
                if (rStep2_Good < good)
                {
                    if (good >= 90)
                    {
                        rStep2_Good += ((float)good / phase2_s_interval);
                    }
                    else
                    {
                        rStep2_Good += 1;
                    }
                    good_num_s.text = "" + (int)rStep2_Good;
                }
                else
                {
                    good_num_s.text = "" + good;
                }
                if (rStep2_Miss < miss)
                {
                    if (miss >= 90)
                    {
                        rStep2_Miss += ((float)miss / phase2_s_interval);
                    }
                    else
                    {
                        rStep2_Miss += 1;
                    }
                    miss_num_s.text = "" + (int)rStep2_Miss;
                }
                else
                {
                    miss_num_s.text = "" + miss;
                }

                // One sound every third tick while the judgement counts are running.
                if (rSoundStep2++ % 3 == 0 && perfect != 0)
                {
                    NDRGameScript.Instance.playResultScoreSound();
                }
                
            }
            else
            {
                // Exact final values replace any overshoot from the float stepping.
                pefect_num_s.text = "" + _PerfectCnt;
                great_num_s.text = "" + _GreatCnt;
                good_num_s.text = "" + _GoodCnt;
                miss_num_s.text = "" + _MissCnt;

                if (phase_Done2 == false)
                {
                    phase_Done2 = true;
                    StartCoroutine(dTimer.Start(intervalSkipTime, false, delegate (int repeatCount, dTimer runTimer)
                    {
                        NDRGameScript.Instance.ResultStep = 3;
                    }));
                }

            }
        }
        else
        {
            // Covers step 3 and any later step; it keeps all earlier results at their final values
            // and shows the bonus fans.
            total_fans_s.text = "" + dUtils.getComma((ulong)gainFanNumber);

            pefect_num_s.text = "" + _PerfectCnt;
            great_num_s.text = "" + _GreatCnt;
            good_num_s.text = "" + _GoodCnt;
            miss_num_s.text = "" + _MissCnt;

            _stepPanel[0].SetActive(true);
            _stepPanel[1].SetActive(true);
            _stepPanel[2].SetActive(true);
            _stepPanel[3].SetActive(true);
            
            bonus_fans_s.text = "" + dUtils.getComma((ulong)_FanScore);

            // Example: a max combo of 180 gives 2 per tick. The step comes from maxCombo(), while
            // the loop bound uses R_MAX_GAME_COMBO.
            rStepVal3 = (float)NDRGameDataManager.Instance.R_GAME_DATA.maxCombo() / phase3_s_interval;
            if (rStep3 <= NDRGameDataManager.Instance.R_GAME_DATA.R_MAX_GAME_COMBO && NDRGameDataManager.Instance.R_GAME_DATA.R_MAX_GAME_COMBO != 0 && NDRGameScript.Instance.isSuccessSkip3 == false)
            {
                if(rStepVal3 > 1)
                    rStep3 += (int)rStepVal3;
                else
                    rStep3 += 1;

                max_combo_s.text = "" + rStep3;

                if (rSoundStep3++ % 3 == 0 && NDRGameDataManager.Instance.R_GAME_DATA.R_MAX_GAME_COMBO != 0)
                {
                    NDRGameScript.Instance.playResultScoreSound();
                }
            }
            else
            {
                max_combo_s.text = "" + NDRGameDataManager.Instance.R_GAME_DATA.maxCombo();

                if (phase_Done3 == false)
                {
                    phase_Done3 = true;
                    StartCoroutine(dTimer.Start(intervalSkipTime, false, delegate (int repeatCount, dTimer runTimer)
                    {
                        // Step 4 still lands in this branch, so the final combo stays displayed.
                        NDRGameScript.Instance.ResultStep = 4;
                    }));
                }

            }   
        }
    }

    /// <summary>
    /// Runs on every tick. The first call switches to the fail panel, shows 0 and starts the 3.5 s
    /// delay before the count-down.
    /// </summary>
    void onFailResult()
    {
        result_success.SetActive(false);
        if (result_fail.activeSelf == false)
        {
            result_fail.SetActive(true);
            minus_fans_f.text = "" + 0;
            StartCoroutine(dTimer.Start(3.5f, false, delegate (int repeatCount3, dTimer runTimer3)
            {
                isFailSoundStart = true;
            }));
        }

        int current;
        float interval;

        NDGameMusic data = NDGameManager.Instance.GameMusic;
        if (data == null)
        {
            // The local loss is the remaining-music rate times the total fans, negated. Example:
            // 0.4 × 1000 gives −400, which is written back into FAN_SCORE and R_GAME_SCORE.
            float totalFan = NDRJudgeDataCheckManager.Instance.TOTAL_FAN;
            minusFan = NDRJudgeDataCheckManager.Instance.REMAIN_MUSIC_RATE * totalFan * -1f;

            NDRJudgeDataCheckManager.Instance.FAN_SCORE = minusFan;

            interval = ((float)minusFan / phase1_f_interval);
            NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE = (int)minusFan;
            current = (int)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE;
        }
        else
        {
            // The server path uses gainFanNumber, which FixedUpdate has just reloaded from
            // EarningFan.
            minusFan = gainFanNumber;
            interval = ((float)minusFan / phase1_f_interval);
            current = gainFanNumber;
        }

        // When skipped, the final loss is shown at once in comma format with a leading minus.
        if (NDRGameScript.Instance.isFailSkip1)
        {
            minus_fans_f.text = "-" + dUtils.getComma((ulong)(current * -1));
        }
        else
        {
            if (isFailSoundStart == true)
            {
                // minusScoreStep counts down from 0 while it is still at or above the target.
                // Example: −400 / 90 ≈ −4.44 gives −4 per tick; an interval between −1 and 0 gives
                // −1 per tick.
                if (minusScoreStep >= current && current <= 0)
                {
                    if (interval < -1)
                    {
                        minusScoreStep += (int)interval;
                    }
                    else
                    {
                        minusScoreStep += -1;
                    }
                    minus_fans_f.text = "" + minusScoreStep;
                    // soundTH grows every tick of the count, so the sound plays on ticks 1, 6, 11
                    // and so on.
                    if (soundTH++ % 5 == 1)
                    {
                        NDRGameScript.Instance.playResultScoreSound();
                    }
                }
                else
                {
                    minus_fans_f.text = "-" + dUtils.getComma((ulong)(current * -1));

                    // Once the count-down ends, ResultStep is set to 1 on every later tick.
                    NDRGameScript.Instance.ResultStep = 1;

                    if (!AutoEndFlag)
                    {
                        AutoEndFlag = true;
                    }
                }
            }
        }

        // The fail panel always shows the stored best score, or 0 when no song is selected.
        if (NDGameManager.Instance.SelectSong != null)
        {
            int best = NDGameManager.Instance.SelectSong.BestScore;
            best_record_f.text = "" + dUtils.getComma((ulong)best);
        }
        else
        {
            best_record_f.text = "0";
        }
    }


    /// <summary>
    /// Two paths: with no GameMusic, local data is shown as soon as results are requested. With
    /// GameMusic, nothing happens until the server callback has finished, and then server values
    /// are reloaded on every tick.
    /// </summary>
    void FixedUpdate()
    {
        aniflag = NDRGameScript.Instance.isResultCall;

        if (aniflag && NDGameManager.Instance.GameMusic == null) //게임종료, 데이터서버전송안됨
        { 
            if (NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT)
                onSuccessResult();
            else
                onFailResult();
        }
        else if (aniflag && isServerDataSetDone == true) 
        {
            if (NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT)
            {
                calcGradeAndDataSuccessFromServerData();

                onSuccessResult();
            }
            else
            {
                // Loading server values first means onFailResult counts down the server's
                // EarningFan rather than a locally computed loss.
                setServerDataResult();
                onFailResult();
            }
        }
    }

    /// <summary>
    /// Releases the references to the sprites, panels and labels held by this component.
    /// </summary>
    void OnDestory()
    {
        for (int i = 0; i < spGrade.Length; i++)
        {
            spGrade[i] = null;
            Object.Destroy(spGrade[i]);
        }

        _resultNewRecord = null;

        _dAniSuccess = null;

        for (int i = 0; i < _stepPanel.Length; i++)
        {
            _stepPanel[i] = null;
        }

        result_success = null;
        albumCover_s = null;
        songName_s = null;
        albumName_s = null;
        concert_grade_s = null;
        for (int i = 0; i < difficulty_s.Length; i++)
        {
            difficulty_s[i] = null;
        }
        difficulty_s = null;

        imgNewRecord = null;
        total_fans_s = null;
        best_record_s = null;
        pefect_num_s = null;
        great_num_s = null;
        good_num_s = null;
        miss_num_s = null;
        max_combo_s = null;
        bonus_fans_s = null;

        _dAniFail = null;

        result_fail = null;
        albumCover_f = null;
        songName_f = null;
        albumName_f = null;
        concert_grade_f = null;

        for (int i = 0; i < difficulty_f.Length; i++)
        {
            difficulty_f[i] = null;
        }

        difficulty_f = null;

        minus_fans_f = null;
        best_record_f = null;
    }
}
