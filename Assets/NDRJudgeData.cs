/*
 * Keeps per-play judgement tallies and score values as a fixed tree: three status entries (normal,
 * boost, critical), each with six combo boost buckets, each with three note type counters (short,
 * long, direction). NDRJudgeDataCheckManager is a lazily created singleton whose constructor runs
 * Init to build that tree. setSeverData then writes the perfect, great and good score of every
 * leaf from the current NDGameManager music, or from fixed defaults when there is no music. The
 * manager's enums serve as list indices, so the Add order in each constructor must follow enum
 * order. Release drops the tree and the singleton, so the next Instance access starts from a fresh
 * tree.
 */
using UnityEngine;
using System.Collections.Generic;
using MTask;

/// <summary>
/// One combo boost bucket; comboBoostName stores the multiplier as text, and noteTypeList holds one
/// counter per note type.
/// </summary>
public class NDRBoostCnt
{
    public string comboBoostName;
    public List<NDRNoteTypeCnt>
        noteTypeList;
    

    public NDRBoostCnt(string _comboBoostName)
    {
        comboBoostName = _comboBoostName;
        
        // Added in NDR_JC_NoteType order, since setSeverData picks the short, long or direction
        // key from the list index.
        noteTypeList = new List<NDRNoteTypeCnt>();
        noteTypeList.Add(new NDRNoteTypeCnt("short"));
        noteTypeList.Add(new NDRNoteTypeCnt("long"));
        noteTypeList.Add(new NDRNoteTypeCnt("direction"));
    }

    /// <summary>
    /// Leaves noteTypeList null, so any later access to it throws, and the finalizer sees the null
    /// and skips its own cleanup.
    /// </summary>
    public void Release()
    {
        noteTypeList.RemoveRange(0, noteTypeList.Count - 1);
        noteTypeList = null;
    }

    /// <summary>
    /// Runs only when the garbage collector reclaims the object, and touches the list only if
    /// Release has not already nulled it.
    /// </summary>
    ~NDRBoostCnt()
    {
        if (noteTypeList != null)
        {
            noteTypeList.RemoveRange(0, noteTypeList.Count - 1);
            noteTypeList = null;
        }
    }
}

/// <summary>
/// Counters for one note type: the count of each judgement result starts at zero, and each score
/// field holds the value of one such result, written by setSeverData.
/// </summary>
public class NDRNoteTypeCnt
{
    public string noteTypeName;

    public int perfectCnt;
    public int greatCnt;
    public int goodCnt;
    public int missCnt;
    public float perfectScore;
    public float greatScore;
    public float goodScore;
    
    public NDRNoteTypeCnt(string _noteTypeName)
    {
        noteTypeName = _noteTypeName;
        perfectCnt = 0;
        greatCnt = 0;
        goodCnt = 0;
        missCnt = 0;
        perfectScore = 0f;
        greatScore = 0f;
        goodScore = 0f;
    }

    ~NDRNoteTypeCnt()
    {

    }
}

/// <summary>
/// One status entry holding six boost buckets; the label of each bucket matches the multiplier that
/// setSeverData applies at the same index.
/// </summary>
public class NDRStatusCnt
{
    public string statusName;
    public List<NDRBoostCnt>
        boostList;

    public NDRStatusCnt(string _skillStatusName)
    {
        statusName = _skillStatusName;

        boostList = new List<NDRBoostCnt>();
        boostList.Add(new NDRBoostCnt("1"));
        boostList.Add(new NDRBoostCnt("1.1"));
        boostList.Add(new NDRBoostCnt("1.15"));
        boostList.Add(new NDRBoostCnt("1.2"));
        boostList.Add(new NDRBoostCnt("1.25"));
        // Index 5, NDR_JC_LIMIT_COMBO_AUTO_SKILL, gets multiplier 0, so its scores are zero
        // whenever music data is present.
        boostList.Add(new NDRBoostCnt("0"));        // combo auto 
    }

    public void Release()
    {
        boostList.RemoveRange(0, boostList.Count - 1);
        boostList = null;
    }

    ~NDRStatusCnt()
    {
        if (boostList != null)
        {
            boostList.RemoveRange(0, boostList.Count - 1);
            boostList = null;
        }
    }
}

