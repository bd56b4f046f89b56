/*
 * Turns a note-judging game's settings JSON into lookup tables, and later turns a play result into
 * summary fields. NDGameMusic.Init runs the base parse first. It then fills per-judgement score
 * tables, gauge amounts, HP decrease and recovery tables, item drop rates, RGB values and skill
 * stats. NDGameMusicJudge is built once per inner noteScore entry to hold four judgement values.
 * SetValue is a separate later step that stores the outcome: fan results, grade and per-judgement
 * note counts. Both methods add into dictionaries the instance already owns, so each expects to
 * run once per instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json.Linq;

// 노래 조건
public class NDGameMusicJudge
{
    /// <summary>
    /// Each value stays 0 when its key is missing or holds neither an integer nor a float.
    /// </summary>
    private float _perfect = 0;
    public float Perfect { get { return _perfect; } }

    private float _great = 0;
    public float Great { get { return _great; } }

    private float _good = 0;
    public float Good { get { return _good; } }

    private float _miss = 0;
    public float Miss { get { return _miss; } }

    /// <summary>
    /// Accepts an integer or a float per key, and integers are read as int and widened. Example:
    /// {"PERFECT": 300, "GOOD": 1.5} gives Perfect 300, Good 1.5, Great 0 and Miss 0, while a
    /// string such as "300" is ignored.
    /// </summary>
    public NDGameMusicJudge(JObject json)
    {
        JToken token;
        if (json.TryGetValue("PERFECT", out token) && token.Type == JTokenType.Integer)
        {
            _perfect = json["PERFECT"].Value<int>();
        }
        else if (json.TryGetValue("PERFECT", out token) && token.Type == JTokenType.Float)
        {
            _perfect = json["PERFECT"].Value<float>();
        }

        if (json.TryGetValue("GREAT", out token) && token.Type == JTokenType.Integer)
        {
            _great = json["GREAT"].Value<int>();
        }
        else if (json.TryGetValue("GREAT", out token) && token.Type == JTokenType.Float)
        {
            _great = json["GREAT"].Value<float>();
        }

        if (json.TryGetValue("GOOD", out token) && token.Type == JTokenType.Integer)
        {
            _good = json["GOOD"].Value<int>();
        }
        else if (json.TryGetValue("GOOD", out token) && token.Type == JTokenType.Float)
        {
            _good = json["GOOD"].Value<float>();
        }

        if (json.TryGetValue("MISS", out token) && token.Type == JTokenType.Integer)
        {
            _miss = json["MISS"].Value<int>();
        }
        else if (json.TryGetValue("MISS", out token) && token.Type == JTokenType.Float)
        {
            _miss = json["MISS"].Value<float>();
        }
    }
}

// game : api json의 게임정보
public class NDGameMusic : NDGame
{
    /// <summary>
    /// The outer key is the noteScore group and the inner key is the entry inside it; each leaf
    /// holds that entry's four judgement values.
    /// </summary>
    private Dictionary<string, Dictionary<string, NDGameMusicJudge>> _dicJudge = new Dictionary<string, Dictionary<string, NDGameMusicJudge>>();

    /// <summary>
    /// PERFECT, GREAT, GOOD and MISS come from noteGage, and MAX comes from maxNoteGage.
    /// </summary>
    private Dictionary<NoteGageType, float> _dicGage = new Dictionary<NoteGageType, float>();

    private Dictionary<string, Dictionary<string, float>> _dicDecreaseHp = new Dictionary<string, Dictionary<string, float>>();

    private Dictionary<string, Dictionary<string, float>> _dicRecoveryHp = new Dictionary<string, Dictionary<string, float>>();

    private Dictionary<string, float> _dicDropRate = new Dictionary<string, float>();

    private Dictionary<string, float> _dicRGB = new Dictionary<string, float>();

    /// <summary>
    /// Holds one stat object per skill type, shared by every skillEffect group that names that
    /// slot.
    /// </summary>
    private Dictionary<SkillType, WELTARENSkillStat> _aSkills = new Dictionary<SkillType, WELTARENSkillStat>();

    /// <summary>
    /// Filled by SetValue from noteCnt and empty until then.
    /// </summary>
    private Dictionary<NoteGageType, int> _noteCountInfo = new Dictionary<NoteGageType, int>();

    private bool _isBestFan = false;
    public bool IsBestFan { get { return _isBestFan; } }

    private int _earningFan = 0;
    public int EarningFan { get { return _earningFan; } }

    private float _noteSpeed = 0;
    public float NoteSpeed { get { return _noteSpeed; } }

    private float _hpReduceRate = 0;
    public float HpReduceRate { get { return _hpReduceRate; } }

    /// <summary>
    /// Stays "F" until SetValue reads the grade.
    /// </summary>
    private string _grade = "F";
    public string Grade { get { return _grade; } }

    public Dictionary<string, Dictionary<string, NDGameMusicJudge>> DicJudgeScore { get { return _dicJudge; } }

    public Dictionary<NoteGageType, float> DicGage { get { return _dicGage; } }

    public Dictionary<string, Dictionary<string, float>> DicDecreaseHp { get { return _dicDecreaseHp; } }

    public Dictionary<string, Dictionary<string, float>> DicRecoveryHp { get { return _dicRecoveryHp; } }

    public Dictionary<string, float> DropRate { get { return _dicDropRate; } }

    public Dictionary<string, float> RGB { get { return _dicRGB; } }

    public Dictionary<NoteGageType, int> NoteCountInfo { get { return _noteCountInfo; } }

    /// <summary>
    /// Returns null when skillEffect gave no entry that maps to this type.
    /// </summary>
    public WELTARENSkillStat GetASkill(SkillType type)
    {
        WELTARENSkillStat result = null;
        _aSkills.TryGetValue(type, out result);
        return result;
    }

    public override void Init(JObject json)
    {
        base.Init(json);

        try
        {
            // Both keys are read directly, unlike the optional blocks below, so a missing one
            // makes Init throw.
            _noteSpeed = json["noteSpeed"].Value<float>();
            _hpReduceRate = json["hpReduceRate"].Value<float>();

            JToken token;

            // The two-level map is copied as is: recovery {"A": {"B": 2}} gives
            // _dicRecoveryHp["A"]["B"] = 2. Add throws if an outer key is already present, as it
            // would be on a second Init.
            if (json.TryGetValue("recovery", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    Dictionary<string, float> dicCalc = new Dictionary<string, float>();
                    foreach (KeyValuePair<string, JToken> t in pair.Value.Value<JObject>())
                    {
                        dicCalc.Add(t.Key, t.Value.Value<float>());
                    }
                    _dicRecoveryHp.Add(pair.Key, dicCalc);
                }
            }

            if (json.TryGetValue("decreaseHp", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    Dictionary<string, float> dicCalc = new Dictionary<string, float>();
                    foreach (KeyValuePair<string, JToken> t in pair.Value.Value<JObject>())
                    {
                        dicCalc.Add(t.Key, t.Value.Value<float>());
                    }
                    _dicDecreaseHp.Add(pair.Key, dicCalc);
                }
            }

            // The indexer here overwrites an existing key instead of throwing as Add does above.
            if (json.TryGetValue("itemDropRate", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    _dicDropRate[pair.Key] = pair.Value.Value<float>();
                }
            }

            if (json.TryGetValue("RGB", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    _dicRGB[pair.Key] = pair.Value.Value<float>();
                }
            }

            // Each group key becomes the first argument to SetInit, and each slot key picks the
            // skill type. Example: {"A": {"1st": 0.1, "2nd": 5}} calls SetInit("A", 0.1) on the
            // PER stat and SetInit("A", 5) on the HP stat.
            if (json.Value<JObject>().TryGetValue("skillEffect", out token))
            {
                foreach (KeyValuePair<string, JToken> item in token.Value<JObject>())
                {
                    foreach (KeyValuePair<string, JToken> row in item.Value.Value<JObject>())
                    {
                        WELTARENSkillStat skillStat = null;
                        SkillType type;

                        if (row.Key.CompareTo("1st") == 0)
                        {
                            type = SkillType.PER;
                        }
                        else if (row.Key.CompareTo("2nd") == 0)
                        {
                            type = SkillType.HP;
                        }
                        else
                        {
                            // Any slot key other than "1st" and "2nd" falls into DEF, so several
                            // unrecognised keys all feed the same stat.
                            type = SkillType.DEF;
                        }

                        if (!_aSkills.TryGetValue(type, out skillStat))
                        {
                            skillStat = new WELTARENSkillStat();
                            // The stat is created on first use so that later groups add to the
                            // same object.
                            _aSkills[type] = skillStat;
                        }
                        skillStat.SetInit(item.Key, row.Value.Value<float>());
                    }
                }
            }

            // 판정별 스코어
            if (json.TryGetValue("noteScore", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    Dictionary<string, NDGameMusicJudge> dicCalc = new Dictionary<string, NDGameMusicJudge>();

                    foreach (KeyValuePair<string, JToken> t in pair.Value.Value<JObject>())
                    {
                        // Each inner value must be an object; NDGameMusicJudge reads its four
                        // judgement fields.
                        NDGameMusicJudge judge = new NDGameMusicJudge(t.Value.Value<JObject>());
                        dicCalc.Add(t.Key, judge);
                    }
                    _dicJudge.Add(pair.Key, dicCalc);
                }
            }

            // 판정별 게이지
            if (json.TryGetValue("noteGage", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    // Only these four keys are kept, and any other key in noteGage is skipped.
                    if (pair.Key == "PERFECT")
                    {
                        _dicGage.Add(NoteGageType.PERFECT, pair.Value.Value<float>());
                    }
                    else if (pair.Key == "GREAT")
                    {
                        _dicGage.Add(NoteGageType.GREAT, pair.Value.Value<float>());
                    } else if (pair.Key == "GOOD") {
                        _dicGage.Add(NoteGageType.GOOD, pair.Value.Value<float>());
                    }
                    else if (pair.Key == "MISS")
                    {
                        _dicGage.Add(NoteGageType.MISS, pair.Value.Value<float>());
                    }
                }
            }

            if (json.TryGetValue("maxNoteGage", out token))
            {
                // Stored alongside the per-judgement amounts under the MAX slot.
                _dicGage.Add(NoteGageType.MAX, token.Value<float>());
            }

            if (json.TryGetValue("tutorialDone", out token))
            {
                // Sets the tutorial flag only when the key exists; otherwise the flag keeps its
                // prior value.
                _isTutorial = token.Value<bool>();
            }
        }
        catch (Exception er)
        {
            throw er;
        }
    }

    public override void SetValue(JObject json)
    {
        try
        {
            // These four result fields are required, so a missing key makes SetValue throw before
            // noteCnt is read.
            _isBestFan = json["bestFan"].Value<bool>();
            _earningFan = json["earningFan"].Value<int>();
            _fanScore = json["fanScore"].Value<int>();
            _grade = json["grade"].Value<string>();

            JToken token;

            // Keys other than the four judgements are skipped. Add throws if the same judgement
            // was already counted, as it would be on a second SetValue.
            if (json.TryGetValue("noteCnt", out token))
            {
                foreach (KeyValuePair<string, JToken> pair in token.Value<JObject>())
                {
                    if (pair.Key == "PERFECT")
                    {
                        _noteCountInfo.Add(NoteGageType.PERFECT, pair.Value.Value<int>());
                    }
                    else if (pair.Key == "GREAT")
                    {
                        _noteCountInfo.Add(NoteGageType.GREAT, pair.Value.Value<int>());
                    }
                    else if (pair.Key == "GOOD")
                    {
                        _noteCountInfo.Add(NoteGageType.GOOD, pair.Value.Value<int>());
                    }
                    else if (pair.Key == "MISS")
                    {
                        _noteCountInfo.Add(NoteGageType.MISS, pair.Value.Value<int>());
                    }
                }
            }
        }
        catch (Exception er)
        {
            throw er;
        }
    }
}
