/*
 * Item data is built from JSON. Init reads the fixed definition fields, and SetValue reads the
 * optional per-instance uid and like values and sets status to 2. Each raw JObject is stored so
 * that Clone can rebuild a new item by replaying the same calls. When _constData is set, the
 * definition getters read from it instead of from the item's own fields.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

public class NDItem : NDData, ICloneable
{
    public JObject _initJson;
    public JObject _setJson;
	
	protected string _uId;
    protected int _grade;
    protected string _name;
    protected string _desc;
    protected int _maxLevel;
    protected int _sellPrice;
    protected string _useRoute;
    protected dAsset<Texture> _asset;
    protected bool _rare;
    protected bool _like;
	
	protected int _status;
	
    // ==================================================
	
	public string UId { get { return _uId; } }
    public bool Like { get { return _like; } }
	
    /// <summary>
    /// If _constData is set it is cast to NDItem, so an instance item reports its shared
    /// definition's values.
    /// </summary>
    public int Grade { get { return ( _constData == null ) ? _grade : ((NDItem)_constData)._grade; } }
    public string Name { get { return ( _constData == null ) ? _name : ((NDItem)_constData)._name; } }
    public string Desc { get { return ( _constData == null ) ? _desc : ((NDItem)_constData)._desc; } }
    public int MaxLevel { get { return ( _constData == null ) ? _maxLevel : ((NDItem)_constData)._maxLevel; } }
    public bool Rare { get { return ( _constData == null ) ? _rare : ((NDItem)_constData)._rare; } }
    public dAsset<Texture> Asset { get { return ( _constData == null ) ? _asset : ((NDItem)_constData)._asset; } }
    
	public int Status 
    {
		get 
        {
			return _status;
		}
		set 
        {
			_status = value;
		}
	}

    // ==================================================

    public override void Init( JObject json )
    {
        try
        {
            _grade = json["grade"].Value<int>();
            _name = json["name"].Value<string>();
            _desc = json["desc"].Value<string>();
            _maxLevel = json["maxlevel"].Value<int>();
            _sellPrice = json["sell_price_per_level"].Value<int>();
            _useRoute = json["use_route"].Value<string>();
            // The thumbnail file name and version are nested under asset.thumb. A missing key at
            // any level makes the read fail.
            _asset = new dAsset<Texture>( dAssetType.THUMB, json["asset"]["thumb"]["file"].Value<string>(), json["asset"]["thumb"]["ver"].Value<int>() );
            _rare = json["isRare"].Value<bool>();
            // Stored so that Clone can run Init again on the same input.
            _initJson = json;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public override void SetValue( JObject json )
    {
		// Set before parsing, so status is 2 even when reading the JSON fails.
		_status = 2;
		
        try
        {
            JToken token;

            // Both keys are optional. An absent key keeps the earlier value.
            if( json.TryGetValue( "uid", out token ) )
            {
                _uId = json["uid"].Value<string>();
            }

            if( json.TryGetValue( "like", out token ) )
            {
                _like = json["like"].Value<bool>();
            }
            _setJson = json;
        }
        catch ( Exception e )
        {
            throw e;
        }
    }

    public virtual object Clone()
    {
        NDItem item = new NDItem();
        // Without _constData, only the definition JSON is replayed, so uid and like are not
        // carried to the copy.
        if( _constData == null )
        {
            item.Init( _initJson );
        }
        else
        {
            item.Init( _constData );
            item.SetValue( _setJson );
        }

        return item;
    }
}
