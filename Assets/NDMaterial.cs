/*
 * Represents a material item with a type, a grade, a count and a next-material type. It can be
 * built three ways: from JSON, from an id string such as "CASUAL_2", or from explicit values. Each
 * of these paths sets the grade first and then calls SetInit, which maps the type text, derives
 * the next material and looks up the display name.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class NDMaterial : NDItem
{
    
	private MATERIAL_TYPE _type;
	private MATERIAL_TYPE _nextMat;
	private int _count;
	/// <summary>
	/// Stays -1 unless the JSON Init or the explicit-value Init supplies a value; Init(string)
	/// leaves it at -1.
	/// </summary>
	private int _evolveCount = -1;
    private bool _isCreate = true;
    
    public NDMaterial(){
        
    }
    public int EvolveCount {
        get { return _evolveCount; }
    }
    
	public MATERIAL_TYPE Type{
		get{ return _type;}
	}
	
	public MATERIAL_TYPE NextMat{
		get{ return _nextMat;}
	}
    
	public int Count{
		get{ return _count;}
        set{ _count = value; }
	}
    
    
    public bool IsCreate {
        get { return _isCreate; }
    }
	
	public override void Init (Newtonsoft.Json.Linq.JObject json)
	{
		_grade = json ["grade"].Value<int>();
		_evolveCount = json ["evolveCount"].Value<int>();
		SetInit (json ["name"].Value<string>());
    }
    
    public void Init(string matId)
    {
        // "CASUAL_2" splits into "CASUAL" and grade 2. Any other number of parts marks the
        // material as not created and returns, leaving type, grade and name unset. A non-numeric
        // grade makes int.Parse throw.
        string[] sgtMatId = matId.Split('_');
        
        if(sgtMatId.Length != 2)
        {
            _isCreate = false;
            return;
        }
        
        string sgtrType = sgtMatId[0];
        _grade = int.Parse(sgtMatId[1]);
        SetInit(sgtrType);
    }
    
    public void Init(string type, int grade, int evolveCount)
    {
        _grade = grade;
        _evolveCount = evolveCount;
        SetInit(type);
    }
	
	private void SetInit(string sgtrType)
	{
		// Only exact upper-case names match; any unrecognised text falls through to STREET.
		if(sgtrType.CompareTo("NONE") == 0)
		{
			_type = MATERIAL_TYPE.NONE;
		}
		else if(sgtrType.CompareTo("SUPER") == 0)
		{
			_type = MATERIAL_TYPE.SUPER;
		}
		else if(sgtrType.CompareTo("CASUAL") == 0)
		{
			_type = MATERIAL_TYPE.CASUAL;
		}
		else if(sgtrType.CompareTo("GORGEOUS") == 0)
		{
			_type = MATERIAL_TYPE.GORGEOUS;
		}
		else if(sgtrType.CompareTo("PREMIUM") == 0)
		{
			_type = MATERIAL_TYPE.PREMIUM;
		}
		else if(sgtrType.CompareTo("MODE") == 0)
		{
			_type = MATERIAL_TYPE.MODE;
		}
		else
		{
			_type = MATERIAL_TYPE.STREET;
		}
		
		_nextMat = _type;
		
		// A grade-2 material of any type except NONE has SUPER as its next material. For example,
		// CASUAL grade 2 gives SUPER, while CASUAL grade 3 stays CASUAL.
		if(_type != MATERIAL_TYPE.NONE && _grade == 2)
		{
			_nextMat = MATERIAL_TYPE.SUPER;
		}
		
        // The name lookup uses both the enum name and _grade, which is why every Init sets _grade
        // before it calls SetInit.
        _name = NDInventoryManager.Instance.GetMaterialName(_type.ToString(), _grade);
	}
    
    public void SetValue(int count)
    {
        _count = count;
    }
	
	public override void SetValue (Newtonsoft.Json.Linq.JObject json)
	{
		_count = json.Value<int> ();
	}
}
