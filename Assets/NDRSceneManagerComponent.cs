/*
 * Tracks three rhythm-game skills (stamina, defence, performance) through a per-skill state
 * machine held in parallel arrays indexed 0, 1 and 2. Judge results fill each skill's gauge
 * through calcGauge; a full gauge marks the skill ready, and activeSkill then starts it and stamps
 * the activation time from the sound clock. checkEachSkillStatus must be called with the current
 * time to move skills from active back to stopped, or to hold the other skills in wait while one
 * runs, and the check*Critical methods roll for a critical only while their own skill is active.
 * The class also writes to shared singletons (NDRGameScript, NDRSkillFlagControlComponent,
 * NDRGameDataManager, NDRGameTutorialManager) to drive notices, animator parameters, sounds and
 * flags.
 */
using UnityEngine;

public class NDRGameSkillData
{
    private const float defaultValue = 1.0f;

    /// <summary>
    /// Skill kinds; each value minus one is that skill's array index, so RST_STAMINA is 0,
    /// RST_DEFENCE is 1 and RST_PERFORMANCE is 2. checkEachSkillStatus relies on this by casting j
    /// + 1 back to a skill type, and RST_NONE selects no skill anywhere.
    /// </summary>
    public enum R_SKILL_TYPE
    {
        RST_NONE = 0,
        RST_STAMINA,
        RST_DEFENCE,
        RST_PERFORMANCE,
    }

    // IS_SKILL_ACTIVE の添字 (calcGauge : RST_STAMINA = 0)
    public enum SKILL_TYPE
    {
        HP = 0,
    }

    /// <summary>
    /// Per-skill lifecycle: STOP while the gauge fills, READY once it is full, ACTIVE after
    /// activation until SKILL_TIME runs out, and WAIT for a full skill that is held back while
    /// another skill is active.
    /// </summary>
    public enum R_SKILL_STATUS
    {
        RSS_STOP = 0,
        RSS_READY,
        RSS_WAIT,
        RSS_ACTIVE,
    }

    /// <summary>
    /// Cleared by checkEachSkillStatus when an active skill expires; this class never sets it to
    /// true.
    /// </summary>
    public bool IS_ANY_SKILL_ACTIVE
    {
        set { _is_any_skill_active = value; }
        get { return _is_any_skill_active; }
    } 

    private bool _is_any_skill_active;

    /// <summary>
    /// Current gauge per skill; it fills only while the skill is in RSS_STOP and is reset to 0 on
    /// activation.
    /// </summary>
    private float[] _skillGauge;

    /// <summary>
    /// Gauge gain per skill for a PERFECT judge; the GREAT and GOOD arrays below work the same way,
    /// and any other judge adds nothing.
    /// </summary>
    private float[] _increaseGaugePerfect;

    private float[] _increaseGaugeGreat;

    private float[] _increaseGaugeGood;   

    /// <summary>
    /// A zero entry means the skill can never become ready and its gauge ratio reads as 0.
    /// </summary>
    private float[] _skillMaxGauge;

    /// <summary>
    /// Duration of each skill in the sound clock's units; a skill with a duration of 0 or less
    /// never gains gauge.
    /// </summary>
    private float[] _skillTime;

    /// <summary>
    /// Sound-clock time at which each skill was activated; remaining time is derived from this
    /// value and SKILL_TIME.
    /// </summary>
    private float[] _skillActiveTimeStamp;

    /// <summary>
    /// Read by the critical checks; set on activation and cleared when the skill stops.
    /// </summary>
    private bool[] _isSkillActive;

    private float[] _skillValue;

    /// <summary>
    /// Sets the lengths of the per-skill arrays in the constructor only, so changing it later does
    /// not resize them.
    /// </summary>
    private int _skillCount;

    private R_SKILL_STATUS[] _eachSkillStatus;

    /// <summary>
    /// Critical chances, given as percentages from 0 to 100, used by the matching check*Critical
    /// method; each paired bool holds that method's last result.
    /// </summary>
    private float _performance_cirtical_prob;

    private bool _is_performance_critical;

    private float _stamina_critical_prob;

    private bool _is_stamina_critical;

    /// <summary>
    /// Stored and zeroed here but read nowhere in this class; the same holds for the defence drop
    /// arrays.
    /// </summary>
    private float[] _stamina_recovery_amount_non_skill;

    private float[] _stamina_recovery_amount_nor;

    private float[] _stamina_recovery_amount_cri;

