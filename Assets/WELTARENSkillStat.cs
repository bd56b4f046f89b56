/*
 * Accumulates skill bonuses into three totals (stat, critical and time), all starting at zero.
 * SetInfo adds a skill's value to the total chosen by its type: CRITICAL skills of 0.1 and 0.2
 * give a critical total of about 0.3. SetInit instead overwrites one total by name, sending
 * unknown names to time. Clone copies all three totals into a new object.
 */
using UnityEngine;
using System;

public class WELTARENSkillStat : System.ICloneable{
	
	// action skill stat
	private float _stat;
	private float _critical;
	private float _time;
	
	public WELTARENSkillStat(){

		Init();
	}

	public float Stat{
		get{ return _stat;}
	}
	
	public float Critical{
		get{ return _critical;}
	}
	
	public float Time{
		get{ return _time;}
	}
	
	public void SetInit(string type, float value)
	{
		if(type.CompareTo("STAT") == 0)
		{
			_stat = value;
		}
		else if(type.CompareTo("CRITICAL") == 0)
		{
			_critical = value;
		}
		else
		{
			_time = value;
		}
	}
	
	public void SetValue(float stat, float critical, float time)
	{
		_stat = stat;
		_critical = critical;
		_time = time;
	}
	
	public void Init()
	{
		_stat = 0;
		_critical = 0;
		_time = 0;
	}
	
	public void SetInfo(WELTARENSkill aSkill)
	{
		
		switch(aSkill.Type)
		{
		case WELTARENSkill.WELTARENSkill_Type.STAT:
			this._stat += aSkill.Stat;
			break;
		
		case WELTARENSkill.WELTARENSkill_Type.CRITICAL:
			this._critical += aSkill.Stat;
			break;
		
		case WELTARENSkill.WELTARENSkill_Type.TIME:
			this._time += aSkill.Stat;
			break;
		}
	}

	public virtual object Clone()
	{
		WELTARENSkillStat cloneStat = new WELTARENSkillStat();
		cloneStat._critical = this._critical;
		cloneStat._stat = this._stat;
		cloneStat._time = this._time;
		return cloneStat;
	}
}