public class NDRJudgeDataCheckManager
{
    /// <summary>
    /// Each enum value equals a list index: the note type within a boost bucket, the status within
    /// skillStatusCntList, and the boost bucket within a status.
    /// </summary>
    public enum NDR_JC_NoteType : int
    {
        NDR_JC_SHORT = 0,
        NDR_JC_LONG,
        NDR_JC_DIRECTION,
    }

    public enum NDRStatusCntStatus : int
    {
        NDR_JC_NORMAL = 0,
        NDR_JC_BOOST,
        NDR_JC_CRITICAL,
    }

    public enum NDRComboBoostType : int
    {
        NDR_JC_LIMIT_COMBO_1 = 0,
        NDR_JC_LIMIT_COMBO_2,
        NDR_JC_LIMIT_COMBO_3,
        NDR_JC_LIMIT_COMBO_4,
        NDR_JC_LIMIT_COMBO_5,
        NDR_JC_LIMIT_COMBO_AUTO_SKILL,
    }

    /// <summary>
    /// Indexed by NDRStatusCntStatus; null until Init runs and again after Release.
    /// </summary>
    public List<NDRStatusCnt> skillStatusCntList;

    bool _rGameIsClear;
    float _remainMusicRate;
    float _fanScore;
    float _totalFan;

    float _giftNoteProb;
    int _giftNoteGetCnt;

    float _coinNoteProb;
    int _coinNoteGetCnt;

    float _healNoteProb;
    int _healNoteGetCnt;


    /// <summary>
    /// Running Init here means the tree exists before setSeverData, which indexes it without a null
    /// check.
    /// </summary>
    public NDRJudgeDataCheckManager()
    {
        Init();
    }