    private float _defence_critical_prob;

    private bool _is_defence_critical;

    private float[] _defence_drop_hp_val_non_skill;

    private float[] _defence_drop_hp_val_nor;

    private float[] _defence_drop_hp_val_cri;

    /// <summary>
    /// Reset to 0 by init and otherwise only stored and returned.
    /// </summary>
    private float _performance_drop_life_rate;

    public float DEFENCE_CRI_PROB
    {
        set { _defence_critical_prob = value; }
        get { return _defence_critical_prob; }
    }

    public bool IS_DEFENCE_CRITICAL
    {
        set { _is_defence_critical = value; }
        get { return _is_defence_critical; }
    }

    public float[] DEFENCE_DROP_HP_VAL_NON_SKILL
    {
        set { _defence_drop_hp_val_non_skill = value; }
        get { return _defence_drop_hp_val_non_skill; }
    }

    public float[] DEFENCE_DROP_HP_VAL_NORMAL_BOOST
    {
        set { _defence_drop_hp_val_nor = value; }
        get { return _defence_drop_hp_val_nor; }
    }

    public float[] DEFENCE_DROP_HP_VAL_CRITICAL_BOOST
    {
        set { _defence_drop_hp_val_cri = value; }
        get { return _defence_drop_hp_val_cri; }
    }

    /// <summary>
    /// True after construction; activeSkill sets it to false.
    /// </summary>
    private bool _isRainBow;

    public bool IS_RAIN_BOW
    {
        set { _isRainBow = value; }
        get { return _isRainBow; }
    }

    /// <summary>
    /// Reset to 0 on every activeSkill call.
    /// </summary>
    private int _skill_Line_effect_ani_step;

    public int SKILL_LINE_EFFECT_ANI_STEP
    {
        set { _skill_Line_effect_ani_step = value; }
        get { return _skill_Line_effect_ani_step; }
    }

    public float[] STAMINA_RECOVERY_AMOUNT_NON_SKILL
    {
        set
        {
            _stamina_recovery_amount_non_skill = value;
        }
        get { return _stamina_recovery_amount_non_skill; }
    }

    public float[] STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST
    {
        set
        {
            _stamina_recovery_amount_nor = value;
        }
        get { return _stamina_recovery_amount_nor; }
    }

    public float[] STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST
    {
        set
        {
            _stamina_recovery_amount_cri = value;
        }
        get { return _stamina_recovery_amount_cri; }
    }

    public float PERFORMANCE_DROP_LIFE_RATE
    {
        set
        {
            _performance_drop_life_rate = value;
        }
        get { return _performance_drop_life_rate; }
    }

    public float PERFORMANCE_CRI_PROB
    {
        set { _performance_cirtical_prob = value; }
        get { return _performance_cirtical_prob; }
    }

    public bool IS_PERFORMANCE_CRITICAL
    {
        set { _is_performance_critical = value; }
        get { return _is_performance_critical; }
    }

    public float STAMINA_CRI_PROB
    {
        set { _stamina_critical_prob = value; }
        get { return _stamina_critical_prob; }
    }

    public bool IS_STAMINA_CRITICAL
    {
        set { _is_stamina_critical = value; }
        get { return _is_stamina_critical; }
    }

    public R_SKILL_STATUS[] EACH_SKILL_STATUS
    {
        set { _eachSkillStatus = value; }
        get { return _eachSkillStatus; }
    }

    /// <summary>
    /// Array properties hand out and replace the live arrays by reference, so a caller that writes
    /// through a getter changes this object's state directly.
    /// </summary>
    public float[] SKILL_GAUGE
    {
        set { _skillGauge = value; }
        get { return _skillGauge; }
    }

    public float[] SKILL_MAX_GAUGE
    {
        set { _skillMaxGauge = value; }
        get { return _skillMaxGauge; }
    }

    public float[] INCREASE_GAUGE_PERFECT
    {
        set { _increaseGaugePerfect = value; }
        get { return _increaseGaugePerfect; }
    }

    public float[] INCREASE_GAUGE_GREAT
    {
        set { _increaseGaugeGreat = value; }
        get { return _increaseGaugeGreat; }
    }

    public float[] INCREASE_GAUGE_GOOD
    {
        set { _increaseGaugeGood = value; }
        get { return _increaseGaugeGood; }
    }

    public float[] SKILL_TIME
    {
        set { _skillTime = value; }
        get { return _skillTime; }
    }

