/*
 * Parses one skill from JSON into a type, a target part and a float stat value. Each string is
 * compared against fixed spellings, and unmatched text falls through to the last case.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;

public class WELTARENSkill {
	
	public enum WELTARENSkill_Type
	{
		CRITICAL,
		TIME,
		STAT
	}
	
	public enum WELTARENSkill_Part
	{
        PER, // 1st
        HP, // 2nd
        DUR // 3rd
	}
	
	private WELTARENSkill_Type _type;
	private WELTARENSkill_Part _part;
	private float _stat;
	
	public WELTARENSkill()
	{
		
	}
	
	public WELTARENSkill_Type Type
	{
		get{ return _type;}
	}
	
	public WELTARENSkill_Part Part
	{
		get{ return _part;}
	}
	
	public float Stat
	{
		get{ return _stat;}
	}
	
	public void SetInit(JObject json)
	{
		// Type
		string strType = json["type"].Value<string>();
		// Only "CRITICAL" and "TIME" are matched; any other text becomes STAT.
		if(strType.CompareTo("CRITICAL") == 0)
		{
			_type = WELTARENSkill_Type.CRITICAL;
		}
		else if(strType.CompareTo("TIME") == 0)
		{
			_type = WELTARENSkill_Type.TIME;
		}
		else{
			_type = WELTARENSkill_Type.STAT;
		}
		
		string strPart = json["part"].Value<string>();
		// Only "1st" and "2nd" are matched; anything else, not only "3rd", becomes DUR.
		if(strPart.CompareTo("1st") == 0)
		{
			_part = WELTARENSkill_Part.PER;
		}
		else if(strPart.CompareTo("2nd") == 0)
		{
			_part = WELTARENSkill_Part.HP;
		}else{
			_part = WELTARENSkill_Part.DUR;
		}
		
		_stat = json["stat"].Value<float>();
		
	}
}
