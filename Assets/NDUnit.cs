/*
 * Models one unit built from worn costumes: per-part costume and morph maps, summed cost, three
 * stats, luck, passive-skill percentages and three active-skill slots. SetValue rebuilds all of
 * these from JSON that carries costume, plus-stat and profile data. EquipCostume recomputes the
 * same totals on a trial copy of the part map and commits only when the cost check passes. Both
 * paths end in SetPSkillStat, which turns passive skills into percentage boosts on the stats.
 * SetObject and Clone make deep copies, and GetJson writes the part-to-UId map back out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class NDUnit : NDData, ICloneable {

	private string _unitid = string.Empty;
	private string _name = string.Empty;
	private bool _isRefresh;
	private bool _isFemale;
	/// <summary>
	/// Indexes 0 to 2 correspond to the JSON keys "1st", "2nd" and "3rd".
	/// </summary>
	private int[] _stat = new int[3];
	private int _cost;
	private int _luck;
	/// <summary>
	/// The constructor seeds five parts with null, so GetJson always writes them and EquipCostume
	/// can index them.
	/// </summary>
	private Dictionary<NDInventoryManager.PART, NDCostume> _costumePart = new Dictionary<NDInventoryManager.PART, NDCostume>();
	private Dictionary<NDInventoryManager.PART, NDCostume> _morphPart = new Dictionary<NDInventoryManager.PART, NDCostume>();
	private NDFace _face = null;
	private float[] _pSkillStat = new float[3];
	/// <summary>
	/// Slots are chosen by casting an active skill's Part to int, so those Part values must fall in
	/// 0 to 2.
	/// </summary>
	private WELTARENSkillStat[] _aSkillStat = new WELTARENSkillStat[3];
	/// <summary>
	/// GetJson reads "unitid" from this, so it must be set by SetValue or copied by SetObject
	/// before GetJson is called.
	/// </summary>
	private JObject _setJson;

	public bool IsRefresh {
		get { return _isRefresh; }
		set { _isRefresh = value; }
	}

	public bool IsFemale {
		get {
			return _isFemale;
		}
	}
	public string UnitName {
		get { return _name; }
		set { _name = value; }
	}
	public string UnitId {
		get { return _unitid; }
	}
	public int Cost {
		get { return _cost; }
	}
	public int[] Stat {
		get { return _stat; }
	}
	public int Luck {
		get { return _luck; }
	}
	public float[] PSkillStat {
		get { return _pSkillStat; }
	}
	public WELTARENSkillStat[] ASkillStat {
		get { return _aSkillStat; }
	}
	public Dictionary<NDInventoryManager.PART, NDCostume> CostumePart {
		get { return _costumePart; }
	}
	public Dictionary<NDInventoryManager.PART, NDCostume> MorphPart {
		get { return _morphPart; }
	}
	public NDFace Face {
		get { return _face; }
		set { _face = value; }
	}
	public JObject SetJson {
		get { return _setJson; }
	}

	public NDUnit() {
		for (int i = 0; i < 3; i++)
			_aSkillStat[i] = new WELTARENSkillStat();
		_costumePart[NDInventoryManager.PART.BOTTOM] = null;
		_costumePart[NDInventoryManager.PART.GLOVE] = null;
		_costumePart[NDInventoryManager.PART.HEAD] = null;
		_costumePart[NDInventoryManager.PART.SHOES] = null;
		_costumePart[NDInventoryManager.PART.TOP] = null;
	}

	/// <summary>
	/// Delegates entirely to SetValue; any exception is passed on to the caller.
	/// </summary>
	public override void Init(JObject json) {
		try {
			SetValue(json);
		} catch(Exception e) {
			throw e;
		}
	}

	/// <summary>
	/// Resets cost, luck, stats and skill slots, then rebuilds them. If the "unitid" or "deckName"
	/// keys are missing, the previous _unitid and _name stay, and _isFemale is only reset when a
	/// costume block is found.
	/// </summary>
	public override void SetValue(JObject json) {
		try {
			_isRefresh = false;
			_cost = 0;
			_luck = 0;

			for (int i = 0; i < 3; i++) {
				_stat[i] = 0;
				_aSkillStat[i].Init();
				_pSkillStat[i] = 0;
			}

			JToken value;
			if (json.TryGetValue("unitid", out value))
				_unitid = value.Value<string>();
			if (json.TryGetValue("deckName", out value))
				_name = value.Value<string>();

			Dictionary<string, NDCostume> equipCostume = new Dictionary<string, NDCostume>();
			List<NDPSkill> pSkills = new List<NDPSkill>();
			 
			// The costume object is taken from top-level "costume", or failing that from
			// "profile.costume". The out variable `value` is reused, so inside the block it refers
			// to that costume object.
			if ((json.TryGetValue("costume", out value) && value.Type == JTokenType.Object) ||
			    (json.TryGetValue("profile", out value) && value.Value<JObject>().TryGetValue("costume", out value) && value.Type == JTokenType.Object)) {
				_isFemale = false;

				foreach (KeyValuePair<string, JToken> item in value.Value<JObject>()) {
					NDInventoryManager.PART part = NDInventoryManager.Instance.GetPart(item.Key);

					// 이전 의상 갱신
					NDCostume befC = null;
					// The costume previously held in this part is notified before it is replaced.
					if (_costumePart.TryGetValue(part, out befC)) {
						if(befC != null)
							befC.NotifyRefresh();
					}

					// 자기 코스튬
					NDCostume costume = null;
					// An owned costume is matched by "costumeuid"; if none is found, a clone of
					// the catalogue costume from "costumeid" is used, so the Level and plus stat
					// set later change the copy and not the shared entry.
					if(item.Value.Value<JObject>().TryGetValue("costumeuid", out value))
						costume = NDInventoryManager.Instance.GetMyCostume(value.Value<string>());
					// 없으면 스탭 코스튬
					if (costume == null) {
						if(item.Value.Value<JObject>().TryGetValue("costumeid", out value)) {
							NDCostume constC = NDInventoryManager.Instance.GetConstCostum(value.Value<string>());
							costume = constC != null ? (NDCostume)constC.Clone() : null;
						}
					}
				
					_costumePart[part] = costume;

					if (costume != null) {

						if (item.Value.Value<JObject>().TryGetValue("level", out value) && value.Type == JTokenType.Integer)
							costume.Level = value.Value<int>();

						// A costume covering several parts is visited once per part, so dedup by
						// CostumeId makes its cost, stats, luck and skills count once. For
						// example, a TOP+BOTTOM costume with Cost 5 adds 5, not 10.
						if (!equipCostume.ContainsKey(costume.CostumeId)) {
							equipCostume[costume.CostumeId] = costume;
							pSkills.AddRange(costume.GetPSkillList());
							_cost += costume.Cost;
							int[] stat = costume.GetTotalStat();
							_stat[0] += stat[0];
							_stat[1] += stat[1];
							_stat[2] += stat[2];
							_luck += costume.Lucky;

							foreach (KeyValuePair<string, WELTARENSkill> kv in costume.ActiveSkill) {
								WELTARENSkillStat aSkillStat = _aSkillStat[(int)kv.Value.Part];
								aSkillStat.SetInfo(kv.Value);
							}
						}
						if (costume.IsFemale) {
							_isFemale = true;
						}
					}

					// Morphs come straight from the catalogue without cloning; the part's morph is
					// null when "morph" is absent.
					NDCostume morph = null;
					if (item.Value.Value<JObject>().TryGetValue("morph", out value))
						morph = NDInventoryManager.Instance.GetConstCostum(value.Value<string>());
				
					_morphPart[part] = morph;
				}
			}

			// A profile "luckyStat" replaces the luck summed from costumes.
			if (json.TryGetValue("profile", out value) && value.Value<JObject>().TryGetValue("luckyStat", out value))
				_luck = value.Value<int>();

			// Per-part plus-stat JSON is passed to the worn costume in that part; parts with no
			// costume are skipped. The resulting PlusStat values are totalled per stat.
			int[] plusStat = new int[3];
			if( (json.TryGetValue("plusStat", out value)) ||
				(json.TryGetValue("profile", out value) && value.Value<JObject>().TryGetValue("plusStat", out value))
			) {
				foreach (KeyValuePair<string, JToken> item in value.Value<JObject>()) {
					NDInventoryManager.PART part = NDInventoryManager.Instance.GetPart(item.Key);

					NDCostume costume = null;
					if (_costumePart.TryGetValue(part, out costume) && costume != null) {
						costume.SetPlusStat(item.Value.Value<JObject>());
						plusStat[0] += costume.PlusStat[0];
						plusStat[1] += costume.PlusStat[1];
						plusStat[2] += costume.PlusStat[2];
					}
				}
			}
		
			// When the profile gives base stats, they replace the costume sums. Each stat becomes
			// base + plus total × PlusStatData; for example, 1st=100, plus total 2 and factor 5
			// give 110. Without "profile.stat", the plus totals are unused.
			if (json.TryGetValue("profile", out value) && value.Value<JObject>().TryGetValue("stat", out value)) {
				int[] plusData = NDInventoryManager.Instance.PlusStatData;
				_stat[0] = value["1st"].Value<int>() + plusStat[0] * plusData[0];
				_stat[1] = value["2nd"].Value<int>() + plusStat[1] * plusData[1];
				_stat[2] = value["3rd"].Value<int>() + plusStat[2] * plusData[2];
			}

			// Profile percentages are applied directly; otherwise they are derived from the
			// costumes' passive skills. For example, stat 200 with 15% gives a boost of 30, for a
			// result of 230. Math.Round rounds midpoints to even.
			if (json.TryGetValue("profile", out value) && value.Value<JObject>().TryGetValue("passiveSkill", out value)) {

				_pSkillStat[0] = value["1st"].Value<float>();
				_pSkillStat[1] = value["2nd"].Value<float>();
				_pSkillStat[2] = value["3rd"].Value<float>();

				for (int i = 0; i < 3; i++) {
					float boost = _stat[i] * _pSkillStat[i] * 0.01f;
					_stat[i] = (int)Math.Round(_stat[i] + boost);
				}
			} else {
				SetPSkillStat(equipCostume, pSkills);
			}

			_setJson = json;
		} catch(Exception e) {
			throw e;
		}
	}

	/// <summary>
	/// For each passive skill, this checks whether any equipped costume of the same brand
	/// (Brand.First) covers the skill's part, or any part when the skill's part is ALL. Skills with
	/// Equip true count only with such a match; skills with Equip false count only without one.
	/// Each counted skill adds or subtracts Boost at its TargetStat index. The method accumulates
	/// onto _pSkillStat, so the caller must zero it first. It also clears the caller's dictionary.
	/// </summary>
	public void SetPSkillStat(Dictionary<string, NDCostume> equipCostume, List<NDPSkill> pSkills) {
		for (int i = 0; i < pSkills.Count; i++) {
			NDPSkill pSkill = pSkills[i];
			bool targetBool = false;

			foreach (KeyValuePair<string, NDCostume> kv2 in equipCostume) {
				NDCostume costume = kv2.Value;
				if (pSkill.Brand.First.CompareTo(costume.Brand.First) == 0) {
					for (int k = 0; k < costume.Part.Count; k++) {
						if (costume.Part[k] == pSkill.Part || pSkill.Part == NDInventoryManager.PART.ALL) {
							targetBool = true;
							break;
						}
					}
				}
				if (targetBool)
					break;
			}

			if ((pSkill.Equip && targetBool) || (!pSkill.Equip && !targetBool)) {
				if (pSkill.IncreaseStat) {
					_pSkillStat[pSkill.TargetStat] += pSkill.Boost;
				} else {
					_pSkillStat[pSkill.TargetStat] -= pSkill.Boost;
				}
			}
		}

		// Boosts are applied to the current _stat, so a second call on the same totals would
		// compound them.
		for (int i = 0; i < 3; i++) {
			float boost = _stat[i] * _pSkillStat[i] * 0.01f;
			_stat[i] = (int)Math.Round(_stat[i] + boost);
		}
		equipCostume.Clear();
		equipCostume = null;
	}

	/// <summary>
	/// An enabled, non-null morph takes precedence; otherwise the costume is returned, or null for
	/// a part that is not in the map.
	/// </summary>
	public NDCostume GetPart(NDInventoryManager.PART costumePart, bool enabeMorph) {
		if (enabeMorph) {
			NDCostume cos = null;
			if (_morphPart.ContainsKey(costumePart) )
				cos = _morphPart[costumePart];
			if( cos != null)
				return cos;
		}	

		if (!_costumePart.ContainsKey(costumePart))
			return null;

		return _costumePart[costumePart];
	}

	public bool IsHave(NDItem item) {
		foreach (KeyValuePair<NDInventoryManager.PART, NDCostume> it in _costumePart) {
			if (it.Value != null) {
				if (it.Value.UId == item.UId)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Toggles the item. Second is false when the item was already worn and gets removed, true when
	/// it gets equipped. When the cost check rejects, both First and Second are false and the unit
	/// is left unchanged.
	/// </summary>
	public Pair<bool, bool> EquipCostume(NDCostume item, bool equipEnable, bool equipForce = false) {
		Pair<bool, bool> result = new Pair<bool, bool>();
		result.First = true;
		result.Second = true;
		Dictionary<NDInventoryManager.PART, NDCostume> tempCostumePart = new Dictionary<NDInventoryManager.PART, NDCostume>();
		NDInventoryManager.PART[] keyParts = new NDInventoryManager.PART[_costumePart.Count];
		_costumePart.Keys.CopyTo(keyParts, 0);
		// Copies the part map and clears every part holding the same UId as the item; that is the
		// removal path.
		for (int i = 0; i < keyParts.Length; i++) {
			tempCostumePart[keyParts[i]] = _costumePart[keyParts[i]];
			NDCostume tempCost = tempCostumePart[keyParts[i]];
			if (tempCost != null) {
				if (tempCost.UId == item.UId) {
					result.Second = false;
					tempCostumePart[keyParts[i]] = null;
				}
			}
		}
		if (result.Second) {
			List<NDCostume> prevCosts = new List<NDCostume>();
			// Each part in item.Part must already be a key in the map, or the indexer throws.
			for (int i = 0; i < item.Part.Count; i++) {
				NDInventoryManager.PART prevPart = item.Part[i];
				NDCostume prevCost = tempCostumePart[prevPart];
				if (prevCost != null)
					prevCosts.Add(prevCost);
				tempCostumePart[prevPart] = item;
			}

			keyParts = new NDInventoryManager.PART[tempCostumePart.Count];
			tempCostumePart.Keys.CopyTo(keyParts, 0);
			// Clears the other parts still held by a displaced costume. For example, putting a new
			// top over a TOP+BOTTOM suit also empties BOTTOM.
			for (int i = 0; i < keyParts.Length; i++) {
				NDCostume tempCost = tempCostumePart[keyParts[i]];
				foreach (NDCostume prevCost in prevCosts) {
					if (tempCost != null) {
						if (prevCost.UId == tempCost.UId) {
							tempCostumePart[keyParts[i]] = null;
						}
					}
				}
			}
		}
		// Totals are recomputed from the trial map with the same CostumeId dedup as SetValue; plus
		// stats and profile overrides are not applied here.
		bool isFemale = false;
		int cost = 0;
		int luck = 0;
		int[] stat = new int[3];
		float[] pSkillStat = new float[3];
		for (int i = 0; i < 3; i++) {
			stat[i] = 0;
			pSkillStat[i] = 0;
		}
		WELTARENSkillStat[] aSkillStats = new WELTARENSkillStat[3];
		for (int i = 0; i < 3; i++)
			aSkillStats[i] = new WELTARENSkillStat();

		Dictionary<string, NDCostume> equipCostume = new Dictionary<string, NDCostume>();
		List<NDPSkill> pSkills = new List<NDPSkill>();

		foreach (KeyValuePair<NDInventoryManager.PART, NDCostume> kv in tempCostumePart) {
			NDCostume costume = kv.Value;
	
			if (costume != null) {
				if (!equipCostume.ContainsKey(costume.CostumeId)) {
					if(costume.IsFemale)
						isFemale = true;
					equipCostume[costume.CostumeId] = costume;
					pSkills.AddRange(costume.GetPSkillList());
					cost += costume.Cost;
					int[] baseStat = costume.GetTotalStat();
					stat[0] += baseStat[0];
					stat[1] += baseStat[1];
					stat[2] += baseStat[2];
					luck += costume.Lucky;

					foreach (KeyValuePair<string, WELTARENSkill> kv2 in costume.ActiveSkill) {
						WELTARENSkillStat aSkillStat = aSkillStats[(int)kv2.Value.Part];
						aSkillStat.SetInfo(kv2.Value);
					}
				}
			}
		}

		// Rejection happens only when neither equipEnable nor equipForce is set and the total cost
		// exceeds the main user's Cost.
		if(!equipEnable && (cost > NDAccountManager.Instance.MainUser.Cost) && !equipForce ) {
			result.First = false;
			result.Second = false;
			equipCostume.Clear();
			return result;
		}

		_isFemale = isFemale;
		_cost = cost;
		_luck = luck;
		for (int i = 0; i < 3; i++) {
			_stat[i] = stat[i];
			_pSkillStat[i] = pSkillStat[i];
		}

		for (int i = 0; i < keyParts.Length; i++) {
			_costumePart[keyParts[i]] = tempCostumePart[keyParts[i]];
		}
		for (int i = 0; i < 3; i++) {
			_aSkillStat[i] = aSkillStats[i];
		}
		// pSkillStat was copied in as zeros, so SetPSkillStat starts from a clean base.
		SetPSkillStat(equipCostume, pSkills);

		return result;
	}

	/// <summary>
	/// Empty parts are written as null; keys use the PART enum names.
	/// </summary>
	public JObject GetJson() {
		JObject costume = new JObject();

		foreach (KeyValuePair<NDInventoryManager.PART, NDCostume> kv in _costumePart) {
			string parts = Enum.GetName(typeof(NDInventoryManager.PART), kv.Key);
			if (kv.Value != null) {
				costume[parts] = kv.Value.UId;
			} else {
				costume[parts] = null;
			}
		}

		JObject item = new JObject();
		item["costume"] = costume;

		JObject deckInfo = new JObject();
		deckInfo["deck"] = _setJson["unitid"];
		deckInfo["item"] = item;
		return deckInfo;
	}

	/// <summary>
	/// Costumes, morphs and face are cloned and arrays are copied element by element, so the copy
	/// shares none of them; only SetJson is shared by reference.
	/// </summary>
	public void SetObject(NDUnit unit) {
		_isRefresh = unit.IsRefresh;
		_isFemale = unit.IsFemale;
		_setJson = unit.SetJson;
		_unitid = unit.UnitId;
		_name = unit.UnitName;
		_cost = unit.Cost;
		_stat[0] = unit.Stat[0];
		_stat[1] = unit.Stat[1];
		_stat[2] = unit.Stat[2];
		_luck = unit.Luck;

		foreach (KeyValuePair<NDInventoryManager.PART, NDCostume> kv in unit.CostumePart) {
			NDCostume costume = kv.Value;

			if (costume != null) {
				costume = (NDCostume)kv.Value.Clone();
			}
			_costumePart[kv.Key] = costume;
		}
		foreach (KeyValuePair<NDInventoryManager.PART, NDCostume> kv in unit.MorphPart) {
			NDCostume  costume = kv.Value;

			if (costume != null) {
				costume = (NDCostume)kv.Value.Clone();
			}
			_morphPart[kv.Key] = costume;
		}

		_face = null;
		if (unit.Face != null) {
			_face = (NDFace)unit.Face.Clone();
		}

		_pSkillStat[0] = unit.PSkillStat[0];
		_pSkillStat[1] = unit.PSkillStat[1];
		_pSkillStat[2] = unit.PSkillStat[2];

		_aSkillStat[0].SetValue(unit.ASkillStat[0].Stat, unit.ASkillStat[0].Critical, unit.ASkillStat[0].Time);
		_aSkillStat[1].SetValue(unit.ASkillStat[1].Stat, unit.ASkillStat[1].Critical, unit.ASkillStat[1].Time);
		_aSkillStat[2].SetValue(unit.ASkillStat[2].Stat, unit.ASkillStat[2].Critical, unit.ASkillStat[2].Time);
	}

	public virtual object Clone() {
		NDUnit unit = new NDUnit();
		unit.SetObject(this);
		return unit;
	}

	/// <summary>
	/// Returns five fresh units with null parts and no SetJson.
	/// </summary>
	public static NDUnit[] CreateEmptyUnits() {
		List<NDUnit> units = new List<NDUnit>();
		for (int i = 0; i < 5; i++) {
			NDUnit u = new NDUnit();
			units.Add(u);
		}
		return units.ToArray();
	}
}