    public float[] SKILL_ACTIVE_TIME_STAMP
    {
        set { _skillActiveTimeStamp = value; }
        get { return _skillActiveTimeStamp; }
    }

    public bool[] IS_SKILL_ACTIVE
    {
        set { _isSkillActive = value; }
        get { return _isSkillActive; }
    }

    public float[] SKILL_VALUE
    {
        set { _skillValue = value; }
        get { return _skillValue; }
    }

    public int SKILL_COUNT
    {
        set { _skillCount = value; }
        get { return _skillCount; }
    }

    /// <summary>
    /// Allocates every per-skill array with _skillCount (3) entries, all zero, which C# array
    /// creation guarantees, and statuses at RSS_STOP, the enum's zero value.
    /// </summary>
    public NDRGameSkillData()
    {
        _isRainBow = true;
        _skillCount = 3;
        _skill_Line_effect_ani_step = 0;

        _skillActiveTimeStamp = new float[_skillCount];
        _skillValue = new float[_skillCount];
        _isSkillActive = new bool[_skillCount];
        _skillGauge = new float[_skillCount];
        _skillMaxGauge = new float[_skillCount];
        _skillTime = new float[_skillCount];

        _eachSkillStatus = new R_SKILL_STATUS[_skillCount];

        _increaseGaugePerfect = new float[_skillCount];
        _increaseGaugeGreat = new float[_skillCount];
        _increaseGaugeGood = new float[_skillCount];

        _performance_cirtical_prob = 0.0f;
        _stamina_critical_prob = 0.0f;
        _defence_critical_prob = 0.0f;

        _is_performance_critical = false;
        _is_stamina_critical = false;
        _is_defence_critical = false;

        // 체력회복
        _stamina_recovery_amount_non_skill = new float[3];
        // The recovery and drop arrays have a fixed length of 3 rather than _skillCount.
        _stamina_recovery_amount_nor = new float[3];
        _stamina_recovery_amount_cri = new float[3];

        // 방어력 감소
        _defence_drop_hp_val_non_skill = new float[3];
        _defence_drop_hp_val_nor = new float[3];
        _defence_drop_hp_val_cri = new float[3];

        // Probabilities start at 0, so no critical can be rolled until a caller sets them.
        _is_any_skill_active = false;
    }

    /// <summary>
    /// Zeroes every per-skill array, the recovery and drop arrays, and the life-drop rate, and puts
    /// every status back to RSS_STOP. Each loop uses the array's own Length, so arrays swapped in
    /// through a setter are reset whatever their size. Critical probabilities and flags,
    /// IS_RAIN_BOW, the animation step and IS_ANY_SKILL_ACTIVE keep their values.
    /// </summary>
    public void init()
    {
        _performance_drop_life_rate = 0.0f;

        for (int i = 0; i < _skillActiveTimeStamp.Length; i++)
        {
            _skillActiveTimeStamp[i] = 0.0f;
        }

        for (int i = 0; i < _skillValue.Length; i++)
        {
            _skillValue[i] = 0.0f;
        }

        for (int i = 0; i < _isSkillActive.Length; i++)
        {
            _isSkillActive[i] = false;
        }

        for (int i = 0; i < _skillGauge.Length; i++)
        {
            _skillGauge[i] = 0.0f;
        }

        for (int i = 0; i < _increaseGaugePerfect.Length; i++)
        {
            _increaseGaugePerfect[i] = 0;
        }

        for (int i = 0; i < _increaseGaugeGreat.Length; i++)
        {
            _increaseGaugeGreat[i] = 0;
        }

        for (int i = 0; i < _increaseGaugeGood.Length; i++)
        {
            _increaseGaugeGood[i] = 0;
        }

        for (int i = 0; i < _skillMaxGauge.Length; i++)
        {
            _skillMaxGauge[i] = 0.0f;
        }

        for (int i = 0; i < _skillTime.Length; i++)
        {
            _skillTime[i] = 0.0f;
        }

        // Every skill returns to the gauge-filling state, so a gauge has to refill before a skill
        // can be used again.
        for (int i = 0; i < _eachSkillStatus.Length; i++)
        {
            _eachSkillStatus[i] = R_SKILL_STATUS.RSS_STOP;
        }

        // 체력 회복
        for (int i = 0; i < _stamina_recovery_amount_non_skill.Length; i++)
        {
            _stamina_recovery_amount_non_skill[i] = 0;
        }

        for (int i = 0; i < _stamina_recovery_amount_nor.Length; i++)
        {
            _stamina_recovery_amount_nor[i] = 0;
        }

        for (int i = 0; i < _stamina_recovery_amount_cri.Length; i++)
        {
            _stamina_recovery_amount_cri[i] = 0;
        }

        // 방어력 감소
        for (int i = 0; i < _defence_drop_hp_val_non_skill.Length; i++)
        {
            _defence_drop_hp_val_non_skill[i] = 0;
        }

        for (int i = 0; i < _defence_drop_hp_val_nor.Length; i++)
        {
            _defence_drop_hp_val_nor[i] = 0;
        }

        for (int i = 0; i < _defence_drop_hp_val_cri.Length; i++)
        {
            _defence_drop_hp_val_cri[i] = 0;
        }
    }