    static NDRJudgeDataCheckManager _instance = null;
    /// <summary>
    /// Built on first access; Release clears it, so the following access constructs and initializes
    /// a new manager.
    /// </summary>
    public static NDRJudgeDataCheckManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NDRJudgeDataCheckManager();
            }

            return _instance;
        }
    }

    public bool R_GAME_IS_CLEAR { get { return _rGameIsClear; } set { _rGameIsClear = value; } }


    public float REMAIN_MUSIC_RATE { get { return _remainMusicRate; } set { _remainMusicRate = value; } }

    public float FAN_SCORE { get { return _fanScore; } set { _fanScore = value; } }

    public float TOTAL_FAN { get { return _totalFan; } set { _totalFan = value; } }


    public float GIFT_NOTE_PROB { get { return _giftNoteProb; } set { _giftNoteProb = value; } }

    public int GIFT_NOTE_GET_CNT { get { return _giftNoteGetCnt; } set { _giftNoteGetCnt = value; } }

    public float COIN_NOTE_PROB { get { return _coinNoteProb; } set { _coinNoteProb = value; } }

    public int COIN_NOTE_GET_CNT { get { return _coinNoteGetCnt; } set { _coinNoteGetCnt = value; } }
    
    public float HEAL_NOTE_PROB { get { return _healNoteProb; } set { _healNoteProb = value; } }

    public int HEAL_NOTE_GET_CNT { get { return _healNoteGetCnt; } set { _healNoteGetCnt = value; } }




    /// <summary>
    /// Resets the per-play values and builds the tree only while skillStatusCntList is null, so a
    /// repeat call keeps the existing counters and scores.
    /// </summary>
    public void Init()
    {
        _rGameIsClear = false;
        _remainMusicRate = 0f;
        _fanScore = 0f;

        _giftNoteProb = 0f;
        _giftNoteGetCnt = 0;

        _coinNoteProb = 0f;
        _coinNoteGetCnt = 0;

        _coinNoteProb = 0f;
        _healNoteGetCnt = 0;

        if (skillStatusCntList == null)
        {
            skillStatusCntList = new List<NDRStatusCnt>();

            skillStatusCntList.Add(new NDRStatusCnt("normal"));
            skillStatusCntList.Add(new NDRStatusCnt("boost"));
            skillStatusCntList.Add(new NDRStatusCnt("critical"));
        }
    }

    public void setSeverData()
    {
        NDGameMusic gameMusic = NDGameManager.Instance.GameMusic;

        if (gameMusic != null)
        {
            _giftNoteProb       = gameMusic.DropRate["item"];
            _coinNoteProb       = gameMusic.DropRate["coin"];
            _healNoteProb       = gameMusic.DropRate["recovery"];

            _fanScore           = gameMusic.FanScore;
            _totalFan           = gameMusic.TotalFan;
        }
        else
        {
            // Fallback values used when NDGameManager has no current music.
            _giftNoteProb       = (float)1;
            _coinNoteProb       = (float)5;
            _healNoteProb       = (float)10;

            _fanScore           = (float)10000;
            // Derived from the fallback fan score: 10000 * 0.03 gives 300.
            _totalFan           = _fanScore * 0.03f;
        }

        string skillKey     = string.Empty;

        // The status index i selects the key for the status level of DicJudgeScore.
        for (int i = 0; i < skillStatusCntList.Count; i++)
        {
            if (i == (int)NDRStatusCntStatus.NDR_JC_NORMAL)
            {
                skillKey = "normal";
            }
            else if (i == (int)NDRStatusCntStatus.NDR_JC_BOOST)
            {
                skillKey = "boost";
            }
            else if (i == (int)NDRStatusCntStatus.NDR_JC_CRITICAL)
            {
                skillKey = "critical";
            }


            float localMultiple = 1f;

            // Loop bounds come from entry 0 of each level; every entry is built by the same
            // constructors, so each has six buckets and three note types.
            for (int j = 0; j < skillStatusCntList[0].boostList.Count; j++)
            {
                // Example: a Perfect value of 100 gives 100 at j = 0, about 115 at j = 2 and 0 at
                // j = 5.
                switch (j)
                {
                    case (int)NDRComboBoostType.NDR_JC_LIMIT_COMBO_1:
                        localMultiple = 1;
                        break;
                    case (int)NDRComboBoostType.NDR_JC_LIMIT_COMBO_2:
                        localMultiple = 1.1f;
                        break;
                    case (int)NDRComboBoostType.NDR_JC_LIMIT_COMBO_3:
                        localMultiple = 1.15f;
                        break;
                    case (int)NDRComboBoostType.NDR_JC_LIMIT_COMBO_4:
                        localMultiple = 1.2f;
                        break;
                    case (int)NDRComboBoostType.NDR_JC_LIMIT_COMBO_5:
                        localMultiple = 1.25f;
                        break;
                    case (int)NDRComboBoostType.NDR_JC_LIMIT_COMBO_AUTO_SKILL:
                        localMultiple = 0;
                        break;
                    default:
                        localMultiple = 1;
                        break;
                }

                string noteTypeKey = string.Empty;

                for (int k = 0; k < skillStatusCntList[0].boostList[0].noteTypeList.Count; k++)
                {
                    if (k == (int)NDR_JC_NoteType.NDR_JC_SHORT)
                    {
                        noteTypeKey = "short";
                    }
                    else if (k == (int)NDR_JC_NoteType.NDR_JC_LONG)
                    {
                        noteTypeKey = "long";
                    }
                    else if (k == (int)NDR_JC_NoteType.NDR_JC_DIRECTION)
                    {
                        noteTypeKey = "direction";
                    }


                    if (gameMusic != null)
                    {
                        // Looked up by status key, then by note type key, and scaled by the
                        // multiplier of the current boost bucket.
                        skillStatusCntList[i].boostList[j].noteTypeList[k].perfectScore = gameMusic.DicJudgeScore[skillKey][noteTypeKey].Perfect * localMultiple;
                        skillStatusCntList[i].boostList[j].noteTypeList[k].greatScore   = gameMusic.DicJudgeScore[skillKey][noteTypeKey].Great * localMultiple;
                        skillStatusCntList[i].boostList[j].noteTypeList[k].goodScore    = gameMusic.DicJudgeScore[skillKey][noteTypeKey].Good * localMultiple;
                    }
                    else
                    {
                        // Without music data the multiplier is not applied, so every leaf in all
                        // three statuses gets 15, 10 and 5.
                        skillStatusCntList[i].boostList[j].noteTypeList[k].perfectScore = (float)15;
                        skillStatusCntList[i].boostList[j].noteTypeList[k].greatScore = (float)10;
                        skillStatusCntList[i].boostList[j].noteTypeList[k].goodScore = (float)5;
                    }
                    
                }
            }
        }
    }
    

    /// <summary>
    /// Drops the tree and clears the singleton, so Instance builds a new manager next time; this
    /// object needs Init again before setSeverData.
    /// </summary>
    public void Release()
    {
        skillStatusCntList.RemoveRange(0, skillStatusCntList.Count - 1);
        skillStatusCntList = null;

        _instance = null;
    }
}
