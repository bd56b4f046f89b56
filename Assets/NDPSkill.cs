/*
 * Holds a passive skill: static data comes from Init, and the per-user level comes from SetValue.
 * When the base-class _constData reference is non-null, each static getter reads that object's
 * fields instead of its own, so several instances can share one template. Level and Boost always
 * use this instance's own level. Brand is filled only by a separate SetBrandValue call.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class NDPSkill : NDData {
    
    protected Newtonsoft.Json.Linq.JObject _initJson;
    protected Newtonsoft.Json.Linq.JObject _setJson;
    
	private string _skillUid;
	private string _name;
	private string _desc;
	private int _level;
	private int _maxLevel;
	private bool _equip;
    private bool _increaseStat;
	private string _strBrand;
	private Tuple<NDInventoryManager.BRAND,string,string> _brand;
	private int _targetStat;	//1st 0,2nd 1,3rd 2
	private NDInventoryManager.PART _part;
    private Newtonsoft.Json.Linq.JObject _statTable;
	
    public NDPSkill() {
		
	}
	
    public override void Init (Newtonsoft.Json.Linq.JObject json)
    {
		try{
            _initJson = json;
			_skillUid = json["skillUId"].Value<string>();
			_name = json["name"].Value<string>();
			_desc = json["desc"].Value<string>();
			_maxLevel = json["maxLevel"].Value<int>();
			_equip = json["equip"].Value<bool>();
            _increaseStat = json["increaseStat"].Value<bool>();
			_strBrand = json["brand"].Value<string>();
			string strStat = json["stat"].Value<string>();
			// Only "1st" and "2nd" are matched explicitly; any other string, not just "3rd", gives
			// 2.
			if(strStat.CompareTo("1st") == 0)
			{
				_targetStat = 0;
			}
			else if(strStat.CompareTo("2nd") == 0)
			{
				_targetStat = 1;
			}
			else
			{
				_targetStat = 2;
			}
            _part = NDInventoryManager.Instance.GetPart(json["part"].Value<string>());
			// Maps level numbers, as string keys, to boost values; Boost reads this table.
			_statTable = json["statTable"].Value<JObject>();
        }catch(System.Exception e){
            throw e;
        }
    }
	
	public override void SetValue (Newtonsoft.Json.Linq.JObject json)
	{
		try{
            
            _setJson = json;
			_level = json["level"].Value<int>();

		}catch(System.Exception e){
			throw e;
		}
	}

	/// <summary>
	/// Init does not set _brand, so Brand stays null until this runs. When a template is in use, it
	/// must run on the template, because Brand reads the template's field.
	/// </summary>
	public void SetBrandValue()
	{
		_brand = NDInventoryManager.Instance.GetBrand(this._strBrand);
	}
    
    public virtual object Clone(){
        
        NDPSkill myClone = new NDPSkill();
        // Without a template, the clone re-runs Init from the stored JSON, and its level stays 0.
        // With a template, it shares the template and replays the stored per-user JSON, which
        // expects SetValue to have run already.
        if (_constData == null)
        {
            myClone.Init(_initJson);
        }
        else
        {
            myClone.Init((NDPSkill)_constData);
            myClone.SetValue(_setJson);
        }
        
        return myClone;
    }
    
	
    #region getter
	public string SKillUid
    {
        get { return null != _constData ? ((NDPSkill)_constData)._skillUid : this._skillUid ; }
    }
	
	public string Name
	{
        get { return null != _constData ? ((NDPSkill)_constData)._name : this._name ; }
	}
		
	public string Desc
	{
        get { return null != _constData ? ((NDPSkill)_constData)._desc : this._desc ; }
	}
	
    public int Level
    {
        get { return this._level; }
    }
    
	public int MaxLevel
	{
        get { return null != _constData ? ((NDPSkill)_constData)._maxLevel : this._maxLevel ; }
	}
	
	public bool Equip
	{
        get { return null != _constData ? ((NDPSkill)_constData)._equip : this._equip ; }
	}

    public bool IncreaseStat
    {
        get { return null != _constData ? ((NDPSkill)_constData)._increaseStat : this._increaseStat ; }
    }
    
	public Tuple<NDInventoryManager.BRAND,string,string> Brand
	{
        get { return null != _constData ? ((NDPSkill)_constData)._brand : this._brand ; }
	}
	
	public int TargetStat
	{
        get { return null != _constData ? ((NDPSkill)_constData)._targetStat : this._targetStat ; }
	}
	
	public NDInventoryManager.PART Part
	{
        get { return null != _constData ? ((NDPSkill)_constData)._part : this._part ; }
	}
	
	public JObject StatTable
	{
        get { return null != _constData ? ((NDPSkill)_constData)._statTable : this._statTable ; }
	}

    public float Boost
    {
        // Looks up the current level in the stat table. At level 3, this returns StatTable["3"] as
        // a float.
        get { return StatTable[_level.ToString()].Value<float>(); }
    }
	
	public string GetStatName()
	{
		string stat = string.Empty;
		
		// Maps 0 to PER, 1 to LIFE and any other value to DUR, matching the "1st"/"2nd"/other
		// mapping done in Init.
		if(TargetStat == 0)
		{
			stat = "PER";
		}
		else if(TargetStat == 1)
		{
			stat = "LIFE";
		}
		else
		{
			stat = "DUR";
		}
		return stat;
	}
    #endregion
}
