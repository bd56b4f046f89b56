/*
 * Holds one mini-game's settings as read from a JSON object: its id, fan counts, HP, grade
 * thresholds, gauge values per judgement and tutorial state. Init reads each key only when it is
 * present, so absent keys leave the field at its default (null, 0 or false). The values are then
 * exposed through read-only properties, with IsTutorial the one that callers can also set.
 * NDGameDailyBonus calls this Init first and then parses its own keys.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NDGame : NDData
{
    /// <summary>
    /// コンサート
    /// </summary>
    public readonly static string GameName_CONCERT = "コンサート";
    /// <summary>
    /// リハーサル
    /// </summary>
    public readonly static string GameName_REHEARSAL = "リハーサル";
    /// <summary>
    /// ボーカルレッスン
    /// </summary>
    public readonly static string GameName_PROMOTION = "ボーカルレッスン";
    /// <summary>
    /// ダンスレッスン
    /// </summary>
    public readonly static string GameName_TRAINING = "ダンスレッスン";
    /// <summary>
    /// DAILYBONUS
    /// </summary>
    public readonly static string GameName_DAILYBONUS = "DAILYBONUS";
    /// <summary>
    /// ACT1
    /// </summary>
    public readonly static string GameName_ACT_1 = "ACT1";

    /// <summary>
    /// ACT2
    /// </summary>
    public readonly static string GameName_ACT_2 = "ACT2";

    /// <summary>
    /// Game Type
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Members follow the same order as the GameName_ constants above, so CONCERT is 0 and
        /// ACT_2 is 6.
        /// </summary>
        CONCERT,
        REHEARSAL,
        PROMOTION,
        TRAINING,
        DAILYBONUS,
        ACT_1,
        ACT_2
    }

    /// <summary>
    /// Skill Status
    /// </summary>
    public enum SkillStatus
    {
        NORMAL,
        CRITICAL,
        BOOST
    }

    /// <summary>
    /// Skill Type
    /// </summary>
    public enum SkillType
    {
        PER,
        HP,
        DEF
    }

    /// <summary>
    /// Grade Type
    /// </summary>
    public enum GradeType
    {
        S,
        A,
        B,
        C,
        F
    }

    /// <summary>
    /// Note Gage Type
    /// </summary>
    public enum NoteGageType
    {
        /// <summary>
        /// MAX is 4 here, and NDGameBehaviour.SpecialNote derives its values from it: COIN 3, GIFT
        /// 4, HEAL 5.
        /// </summary>
        PERFECT,
        GREAT,
        GOOD,
        MISS,
        MAX
    }

    /// <summary>
    /// This is the only property with a setter, so game code can change the tutorial state after
    /// Init has run.
    /// </summary>
    public bool IsTutorial { get { return _isTutorial; } set { _isTutorial = value; } }
    public string GameID { get { return _gameId; } }
    public int TotalFan { get { return _totalFan; } }
    public int BestFan { get { return _bestFan; } }
    public int FanScore { get { return _fanScore; } }
    public float Hp { get { return _hp; } }
    /// <summary>
    /// After Init this holds only PERFECT, GREAT and GOOD, so looking up MISS or MAX throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<NoteGageType, float> GradeGageInfo { get { return _gradeGageInfo; } }
    public Dictionary<GradeType, int> GradeInfo { get { return _gradeInfo; } }


    protected string _gameId;
    protected int _totalFan;
    protected int _fanScore;
    protected float _hp;
    protected int _bestFan;
    protected bool _isTutorial;
    protected Dictionary<NoteGageType, float> _gradeGageInfo = new Dictionary<NoteGageType, float>();
    protected Dictionary<GradeType, int> _gradeInfo = new Dictionary<GradeType, int>();

    /// <summary>
    /// Each value is converted with Value&lt;T&gt;. A conversion failure is caught and thrown
    /// again, so it still reaches the caller. Because the grade dictionaries are filled with Add,
    /// Init should run once per object: a second call that includes gameGrade or gradeGage would
    /// add keys that already exist and throw.
    /// </summary>
    public override void Init(JObject json)
    {
        try
        {
            JToken arr;

            if (json.TryGetValue("gameid", out arr))
            {
                _gameId = arr.Value<string>();
            }
            if (json.TryGetValue("totalFan", out arr))
            {
                _totalFan = arr.Value<int>();
            }
             if (json.TryGetValue("fanScore", out arr))
            {
                _fanScore = arr.Value<int>();
            }
            if (json.TryGetValue("bestFan", out arr))
            {
                _bestFan = arr.Value<int>();
            }
            if (json.TryGetValue("hp", out arr))
            {
                _hp = arr.Value<float>();
            }

            if (json.TryGetValue("gameGrade", out arr))
            {
                // F is fixed at 0 so it is the floor below C. For example,
                // {"C":100,"B":200,"A":300,"S":400} yields F=0, C=100, B=200, A=300, S=400.
                _gradeInfo.Add(GradeType.F, 0);
                // All four letter keys must be present, because a missing key makes the chained
                // conversion fail and Init throws.
                _gradeInfo.Add(GradeType.C, arr.Value<JObject>()["C"].Value<int>()); 
                _gradeInfo.Add(GradeType.B, arr.Value<JObject>()["B"].Value<int>());
                _gradeInfo.Add(GradeType.A, arr.Value<JObject>()["A"].Value<int>());
                _gradeInfo.Add(GradeType.S, arr.Value<JObject>()["S"].Value<int>());
            }

            if (json.TryGetValue("gradeGage", out arr))
            {
                _gradeGageInfo.Add(NoteGageType.PERFECT, arr.Value<JObject>()["PERFECT"].Value<float>());
                _gradeGageInfo.Add(NoteGageType.GREAT, arr.Value<JObject>()["GREAT"].Value<float>());
                _gradeGageInfo.Add(NoteGageType.GOOD, arr.Value<JObject>()["GOOD"].Value<float>());
            }

            if (json.TryGetValue("tutorialDone", out arr))
            {
                // The flag is inverted, so tutorialDone true sets IsTutorial false. If the key is
                // absent, IsTutorial stays false.
                _isTutorial = !arr.Value<bool>();
            }
        }
        catch (Exception exc)
        {
            throw exc;
        }
    }

    public override void SetValue(JObject json)
    {
        try
        {
            
        }
        catch (Exception exc)
        {
            throw exc;
        }
    }
}
