/*
 * Models two kinds of inventory item built from server JSON: costumes and faces. A costume is
 * loaded in two stages: Init reads template data (ids, first and last stats, brand, parts, evolve
 * materials, skills, model asset), then SetValue lays per-instance progress on top (exp, level,
 * luck, current and plus stats, morph link, passive skills). Most template getters read from
 * _constData when it is set, while progress getters read the instance's own fields. Derived values
 * such as exp progress, total stats, feed exp and per-level stats combine these fields with tables
 * from NDInventoryManager.Instance. NDFace uses the same template pattern but has only Init data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class NDCostume : NDItem
{
    string _costumeId;                                      // 코스튬 Id
    Tuple<NDInventoryManager.BRAND, string, string> _brand;// 브랜드 ( KEY , NameKey, DescKey )
    /// <summary>
    /// Read from "step" in Init; it only feeds the next-evolution id, where it becomes the appended
    /// digit.
    /// </summary>
    int _step = 0;													// 진화 단계
	int _cost = 0;													// 코스튬 값어치
    string _nextCostumeId;					// 다음 진화 단계 코스튬의 id
    string _no;
    dAsset<GameObject> _costume;
    string _expTable;
    bool _isFemale = false;
    bool _isNew;
    /// <summary>
    /// Per-instance progress fields below are filled by SetValue, SetGachaStat or InitForChat, and
    /// never read through _constData.
    /// </summary>
    int _exp;
    int _lucky;
    int _level;
    /// <summary>
    /// Base feed exp read in Init; FeedExp multiplies it by the current level.
    /// </summary>
    float _feedExp = 0.0f;
    string _morphCId;			// A의 코스튬이 B의 코스튬으로 변신할 수 있다면 B의 constCostumeId가 들어간다
    string _relationCostumeUid;	// A,B의 코스튬이 변신 시 B의 코스튬으로 작용하는 서버 ID가 들어간다. ( PLAYER 의 코스튬 아이디 )
    bool _isMorph;
    /// <summary>
    /// Kept sorted in ascending enum order by Init.
    /// </summary>
    List<NDInventoryManager.PART> _part = new List<NDInventoryManager.PART>();
    List<NDMaterial> _evolveMaterial = new List<NDMaterial>();
    Dictionary<string, NDPSkill> _passiveSkills = new Dictionary<string, NDPSkill>();
    Dictionary<string, WELTARENSkill> _activeSkills = new Dictionary<string, WELTARENSkill>();
    /// <summary>
    /// First and last stats are the level-1 and max-level endpoints that GetLevelByStat
    /// interpolates between; index 0, 1 and 2 match the PER, HP and DUR sort keys.
    /// </summary>
    int[] _firstStat = new int[3];
    int[] _lastStat = new int[3];
    /// <summary>
    /// Count of plus points per stat; the actual bonus is this count times
    /// NDInventoryManager.Instance.PlusStatData, as GetTotalStat and GetPlusStat show.
    /// </summary>
    int[] _plusStat = new int[3];
    int[] _curStat = new int[3];
    public NDCostume() : base()
    {
    }

    public int Lucky
    {
        get { return _lucky; }
    }

    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }

    public int[] Stat
    {
        get { return _curStat; }
    }

    public int[] PlusStat
    {
        get { return _plusStat; }
    }

    public int CurEXP
    {
        get { return _exp; }
    }

    /// <summary>
    /// Template getters like this one return the template object's field when _constData is set, so
    /// every instance sharing that template reads the same value, including the same list and
    /// dictionary objects.
    /// </summary>
    public string CostumeId
    {
        get
        {
            return _constData == null ? _costumeId : ((NDCostume)_constData)._costumeId;
        }
    }

    public int[] FirstStat
    {
        get
        {
            return _constData == null ? _firstStat : ((NDCostume)_constData)._firstStat;
        }
    }

    public int[] LastStat
    {
        get
        {
            return _constData == null ? _lastStat : ((NDCostume)_constData)._lastStat;
        }
    }

    public Tuple<NDInventoryManager.BRAND, string, string> Brand
    {
        get
        {
            return _constData == null ? _brand : ((NDCostume)_constData)._brand;
        }
    }

    public List<NDInventoryManager.PART> Part
    {
        get
        {
            return _constData == null ? _part : ((NDCostume)_constData)._part;
        }
    }
    
    public int Cost
    {
        get
        {
            return _constData == null ? _cost : ((NDCostume)_constData)._cost;
        }
    }

    public string NextCostumeId
    {
        get
        {
            return _constData == null ? _nextCostumeId : ((NDCostume)_constData)._nextCostumeId;
        }
    }

    public string No
    {
        get
        {
            return _constData == null ? _no : ((NDCostume)_constData)._no;
        }
    }

    public string ExpTable
    {
        get
        {
            return _constData == null ? _expTable : ((NDCostume)_constData)._expTable;
        }
    }

    public bool IsFemale
    {
        get
        {
            return _constData == null ? _isFemale : ((NDCostume)_constData)._isFemale;
        }
    }

    public dAsset<GameObject> Costume
    {
        get
        {
            return _constData == null ? _costume : ((NDCostume)_constData)._costume;
        }
    }

    /// <summary>
    /// Template sell price scaled by this instance's level, e.g. a base of 50 at level 3 gives 150.
    /// </summary>
    public int SellPrice
    {
        get 
        {
            return _constData == null ? _sellPrice * _level : ((NDCostume)_constData)._sellPrice * _level;
        }
    }

    public Pair<int, int> GetLevelByExtremeValue(int level)
    {
        return NDInventoryManager.Instance.GetLevelByExtremeValue(this, level);
    }

    /// <summary>
    /// First is exp earned inside the current level band, Second is the band's width and Third is
    /// the fill ratio. Example: band (100, 250) with _exp 160 gives First 60, Second 150, Third
    /// 0.4.
    /// </summary>
    public Tuple<int, int, float> Exp
    {
        get
        {
            Tuple<int, int, float> exp = new Tuple<int, int, float>();

            // At max level the band of the level below is used and the ratio is pinned to 1, so a
            // full bar is shown.
            if (Level == MaxLevel)
            {
                // 최대 레벨일 경우 그 이전 레벨값의 차이값
                Pair<int, int> extremeValue = GetLevelByExtremeValue(Level - 1);
                exp.Second = extremeValue.Second - extremeValue.First;
                exp.First = _exp - extremeValue.First;
                exp.Third = 1f;
            }
            else
            {
                Pair<int, int> extremeValue = GetLevelByExtremeValue(Level);

                exp.Second =  extremeValue.Second - extremeValue.First;
                exp.First = _exp - extremeValue.First;
                exp.Third = (float)(_exp - extremeValue.First) / (float)exp.Second;
            }

            return exp;
        }
    }

    public List<NDMaterial> EvolveMaterial
    {
        get
        {
            return _constData == null ? _evolveMaterial : ((NDCostume)_constData)._evolveMaterial;
        }
    }

    public Dictionary<string, NDPSkill> PassiveSkill
    {
        get
        {
            return _constData == null ? _passiveSkills : ((NDCostume)_constData)._passiveSkills;
        }
    }

    public Dictionary<string, WELTARENSkill> ActiveSkill
    {
        get
        {
            return _constData == null ? _activeSkills : ((NDCostume)_constData)._activeSkills;
        }
    }
    
    /// <summary>
    /// Enchanting is allowed at every level except exactly MaxLevel.
    /// </summary>
    public bool IsEnchant
    {
        get
        {
            if (MaxLevel == _level)
                return false;
            
            return true;
        }
    }

    /// <summary>
    /// Linear in level, e.g. level 4 costs 400.
    /// </summary>
    public int EnchantPrice
    {
        get
        {
            return _level * 100;
        }
    }

    public bool IsEvolve
    {
        get
        {
            if (EvolveMaterial.Count == 0) // 재료가 없는 경우는 진화하지 못한다.
                return false;
            
            return true;
        }
    }

    public bool IsMorph
    {
        get
        {
            return _isMorph;
        }
    }

    public string MorphCId
    {
        get
        {
            return _morphCId;
        }
    }

    public string RelationCostumeUid
    {
        get
        {
            return _relationCostumeUid;
        }
    }

    /// <summary>
    /// True as soon as any of the three plus counts is above zero; the loop bound comes from Stat,
    /// which is also three long.
    /// </summary>
    public bool IsPlusStat
    {
        get
        {
            bool ret = false;
            int[] stat = PlusStat;
            for( int idx=0;idx < Stat.Length; idx++ )
            {
                if( stat[idx] > 0 )
                    ret = true;
            }
            return ret;
        }
    }

    public bool IsNew
    {
        get { return _isNew; }
    }

    /// <summary>
    /// Loads template data. A missing required key such as "costumeid", "brand", "part", "cost",
    /// "step", "exp_table", "femail" or the asset model entries causes an exception that is
    /// rethrown to the caller.
    /// </summary>
    public override void Init(JObject json)
    {
        base.Init(json);

        try
        {
            _isNew = false;
            // A freshly loaded template starts at level 1 and not new; SetValue later overwrites
            // the level from instance data.
            _level = 1;
            _costumeId = json["costumeid"].Value<string>();
            _no = string.Format("No. {0:000}",json["no"].Value<string>());
            _feedExp = json["feed_exp"].Value<float>();
            
            JToken jstat;
            // Stat blocks are optional; when absent the arrays keep their previous contents, zeros
            // for a new object.
            if( json.TryGetValue("stat",out jstat) )
            {
                _firstStat[0] = json["stat"]["1st"].Value<int>();
                _firstStat[1] = json["stat"]["2nd"].Value<int>();
                _firstStat[2] = json["stat"]["3rd"].Value<int>();
            }

            if( json.TryGetValue("stat_last",out jstat) )
            {
                _lastStat[0] = json["stat_last"]["1st"].Value<int>();
                _lastStat[1] = json["stat_last"]["2nd"].Value<int>();
                _lastStat[2] = json["stat_last"]["3rd"].Value<int>();
            }
            

            _brand = NDInventoryManager.Instance.GetBrand(json["brand"].Value<string>());
            _part.Clear();
            // Only string entries become parts; other token types in the array are skipped.
            JArray jPart = json["part"].Value<JArray>();
            foreach (JToken target in jPart)
            {
                if (target.Type == JTokenType.String)
                {
                    _part.Add(NDInventoryManager.Instance.GetPart(target.Value<string>()));
                }
            }

            _part.Sort((NDInventoryManager.PART target1, NDInventoryManager.PART target2) =>
            {
                return ((int)target1).CompareTo((int)target2);
            });

            _cost = json["cost"].Value<int>();		// 코스트
            _step = json["step"].Value<int>();		// 진화단계
            // Builds the next evolution id by replacing the last character with step + 1, e.g.
            // "c1012" at step 2 gives "c1013"; this assumes the step is a single trailing digit of
            // the id.
            _nextCostumeId = _costumeId.Substring(0, _costumeId.Length - 1) + (_step + 1);
            _expTable = json["exp_table"].Value<string>();
            _isFemale = json["femail"].Value<bool>();
            _costume = new dAsset<GameObject>(dAssetType.MODEL, json["asset"]["model"]["file"].Value<string>(), json["asset"]["model"]["ver"].Value<int>());

            _evolveMaterial.Clear();
            JToken jevolve;
            // Expected shape is an object of steps, each mapping a numeric string key to an int;
            // every inner entry becomes one NDMaterial tagged with its step key, and int.Parse
            // throws on a non-numeric key.
            if (json.TryGetValue("evolve_material", out jevolve) && jevolve.Type == JTokenType.Object)
            {
                foreach (KeyValuePair<string, JToken> step in jevolve.Value<JObject>())
                {
                    foreach (KeyValuePair<string, JToken> target in step.Value.Value<JObject>())
                    {
                        NDMaterial material = new NDMaterial();
                        material.Init(step.Key, int.Parse(target.Key), target.Value.Value<int>());
                        _evolveMaterial.Add(material);
                    }
                }
            }

            _passiveSkills.Clear();
            JToken jpassive;
            // Each object-valued entry is keyed by its JSON property name; an unknown skillid is
            // only logged, and the skill is still created from a null template.
            if (json.TryGetValue("passiveSkill", out jpassive) && jpassive.Type == JTokenType.Object)
            {
                foreach (KeyValuePair<string, JToken> target in jpassive.Value<JObject>())
                {
                    if (target.Value.Type == JTokenType.Object)
                    {
                        NDPSkill constPSkill = NDInventoryManager.Instance.GetConstPSkill(target.Value["skillid"].Value<string>());

                        if (constPSkill == null)
                        {
                            dLog.Error("[NDPSkill] const id is null.\n" + target.Value["skillid"].Value<string>());
                        }

                        NDPSkill passiveSkill = new NDPSkill();
                        passiveSkill.Init(constPSkill);

                        if (passiveSkill != null)
                        {
                            passiveSkill.SetValue(target.Value.Value<JObject>());
                        }
                        _passiveSkills[target.Key] = passiveSkill;
                    }
                }
            }

            _activeSkills.Clear();
            JToken jactive;
            // Active skills are built straight from their JSON with no template lookup.
            if (json.TryGetValue("activeSkill", out jactive) && jactive.Type == JTokenType.Object)
            {
                foreach (KeyValuePair<string, JToken> target in jactive.Value<JObject>())
                {
                    if (target.Value.Type == JTokenType.Object)
                    {
                        WELTARENSkill activeSkill = new WELTARENSkill();
                        activeSkill.SetInit(target.Value.Value<JObject>());
                        _activeSkills[target.Key] = activeSkill;
                    }
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Lays per-instance data over the template. It must run after Init or Init(_constData),
    /// because the morph check reads CostumeId.
    /// </summary>
    public override void SetValue(JObject json)
    {
        base.SetValue(json);

        try
        {
            JToken jStat;
            if( json.TryGetValue("stat",out jStat) )
            {
                // Level, exp, luck and both stat arrays are replaced only when a "stat" object is
                // present; otherwise earlier values stay.
                _exp = json["stat"]["exp"].Value<int>();
                _lucky = json["stat"]["lucky"].Value<int>();
                
                _level = json["stat"]["level"].Value<int>();

                _curStat[0] = json["stat"]["stat"]["1st"].Value<int>();
                _curStat[1] = json["stat"]["stat"]["2nd"].Value<int>();
                _curStat[2] = json["stat"]["stat"]["3rd"].Value<int>();

                _plusStat[0] = json["stat"]["plus_stat"]["1st"].Value<int>();
                _plusStat[1] = json["stat"]["plus_stat"]["2nd"].Value<int>();
                _plusStat[2] = json["stat"]["plus_stat"]["3rd"].Value<int>();
            }
            
            // Morph fields are reset on every call, so data without a "morph" string clears any
            // earlier link.
            _morphCId = string.Empty;
            _relationCostumeUid = string.Empty;
            _isMorph = false;
            if (json.TryGetValue("morph", out jStat) && jStat.Type == JTokenType.String)
            {
                _morphCId = json["morph"].Value<string>();
                // The costume counts as morphed only when the morph id equals its own costume id.
                if (_morphCId.CompareTo(this.CostumeId) == 0)
                {
                    _isMorph = true;
                }
            }
            if( json.TryGetValue("relationCostumeUid",out jStat) && jStat.Type == JTokenType.String )
            {
                _relationCostumeUid = json["relationCostumeUid"].Value<string>();
            }


            // Passive skills are rebuilt into this instance's own dictionary. The PassiveSkill
            // getter still returns the template's dictionary when _constData is set, but
            // GetPSkillList reads this one.
            _passiveSkills.Clear();
            if (json.TryGetValue("passiveSkill", out jStat) && jStat.Type == JTokenType.Object)
            {
                foreach (KeyValuePair<string, JToken> target in jStat.Value<JObject>())
                {
                    // Unlike Init, entries whose skillid is not a string are skipped here.
                    if (target.Value.Type == JTokenType.Object && target.Value["skillid"].Type == JTokenType.String)
                    {
                        NDPSkill constPSkill = NDInventoryManager.Instance.GetConstPSkill(target.Value["skillid"].Value<string>());

                        if (constPSkill == null)
                        {
                            dLog.Error("[NDPSkill] const id is null.\n" + target.Value["skillid"].Value<string>());
                        }

                        NDPSkill passiveSkill = new NDPSkill();
                        passiveSkill.Init(constPSkill);

                        if (passiveSkill != null)
                        {
                            passiveSkill.SetValue(target.Value.Value<JObject>());
                        }
                        _passiveSkills[target.Key] = passiveSkill;
                    }
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Builds a lightweight costume from a payload made by GetJsonForChat. The stats read back are
    /// the totals written there, so they land in _curStat while plus stats stay untouched.
    /// </summary>
    public void InitForChat(JObject json)
    {
        if (json == null)
            return;

        _costumeId = json["costumeid"].Value<string>();
        _grade = json["grade"].Value<int>();
        _name = json["name"].Value<string>();
        _desc = json["desc"].Value<string>();
        _cost = json["cost"].Value<int>();
        _level = json["level"].Value<int>();

        _brand = NDInventoryManager.Instance.GetBrand(json["brand"].Value<string>());
        JArray stats = json["stats"].Value<JArray>();
        // Copies as many stats as the array holds; more than three entries would overrun _curStat.
        for (int i = 0; i < stats.Count; i++)
        {
            _curStat[i] = stats[i].Value<int>();
        }

        // The thumbnail comes from the matching template's init JSON; with no template found,
        // _asset is left unchanged.
        NDCostume constData = NDInventoryManager.Instance.GetConstCostum(_costumeId);
        if (constData != null)
        {
            _asset = new dAsset<Texture>(dAssetType.THUMB, constData._initJson["asset"]["thumb"]["file"].Value<string>(),
                constData._initJson["asset"]["thumb"]["ver"].Value<int>());
        }
    }

    /// <summary>
    /// The brand is sent as the name of its enum key, and stats are sent with plus bonuses already
    /// added.
    /// </summary>
    public JObject GetJsonForChat()
    {
        int[] stats = GetTotalStat();

        JObject json = new JObject
            {
                { "costumeid", CostumeId },
                { "grade", Grade },
                { "name", Name },
                { "desc", Desc },
                { "cost", Cost },
                { "level", Level },
                { "brand", Brand.First.ToString() },
                { "stats", new JArray(stats)}
            };
        return json;
    }

    /// <summary>
    /// Same stat fields as SetValue, but read from a flat object with no "stat" wrapper around exp,
    /// luck and level.
    /// </summary>
    public void SetGachaStat(JObject json)
    {
        _exp = json["exp"].Value<int>();
        _lucky = json["lucky"].Value<int>();

        _level = json["level"].Value<int>();

        _curStat[0] = json["stat"]["1st"].Value<int>();
        _curStat[1] = json["stat"]["2nd"].Value<int>();
        _curStat[2] = json["stat"]["3rd"].Value<int>();

        _plusStat[0] = json["plus_stat"]["1st"].Value<int>();
        _plusStat[1] = json["plus_stat"]["2nd"].Value<int>();
        _plusStat[2] = json["plus_stat"]["3rd"].Value<int>();
    }

    public override object Clone()
    {
		// Passive 의 경우 완벽하게 클론을 해줘야한다.
		// SetValue<NDCostume>에서 Clear()를 해주고
		// 시작되기 때문에 문제 생길 일은 없다.
        NDCostume costume = new NDCostume();

        // Without a template, the clone is rebuilt only from the stored init JSON. With one, it is
        // rebuilt from the template and then the stored instance JSON is applied again.
        if (_constData == null)
        {
            costume.Init(_initJson);			// 데이터를 복사
        }
        else
        {
            costume.Init(_constData);			// 데이터를 복사
            costume.SetValue(_setJson); 		// Json 을 세팅
        }

        return costume;
    }

    public void SetPlusStat(JObject json)
    {
        _plusStat[0] = json["1st"].Value<int>();
        _plusStat[1] = json["2nd"].Value<int>();
        _plusStat[2] = json["3rd"].Value<int>();
    }

    /// <summary>
    /// Reads exactly the first three entries; a shorter array throws.
    /// </summary>
    public void SetPlusStat(int[] stat)
    {
        _plusStat[0] = stat[0];
        _plusStat[1] = stat[1];
        _plusStat[2] = stat[2];
    }

    public void SetNew(bool isNew)
    {
        _isNew = isNew;
    }

    /// <summary>
    /// Reads this instance's own passive dictionary, which SetValue fills.
    /// </summary>
    public List<NDPSkill> GetPSkillList()
    {
        List<NDPSkill> list = new List<NDPSkill>();
        foreach(KeyValuePair<string, NDPSkill> kvp in _passiveSkills)
        {
            list.Add(kvp.Value);
        }

        return list;
    }

    /// <summary>
    /// Uses the ActiveSkill getter, so with a template set these are the template's skill objects.
    /// </summary>
    public List<WELTARENSkill> GetASkillList()
    {
        List<WELTARENSkill> list = new List<WELTARENSkill>();
        foreach (KeyValuePair<string, WELTARENSkill> kvp in ActiveSkill)
        {
            list.Add(kvp.Value);
        }
        
        return list;
    }

    public bool HaveUnit(NDUnit unit)
    {
        if (unit == null)
            return false;

        return unit.IsHave(this);
    }

    /// <summary>
    /// Linear search over the template's part list; stops at the first match.
    /// </summary>
    public bool HavePart(NDInventoryManager.PART part)
    {
        bool ret = false;
        List<NDInventoryManager.PART> partList = Part;
        for (int i = 0; i < partList.Count; i++)
        {
            if (part == partList[i])
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the key value for the chosen sort type; any type not listed here yields 0.
    /// </summary>
    public int Sorting(NDInventoryManager.SORTING type)
    {
        int sorting = 0;

        switch (type)
        {
            case NDInventoryManager.SORTING.PER:
                sorting = Stat[0];
                break;

            case NDInventoryManager.SORTING.HP:
                sorting = Stat[1];
                break;

            case NDInventoryManager.SORTING.DUR:
                sorting = Stat[2];
                break;

            case NDInventoryManager.SORTING.GRADE:
                sorting = Grade;
                break;

            case NDInventoryManager.SORTING.LUCK:
                sorting = Lucky;
                break;

            case NDInventoryManager.SORTING.COST:
                sorting = Cost;
                break;

            case NDInventoryManager.SORTING.LEVEL:
                sorting = Level;
                break;
        }

        return sorting;
    }

    /// <summary>
    /// Each total is current stat plus per-point bonus times plus count, e.g. 120 + 5 * 3 = 135.
    /// </summary>
    public int[] GetTotalStat()
    {
        int[] totalStat = new int[3];

        int[] plusStatData = NDInventoryManager.Instance.PlusStatData;
        totalStat[0] = _curStat[0] + plusStatData[0] * _plusStat[0];
        totalStat[1] = _curStat[1] + plusStatData[1] * _plusStat[1];
        totalStat[2] = _curStat[2] + plusStatData[2] * _plusStat[2];
        
        return totalStat;
    }
    
    public int[] GetPlusStat()
    {
        int[] plusStat = new int[3];

        int[] plusStatData = NDInventoryManager.Instance.PlusStatData;
        plusStat[0] = plusStatData[0] * _plusStat[0];
        plusStat[1] = plusStatData[1] * _plusStat[1];
        plusStat[2] = plusStatData[2] * _plusStat[2];
        
        return plusStat;
    }

	/// <summary>
	/// Exp this costume yields as feed: its own feed exp times its level, times 1.5 when the target
	/// item has the same brand key. Math.Round rounds halves to even, so feed exp 5 at level 3 with
	/// a brand match gives 22.5, which becomes 22.
	/// </summary>
	public int FeedExp(NDCostume item)
    {
        int exp = 0;
        float focusExp = 0;
        focusExp =  _constData == null ? _feedExp * Level : ((NDCostume)_constData)._feedExp * Level;
        
        if( item.Brand.First == Brand.First )
        {
            focusExp *= 1.5f;
        }

        exp = (int)Math.Round(focusExp);

        dLog.Debug("feedExp Round : " + exp);
        return exp;
    }

    /// <summary>
    /// Linear interpolation from FirstStat at level 1 to LastStat at MaxLevel, rounded per stat.
    /// Example: first 100, last 190, MaxLevel 10, level 4 gives 90 / 9 * 3 = 30, so 130.
    /// </summary>
    public int[] GetLevelByStat(int level)
    {
        int[] levelStat = new int[3];

        levelStat[0] = (int)Math.Round((float)(LastStat[0]-FirstStat[0]) / (float)(MaxLevel-1) * (level-1)) + FirstStat[0];
        levelStat[1] = (int)Math.Round((float)(LastStat[1]-FirstStat[1]) / (float)(MaxLevel-1) * (level-1)) + FirstStat[1];
        levelStat[2] = (int)Math.Round((float)(LastStat[2]-FirstStat[2]) / (float)(MaxLevel-1) * (level-1)) + FirstStat[2];

        return levelStat;
    }
}

public class NDFace : NDItem
{
    /// <summary>
    /// Face fields are set only by Init; SetValue does nothing, so a face has no per-instance data.
    /// </summary>
    string _type;
    int _sorting;
    string _faceThumb;
    string _faceModel;
    int _unlockLevel = 1;

    public NDFace() : base()
    {

    }

    public string Type
    {
        get { return _constData == null ? _type : ((NDFace)_constData)._type; }
    }

    public int UnLockLv
    {
        get { return _constData == null ? _unlockLevel : ((NDFace)_constData)._unlockLevel; }
    }

    public int Sorting
    {
        get
        {
            return _constData == null ? _sorting : ((NDFace)_constData)._sorting;
        }
    }
    /// <summary>
    /// 보이는 정보
    /// </summary>
    public string FaceThumb
    {
        get
        {
            return _constData == null ? _faceThumb : ((NDFace)_constData)._faceThumb;
        }
    }

    /// <summary>
    /// Unlike the other getters, this reads the template's property rather than its field, which
    /// returns the same value whenever the template has no template of its own.
    /// </summary>
    public string FaceModel
    {
        get
        {
            return _constData == null ? _faceModel : ((NDFace)_constData).FaceModel;
        }
    }

    /// <summary>
    /// Does not call base.Init; only these fields are loaded.
    /// </summary>
    public override void Init(JObject json)
    {
        _name = json["name"].Value<string>();
        _type = json["type"].Value<string>();
        _unlockLevel = json["unlockLevel"].Value<int>();
        _sorting = json["sort"].Value<int>();

        string modelInfo = json["asset"]["thumb"]["file"].Value<string>();
        // Keeps the text before the first '.', e.g. "smile.v2.png" becomes "smile", then adds the
        // texture folder prefix.
        string[] modelStr = modelInfo.Split('.');
        _faceThumb = "Doll/Textures/Emotion/" + modelStr[0];

        modelInfo = json["asset"]["model"]["file"].Value<string>();
        modelStr = modelInfo.Split('.');
        // The model name gets the same extension stripping with no folder prefix.
        _faceModel = modelStr[0];
    }

    public override void SetValue(JObject json)
    {
        
    }

    /// <summary>
    /// Copies only these six fields into a new face; the getters on the clone read them unless the
    /// clone gets a template.
    /// </summary>
    public override object Clone()
    {
        NDFace clone = new NDFace();
        clone._name = this._name;
        clone._type = this._type;
        clone._unlockLevel = this._unlockLevel;
        clone._sorting = this._sorting;
        clone._faceThumb = this._faceThumb;
        clone._faceModel = this._faceModel;

        return clone;
    }
}