    /// <summary>
    /// Maps a skill type to its index and fills that gauge from a judge; RST_NONE changes nothing.
    /// </summary>
    public void calcGauge(R_SKILL_TYPE skillType, MSJudgeManager.JudgeType curJudge)
    {
        if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
        {
            int idx = 2; // skill count is 3, but idx is 0 1 2. so this value is 2!
            eachSkillCalcGauage(idx, curJudge);
        }
        else if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
        {
            int idx = 0;
            eachSkillCalcGauage(idx, curJudge);
        }
        else if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
        {
            int idx = 1;
            eachSkillCalcGauage(idx, curJudge);
        }
    }

    /// <summary>
    /// Adds the judge's gain to one gauge, but only while the skill has a positive duration and
    /// sits in RSS_STOP. Example: a gauge of 95 with a max of 100 and a PERFECT gain of 10 rises to
    /// 105, is clamped to 100, and the skill becomes READY, which shows its ready notice, plays the
    /// ready sound and raises both ready flags for that index. A gauge already above its max is
    /// clamped and set READY without any notice or sound.
    /// </summary>
    public void eachSkillCalcGauage(int idx, MSJudgeManager.JudgeType curJudge)
    {
        if (_skillTime[idx] > 0 && _eachSkillStatus[idx] == R_SKILL_STATUS.RSS_STOP)
        {
            // A gauge equal to its max can still get here while the max is 0, so the non-zero
            // check below is what keeps such a skill from becoming ready.
            if (SKILL_GAUGE[idx] <= SKILL_MAX_GAUGE[idx])
            {
                if (curJudge == MSJudgeManager.JudgeType.JT_PERFECT)
                {
                    SKILL_GAUGE[idx] += _increaseGaugePerfect[idx];
                }
                else if (curJudge == MSJudgeManager.JudgeType.JT_GREAT)
                {
                    SKILL_GAUGE[idx] += _increaseGaugeGreat[idx];
                }
                else if (curJudge == MSJudgeManager.JudgeType.JT_GOOD)
                {
                    SKILL_GAUGE[idx] += _increaseGaugeGood[idx];
                }

                // The max must be non-zero; otherwise a gauge of 0 against a max of 0 would count
                // as full on every judge.
                if (SKILL_MAX_GAUGE[idx] != 0 && SKILL_GAUGE[idx] >= SKILL_MAX_GAUGE[idx])
                {
                    SKILL_GAUGE[idx] = SKILL_MAX_GAUGE[idx];

                    // Shows the ready notice for this skill on all three notice slots and hides
                    // the other two skills' notices; a slot is skipped when its
                    // _ReadyNoticeSkill_1 entry is null.
                    if (idx == 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (NDRGameScript.Instance._ReadyNoticeSkill_1[i] != null)
                            {
                                NDRGameScript.Instance._ReadyNoticeSkill_1[i].SetActive(true);
                                NDRGameScript.Instance._ReadyNoticeSkill_2[i].SetActive(false);
                                NDRGameScript.Instance._ReadyNoticeSkill_3[i].SetActive(false);
                            }
                        }
                    }
                    else if (idx == 1)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (NDRGameScript.Instance._ReadyNoticeSkill_1[i] != null)
                            {
                                NDRGameScript.Instance._ReadyNoticeSkill_2[i].SetActive(true);
                                NDRGameScript.Instance._ReadyNoticeSkill_1[i].SetActive(false);
                                NDRGameScript.Instance._ReadyNoticeSkill_3[i].SetActive(false);
                            }
                        }
                    }
                    else if (idx == 2)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (NDRGameScript.Instance._ReadyNoticeSkill_1[i] != null)
                            {
                                NDRGameScript.Instance._ReadyNoticeSkill_3[i].SetActive(true);
                                NDRGameScript.Instance._ReadyNoticeSkill_1[i].SetActive(false);
                                NDRGameScript.Instance._ReadyNoticeSkill_2[i].SetActive(false);
                            }
                        }
                    }

                    // Moving out of RSS_STOP makes the guard at the top stop further gauge gain
                    // until the skill has been used.
                    _eachSkillStatus[idx] = R_SKILL_STATUS.RSS_READY;

                    NDRGameScript.Instance.playSkillReadySound();

                    // Sets the per-index flags on NDRSkillFlagControlComponent, which this class
                    // only sets.
                    NDRSkillFlagControlComponent.Instance.readyInitFlag[idx] = true;

                    NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[idx] = true;
                }
            }
            else
            {
                // Gauge is already above its max, for example after SKILL_GAUGE was written
                // directly: clamp it and mark the skill READY, with no notice or sound.
                if (SKILL_MAX_GAUGE[idx] != 0)
                {
                    SKILL_GAUGE[idx] = SKILL_MAX_GAUGE[idx];

                    _eachSkillStatus[idx] = R_SKILL_STATUS.RSS_READY;

                    NDRSkillFlagControlComponent.Instance.readyInitFlag[idx] = true;

                    NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[idx] = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns gauge divided by max for the given skill, for example 30 of 40 gives 0.75. A max of
    /// 0, a gauge above its max, or RST_NONE gives 0, so the result stays between 0 and 1 whenever
    /// the gauge is not negative.
    /// </summary>
    public float eachSkillGaugeRatio(R_SKILL_TYPE skillType)
    {
        if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
        {
            int idx = 2; // skill count is 3, but idx is 0 1 2. so this value is 2!
            if (SKILL_MAX_GAUGE[idx] != 0)
            {
                // A gauge above its max reads as 0 here instead of 1, because this branch is
                // needed to reach the division.
                if (SKILL_GAUGE[idx] <= SKILL_MAX_GAUGE[idx])
                {
                    return (float)SKILL_GAUGE[idx] / (float)SKILL_MAX_GAUGE[idx];
                }
                else
                {
                    return 0.0f;
                }
            }
            else
            {
                return 0.0f;
            }
        }
        else if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
        {
            int idx = 0;
            if (SKILL_MAX_GAUGE[idx] != 0)
            {
                if (SKILL_GAUGE[idx] <= SKILL_MAX_GAUGE[idx])
                {
                    return (float)SKILL_GAUGE[idx] / (float)SKILL_MAX_GAUGE[idx];
                }
                else
                {
                    return 0.0f;
                }
            }
            else
            {
                return 0.0f;
            }
        }
        else if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
        {
            int idx = 1;
            if (SKILL_MAX_GAUGE[idx] != 0)
            {
                if (SKILL_GAUGE[idx] <= SKILL_MAX_GAUGE[idx])
                {
                    return (float)SKILL_GAUGE[idx] / (float)SKILL_MAX_GAUGE[idx];
                }
                else
                {
                    return 0.0f;
                }
            }
            else
            {
                return 0.0f;
            }
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Remaining whole time units of an active skill. Example: a duration of 10 activated at 5.0,
    /// with CUR_TIME at 8.6, gives 10 - 3.6 = 6.4, floored to 6. A skill that is not active, or
    /// whose time has run out, gives 0.
    /// </summary>
    public float getRemainSkillTime(int idx)
    {
        if (_eachSkillStatus[idx] == R_SKILL_STATUS.RSS_ACTIVE)
        {
            // Reads the sound clock directly, the same clock eachSkillActive stamps, rather than
            // taking a time argument.
            float remainSkillTime = _skillTime[idx] - (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME - _skillActiveTimeStamp[idx]);

            if (remainSkillTime >= 0)
            {
                return Mathf.Floor(remainSkillTime);
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Fraction of the active skill's duration still left, counting down from 1. Example: a
    /// duration of 10 stamped at 5 with curTime 8 gives 1 - 3/10 = 0.7. The result is not clamped,
    /// so it goes below 0 once curTime passes the end, and it is 0 when no skill is active.
    /// </summary>
    public float getWaitSkillTimePercent(float curTime)
    {
        bool isSkillActive = false;
        int skillActiveIdx = -1;
        // Does not stop at the first match, so if more than one skill is active the highest index
        // decides the result.
        for (int i = 0; i < _eachSkillStatus.Length; i++)
        {
            if (_eachSkillStatus[i] == R_SKILL_STATUS.RSS_ACTIVE)
            {
                isSkillActive = true;
                skillActiveIdx = i;
            }
        }

        if (isSkillActive == true)
        {
            return 1 - ((curTime - _skillActiveTimeStamp[skillActiveIdx]) / _skillTime[skillActiveIdx]);
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Must be called each frame, or as often as needed, with the current time to end skills and
    /// settle the others' states. For every active skill it pushes the remaining time to the three
    /// character animators. Once the elapsed time exceeds SKILL_TIME, that skill stops and the
    /// other skills become READY if full or STOP if not. While the skill is still running, the
    /// other skills become WAIT if full or STOP if not.
    /// </summary>
    public void checkEachSkillStatus(float curTime)
    {
        for (int i = 0; i < _eachSkillStatus.Length; i++)
        {
            if (_eachSkillStatus[i] == R_SKILL_STATUS.RSS_ACTIVE)
            {
                // Example: activated at 20 with a duration of 15 and curTime 30 gives timeDif 10
                // and remainTime 5; remainTime goes negative once the skill overruns.
                float timeDif = curTime - _skillActiveTimeStamp[i];
                float remainTime = SKILL_TIME[i] - timeDif;
                // Each animator slot is null-checked separately, so a missing character does not
                // stop the others from updating.
                if (NDRGameScript.Instance.chaAnim[0] != null)
                {
                    NDRGameScript.Instance.chaAnim[0].SetFloat("skillFinalDanceEnter", remainTime);
                }
                if (NDRGameScript.Instance.chaAnim[1] != null)
                {
                    NDRGameScript.Instance.chaAnim[1].SetFloat("skillFinalDanceEnter", remainTime);
                }
                if (NDRGameScript.Instance.chaAnim[2] != null)
                {
                    NDRGameScript.Instance.chaAnim[2].SetFloat("skillFinalDanceEnter", remainTime);
                }

                // Strictly greater than, so at exactly SKILL_TIME elapsed the skill counts as
                // active for one more call.
                if (SKILL_TIME[i] < timeDif)
                {
                    // skill 1, 2, 3 에서 현재 발동된 스킬을 제외한 2개의 스킬의 경우,
                    // 스킬 게이지가 풀로 차있다면 스킬 준비 상태로 변경, 그렇지 않다면 스킬 발동 중지 상태로 변경한다.
                    // 내부적으로 진행된 게이지 체크는 끝난 상태이다.
                    for (int j = 0; j < _eachSkillStatus.Length; j++)
                    {
                        if (i != j) // 현재 스킬 지속 시간이 끝난 스킬을 제외하고
                        {
                            // The ratio is truncated to an int, so only a ratio of exactly 1
                            // (gauge equal to max) counts as full; 0.99 becomes 0 and the skill
                            // goes to STOP.
                            if ((int)eachSkillGaugeRatio((R_SKILL_TYPE)(j + 1)) >= 1)
                            {
                                _eachSkillStatus[j] = R_SKILL_STATUS.RSS_READY;
                            }
                            else
                            {
                                _eachSkillStatus[j] = R_SKILL_STATUS.RSS_STOP;
                            }
                        }
                        else
                        {
                            // Clears the active state, the shared any-active flag and the
                            // end-motion change for the expired skill, so it also drops out of
                            // later iterations of the outer loop.
                            _eachSkillStatus[j] = R_SKILL_STATUS.RSS_STOP;
                            _isSkillActive[j] = false;
                            _is_any_skill_active = false;
                            NDRGameScript.Instance.skillEndMotionChange();
                        }
                    }
                }
                else
                {
                    // skill 1, 2, 3 에서 현재 발동된 스킬을 제외하고, 스킬 지속 시간이 아직 남아있는 경우,
                    // 이미 발동된 스킬외 스킬을 발동시킨경우, 게이지는 남아있어도 무조건 준비 상태가 아닌, 대기 상태이다.
                    // 나머지 스킬도 마찬가지로 준비 상태가 아닌, 대기 상태가 유지된다.
                    // 하지만, 게이지가 풀이 아닌 경우, 대기 상태가 아닌 스탑 상태로 설정한다.
                    for (int j = 0; j < _eachSkillStatus.Length; j++)
                    {
                        if (i != j)
                        {
                            // Full skills are parked in WAIT rather than READY, so
                            // eachSkillActive, which needs READY, cannot start a second skill
                            // while one is running.
                            if ((int)eachSkillGaugeRatio((R_SKILL_TYPE)(j + 1)) >= 1)
                            {
                                _eachSkillStatus[j] = R_SKILL_STATUS.RSS_WAIT;
                            }
                            else
                            {
                                _eachSkillStatus[j] = R_SKILL_STATUS.RSS_STOP;
                                // The gauge of a skill set to STOP is left as it is, so it keeps
                                // filling from its current value once calcGauge runs again.
                                _isSkillActive[j] = false;
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Resets the rainbow flag and the line-effect animation step on every call, even when the
	/// chosen skill is not READY and nothing starts, then dispatches by type; RST_NONE only does
	/// the reset.
	/// </summary>
	public void activeSkill(R_SKILL_TYPE skillType)
	{
        IS_RAIN_BOW = false;
        SKILL_LINE_EFFECT_ANI_STEP = 0;
		
        if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
        {
            int idx = 0;
            eachSkillActive(idx);
        }
        else if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
        {
            int idx = 1;
            eachSkillActive(idx);
        }
        else if (skillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
        {
            int idx = 2; // skill count is 3, but idx is 0 1 2. so this value is 2!
            eachSkillActive(idx);
        }        		
	}

    /// <summary>
    /// Starts a skill if it is READY: marks it active, empties its gauge, stamps the sound-clock
    /// time, raises the active flags, plays the active sound, and sets a dance motion and the
    /// active notices for that skill. Calls on a skill in any other state do nothing beyond the
    /// tutorial handling.
    /// </summary>
    public void eachSkillActive(int idx)
    {
        // Before the tutorial is cleared, activation is blocked below tutorial step 5 or while
        // _strTutorialScript holds text; at step 5 it also forces the sound status to PLAY.
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR == false)
        {
            if (NDRGameTutorialManager.Instance.TUTO_STEP < 5)
            {
                return;
            }
            if (NDRGameTutorialManager.Instance._strTutorialScript != string.Empty)
            {
                return;
            }
            if (NDRGameTutorialManager.Instance.TUTO_STEP == 5)
            {
                NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PLAY;
            }
        }
        // This READY check is the only guard on activation; a skill in WAIT, STOP or ACTIVE is
        // ignored.
        if (_eachSkillStatus[idx] == R_SKILL_STATUS.RSS_READY)
        {
            _isSkillActive[idx] = true;
            // Emptying the gauge means the skill must refill to its max after it ends before it
            // can be ready again.
            _skillGauge[idx] = 0;
            _eachSkillStatus[idx] = R_SKILL_STATUS.RSS_ACTIVE;

            // This stamp is the start point for getRemainSkillTime, getWaitSkillTimePercent and
            // checkEachSkillStatus.
            _skillActiveTimeStamp[idx] = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;

            // Sets the per-index active flags on NDRSkillFlagControlComponent, which this class
            // only sets.
            NDRSkillFlagControlComponent.Instance.activeInitFlag[idx] = true;
            NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[idx] = true;

            NDRGameScript.Instance.playSkillActiveSound();

            if (idx == 0)
            {
                // Unity's integer Random.Range excludes its upper bound, so the motion is 1, 2 or
                // 3, and the same value goes to all three animators so they dance in step.
                int motionIdx = UnityEngine.Random.Range(1, 4);
                if (NDRGameScript.Instance.chaAnim[0] != null)
                {
                    NDRGameScript.Instance.chaAnim[0].SetTrigger("skillDanceEnter");
                    NDRGameScript.Instance.chaAnim[0].SetInteger("skillDance", motionIdx);
                    NDRGameScript.Instance.chaAnim[1].SetInteger("skillDance", motionIdx);
                    NDRGameScript.Instance.chaAnim[2].SetInteger("skillDance", motionIdx);
                }

                // Shows this skill's active notice on all three slots and hides the other two
                // skills' active notices.
                for (int i = 0; i < 3; i++)
                {
                    NDRGameScript.Instance._ActiveNoticeSkill_1[i].SetActive(true);
                    NDRGameScript.Instance._ActiveNoticeSkill_2[i].SetActive(false);
                    NDRGameScript.Instance._ActiveNoticeSkill_3[i].SetActive(false);
                }
            }
            else if (idx == 1)
            {
                int motionIdx = UnityEngine.Random.Range(1, 4);
                NDRGameScript.Instance.chaAnim[0].SetTrigger("skillDanceEnter");
                NDRGameScript.Instance.chaAnim[0].SetInteger("skillDance", motionIdx);
                NDRGameScript.Instance.chaAnim[1].SetInteger("skillDance", motionIdx);
                NDRGameScript.Instance.chaAnim[2].SetInteger("skillDance", motionIdx);

                for (int i = 0; i < 3; i++)
                {
                    NDRGameScript.Instance._ActiveNoticeSkill_2[i].SetActive(true);
                    NDRGameScript.Instance._ActiveNoticeSkill_1[i].SetActive(false);
                    NDRGameScript.Instance._ActiveNoticeSkill_3[i].SetActive(false);
                }
            }
            else if (idx == 2)
            {
                int motionIdx = UnityEngine.Random.Range(1, 4);
                NDRGameScript.Instance.chaAnim[0].SetTrigger("skillDanceEnter");
                NDRGameScript.Instance.chaAnim[0].SetInteger("skillDance", motionIdx);
                NDRGameScript.Instance.chaAnim[1].SetInteger("skillDance", motionIdx);
                NDRGameScript.Instance.chaAnim[2].SetInteger("skillDance", motionIdx);

                for (int i = 0; i < 3; i++)
                {
                    NDRGameScript.Instance._ActiveNoticeSkill_3[i].SetActive(true);
                    NDRGameScript.Instance._ActiveNoticeSkill_1[i].SetActive(false);
                    NDRGameScript.Instance._ActiveNoticeSkill_2[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// While the performance skill (index 2) is active, rolls a critical with PERFORMANCE_CRI_PROB
    /// as a percentage; otherwise the result is false. The stored flag always matches the value
    /// returned.
    /// </summary>
    public bool checkPerfomanceCritical()
    {
        int idx = 2; // _PerformanceSkillIdx
        if (_isSkillActive[idx])
        {
            // Example: a chance of 30 gives prob 70, and a roll below 70 is a normal hit, so about
            // 30 percent of rolls in the range 0 to 100 are critical.
            float prob = 100 - _performance_cirtical_prob;

            float randomVal = UnityEngine.Random.Range(0.0f, 100.0f);

            if (randomVal < prob)
            {
                _is_performance_critical = false;
            }
            else
            {
                _is_performance_critical = true;
            }

            return _is_performance_critical;
        }
        else
        {
            // Clearing the flag here keeps IS_PERFORMANCE_CRITICAL from staying true after the
            // skill ends.
            _is_performance_critical = false;
            return _is_performance_critical;
        }
    }

    /// <summary>
    /// Same roll as the performance check, but using the stamina skill at index 0 and
    /// STAMINA_CRI_PROB, and storing the result in IS_STAMINA_CRITICAL.
    /// </summary>
    public bool checkStaminaCritical()
    {
        int idx = 0; // _StaminaSkillIdx
        if (_isSkillActive[idx])
        {
            float prob = 100 - _stamina_critical_prob;

            float randomVal = UnityEngine.Random.Range(0.0f, 100.0f);

            if (randomVal < prob)
            {
                _is_stamina_critical = false;
            }
            else
            {
                _is_stamina_critical = true;
            }

            return _is_stamina_critical;
        }
        else
        {
            _is_stamina_critical = false;
            return _is_stamina_critical;
        }
    }

    /// <summary>
    /// Same roll as the performance check, but using the defence skill at index 1 and
    /// DEFENCE_CRI_PROB, and storing the result in IS_DEFENCE_CRITICAL.
    /// </summary>
    public bool checkDefenceCritical()
    {
        int idx = 1; // _DefenceSkillIdx
        if (_isSkillActive[idx])
        {
            float prob = 100 - _defence_critical_prob;

            float randomVal = UnityEngine.Random.Range(0.0f, 100.0f);

            if (randomVal < prob)
            {
                _is_defence_critical = false;
            }
            else
            {
                _is_defence_critical = true;
            }

            return _is_defence_critical;
        }
        else
        {
            _is_defence_critical = false;
            return _is_defence_critical;
        }
    }

    /// <summary>
    /// Runs only when the garbage collector finalizes the instance, so the log line does not mark
    /// any fixed point in the game flow.
    /// </summary>
    ~NDRGameSkillData()
    {
        Debug.Log("Destroy NDRGameSkillData");
    }
}
