/*
 * Keeps the client-side inventory for a costume game. It holds master data for costumes, faces,
 * passive skills, brands and material names, plus the player's owned costumes, materials, units
 * and collection. RefreshData loads master data from a "data" block, and SetValue merges
 * player-state blocks from server responses. Most request methods post through NDHttpPost and, on
 * status 1, feed the reply back into SetValue before calling the caller's handler. Owned costumes
 * are built from master templates, so master data has to be loaded before inventory blocks arrive.
 * Query helpers read the shared dictionaries for sorting, level and experience math, and for
 * dressing an NDDoll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Lazily created singleton reached through Instance; every state field is instance data shared by
/// all callers.
/// </summary>
public class NDInventoryManager : IDataManager
{

	//	define
	public enum BRAND
	{
		NONE = 0, GORGEOUS = 1, PREMIUM = 2, STREET = 3, CASUAL = 4, MODE = 5,
	}

	/// <summary>
	/// HEAD through GLOVE are 0 to 4, which ChangeCostume relies on when it casts its loop index;
	/// NONE and ALL are negative, so that loop never produces them.
	/// </summary>
	public enum PART
	{
		NONE = -2, ALL = -1, HEAD = 0, TOP, BOTTOM, SHOES, GLOVE,
	}

	/// <summary>
	/// Passed through to NDCostume.Sorting to choose the sort key in SetSorting and
	/// GetSortingValue.
	/// </summary>
	public enum SORTING
	{
		PER = 0, HP, DUR, GRADE, LUCK, COST, LEVEL,
	}
	private static NDInventoryManager _instance;
	public static NDInventoryManager Instance
	{
		get
		{
			// Created on first access; no other code path assigns _instance.
			if (_instance == null) {
				_instance = new NDInventoryManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Brand key string to (brand enum, name, logo); filled only by RefreshData, and init leaves it
	/// untouched.
	/// </summary>
	private Dictionary<string, Tuple<BRAND, string, string>> _brand = new Dictionary<string, Tuple<BRAND, string, string>>(); 
	/// <summary>
	/// Master costume templates keyed by costume id; owned costumes are initialized from these.
	/// </summary>
	private Dictionary<string, NDCostume> _constCostume = new Dictionary<string, NDCostume>();
	/// <summary>
	/// Owned costumes keyed by their unique item uid, so several entries can share one costume id.
	/// </summary>
	private Dictionary<string, NDCostume> _myCostume = new Dictionary<string, NDCostume>();
	/// <summary>
	/// Collected costumes keyed by costume id; a value can be null if the id had no master template
	/// when it was added.
	/// </summary>
	private Dictionary<string, NDCostume> _colCostume = new Dictionary<string, NDCostume>();
	private Dictionary<string, NDFace> _constFace = new Dictionary<string, NDFace>();
	private Dictionary<string, NDPSkill> _constPSkill = new Dictionary<string, NDPSkill>();

	/// <summary>
	/// Material type to a table from grade, as a decimal string, to display name.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> _constMaterialName = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Material type to one NDMaterial per grade; owned counts are written into these by the
	/// userMaterial block.
	/// </summary>
	private Dictionary<string, List<NDMaterial>> _myMaterial = new Dictionary<string, List<NDMaterial>>();

	/// <summary>
	/// Units keyed by slot string; GetMyUnit() expects the keys 1st to 5th.
	/// </summary>
	private Dictionary<string, NDUnit> _myUnit = new Dictionary<string, NDUnit>();
	private JObject _addDeckData;
	/// <summary>
	/// Maps a max level, as a string key, to a cost; read by GetEvolveCost.
	/// </summary>
	private JObject _evolveCostData;
	/// <summary>
	/// Three values taken from the 1st, 2nd and 3rd keys of plusStatData, in that order.
	/// </summary>
	private int[] _plusStatdata = new int[3];

	/// <summary>
	/// Expectation table name to an object mapping level strings to cumulative experience
	/// thresholds, read by the level and experience helpers.
	/// </summary>
	private JObject _itemExpTable;


	public static readonly string VERSION_COSTUME = "pref_costume";
	public static readonly string VERSION_MATERIAL = "pref_material";
	public static readonly string VERSION_SKILL = "pref_skill";
	/// <summary>
	/// Key names looked up inside the "data" object by RefreshData.
	/// </summary>
	public static readonly string PREFIX_COSTUME = "getcostumeinfo";
	public static readonly string PREFIX_MATERIAL = "getmaterialinfo";
	public static readonly string PREFIX_SKILL = "getskillinfo";

	/// <summary>
	/// These properties hand out the live collections held in the fields, so edits by callers
	/// change manager state.
	/// </summary>
	public Dictionary<string, NDCostume> Costumes
	{
		get {
			return _myCostume;
		}
	}

	public Dictionary<string, NDCostume> ColCostume
	{
		get {
			return _colCostume;
		}
	}

	public Dictionary<string, NDUnit> MyUnit
	{
		get {
			return _myUnit;
		}
	}

	public Dictionary<string, List<NDMaterial>> Material
	{
		get {
			return _myMaterial;
		}
	}

	public JObject AddDeckData
	{
		get {
			return _addDeckData;
		}
	}

	public int[] PlusStatData 
	{
		get {
			return _plusStatdata;
		}
	}

	/// <summary>
	/// Loads master data in a fixed order: passive skills, then brands, material names, costumes,
	/// skill brands and faces. Each keyed record set is synced by initializing or retaining every
	/// incoming record, then releasing all stored ones. Any record whose count drops below zero is
	/// dropped and a restart is requested, and the method returns without processing later
	/// sections. An exception anywhere is logged with the input and leaves whatever was already
	/// applied in place.
	/// </summary>
	public void RefreshData(JObject json)
	{
		try {

			JToken master;
			if (json.TryGetValue("data", out master)) {
				JToken skills;
				if (master.Value<JObject>().TryGetValue(PREFIX_SKILL, out skills)) {
				
					JToken temp;
					if (skills.Value<JObject>().TryGetValue("list", out temp)) {

						//Init or Retain data for all records.
						int destroyCount = 0;
						// Existing objects are re-initialized in place, so references held
						// elsewhere see the new values.
						foreach (var record in temp.Value<JObject>()) {
                            NDPSkill item = null;
                            if (!_constPSkill.TryGetValue(record.Key, out item)) {
                                item = new NDPSkill();
                                _constPSkill[record.Key] = item;
                            }
                            JObject data = record.Value.Value<JObject>();
                            //add skilluid
                            data["skillUId"] = record.Key;
                            item.Init(data);
							item.Retain();
						}

						//Release & delete previous record that had been not in updated data
						foreach (var data in new List<KeyValuePair<string, NDPSkill>>(_constPSkill)) {
							data.Value.Release();
							// A count below zero after Release marks the record for removal;
							// iterating a copied list is what lets it be removed mid-loop without
							// breaking the enumeration.
							if (data.Value.RetainCount < 0) {
								destroyCount++;
								_constPSkill.Remove(data.Key);
							}
						}

						// Any removal here aborts the rest of RefreshData, so brand, costume and
						// face data are not refreshed in this call.
						if (destroyCount > 0) {
                            dLog.Warning("[NDPSkill] Destroy Object. Please restart spplication");
                            NDApplication.Instance.RequestRestartApplication("エラーが発生しました。\n初期画面に戻ります。");
							return;
						}
					}
				}
			}

			JToken info;
			if (json.TryGetValue("data", out info)) {
				// info is reused: after this lookup it holds the getcostumeinfo object, not the
				// data object.
				if (info.Value<JObject>().TryGetValue(PREFIX_COSTUME, out info)) {
					JToken costume;
					if (info.Value<JObject>().TryGetValue("brand", out costume)) {
						JObject brand = null;
						foreach (var record in costume.Value<JObject>()) {
							Tuple<BRAND, string, string> item = null;
							// Brands are only added, never overwritten or removed, so a changed
							// name or logo for a known key is ignored.
							if (!_brand.TryGetValue(record.Key, out item)) {
								item = new Tuple<BRAND, string, string>();
								brand = record.Value.Value<JObject>();
								// Enum.Parse accepts a BRAND member name or a numeric string; any
								// other key throws, and the outer catch then skips the remaining
								// sections.
								item.First = (BRAND)Enum.Parse(typeof(BRAND), record.Key);
								item.Second = brand["name"].Value<string>();
								item.Third = brand["logo"].Value<string>();
								_brand[record.Key] = item;
							}
						}
					}

					JToken materialName;
					if (info.Value<JObject>().TryGetValue("materialName", out materialName)) {
						foreach (var record in materialName.Value<JObject>()) {
							Dictionary<string, string> names = null;
							// Names are merged into any existing table per type: grades present in
							// the update are overwritten, and others are kept.
							if (!_constMaterialName.TryGetValue(record.Key, out names)) {
								names = new Dictionary<string, string>();
								_constMaterialName[record.Key] = names;
							}
							foreach (var d in record.Value.Value<JObject>()) {
								names[d.Key] = d.Value.Value<String>();
							}
						}
					}

					JToken costumeList;
					if (info.Value<JObject>().TryGetValue("list", out costumeList)) {
						//Init or Retain data for all records.
						int destroyCount = 0;
						foreach (var record in costumeList.Value<JObject>()) {
							NDCostume item = null;
							if (!_constCostume.TryGetValue(record.Key, out item)) {
								item = new NDCostume();
								_constCostume[record.Key] = item;
							}
							item.Init(record.Value.Value<JObject>());
							item.Retain();
						}

						//Release & delete previous record that had been not in updated data
						foreach (var data in new List<KeyValuePair<string, NDCostume>>(_constCostume)) {
							data.Value.Release();
							if (data.Value.RetainCount < 0) {
								destroyCount++;
								_constCostume.Remove(data.Key);
							}
						}

						// This abort comes after skills were already synced, so only the
						// skill-brand and face steps are skipped.
						if (destroyCount > 0) {
                            dLog.Warning("[NDCostume] Destroy Object. Please restart spplication");
                            NDApplication.Instance.RequestRestartApplication("エラーが発生しました。\n初期画面に戻ります。");
							return;
						}
					}

					//同時に生成してるのでここで置いておく
					NDInventoryManager.Instance.SetSkillBrand();

					JToken face;
					// 同時に取得するので入れちゃっておく
					if (info.Value<JObject>().TryGetValue("face", out face)) {
						//Init or Retain data for all records.
						int destroyCount = 0;
						foreach (var record in face.Value<JObject>()) {
							NDFace item = null;
							if (!_constFace.TryGetValue(record.Key, out item)) {
								item = new NDFace();
								_constFace[record.Key] = item;
							}
							JObject data2 = record.Value.Value<JObject>();
							// The face key is stored as type so each NDFace carries its own lookup
							// key, which GetConstFace and ChangeFace use.
							data2["type"] = record.Key;
							item.Init(data2);
							item.Retain();
						}


						foreach (var data in new List<KeyValuePair<string, NDFace>>(_constFace)) {
							data.Value.Release();
							if (data.Value.RetainCount < 0) {
								destroyCount++;
								_constFace.Remove(data.Key);
							}
						}

						if (destroyCount > 0) {
                            dLog.Warning("[NDCostume] NDFace Object. Please restart spplication");
                            NDApplication.Instance.RequestRestartApplication("エラーが発生しました。\n初期画面に戻ります。");
							return;
						}
					}
				}
			}
		} catch(Exception ex) {
			// Partial updates made before the exception stay in place.
			dLog.Analyze(json, ex);
		}
	}

	/// <summary>
	/// Merges any subset of known player-state blocks from a response. Each block is optional and
	/// handled in the order below, which matters: costume entries need master templates, and
	/// userMaterial needs the lists built by materialInfo. Returns true after all present blocks
	/// are applied. Returns false if any step throws, in which case earlier blocks remain applied.
	/// </summary>
	public bool SetValue(JObject json)
	{

		try {
			JToken itemExpTable;
			if (json.TryGetValue("itemExpTable", out itemExpTable)) {
				_itemExpTable = json["itemExpTable"].Value<JObject>();
			}

			JToken addDeck;
			if (json.TryGetValue("increaseInventory", out addDeck)) {
				_addDeckData = json["increaseInventory"].Value<JObject>();
			}

			JToken evolveCost;
			if (json.TryGetValue("evolveCost", out evolveCost)) {
				_evolveCostData = evolveCost.Value<JObject>();
			}

			JToken plusStatData;
			if (json.TryGetValue("plusStatData", out plusStatData)) {
				// All three keys must exist when plusStatData is present; a missing one throws and
				// ends SetValue with false.
				_plusStatdata[0] = plusStatData["1st"].Value<int>();
				_plusStatdata[1] = plusStatData["2nd"].Value<int>();
				_plusStatdata[2] = plusStatData["3rd"].Value<int>();
			}

			JToken materialInfo;
			if (json.TryGetValue("materialInfo", out materialInfo)) {
				// Rebuilds the whole per-grade list for each type in the block, replacing the old
				// list; types not in the block keep their old lists. For example {"x": {"1": 3,
				// "2": 5}} yields two materials for x: grade 1 with evolveCount 3, and grade 2
				// with evolveCount 5.
				foreach (var d in materialInfo.Value<JObject>()) {
					List<NDMaterial> list = new List<NDMaterial>();
					foreach (var e in d.Value.Value<JObject>()) {
						NDMaterial material = new NDMaterial();
						JObject mat = new JObject();
						mat["name"] = d.Key;
						mat["grade"] = (int.Parse(e.Key));
						mat["evolveCount"] = e.Value;
						material.Init(mat);
						list.Add(material);
					}
					_myMaterial[d.Key] = list;
				}
			}

			JToken userMaterial;
			if (json.TryGetValue("userMaterial", out userMaterial)) {
				foreach (var d in userMaterial.Value<JObject>()) {
					List<NDMaterial> list = null;
					// Counts only apply to types and grades already built by materialInfo; unknown
					// types or grades are skipped without a log.
					if (_myMaterial.TryGetValue(d.Key, out list)) {
						foreach (var e in d.Value.Value<JObject>()) {
							for (int i = 0; i < list.Count; i++) {
								NDMaterial mat = list[i];
								if (mat.Grade == int.Parse(e.Key)) {
									mat.SetValue(e.Value.Value<int>());
								}
							}
						}
					}
				}
			}

			JToken inventory;
			// With both keys present only inventory is read, because the second lookup runs only
			// when the first fails.
			if (json.TryGetValue("inventory", out inventory) || json.TryGetValue("inventoryAdded", out inventory)) {
				JToken costume;
				if (inventory.Value<JObject>().TryGetValue("costume", out costume)) {
					// A costume value that is not an object, such as a JSON array, is ignored.
					if (costume.Type == JTokenType.Object) {
						foreach (var record in costume.Value<JObject>()) {
							JObject jsonCostume = record.Value.Value<JObject>();
							NDCostume item;
							// A uid not yet owned gets a new NDCostume initialized from the master
							// template for its costumeid; if that id is unknown, an error is
							// logged and Init receives null.
							if (!_myCostume.TryGetValue(record.Key, out item)) {
								item = new NDCostume();
								NDCostume constCostume;
								if (!_constCostume.TryGetValue(jsonCostume["costumeid"].Value<string>(), out constCostume)) {
									dLog.Error("[NDCostume] const id is null.\n" +jsonCostume["costumeid"].Value<string>());
								}
								item.Init(constCostume);
								_myCostume[record.Key] =  item;
							}
							// The uid is written into the record before SetValue so the item
							// carries its own key.
							jsonCostume["uid"] = record.Key;
							item.SetValue(jsonCostume);
							item.NotifyRefresh();

							// Marks the item new when its uid appears in the shop manager's list
							// of new item uids.
							for (int i = 0; i < NDShopManager.Instance.NewItemUids.Count; i++) {
								string newItemUId = NDShopManager.Instance.NewItemUids [i];
								if (newItemUId.CompareTo (record.Key) == 0) {
									item.SetNew (true);
									break;
								}
							}
						}
					}
				}
			}

			// Updates touch only uids already owned; unknown uids are ignored rather than added.
			if (json.TryGetValue("inventoryUpdate", out inventory) || json.TryGetValue("inventoryUpdated", out inventory)) {
				JToken costume;
				if (inventory.Value<JObject>().TryGetValue("costume", out costume)) {
					if (costume.Type == JTokenType.Object) {
						foreach (var record in costume.Value<JObject>()) {
							NDCostume item;
							if (_myCostume.TryGetValue(record.Key, out item)) {
								JObject jsonCostume = record.Value.Value<JObject>();
								string targetId = record.Value["costumeid"].Value<string>();
								// When the costume id changed, the uid is rebound to a fresh
								// object built from the new template, so references to the old
								// object held elsewhere no longer match the dictionary.
								if (item.CostumeId.CompareTo(targetId) != 0) {
									item = new NDCostume();
									NDCostume constCostume;
									if (!_constCostume.TryGetValue(jsonCostume["costumeid"].Value<string>(), out constCostume)) {
										dLog.Error("[NDCostume] const id is null.\n" +jsonCostume["costumeid"].Value<string>());
									}
									item.Init(constCostume);
									_myCostume[record.Key] =  item;
								}
								jsonCostume["uid"] = record.Key;
								item.SetValue(jsonCostume);
								item.NotifyRefresh();
							}
						}
					}
				}
			}

			if (json.TryGetValue("inventoryRemoved", out inventory)) {
				// The costume value must be an array of uid strings; other token types are
				// skipped, and unknown uids are ignored.
				JArray costume = inventory ["costume"].Value<JArray> ();
				foreach (JToken token in costume) {
					if (token.Type == JTokenType.String) {
						if (_myCostume.ContainsKey(token.Value<string>())) {
							_myCostume.Remove (token.Value<string> ());
						}
					}
				}
			}

			if (json.TryGetValue("itemCollection", out inventory)) {
				// Adds each costume id once, paired with its master template; ids already
				// collected are left alone, and ids with no template are stored with a null value.
				foreach(var token in inventory.Value<JArray>()){
					NDCostume costume = null;
					if (!_colCostume.TryGetValue(token.Value<string>(), out costume)) {
						costume = GetConstCostum(token.Value<string>());
						_colCostume[token.Value<string>()] = costume;
					}
				}
			}

			if (json.TryGetValue("costumeList", out inventory)) {
				foreach (var record in inventory.Value<JObject>()) {
					NDUnit unit;
					// Units are created on first sight and updated in place afterward; the
					// dictionary key is injected as unitid.
					if (!_myUnit.TryGetValue(record.Key, out unit)) {
						unit = new NDUnit();
						_myUnit[record.Key] = unit;
					}
					JObject costumeList = record.Value.Value<JObject>();
					costumeList["unitid"] = record.Key;
					unit.SetValue(costumeList);
				}
			}

			// Names and faces only apply to units that already exist, so costumeList must arrive
			// in the same or an earlier response; otherwise a warning is logged.
			if (json.TryGetValue("costumeDeckName", out inventory) || json.TryGetValue("deckName", out inventory)) {
				foreach (var record in inventory.Value<JObject>()) {
					NDUnit unit;
					if (_myUnit.TryGetValue(record.Key, out unit)) {
						unit.UnitName = record.Value.ToObject<string>();
					}
					else {
						dLog.Warning("[costumeDeckName] is not sync");
					}
				}
			}

			if (json.TryGetValue("face", out inventory)) {
				foreach (var record in inventory.Value<JObject>()) {
					NDUnit unit;
					if (_myUnit.TryGetValue(record.Key, out unit)) {
						// A face type with no master face sets Face to null.
						unit.Face = GetConstFace(record.Value.Value<string>());
					}
					else {
						dLog.Warning("[face] is not sync");
					}
				}
			}


			return true;

		} catch (Exception ex) {
			dLog.Analyze (json, ex);
		}
		return false;
	}

	/// <summary>
	/// Lets every passive skill recompute its brand value; RefreshData calls it after costume
	/// master data is synced.
	/// </summary>
	public void SetSkillBrand() {
		foreach (var key in _constPSkill) {
			key.Value.SetBrandValue();
		}
	}	

	/// <summary>
	/// Clears master and player dictionaries, but leaves _brand, the raw JSON tables and the plus
	/// stat values as they were.
	/// </summary>
	public void init()
	{
		_constCostume.Clear();
		_constFace.Clear();
		_constMaterialName.Clear();
		_constPSkill.Clear();
		_colCostume.Clear();
		_myCostume.Clear();
		_myMaterial.Clear();
		_myUnit.Clear();
	}

	//	get
	public Tuple<BRAND, string, string> GetBrand(string key)
	{
		// Unknown keys get a fresh NONE tuple with the text "empty"; it is not stored, so each
		// miss returns a new object.
		Tuple<BRAND, string, string> item = null;
		if (!_brand.TryGetValue(key, out item)) {
			item = new Tuple<BRAND, string, string>();
			item.First = BRAND.NONE;
			item.Second = "empty";
			item.Third = "empty";
		}
		return item;
	}

	/// <summary>
	/// Returns null for a null or unknown id instead of throwing.
	/// </summary>
	public NDCostume GetConstCostum(string costumeId)
	{
		if (costumeId == null || !_constCostume.ContainsKey(costumeId)) {
			return null;
		}

		return _constCostume[costumeId];
	}

	public NDCostume GetMyCostume(string uId)
	{
		
		if (uId == null || !_myCostume.ContainsKey(uId)) {
			return null;
		}

		return _myCostume[uId];

	}

	/// <summary>
	/// Returns the first owned costume sharing cos's costume id, in dictionary enumeration order,
	/// or null; cos must not be null.
	/// </summary>
	public NDCostume GetMyCostume(NDCostume cos)
	{
		NDCostume ret = null;

		foreach(var key in _myCostume) {
			if (key.Value.CostumeId == cos.CostumeId) {
				ret = key.Value;
				break;
			}
		}

		return ret;
	}


	public NDFace GetConstFace(string type)
	{
		if (type == null || !_constFace.ContainsKey(type)) {
			return null;
		}

		return _constFace[type];
	}

	/// <summary>
	/// Returns a new list of all master faces sorted ascending by their Sorting value.
	/// </summary>
	public List<NDFace> GetListFace()
	{
		List<NDFace> list = new List<NDFace>();
		foreach (var key in _constFace) {
			list.Add(key.Value);
		}
		list.Sort(delegate(NDFace target1, NDFace target2) {
			return target1.Sorting.CompareTo(target2.Sorting);
		});
		return list;
	}

    public NDPSkill GetConstPSkill(string uId)
    {
        if (uId == null || !_constPSkill.ContainsKey(uId))
        {
            return null;
        }

        return _constPSkill[uId];
    }

	/// <summary>
	/// Maps exact upper-case part names to PART; anything else, including lower case, yields NONE.
	/// part must not be null.
	/// </summary>
	public PART GetPart(string part)
	{
		PART pt = PART.NONE;
		if (part.CompareTo("BOTTOM") == 0) {
			pt = PART.BOTTOM;
		}
		else if (part.CompareTo("GLOVE") == 0) {
			pt = PART.GLOVE;
		}
		else if (part.CompareTo("HEAD") == 0) {
			pt = PART.HEAD;
		}
		else if (part.CompareTo("SHOES") == 0) {
			pt = PART.SHOES;
		}
		else if (part.CompareTo("TOP") == 0) {
			pt = PART.TOP;
		}
        else if (part.CompareTo("ALL") == 0)
        {
            pt = PART.ALL;
        }

		return pt;
	}

	/// <summary>
	/// Grade is looked up as its decimal string, matching the keys stored from materialName;
	/// returns null when the type or grade is missing.
	/// </summary>
	public string GetMaterialName(string type, int grade)
	{
		string name = null;
		//type code
		Dictionary<string, string> nameTable = null;
		if (_constMaterialName.TryGetValue(type, out nameTable)) {
			nameTable.TryGetValue(grade.ToString(), out name);
		}
		return name;
	}

	/// <summary>
	/// Builds a material from an id and returns it only when IsCreate reports success, otherwise
	/// null.
	/// </summary>
	public NDMaterial GetMaterialById(string id){


		NDMaterial mat = new NDMaterial ();
		mat.Init (id);
		if (mat.IsCreate) {
			return mat;
		}
		return null;
	}

	/// <summary>
	/// Returns the owned material of the given type whose Grade matches, or null.
	/// </summary>
	public NDMaterial GetMaterial(string type, int grade)
	{
		NDMaterial material = null;
		List<NDMaterial> list = null;

		if (_myMaterial.TryGetValue(type, out list)) {
			for (int i = 0; i < list.Count;i++){
				NDMaterial mat = list[i];
				if (mat.Grade == grade) {
					material = mat;
					break;
				}
			}
		}

		return material;
	}

	public NDUnit GetMyUnit(string key)
	{
		NDUnit unit = null;
		// key must not be null; a missing key leaves unit null.
		_myUnit.TryGetValue(key, out unit);

		return unit;
	}

	/// <summary>
	/// Fills slots 0 to 4 from keys 1st to 5th; missing slots stay null, and other keys are
	/// ignored.
	/// </summary>
	public NDUnit[] GetMyUnit()
	{
		NDUnit[] unit = new NDUnit[5];
		foreach (var u in _myUnit) {
			if (u.Key.CompareTo("1st") == 0) {
				unit[0] = u.Value;
			}
			if (u.Key.CompareTo("2nd") == 0) {
				unit[1] = u.Value;
			}
			if (u.Key.CompareTo("3rd") == 0) {
				unit[2] = u.Value;
			}
			if (u.Key.CompareTo("4th") == 0) {
				unit[3] = u.Value;
			}
			if (u.Key.CompareTo("5th") == 0) {
				unit[4] = u.Value;
			}
		}
		return unit;

	}

	/// <summary>
	/// Finds the cost whose integer key equals the item's MaxLevel, or returns -1 when none
	/// matches. Requires evolveCost to have been loaded by SetValue, and every key must parse as an
	/// int.
	/// </summary>
	public int GetEvolveCost(NDCostume item)
	{
		int needGems = -1;
		foreach (var data in _evolveCostData) {
			if (int.Parse(data.Key) == item.MaxLevel) {
				needGems = data.Value.Value<int>();
				break;
			}
		}
		return needGems;
	}

	/// <summary>
	/// Returns the cumulative experience thresholds bounding a level: First is the threshold of
	/// level itself, Second that of level + 1. For a table {"1": 100, "2": 250} and level 1 below
	/// MaxLevel, the result is (100, 250). Level 0 gives First 0, level equal to MaxLevel gives
	/// Second -1, and a non-costume item leaves the pair unset.
	/// </summary>
	public Pair<int, int> GetLevelByExtremeValue(NDItem item, int level)
	{
		Pair<int, int> ret = new Pair<int, int>();
		NDCostume costume = item as NDCostume;
		if (costume != null) {

			if (level == costume.MaxLevel) {
				ret.Second = -1;
			}
			else {
				ret.Second = _itemExpTable[costume.ExpTable][(level + 1).ToString()].ToObject<int>();
			}


			if (level == 0) {
				ret.First = 0;
			}
			else {
				ret.First = _itemExpTable[costume.ExpTable][level.ToString()].ToObject<int>();

			}
		}

		return ret;
	}

	/// <summary>
	/// Predicts the level after adding exp: the highest table level whose threshold is at most
	/// CurEXP + exp, never below the current Level and capped at MaxLevel. With thresholds {"1":
	/// 100, "2": 250}, Level 0, CurEXP 50 and exp 120, reachExp is 170 and the result is 1.
	/// </summary>
	public int GetLevel(NDCostume item, int exp)
	{
		dLog.Debug("exp : " + exp);
		int level = 0;
		int reachExp = 0;
		reachExp = exp + item.CurEXP;
		level = item.Level;
		foreach (var json in _itemExpTable[item.ExpTable].Value<JObject>()) {
			if (reachExp >= json.Value.Value<int>()) {
				// Keys must parse as ushort, so a negative or very large key throws.
				int nextLevel = ushort.Parse(json.Key);
				if (level < nextLevel) {
					level = nextLevel;
				}
			}
		}

		if (level >= item.MaxLevel) {
			level = item.MaxLevel;
		}

		return level;

	}

	/// <summary>
	/// Builds one entry per level the gain passes through, as (level, exp still needed, fill
	/// fraction). Fully reached levels above the current Level and within MaxLevel get (level, 0,
	/// 1). The first unreached threshold gets a partial entry and stops the scan. Entries are read
	/// in the table's stored order, so the result depends on that order being ascending.
	/// </summary>
	public List<Tuple<int, int, float>> GetExpByStat(NDItem item, int exp)
	{
		List<Tuple<int, int, float>> list = new List<Tuple<int, int, float>>();

		NDCostume costume = item as NDCostume;
		if (costume != null) {
			int level = costume.Level;
			int reachExp = exp + costume.CurEXP;

			int oldLevel = 0;
			int oldExp = 0;
			foreach (var json in _itemExpTable[costume.ExpTable].Value<JObject>()) {
				
				Tuple<int, int, float> lv = new Tuple<int, int, float>();
				int neccesary = json.Value.Value<int>();
				int nextLevel = ushort.Parse(json.Key);
				// lastNeccesary is the previous entry's threshold, 0 for the first, so each band
				// is the gap between two consecutive thresholds.
				int lastNeccesary = oldExp;
				if (reachExp >= neccesary) {
					if (costume.Level < nextLevel && nextLevel <= costume.MaxLevel) {
						lv.First = nextLevel;
						lv.Second = 0;
						lv.Third = 1;
						list.Add(lv);
						// This is only true when reachExp equals the threshold exactly; the entry
						// is then rewritten to (level, 0, 0) and the scan stops.
						if (reachExp - neccesary <= 0) {
							lv.Second = neccesary - reachExp;
							lv.Third = (float)lv.Second / (float)(neccesary - lastNeccesary);
							break;
						}
					}
				}
				else {
					// Example with thresholds 1:100, 2:250, 3:450, Level 1, CurEXP 120 and exp
					// 300: reachExp is 420. Level 2 is reached, giving (2, 0, 1). Level 3 is not,
					// giving (2, 30, 170 / 200 = 0.85).
					if (nextLevel <= costume.MaxLevel) {

						lv.First = nextLevel;
						lv.Second = (neccesary - lastNeccesary);
						if (reachExp - neccesary <= 0) {
							lv.First = nextLevel - 1;
							// The partial entry names the level just below the unreached
							// threshold, never less than 1.
							if (lv.First <= 1) {
								lv.First = 1;
							}
							lv.Second = neccesary - reachExp;
							lv.Third = (float)(reachExp - lastNeccesary) /(float)(neccesary - lastNeccesary);
							list.Add(lv);
						}
					}
					// The scan stops at the first unreached threshold, even one above MaxLevel,
					// whether or not an entry was added.
					break;

				}
				oldLevel = nextLevel;
				oldExp = neccesary;
			}

			return list;
		}

		return list;
	}

	/// <summary>
	/// True when any unit reports holding the item.
	/// </summary>
	public bool HaveUnit(NDItem item)
	{
		bool have = false;
		foreach (var pair in _myUnit) {
			NDUnit et = pair.Value;
			if (et.IsHave(item)) {
				have = true;
				break;
			}
		}
		return have;
	}

	/// <summary>
	/// True when the id is a key in the collection, even if its stored costume is null.
	/// </summary>
	public bool ColectCostume(string costumeId)
	{
		if (costumeId == null || !_colCostume.ContainsKey(costumeId)) {
			return false;
		}

		return true;
	}


	/// <summary>
	/// Dresses the doll to match the unit in three passes. First it gathers the unit's costumes for
	/// parts HEAD to GLOVE, dropping repeats by Name because one costume can cover several parts,
	/// and strips any empty part. Then it strips every part each gathered costume covers, and
	/// finally puts each costume on. Stripping first keeps a multi-part costume from being layered
	/// over old clothes. Lastly the face and the Gender animator flag, the inverse of IsFemale, are
	/// applied.
	/// </summary>
	public void ChangeCostume(NDDoll doll, NDUnit unit)
	{
		if (unit == null) {
			return;
		}

		List<NDCostume> listCostume = new List<NDCostume>();

		// i runs 0 to 4, which cast to HEAD, TOP, BOTTOM, SHOES and GLOVE.
		for (int i = 0; i < 5; i++) {
			PART part = (PART)i;
			NDCostume cost = unit.GetPart(part, true);
			if (cost != null) {
				bool sameCostume = false;
				for (int j = 0; j < listCostume.Count; j++) {
					if (listCostume [j].Name == cost.Name) {
						sameCostume = true;
						break;
					}
				}
				if (!sameCostume) {
					listCostume.Add (cost);
				}
			} else {
				Type type = null;
				switch (part) {
				case PART.HEAD:
					type = typeof(NDDollHead);
					break;
				case PART.BOTTOM:
					type = typeof(NDDollLegs);
					break;
				case PART.GLOVE:
					type = typeof(NDDollHands);
					break;
				case PART.TOP:
					type = typeof(NDDollBody);
					break;
				case PART.SHOES:
					type = typeof(NDDollFeet);
					break;
				}
				// A part with no costume is stripped so clothing from before does not remain on
				// it.
				doll.StripCloth (type);
			}
		}

		for (int j = 0; j < listCostume.Count; j++) {
			for (int k = 0; k < listCostume [j].Part.Count; k++) {

				PART part = listCostume [j].Part [k];
				Type type = null;

				switch (part) {
				case PART.HEAD:
					type = typeof(NDDollHead);
					break;
				case PART.BOTTOM:
					type = typeof(NDDollLegs);
					break;
				case PART.GLOVE:
					type = typeof(NDDollHands);
					break;
				case PART.TOP:
					type = typeof(NDDollBody);
					break;
				case PART.SHOES:
					type = typeof(NDDollFeet);
					break;
				}
				doll.StripCloth (type);
			}
		}

		for (int j = 0; j < listCostume.Count; j++) {
			doll.ChangeCloth (listCostume [j]);
		}



		NDFace face = unit.Face;
		if (face != null) {
			doll.Emotion (face.FaceModel);
		}
		doll.SetAnimatorValue ("Gender", !unit.IsFemale);
	}

	/// <summary>
	/// Clears and refills addItems from owned costumes, or from otherTargetDict when given. With
	/// PART.ALL, costumes are grouped by their first part and output as head, top, bottom, shoes,
	/// gloves, each sorted; costumes whose first part is another value are left out. Otherwise the
	/// order is: costumes covering the part and equipped by the unit, unsorted; then other costumes
	/// covering the part; then those that do not. The last two groups are sorted.
	/// </summary>
	public void SetSorting(List<NDCostume> addItems, PART part, NDUnit unit, SORTING type, bool isUp,
		Dictionary<string, NDCostume> otherTargetDict = null)
	{
		addItems.Clear();

		List<NDCostume> addEquip = new List<NDCostume>();
		List<NDCostume> other = new List<NDCostume>();
        List<NDCostume> noParted = new List<NDCostume>();
        List<NDCostume> head = new List<NDCostume>();
        List<NDCostume> top = new List<NDCostume>();
        List<NDCostume> bottom = new List<NDCostume>();
        List<NDCostume> shoes = new List<NDCostume>();
        List<NDCostume> gloves = new List<NDCostume>();

		// Starts on the owned costumes; the enumerator is replaced before use when another
		// dictionary is supplied.
		Dictionary<string, NDCostume>.Enumerator targetDict = Instance.Costumes.GetEnumerator();
		if (otherTargetDict != null) {
			targetDict = otherTargetDict.GetEnumerator();
		}


		while(targetDict.MoveNext())
		{
            if (part == PART.ALL)
            {
                switch (targetDict.Current.Value.Part[0])
                {
                    case NDInventoryManager.PART.HEAD:
                        head.Add(targetDict.Current.Value);
                        break;

                    case NDInventoryManager.PART.TOP:
                        top.Add(targetDict.Current.Value);
                        break;

                    case NDInventoryManager.PART.BOTTOM:
                        bottom.Add(targetDict.Current.Value);
                        break;

                    case NDInventoryManager.PART.SHOES:
                        shoes.Add(targetDict.Current.Value);
                        break;

                    case NDInventoryManager.PART.GLOVE:
                        gloves.Add(targetDict.Current.Value);
                        break;
                }
                // ALL skips the equip and part checks entirely, so addEquip, other and noParted
                // stay empty.
                continue;
            }

            if(targetDict.Current.Value.HavePart(part))
			{
				if (unit != null) {
					if(targetDict.Current.Value.HaveUnit(unit))
					{
						addEquip.Add(targetDict.Current.Value);
						continue;
					}
				}
				other.Add(targetDict.Current.Value);
			}
			else
			{
                noParted.Add(targetDict.Current.Value);
			}
		}

        other.Sort(delegate(NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });
        noParted.Sort(delegate (NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });
        head.Sort(delegate (NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });
        top.Sort(delegate (NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });
        bottom.Sort(delegate (NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });
        shoes.Sort(delegate (NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });
        gloves.Sort(delegate (NDCostume target1, NDCostume target2)
        {
            return GetSortingValue(type, isUp, target1, target2);
        });

        addItems.AddRange (addEquip);
		addItems.AddRange (other);
        addItems.AddRange(noParted);
        addItems.AddRange(head);
        addItems.AddRange(top);
        addItems.AddRange(bottom);
        addItems.AddRange(shoes);
        addItems.AddRange(gloves);        
    }

	/// <summary>
	/// Compares by the chosen sort value, descending when isUp is true and ascending otherwise;
	/// ties fall back to costume id in descending order. For example, with isUp true, values 5 and
	/// 3 place the 5 first, and two equal values with ids "a" and "b" place "b" first.
	/// </summary>
	public int GetSortingValue(SORTING type, bool isUp, NDCostume target1, NDCostume target2)
	{
		int ret = 0;
		if (isUp) {
			ret = target2.Sorting(type).CompareTo(target1.Sorting(type));
		}
		else {
			ret = target1.Sorting(type).CompareTo (target2.Sorting(type));
		}

		if (ret == 0) {
			ret = target2.CostumeId.CompareTo (target1.CostumeId);
		}

		return ret;
	}


	/// <summary>
	/// Passes the response straight to the handler without calling SetValue, so the caller must
	/// apply it.
	/// </summary>
	public void GetInventory(dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("getinventory", null, (status, json) => {
			handler(status, json);
		});
	}
    
	/// <summary>
	/// Sends one equip request per unit flagged IsRefresh, one at a time, waiting a frame at a time
	/// until each callback clears isConnect; the coroutine only moves on once the callback runs.
	/// Units are cloned first, so the flags are cleared on the copies and the caller's array is
	/// untouched. Afterward it posts maincostume, without waiting, when the selected unit differs
	/// from the main user's main unit.
	/// </summary>
	IEnumerator ConnectSetUnit(NDUnit[] units, int selectIndex) {

		bool isConnect = false;
		int refreshCount = 0;

		NDUnit[] copyUnit = new NDUnit[units.Length];
		for (int i = 0; i < units.Length; i++) {
			NDUnit copy = (NDUnit)units [i].Clone();
			copyUnit [i] = copy;
			if (copyUnit [i].IsRefresh) {
				refreshCount++;
			}
		}

		// NDHttpPost._isConnectRemove is false while more than one equip request is pending, and
		// is set back to true after the loop.
		if (refreshCount > 1) {
			NDHttpPost._isConnectRemove = false;

		}
		else {
			NDHttpPost._isConnectRemove = true;
		}

		for (int i = 0; i < copyUnit.Length; i++) {
			if (copyUnit [i].IsRefresh) {
				copyUnit [i].IsRefresh = false;
				isConnect = true;

				dLog.Debug ("connect set unit num : " + i);

				JObject param = new JObject ();
				param ["equipmentlist"] = copyUnit [i].GetJson ();
				NDHttpPost.Post ("equip", param, (status, json) => {
					if (status == 1) {
						dLog.Debug ("equip succes!!");
					}
					isConnect = false;
				});


				while (isConnect) {
					yield return null;
				}

			}
		}

		NDHttpPost._isConnectRemove = true;

		// Compares the caller's original array, not the copies; selectIndex must be within units.
		if (units[selectIndex].UnitId.CompareTo(NDAccountManager.Instance.MainUser.MainUnit.UnitId) != 0) {
			JObject param = new JObject ();
			param ["maincostume"] = units [selectIndex].UnitId;
			NDHttpPost.Post ("maincostume", param, (status, json) => {
				if (status == 1) {
					dLog.Debug ("maincostume succes!!");
				}
			});
		}

	}

	/// <summary>
	/// Runs ConnectSetUnit on a CoroutineBehaviour attached to a GameObject named SetUnit
	/// Coroutine, because this manager is not a MonoBehaviour. The object is created on the first
	/// call and found by name afterward. Each call starts a new coroutine, so overlapping calls run
	/// side by side.
	/// </summary>
	public void SetUnit(NDUnit[] units, int selectIndex)
	{

		GameObject go = GameObject.Find("SetUnit Coroutine");

		if (go == null) {
			go = new GameObject ();
			go.name = "SetUnit Coroutine";
			CoroutineBehaviour behaviour = go.AddComponent<CoroutineBehaviour>();
			behaviour.StartCoroutine (ConnectSetUnit (units, selectIndex));
		}
		else {
			MonoBehaviour behaviour = go.GetComponent<CoroutineBehaviour>();
			behaviour.StartCoroutine (ConnectSetUnit (units, selectIndex));
		}

	}

	/// <summary>
	/// On status 1 the response is merged through SetValue before the handler runs; the handler is
	/// called whatever the status.
	/// </summary>
	public void ChangeUnitName(NDUnit unit, string changeName, dHttpPost.ResponseHandler handler)
	{
		JObject param = new JObject();
		param["costume"] = unit.UnitId;
		param["costumename"] = changeName;
		NDHttpPost.Post("changecostumename", param, (status, json) => {
			if (status == 1) {
				SetValue(json);
			}
			handler(status, json);
		});
	}

	public void LikeItem(NDItem item, dHttpPost.ResponseHandler handler)
	{
		JObject param = new JObject();
		param["itemuid"] = item.UId;
		// Sends the flipped Like state; local state changes only through the merged response.
		param["like"] = !item.Like;
		NDHttpPost.Post("like", param, (status, json) => {
			if (status == 1) {
				SetValue(json);
			}
			handler(status, json);
		});
	}

    /// <summary>
    /// The morph calls leave local state unchanged, so the handler must apply the response.
    /// </summary>
    public void MorphItem(NDCostume targetCostume, NDCostume morphCostume, dHttpPost.ResponseHandler handler)
    {
        JObject param = new JObject();
        param["targetcostumeuid"] = targetCostume.UId;
        param["sorucecostumeuid"] = morphCostume.UId;
        NDHttpPost.Post("morph", param, (status, json) =>
        {
            handler(status, json);
        });
    }

    public void CancelMorphItem(NDCostume morphCostume, dHttpPost.ResponseHandler handler)
    {
        JObject param = new JObject();
        param["costumeuid"] = morphCostume.UId;
        NDHttpPost.Post("dismorph", param, (status, json) =>
        {
            handler(status, json);
        });
    }


    public void EvolveItem(NDCostume evolveItem, dHttpPost.ResponseHandler handler)
	{
		JObject param = new JObject();
		param["itemuid"] = evolveItem.UId;
		NDHttpPost.Post("evolve", param, (status, json) => {
			if (status == 1) {

				// Maps the costume's first part to an event parameter before reporting the evolve
				// event; an unmatched part stays PART_NONE, and Part must hold at least one entry.
				NDTapjoy.Parameter partType = NDTapjoy.Parameter.PART_NONE;
				if (evolveItem.Part [0] == PART.NONE) {
					partType = NDTapjoy.Parameter.PART_NONE;
				} else if (evolveItem.Part [0] == PART.ALL) {
					partType = NDTapjoy.Parameter.ALL;
				} else if (evolveItem.Part [0] == PART.HEAD) {
					partType = NDTapjoy.Parameter.HEAD;
				} else if (evolveItem.Part [0] == PART.TOP) {
					partType = NDTapjoy.Parameter.TOP;
				} else if (evolveItem.Part [0] == PART.BOTTOM) {
					partType = NDTapjoy.Parameter.BOTTOM;
				} else if (evolveItem.Part [0] == PART.GLOVE) {
					partType = NDTapjoy.Parameter.GLOVE;
				} else if (evolveItem.Part [0] == PART.SHOES) {
					partType = NDTapjoy.Parameter.SHOES;
				}
				NDTapjoyManager.Instance.SendEvent(NDTapjoy.GetCategory(NDTapjoy.Category.Items),
					NDTapjoy.GetEventName(NDTapjoy.EventName.Items),
					NDTapjoy.GetValue(NDTapjoy.Value.Evolve),
					NDTapjoy.GetParameter(partType),
					evolveItem.CostumeId
					, 1);
				SetValue(json);

			}
			handler(status, json);
		});
	}

	/// <summary>
	/// Posts the uids of the source costumes along with the target. On success it reports an event,
	/// merges the response and parses expUpResult.passive into a map from key to (prev, after). The
	/// handler always receives the map, empty on failure or when no passive data is returned.
	/// </summary>
	public void EnchantItem(NDCostume enchantItem, List<NDCostume> soruceItems, 
		dHttpPost.ResponseHandler<Dictionary<string, Pair<int, int>>> handler)
	{
		JArray array = new JArray();
		for (int i = 0; i < soruceItems.Count; i++) {
			array.Add (soruceItems [i].UId);
		}
		JObject param = new JObject();
		param["itemuid"] = enchantItem.UId;
		param["sorucelist"] = array;
		NDHttpPost.Post("expup", param, (status, json) => {

			Dictionary<string, Pair<int, int>> dic = new Dictionary<string, Pair<int, int>>();

			if(status == 1)
			{
				NDTapjoy.Parameter partType = NDTapjoy.Parameter.PART_NONE;
				if (enchantItem.Part [0] == PART.NONE) {
					partType = NDTapjoy.Parameter.PART_NONE;
				} else if (enchantItem.Part [0] == PART.ALL) {
					partType = NDTapjoy.Parameter.ALL;
				} else if (enchantItem.Part [0] == PART.HEAD) {
					partType = NDTapjoy.Parameter.HEAD;
				} else if (enchantItem.Part [0] == PART.TOP) {
					partType = NDTapjoy.Parameter.TOP;
				} else if (enchantItem.Part [0] == PART.BOTTOM) {
					partType = NDTapjoy.Parameter.BOTTOM;
				} else if (enchantItem.Part [0] == PART.GLOVE) {
					partType = NDTapjoy.Parameter.GLOVE;
				} else if (enchantItem.Part [0] == PART.SHOES) {
					partType = NDTapjoy.Parameter.SHOES;
				}
				NDTapjoyManager.Instance.SendEvent(NDTapjoy.GetCategory(NDTapjoy.Category.Items),
					NDTapjoy.GetEventName(NDTapjoy.EventName.Items),
					NDTapjoy.GetValue(NDTapjoy.Value.Enchant),
					NDTapjoy.GetParameter(partType),
					enchantItem.CostumeId,
					1);
				SetValue(json);

				JToken expResult;
				if (json.TryGetValue("expUpResult", out expResult)) {
					// expResult is reused to hold the passive object; a non-object value is
					// ignored.
					if (expResult.Value<JObject>().TryGetValue("passive", out expResult)) {
						if (expResult.Type == JTokenType.Object) {
							foreach(var record in expResult.Value<JObject>()) {
								Pair<int, int> skp = new Pair<int, int>();
								skp.First = record.Value["prev"].Value<int>();
								skp.Second = record.Value["after"].Value<int>();
								dic[record.Key] = skp;
							}
						}
					}
				}
			}
			handler(status, json, dic);
		});


	}

	/// <summary>
	/// Posts all uids in one list; local removal happens only if the response carries a block
	/// SetValue handles, such as inventoryRemoved.
	/// </summary>
	public void SellItem(List<NDCostume> items, dHttpPost.ResponseHandler handler)
	{
		//配列
		JArray arr = new JArray();
		for (int i = 0; i < items.Count; i++) {
			arr.Add(items[i].UId);
		}

		JObject param = new JObject();
		param["itemuidlist"] = arr;
		NDHttpPost.Post("sell", param, (status, json) => {
			if (status == 1) {
				SetValue(json);
			}
			handler(status, json);

		});
	}

	/**
	 * デッキ追加
	 */ 
	public void PurchaseDeck(dHttpPost.ResponseHandler handler)
	{
		// The response is not merged here; the handler gets it raw.
		NDHttpPost.Post("increaseinventory", null, (status, json) => {
			handler(status, json);
		});
	}

	/**
	 * 表情を変更する
	 */ 
	public void ChangeFace(NDUnit unit, dHttpPost.ResponseHandler handler)
	{
		// unit.Face must be set before the call; on success only the face block is applied, not
		// the full SetValue pass.
		JObject param = new JObject();
		param["costume"] = unit.UnitId;
		param["facetype"] = unit.Face.Type;
		NDHttpPost.Post("changeface", param, (status, json) => {
			if (status == 1) {
				JToken face;
				if (json.TryGetValue("face", out face)) {
					foreach (var record in face.Value<JObject>()) {
						NDUnit targetUnit;
						if (_myUnit.TryGetValue(record.Key, out targetUnit)) {
							targetUnit.Face = GetConstFace(record.Value.Value<string>());
						}
						else {
							dLog.Warning("[face] is not sync");
						}
					}
				}
			}
			handler(status, json);
		});
	}

    /**
     *マテリアルのアップグレード
     */ 
    public void UpgradeMaterial(NDMaterial mat, dHttpPost.ResponseHandler handler)
    {
        // Sends the material type as a string along with its grade; success merges the response
        // through SetValue.
        JObject param = new JObject();
        param["brand"] = mat.Type.ToString();
        param["class"] = mat.Grade;
        NDHttpPost.Post("upgradematerial", param, (status, json) => {
            if (status == 1)
            {
                SetValue(json);
            }
            handler(status, json);
        });
    }

	/// <summary>
	/// Empty component that gives SetUnit a MonoBehaviour to run coroutines on.
	/// </summary>
	private class CoroutineBehaviour : MonoBehaviour
	{
	}
		
}
