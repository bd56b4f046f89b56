/*
 * Holds the running state of one play session: life, score, combo, judge counts, note indices and
 * touch flags, mostly exposed as plain get/set properties for other components to read and write.
 * init resets this state and takes the selected characters' gender and the note speed from
 * NDGameManager.Instance. initMaxLife then sets the starting and maximum life from the song's Hp.
 * During play, calcLife and the two recovery methods move life up or down for each judge,
 * depending on the skill flags in NDRGameSkillDataManager. calcScore runs a chain of private steps
 * that pick a skill status, a combo level and a note type, count the judge in the matching cell of
 * NDRJudgeDataCheckManager's table, and add that cell's score times a combo factor to the total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NDRGameData
{
    /// <summary>
    /// Fixed life costs per judge. They are used when no song is loaded or, in the no-skill path,
    /// when IS_TUTO_CLEAR is false. In the performance-skill path they are scaled by the drop rate,
    /// the same way the table values are.
    /// </summary>
    private const float TUTO_AND_TEST_MISS_MINUS_LIFE = 30.0f;
    private const float TUTO_AND_TEST_GOOD_MINUS_LIFE = 20.0f;
    private const float TUTO_AND_TEST_GREAT_MINUS_LIFE = 10.0f;

    /// <summary>
    /// Set to true by init and otherwise changed only through IS_GRADE_F.
    /// </summary>
    private bool isGradeF;
    private bool _isTutoClear;
    private bool _isRehearsal;
    /// <summary>
    /// Ceiling tested by both recovery methods. It is set only by initMaxLife or the
    /// R_CHARACTER_MAX_LIFE setter, and init leaves it untouched.
    /// </summary>
    private float _rMaxLife;
    /// <summary>
    /// Current life. init sets it to 0, so initMaxLife has to run before play, otherwise the first
    /// deduction starts from zero.
    /// </summary>
    private float _rCharacterLife;
    private float _rGameScore;
    /// <summary>
    /// Not incremented anywhere in this class. It is written through R_GAME_COMBO and read by
    /// maxCombo and stackComboBase.
    /// </summary>
    private int _rGameCombo;
    private int _rGameMaxCombo;

    /// <summary>
    /// init sets each of these four indices to -1, one below the first valid list index. They are
    /// otherwise only stored and returned.
    /// </summary>
    private int _curFocusNoteIdx;
    private int _lastDestroyNoteIdx;
    private int _lastActiveNoteIdx;
    private int _curActiveNoteIdx;

    /// <summary>
    /// Input and presentation flags, all cleared by init and otherwise only stored and returned
    /// here.
    /// </summary>
    private bool _isTouching;
    private bool _isTouchBegin;
    private bool _isLongNoteTouching;
    private bool _isCamChange;
    private bool _isMotionChange;
    private bool _isDiretionNoteTouch;
    private bool _isEventNoteTouch;
    private bool _isSpecialNoteTouch;
    private float _aniStatTime;

    /// <summary>
    /// Judge totals, raised by setJudgeFactor whenever a touch is counted. init does not reset them
    /// or _continueCnt, so they keep their values until set through the properties.
    /// </summary>
    private int _PerfectCnt;
    private int _GreatCnt;
    private int _GoodCnt;
    private int _MissCnt;
    private int _continueCnt;

    private bool _isAccomplishment;

    private bool _mainCharacterIsMan;
    private bool _friendCharacterIsMan;

    /// <summary>
    /// Note speed copied from the selected song in init, or 4.5 when there is no song or no game
    /// manager.
    /// </summary>
    private float _gameSpeed;
    private int _gameQulityValue;

    public int testJudge;

    /// <summary>
    /// Scratch values. setJudgeFactor writes the table score for the judge (0 on a miss) and
    /// setComboFactor writes the multiplier, and stackScoreBaseData multiplies the two right after
    /// setting them.
    /// </summary>
    private float scoreFromStat;
    private float _comboFactor;
    /// <summary>
    /// Score credited for the head (index 0) and for a later segment of the last hold note. Each is
    /// reset to 0 before it is recomputed and is also added to _rGameScore.
    /// </summary>
    private float _longNoteSaveScoreStart;
    private float _longNoteSaveScoreEnd;

    /// <summary>
    /// Construction runs init, which reads NDGameManager.Instance, so the game manager has to exist
    /// when this object is created.
    /// </summary>
    public NDRGameData() { init(); }

    public bool IS_GRADE_F { get { return this.isGradeF; } set { this.isGradeF = value; } }
    public bool IS_TUTO_CLEAR { get { return this._isTutoClear; } set { this._isTutoClear = value; } }
    public bool IS_REHEARSAL { get { return this._isRehearsal; } set { this._isRehearsal = value; } }

    public int R_GAME_QUALITY { get { return this._gameQulityValue; } set { this._gameQulityValue = value; } }

    public float R_GAME_SPEED { get { return this._gameSpeed; } set { this._gameSpeed = value; } }

    /// <summary>
    /// メインキャラクターの性別ゲッタ・セッタ
    /// ゲーム開始時に設定
    /// false==女子
    /// true==男子
    /// </summary>
    public bool MAIN_CHARACTOR_IS_MAN { get { return this._mainCharacterIsMan; } set { this._mainCharacterIsMan = value; } }

    /// <summary>
    /// サブキャラクターの性別ゲッタ・セッタ
    /// ゲーム開始時に設定
    /// false==女子
    /// true==男子
    /// </summary>
    public bool FRIENDS_CHARACTOR_IS_MAN { get { return this._friendCharacterIsMan; } set { this._friendCharacterIsMan = value; } }

    public bool IS_ACCOMPLISHMENT { get { return this._isAccomplishment; } set { this._isAccomplishment = value; } }
    public int PERFECT_CNT { get { return this._PerfectCnt; } set { this._PerfectCnt = value; } }
    public int GREAT_CNT { get { return this._GreatCnt; } set { this._GreatCnt = value; } }
    public int GOOD_CNT { get { return this._GoodCnt; } set { this._GoodCnt = value; } }
    public int MISS_CNT { get { return this._MissCnt; } set { this._MissCnt = value; } }
    public int CONTINUE_CNT { get { return this._continueCnt; } set { this._continueCnt = value; } }
    public float R_CHARACTER_MAX_LIFE { get { return this._rMaxLife; } set { this._rMaxLife = value; } }
    public float R_CHARACTER_LIFE { get { return this._rCharacterLife; } set { this._rCharacterLife = value; } }
    public float ANI_START_TIME { get { return this._aniStatTime; } set { this._aniStatTime = value; } }
    public bool IS_EVENT_NOTE_TOUCH { get { return this._isEventNoteTouch; } set { this._isEventNoteTouch = value; } }
    public bool IS_DIRECTION_NOTE_TOUCH { get { return this._isDiretionNoteTouch; } set { this._isDiretionNoteTouch = value; } }
    public bool IS_SPECIAL_NOTE_TOUCH { get { return this._isSpecialNoteTouch; } set { this._isSpecialNoteTouch = value; } }
    public bool IS_CAM_CHANGE { get { return this._isCamChange; } set { this._isCamChange = value; } }
    public bool IS_MOTION_CHANGE { get { return this._isMotionChange; } set { this._isMotionChange = value; } }
    public bool IS_LONG_NOTE_TOUCHING { get { return this._isLongNoteTouching; } set { this._isLongNoteTouching = value; } }
    public bool IS_TOUCHING { get { return this._isTouching; } set { this._isTouching = value; } }
    public bool IS_TOUCHED_BEGIN { get { return this._isTouchBegin; } set { this._isTouchBegin = value; } }
    public int CUR_FOCUS_NOTE { get { return this._curFocusNoteIdx; } set { this._curFocusNoteIdx = value; } }
    public int LAST_DESTROY_NOTE_IDX { get { return this._lastDestroyNoteIdx; } set { this._lastDestroyNoteIdx = value; } }
    public int LAST_ACTIVE_NOTE_IDX { get { return this._lastActiveNoteIdx; } set { this._lastActiveNoteIdx = value; } }
    public int CUR_ACTIVE_NOTE_IDX { get { return this._curActiveNoteIdx; } set { this._curActiveNoteIdx = value; } }

    public float R_GAME_SCORE { get { return this._rGameScore; } set { this._rGameScore = value; } }
    public int R_GAME_COMBO { get { return this._rGameCombo; } set { this._rGameCombo = value; } }
    public int R_MAX_GAME_COMBO { get { return this._rGameMaxCombo; } set { this._rGameMaxCombo = value; } }

    /// <summary>
    /// ゲームデータを初期化する
    /// </summary>
    public void init()
    {
        // Resets the flags, note indices, combo, score and life, but leaves _rMaxLife, the judge
        // totals and _continueCnt as they are.
        this.isGradeF = true;

        this._isTutoClear = true;
        this._isRehearsal = false;

        this._gameQulityValue = 1;

        this._aniStatTime = 1000.0f;

        this._isLongNoteTouching = false;

        this._isTouching = false;
        this._isTouchBegin = false;

        this._lastDestroyNoteIdx = -1;
        this._lastActiveNoteIdx = -1;
        this._curActiveNoteIdx = -1;

        this._rGameCombo = 0;
        this._rGameScore = 0;
        this._rGameMaxCombo = 0;

        this._isCamChange = false;
        this._isMotionChange = false;
        this._isEventNoteTouch = false;
        this._isDiretionNoteTouch = false;
        this._isSpecialNoteTouch = false;

        this._rCharacterLife = 0;

        this._isAccomplishment = false;

        NDGameManager _tempGameMNG = NDGameManager.Instance;
        NDUnit _tempUnit = _tempGameMNG.SelectUnit;
        NDFriend _tempFriend = _tempGameMNG.SelectFriend;

        // キャラクターの性別と選曲難易度をセットする
        if (_tempGameMNG != null)
        {
            // Stores the inverse of IsFemale. A missing unit defaults to true, and so does a
            // missing friend below.
            if (_tempUnit != null)
            {
                _mainCharacterIsMan = !_tempUnit.IsFemale;
            }
            else
            {
                _mainCharacterIsMan = true;
            }
            if (_tempFriend != null)
            {
                _friendCharacterIsMan = !_tempGameMNG.SelectFriend.IsFemale;
            }
            else
            {
                _friendCharacterIsMan = true;
            }
            // Without a selected song the speed falls back to the same value used when there is no
            // manager at all.
            if (_tempGameMNG.GameMusic != null)
            {
                _gameSpeed = _tempGameMNG.GameMusic.NoteSpeed; // デフォルト 4.5f
            }
            else
            {
                _gameSpeed = 4.5f;
            }

        }
        else
        {
            _mainCharacterIsMan = true;
            _friendCharacterIsMan = true;
            _gameSpeed = 4.5f;
        }


        this._curFocusNoteIdx = -1;
    }

    /// <summary>
    /// キャラクターの体力を初期化する
    /// </summary>
    /// <param name="pStaminaStat">Stamina map.</param>
    public float initMaxLife(float pStaminaStat)
    {
        // Starting life is the song's Hp only when a song is loaded, its Hp is non-zero and
        // IS_TUTO_CLEAR is true; every other case uses 800. The maximum is then set equal to it,
        // so play starts at full life. Example: Hp 1200 with the tutorial cleared gives 1200/1200,
        // while the same song with IS_TUTO_CLEAR false gives 800/800.
        NDGameMusic _tempGameMusic = NDGameManager.Instance.GameMusic;

        if (_tempGameMusic != null)
        {
            if (_tempGameMusic.Hp != 0)
            {
                if (IS_TUTO_CLEAR == true)
                {
                    this._rCharacterLife = _tempGameMusic.Hp;
                }
                else
                {
                    this._rCharacterLife = 800.0f;
                }
            }
            else
            {
                this._rCharacterLife = 800.0f;
            }
            this._rMaxLife = this._rCharacterLife;
        }
        else
        {
            this._rCharacterLife = 800.0f;
            this._rMaxLife = this._rCharacterLife;
        }
        return this._rCharacterLife;
    }

    /// <summary>
    /// Subtracts a life cost for the judge and returns the new life. If skill index 1 is active,
    /// checkDefenceCritical chooses between the critical and normal boost tables. Otherwise, if
    /// skill index 2 is active, the no-skill cost is raised by PERFORMANCE_DROP_LIFE_RATE.
    /// Otherwise the plain no-skill cost applies. Only MISS, GOOD and GREAT change life, so
    /// JT_PERFECT returns it unchanged.
    /// </summary>
    public float calcLife(MSJudgeManager.JudgeType curJudgeType)
    {
        NDGameMusic _tempGameMusic = NDGameManager.Instance.GameMusic;

        // The same local is tested as index 1 first and then reassigned to 2 for the second check,
        // so skill 1 takes precedence when both skills are active.
        int roleaginSkillIdx = 1;

        if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[roleaginSkillIdx])
        {
            bool _isCridefenceFlag = NDRGameSkillDataManager.Instance.R_SKILL_DATA.checkDefenceCritical();

            if (_isCridefenceFlag)
            {
                if (curJudgeType == MSJudgeManager.JudgeType.JT_MISS)
                {
                    // Without a loaded song, fixed costs replace the table values in this branch:
                    // 9, 6 and 3 for miss, good and great in the critical case, and 15, 10 and 5
                    // in the normal case.
                    if (_tempGameMusic != null)
                    {
                        this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_CRITICAL_BOOST[(int)SC_DEFENCE_DROP_HP_CRITICAL.MISS];
                    }
                    else
                    {
                        this._rCharacterLife -= 9.0f;
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    if (_tempGameMusic != null)
                    {
                        this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_CRITICAL_BOOST[(int)SC_DEFENCE_DROP_HP_CRITICAL.GOOD];
                    }
                    else
                    {
                        this._rCharacterLife -= 6.0f;
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    if (_tempGameMusic != null)
                    {
                        this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_CRITICAL_BOOST[(int)SC_DEFENCE_DROP_HP_CRITICAL.GREAT];
                    }
                    else
                    {
                        this._rCharacterLife -= 3.0f;
                    }
                }
            }
            else
            {
                if (curJudgeType == MSJudgeManager.JudgeType.JT_MISS)
                {
                    if (_tempGameMusic != null)
                    {
                        this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_NORMAL_BOOST[(int)SC_DEFENCE_DROP_HP_NORMAL.MISS];
                    }
                    else
                    {
                        this._rCharacterLife -= 15.0f; // デフォルト15f
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    if (_tempGameMusic != null)
                    {
                        this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_NORMAL_BOOST[(int)SC_DEFENCE_DROP_HP_NORMAL.GOOD];
                    }
                    else
                    {
                        this._rCharacterLife -= TUTO_AND_TEST_GREAT_MINUS_LIFE; // デフォルト10f
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    if (_tempGameMusic != null)
                    {
                        this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_NORMAL_BOOST[(int)SC_DEFENCE_DROP_HP_NORMAL.GREAT];
                    }
                    else
                    {
                        this._rCharacterLife -= 5.0f; // デフォルト5f
                    }
                }
            }
        }
        else
        {
            roleaginSkillIdx = 2;

            float _tempCharacterLifeRate = NDRGameSkillDataManager.Instance.R_SKILL_DATA.PERFORMANCE_DROP_LIFE_RATE;

            if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[roleaginSkillIdx])
            {
                if (curJudgeType == MSJudgeManager.JudgeType.JT_MISS)
                {
                    if (_tempGameMusic != null)
                    {
                        float _missVal = NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_NON_SKILL[(int)JC_DEFENCE_DROP_HP_NONE.MISS];

                        // The cost is the base value times (1 + rate). Example: a miss worth 30
                        // with a rate of 0.5 costs 30 + 15 = 45, and a rate of 0 leaves the base
                        // cost.
                        this._rCharacterLife -= (_missVal + (_missVal * _tempCharacterLifeRate));
                    }
                    else
                    {
                        // Without a song, the fixed tutorial/test constants are scaled by the same
                        // rate.
                        this._rCharacterLife -= TUTO_AND_TEST_MISS_MINUS_LIFE + (TUTO_AND_TEST_MISS_MINUS_LIFE * _tempCharacterLifeRate); // デフォルト30f
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    if (_tempGameMusic != null)
                    {
                        float _goodVal = NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_NON_SKILL[(int)JC_DEFENCE_DROP_HP_NONE.GOOD];

                        this._rCharacterLife -= (_goodVal + (_goodVal * _tempCharacterLifeRate));
                    }
                    else
                    {
                        this._rCharacterLife -= TUTO_AND_TEST_GOOD_MINUS_LIFE + (TUTO_AND_TEST_GOOD_MINUS_LIFE * _tempCharacterLifeRate); // デフォルト20f
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    if (_tempGameMusic != null)
                    {
                        float _greatVal = NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            DEFENCE_DROP_HP_VAL_NON_SKILL[(int)JC_DEFENCE_DROP_HP_NONE.GREAT];

                        this._rCharacterLife -= (_greatVal + (_greatVal * _tempCharacterLifeRate));
                    }
                    else
                    {
                        this._rCharacterLife -= TUTO_AND_TEST_GREAT_MINUS_LIFE + (TUTO_AND_TEST_GREAT_MINUS_LIFE * _tempCharacterLifeRate); // デフォルト10f
                    }
                }
            }
            else
            {
                // No life skill is active. With a song loaded and the tutorial cleared, the
                // no-skill table is used; if the tutorial is not cleared or there is no song, the
                // fixed 30, 20 and 10 apply.
                if (curJudgeType == MSJudgeManager.JudgeType.JT_MISS)
                {
                    if (_tempGameMusic != null)
                    {
                        if (IS_TUTO_CLEAR == true)
                        {
                            this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                                DEFENCE_DROP_HP_VAL_NON_SKILL[(int)JC_DEFENCE_DROP_HP_NONE.MISS];
                        }
                        else
                        {
                            this._rCharacterLife -= TUTO_AND_TEST_MISS_MINUS_LIFE; // デフォルト30f
                        }
                    }
                    else
                    {
                        this._rCharacterLife -= TUTO_AND_TEST_MISS_MINUS_LIFE; // デフォルト30f
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    if (_tempGameMusic != null)
                    {
                        if (IS_TUTO_CLEAR == true)
                        {
                            this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                                DEFENCE_DROP_HP_VAL_NON_SKILL[(int)JC_DEFENCE_DROP_HP_NONE.GOOD];
                        }
                        else
                        {
                            this._rCharacterLife -= TUTO_AND_TEST_GOOD_MINUS_LIFE; // デフォルト20f
                        }
                    }
                    else
                    {
                        this._rCharacterLife -= TUTO_AND_TEST_GOOD_MINUS_LIFE; // デフォルト20f
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    if (_tempGameMusic != null)
                    {
                        if (IS_TUTO_CLEAR == true)
                        {
                            this._rCharacterLife -= NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                                DEFENCE_DROP_HP_VAL_NON_SKILL[(int)JC_DEFENCE_DROP_HP_NONE.GREAT];
                        }
                        else
                        {
                            this._rCharacterLife -= TUTO_AND_TEST_GREAT_MINUS_LIFE; // デフォルト10f
                        }
                    }
                    else
                    {
                        this._rCharacterLife -= TUTO_AND_TEST_GREAT_MINUS_LIFE; // デフォルト10f
                    }
                }
            }
        }
        // Nothing here clamps life, so it can drop below zero; for example, 20 life minus a 30
        // miss gives -10.
        return this._rCharacterLife;
    }

    /// <summary>
    /// Adds the skill recovery amount for PERFECT, GREAT or GOOD, using the critical boost table
    /// when isCri is true and the normal one otherwise; MISS returns life unchanged. The cap is
    /// tested before adding, so life can end above the maximum. For example, at 795 of 800 a
    /// recovery of 10 gives 805, and further recoveries are skipped until damage brings life back
    /// to 800 or below.
    /// </summary>
    public float recoverySkillLife(MSJudgeManager.JudgeType curJudgeType, bool isCri)
    {
        if (curJudgeType != MSJudgeManager.JudgeType.JT_MISS)
        {
            if (isCri)
            {
                if (curJudgeType == MSJudgeManager.JudgeType.JT_PERFECT)
                {
                    if (this._rCharacterLife <= this._rMaxLife)
                    {
                        this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST[(int)JC_CRITICAL_CHANCE.PERFECT];
                    }
                            
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    if (this._rCharacterLife <= this._rMaxLife)
                    {
                        this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST[(int)JC_CRITICAL_CHANCE.GREAT];
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    if (this._rCharacterLife <= this._rMaxLife)
                    {
                        this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST[(int)JC_CRITICAL_CHANCE.GOOD];
                    }
                }
            }
            else
            {
                if (curJudgeType == MSJudgeManager.JudgeType.JT_PERFECT)
                {
                    if (this._rCharacterLife <= this._rMaxLife)
                    {
                        this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST[(int)JC_CRITICAL_CHANCE.PERFECT];
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    if (this._rCharacterLife <= this._rMaxLife)
                    {
                        this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST[(int)JC_CRITICAL_CHANCE.GREAT];
                    }
                }
                else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    if (this._rCharacterLife <= this._rMaxLife)
                    {
                        this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                            STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST[(int)JC_CRITICAL_CHANCE.GOOD];
                    }
                }
            }
        }
        return this._rCharacterLife;
    }

    /// <summary>
    /// Same shape as recoverySkillLife, but it always uses the no-skill recovery table indexed by
    /// the JC_BODY_SPEED values and has no critical variant. The same test-before-add rule lets one
    /// heal push life past the maximum.
    /// </summary>
    public float recoveryHealNote(MSJudgeManager.JudgeType curJudgeType)
    {
        if (curJudgeType != MSJudgeManager.JudgeType.JT_MISS)
        {
            if (curJudgeType == MSJudgeManager.JudgeType.JT_PERFECT)
            {
                if (this._rCharacterLife <= this._rMaxLife)
                {
                    this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                        STAMINA_RECOVERY_AMOUNT_NON_SKILL[(int)JC_BODY_SPEED.PERFECT];
                }
                    
            }
            else if (curJudgeType == MSJudgeManager.JudgeType.JT_GREAT)
            {
                if (this._rCharacterLife <= this._rMaxLife)
                {
                    this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                        STAMINA_RECOVERY_AMOUNT_NON_SKILL[(int)JC_BODY_SPEED.GREAT];
                }
            }
            else if (curJudgeType == MSJudgeManager.JudgeType.JT_GOOD)
            {
                if (this._rCharacterLife <= this._rMaxLife)
                {
                    this._rCharacterLife += NDRGameSkillDataManager.Instance.R_SKILL_DATA.
                        STAMINA_RECOVERY_AMOUNT_NON_SKILL[(int)JC_BODY_SPEED.GOOD];
                }
            }
        }
        return this._rCharacterLife;
    }
    
    /// <summary>
    /// コンボ回数をカウントする
    /// MAXコンボを記録する
    /// </summary>
    public int maxCombo()
    {
        // Only raises the record: with a maximum of 120 and a combo of 80 it returns 120, and a
        // combo of 130 makes it 130. The current combo is neither incremented nor reset here.
        if (_rGameMaxCombo < _rGameCombo)
        {
            _rGameMaxCombo = _rGameCombo;
        }
        return _rGameMaxCombo;
    }
    /// <summary>
    /// 取得点数計算
    /// </summary>
    public void calcScore(List<MSNote> childNote, int curNoteIdx, MSJudgeManager.JudgeType _judge, bool isDouble)
    {
        // Runs once per call before any branch, even when a later check skips scoring.
        NDRGameSkillDataManager.Instance.R_SKILL_DATA.checkPerfomanceCritical();

        // When the chain's first note is rolling, each touch is judged and scored on its own,
        // without depending on the head.
        if (childNote[0].Type == (int)MSNote.NoteType.NT_ROLLING)
        {
            childNote[curNoteIdx].CUR_NOTE_JUDGE = _judge;

            calcNoteScorePerOneTouch(childNote, curNoteIdx, _judge, isDouble);
        }
        else
        {
            // For other chains the START note is always scored, but a later note is scored only
            // when neither the head at index 0 nor this note is a miss. Example: a hold whose head
            // was a MISS still stores its end judge, but adds no score and no judge count, because
            // counting happens inside setJudgeFactor.
            if (childNote[curNoteIdx].CurrentCategory == MSNote.eCategory.START)
            {
                childNote[curNoteIdx].CUR_NOTE_JUDGE = _judge;

                calcNoteScorePerOneTouch(childNote, curNoteIdx, childNote[curNoteIdx].CUR_NOTE_JUDGE, isDouble);
            }
            else
            {
                childNote[curNoteIdx].CUR_NOTE_JUDGE = _judge;

                if (childNote[0].CUR_NOTE_JUDGE != MSJudgeManager.JudgeType.JT_MISS &&
                    childNote[curNoteIdx].CUR_NOTE_JUDGE != MSJudgeManager.JudgeType.JT_MISS)
                {
                    calcNoteScorePerOneTouch(childNote, curNoteIdx, childNote[curNoteIdx].CUR_NOTE_JUDGE, isDouble);
                }
            }
        }
    }

    /// <summary>
    /// 取得スコア計算
    /// </summary>
    /// <param name="_judge">Judge.</param>
    /// <param name="isDouble">If set to <c>true</c> is double.</param>
    public void calcNoteScorePerOneTouch(List<MSNote> childNote, int curNoteIdx, MSJudgeManager.JudgeType _judge, bool isDouble)
    {
        // Picks the skill-status row of the judge table: NON_SKILL when skill index 2 is off,
        // otherwise PERFORMANCE or PERFORMANCE_CRITICAL depending on IS_PERFORMANCE_CRITICAL. The
        // rest of the chain runs the same way in all three cases.
        int performanceSkillIdx = 2;

        if (!NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[performanceSkillIdx])
        {
            int criFlagIdx = (int)JC_SKILL_STATUS.NON_SKILL;

            stackComboBase(childNote, curNoteIdx, _judge, criFlagIdx, isDouble);
        }
        else
        {
            if (!NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_PERFORMANCE_CRITICAL)
            {
                int criFlagIdx = (int)JC_SKILL_STATUS.PERFORMANCE;

                stackComboBase(childNote, curNoteIdx, _judge, criFlagIdx, isDouble);
            }
            else
            {
                int criFlagIdx = (int)JC_SKILL_STATUS.PERFORMANCE_CRITICAL;

                stackComboBase(childNote, curNoteIdx, _judge, criFlagIdx, isDouble);
            }
        }
    }

    private void stackComboBase(List<MSNote> childNote, int curNoteIdx, MSJudgeManager.JudgeType _judge, int jc_ss_idx, bool isDouble)
    {
        // When skill index 0 is active, the MISS combo level is forced. Its factor in
        // setComboFactor is 0, so the touch is counted but adds no score.
        int performanceSkillIdx = 0;

        if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[performanceSkillIdx])
        {
            int comboLevel5Idx = (int)JC_COMBO_LEVEL.MISS;

            stackNoteTypeBase(childNote, curNoteIdx, _judge, jc_ss_idx, comboLevel5Idx, isDouble);
        }
        else
        {
            // Otherwise the current combo picks the level: up to 100 NORMAL, 101–200 FRANTIC,
            // 201–400 TRANCE, 401–600 RUSH, and above 600 LIMIT_BREAK. Example: a combo of 250
            // gives TRANCE and a factor of 1.15.
            if (_rGameCombo <= 100)
            {
                int comboLevel1Idx = (int)JC_COMBO_LEVEL.NORMAL;

                stackNoteTypeBase(childNote, curNoteIdx, _judge, jc_ss_idx, comboLevel1Idx, isDouble);
            }
            else if (_rGameCombo <= 200)
            {
                int comboLevel2Idx = (int)JC_COMBO_LEVEL.FRANTIC;

                stackNoteTypeBase(childNote, curNoteIdx, _judge, jc_ss_idx, comboLevel2Idx, isDouble);
            }
            else if (_rGameCombo <= 400)
            {
                int comboLevel3Idx = (int)JC_COMBO_LEVEL.TRANCE;

                stackNoteTypeBase(childNote, curNoteIdx, _judge, jc_ss_idx, comboLevel3Idx, isDouble);
            }
            else if (_rGameCombo <= 600)
            {
                int comboLevel4Idx = (int)JC_COMBO_LEVEL.RUSH;

                stackNoteTypeBase(childNote, curNoteIdx, _judge, jc_ss_idx, comboLevel4Idx, isDouble);
            }
            else
            {
                int comboLevel5Idx = (int)JC_COMBO_LEVEL.LIMIT_BREAK;

                stackNoteTypeBase(childNote, curNoteIdx, _judge, jc_ss_idx, comboLevel5Idx, isDouble);
            }
        }
    }

    private void stackNoteTypeBase(List<MSNote> childNote, int curNoteIdx, MSJudgeManager.JudgeType _judge, int jc_ss_idx, int jc_lc_idx, bool isDouble)
    {

        // Chooses the note-type column: a rolling note whose direction is BEGIN counts as
        // CHANGE_ROLLING, any other rolling note as CONTINUE_ROLLING, and every non-rolling note
        // as CHANGE_NODE.
        if (childNote[curNoteIdx].Type == (int)MSNote.NoteType.NT_ROLLING)
        {
            if (childNote[curNoteIdx].NOTE_DIRECTION == (int)MSNote.Direction.BEGIN)
            {
                int noteTypeIdx = (int)CB_NODE_TYPE.CHANGE_ROLLING;

                stackScoreBaseData(childNote, curNoteIdx, _judge, jc_ss_idx, jc_lc_idx, noteTypeIdx, isDouble);
            }
            else
            {
                int noteTypeIdx = (int)CB_NODE_TYPE.CONTINUE_ROLLING;

                stackScoreBaseData(childNote, curNoteIdx, _judge, jc_ss_idx, jc_lc_idx, noteTypeIdx, isDouble);
            }
        }
        else
        {
            int noteTypeIdx = (int)CB_NODE_TYPE.CHANGE_NODE;

            stackScoreBaseData(childNote, curNoteIdx, _judge, jc_ss_idx, jc_lc_idx, noteTypeIdx, isDouble);
        }
    }

    /// <summary>
    /// Adds scoreFromStat × _comboFactor to the total for rolling and hold notes; for example, a
    /// GREAT worth 200 at FRANTIC adds 220. Notes of any other type match neither branch, so they
    /// get neither score nor a judge count.
    /// </summary>
    private void stackScoreBaseData(List<MSNote> childNote, int curNoteIdx, MSJudgeManager.JudgeType _judge, int jc_ss_idx, int jc_lc_idx, int jc_nt_idx, bool isDouble)
    {
        if (childNote[curNoteIdx].Type == (int)MSNote.NoteType.NT_ROLLING)
        {
            this.setJudgeFactor(_judge, jc_ss_idx, jc_lc_idx, jc_nt_idx, false);

            this.setComboFactor(jc_lc_idx);

            this._rGameScore += this.scoreFromStat * _comboFactor;
        }
        else if (childNote[curNoteIdx].Type == (int)MSNote.NoteType.NT_HOLD)
        {
            // The hold head is the only place where isDouble reaches setJudgeFactor, so a missed
            // head with isDouble true counts two misses. Rolling notes and later hold segments
            // always pass false.
            if (curNoteIdx == 0)
            {
                this._longNoteSaveScoreStart = 0.0f;
                this.setJudgeFactor(_judge, jc_ss_idx, jc_lc_idx, jc_nt_idx, isDouble);

                this.setComboFactor(jc_lc_idx);

                this._longNoteSaveScoreStart += (this.scoreFromStat * _comboFactor);

                this._rGameScore += this._longNoteSaveScoreStart;
            }
            else
            {
                // A later hold segment overwrites the saved end score instead of adding to it,
                // while _rGameScore keeps the running total.
                this._longNoteSaveScoreEnd = 0.0f;
                this.setJudgeFactor(_judge, jc_ss_idx, jc_lc_idx, jc_nt_idx, false);

                this.setComboFactor(jc_lc_idx);

                this._longNoteSaveScoreEnd += (this.scoreFromStat * _comboFactor);

                this._rGameScore += this._longNoteSaveScoreEnd;
            }
        }
    }

    /// <summary>
    /// Records the judge in two places: this object's totals and NDRJudgeDataCheckManager's cell at
    /// [skill status][combo level][note type]. It then sets scoreFromStat to that cell's score for
    /// the judge. Any judge other than PERFECT, GREAT or GOOD is treated as a miss and scores 0.
    /// </summary>
    private void setJudgeFactor(MSJudgeManager.JudgeType _judge, int jc_ss_idx, int jc_lc_idx, int jc_nt_idx, bool doubleMiss)
    {
        this.scoreFromStat = 0.0f;

        if (_judge == MSJudgeManager.JudgeType.JT_PERFECT)
        {
            this._PerfectCnt++;
            NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].perfectCnt++;
            this.scoreFromStat = NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].perfectScore;
        }
        else if (_judge == MSJudgeManager.JudgeType.JT_GREAT)
        {
            this._GreatCnt++;
            NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].greatCnt++;
            this.scoreFromStat = NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].greatScore;
        }
        else if (_judge == MSJudgeManager.JudgeType.JT_GOOD)
        {
            this._GoodCnt++;
            NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].goodCnt++;
            this.scoreFromStat = NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].goodScore;
        }
        else if (doubleMiss)
        {
            // doubleMiss only matters on a miss, where it adds 2 to both miss counters instead of
            // 1.
            this._MissCnt = this._MissCnt + 2;
            NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].missCnt = NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].missCnt + 2;
            this.scoreFromStat = 0.0f;
        }
        else
        {
            this._MissCnt++;
            NDRJudgeDataCheckManager.Instance.skillStatusCntList[jc_ss_idx].boostList[jc_lc_idx].noteTypeList[jc_nt_idx].missCnt++;
            this.scoreFromStat = 0.0f;
        }

    }

    /// <summary>
    /// Maps the combo level to a score multiplier from 1.0 up to 1.25. The MISS level gives 0, so
    /// nothing is added, and any other index falls back to 1.0.
    /// </summary>
    private void setComboFactor(int jc_lc_idx)
    {
        this._comboFactor = 1.0f;
        switch ((JC_COMBO_LEVEL)jc_lc_idx)
        {
            case JC_COMBO_LEVEL.NORMAL:
                this._comboFactor = 1.0f;
                break;
            case JC_COMBO_LEVEL.FRANTIC:
                this._comboFactor = 1.1f;
                break;
            case JC_COMBO_LEVEL.TRANCE:
                this._comboFactor = 1.15f;
                break;
            case JC_COMBO_LEVEL.RUSH:
                this._comboFactor = 1.2f;
                break;
            case JC_COMBO_LEVEL.LIMIT_BREAK:
                this._comboFactor = 1.25f;
                break;
            case JC_COMBO_LEVEL.MISS:
                this._comboFactor = 0.0f;
                break;
            default:
                this._comboFactor = 1.0f;
                break;
        }
    }

    /// <summary>
    /// Empty finalizer; nothing is released here.
    /// </summary>
    ~NDRGameData()
    {
    }
}
