// NDRGameData の判定・スキル集計の添字。
// NDRJudgeDataCheckManager.skillStatusCntList[JC_SKILL_STATUS].boostList[JC_COMBO_LEVEL].noteTypeList[CB_NODE_TYPE]
public enum JC_SKILL_STATUS
{
    /// <summary>
    /// Each member takes its value from the judge manager's enum, so these indices follow that
    /// enum's numbering.
    /// </summary>
    NON_SKILL = (int)NDRJudgeDataCheckManager.NDRStatusCntStatus.NDR_JC_NORMAL,
    PERFORMANCE = (int)NDRJudgeDataCheckManager.NDRStatusCntStatus.NDR_JC_BOOST,
    PERFORMANCE_CRITICAL = (int)NDRJudgeDataCheckManager.NDRStatusCntStatus.NDR_JC_CRITICAL,
}

public enum JC_COMBO_LEVEL
{
    NORMAL = (int)NDRJudgeDataCheckManager.NDRComboBoostType.NDR_JC_LIMIT_COMBO_1,
    FRANTIC = (int)NDRJudgeDataCheckManager.NDRComboBoostType.NDR_JC_LIMIT_COMBO_2,
    TRANCE = (int)NDRJudgeDataCheckManager.NDRComboBoostType.NDR_JC_LIMIT_COMBO_3,
    RUSH = (int)NDRJudgeDataCheckManager.NDRComboBoostType.NDR_JC_LIMIT_COMBO_4,
    LIMIT_BREAK = (int)NDRJudgeDataCheckManager.NDRComboBoostType.NDR_JC_LIMIT_COMBO_5,
    /// <summary>
    /// MISS takes the auto-skill boost index rather than a sixth combo limit.
    /// </summary>
    MISS = (int)NDRJudgeDataCheckManager.NDRComboBoostType.NDR_JC_LIMIT_COMBO_AUTO_SKILL,
}

public enum CB_NODE_TYPE
{
    /// <summary>
    /// CHANGE_NODE maps to the long-note index, CHANGE_ROLLING to the short-note index and
    /// CONTINUE_ROLLING to the direction-note index.
    /// </summary>
    CHANGE_NODE = (int)NDRJudgeDataCheckManager.NDR_JC_NoteType.NDR_JC_LONG,
    CHANGE_ROLLING = (int)NDRJudgeDataCheckManager.NDR_JC_NoteType.NDR_JC_SHORT,
    CONTINUE_ROLLING = (int)NDRJudgeDataCheckManager.NDR_JC_NoteType.NDR_JC_DIRECTION,
}

// NDRGameSkillData の体力減少・回復量配列（長さ3）の添字
public enum JC_DEFENCE_DROP_HP_NONE { GREAT, GOOD, MISS }
/// <summary>
/// Implicit values 0, 1 and 2 let each member index a three-element array directly.
/// </summary>
public enum SC_DEFENCE_DROP_HP_NORMAL { GREAT, GOOD, MISS }
public enum SC_DEFENCE_DROP_HP_CRITICAL { GREAT, GOOD, MISS }
/// <summary>
/// These begin at PERFECT and have no MISS member, so index 0 is the best judgement.
/// </summary>
public enum JC_CRITICAL_CHANCE { PERFECT, GREAT, GOOD }
public enum JC_BODY_SPEED { PERFECT, GREAT, GOOD }
