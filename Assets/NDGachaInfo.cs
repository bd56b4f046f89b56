/*
 * Turns one gacha entry from server JSON into read-only fields, including prices, a CDN-prefixed
 * banner image and an optional badge. It also keeps a cache of costume objects keyed by the uid
 * keys under "eyeShopping". SetValue can be called again on the same object: costumes already in
 * the cache are updated in place, and new keys get a fresh costume built from the inventory
 * manager's constant costume data. GetGachaList returns the cached costumes ordered by grade,
 * highest first.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class NDGachaInfo {
    
    public enum TYPE{
        CASH,   //캐시
        FPOINT,
    }

    private string _gachaId;
    private int _sort;
    private TYPE _type;
    private int _price1;
    private int _price10;
    private string _name;
    private string _desc;
    private string _imgBanner;
    private string _imgBadge;
    private string _url;
    
    private bool _isEvent;
    
    
    
    private List<NDCostume> _dropItems = new List<NDCostume>();
    /// <summary>
    /// Keyed by the "eyeShopping" entry key. Entries persist across SetValue calls, and a key
    /// missing from a later payload is not removed.
    /// </summary>
    private Dictionary<string,NDCostume> _gachaCostumes = new Dictionary<string, NDCostume>();
 
    public NDGachaInfo()
    {
        
    }
    
    public string GachaId {
        get { return _gachaId; }
    }
    
    public int Sort {
        get { return _sort; }
    }
    
    public TYPE Type {
        get { return _type; }
    }
    
    public int Price1 {
        get { return _price1; }
    }
    
    public int Price10 {
        get { return _price10; }
    }
    
    public string Name {
        get { return _name; }
    }
    
    public string Desc {
        get { return _desc; }
    }
    
    public string ImgBanner {
        get { return _imgBanner; }
    }
    
    public string ImgBadge {
        get { return _imgBadge; }
    }
    
    public string Url {
        get { return _url; }
    }
    
    public bool IsEvent
    {
        get { return _isEvent; }
    }

    public List<NDCostume> DropItems {
        get { return _dropItems; }
    }
    
    public Dictionary<string,NDCostume> GachaCostumes {
        get { return _gachaCostumes; }
    }
	
	public void SetValue(JObject json)
    {
        _gachaId = json["gachaId"].Value<string>();
		// Any id that contains the substring "normal" anywhere counts as a non-event gacha; every
		// other id is treated as an event.
		if(_gachaId.Contains("normal"))
		{
			_isEvent = false;
		}else{
			_isEvent = true;
		}
        _sort = json["sort"].Value<int>();
        
        string t = json["type"].Value<string>();
        // Only the exact string "CASH" maps to CASH. Any other value, including a different case,
        // becomes FPOINT.
        if(t.CompareTo("CASH") == 0)
        {
            _type = TYPE.CASH;
        }else
        {
            _type = TYPE.FPOINT;
        }
        
        // Both prices are reset to 0 first. A missing "price" object, or a missing "1" or "10"
        // key, therefore yields 0 and not a value left over from an earlier call.
        _price1 = 0;
        _price10 = 0;
        JToken price = null;
        if(json.TryGetValue("price", out price))
        {
            JObject jsPrice = price.Value<JObject>();
            JToken p = null;
            if(jsPrice.TryGetValue("1", out p))
            {
                _price1 = p.Value<int>();
            }
            if(jsPrice.TryGetValue("10", out p))
            {
                _price10 = p.Value<int>();
            }
        }
        
        _name = json["name"].Value<string>();
        _desc = json["desc"].Value<string>();
        // "img" is joined to the CDN base by plain string concatenation, so it is expected to be a
        // relative path.
        _imgBanner = dHttpPost.ASSET_CDN + json["img"].Value<string>();
        
        JToken imgBadge = null;
        // The badge is set only when "banner" exists, is a JSON string and is non-empty. Otherwise
        // it is null, which callers must handle.
        if(json.TryGetValue("banner", out imgBadge) && imgBadge.Type == JTokenType.String && imgBadge.Value<string>().Length > 0)
        {
            _imgBadge = dHttpPost.ASSET_CDN + imgBadge.Value<string>();
        }else{
            _imgBadge = null;
        }
        _url = json["url"].Value<string>();
        
        JToken eyeShopping = null;
        if(json.TryGetValue("eyeShopping", out eyeShopping))
        {
            JObject jsEyeShopping = eyeShopping.Value<JObject>();
            foreach(KeyValuePair<string,JToken> item in jsEyeShopping)
            {
                NDCostume costume = null;
                JObject n = item.Value.Value<JObject>();
                // On the first sight of a key, the costume is built from the constant costume
                // looked up by "costumeid". The key is then written into the JSON node as "uid",
                // so the SetValue call below receives it. Later updates of the same key do not
                // inject "uid".
                if(!_gachaCostumes.TryGetValue(item.Key, out costume))
                {
                    costume = new NDCostume();
                    NDCostume constCostume= NDInventoryManager.Instance.GetConstCostum(n["costumeid"].Value<string>());
                    costume.Init(constCostume);
                    _gachaCostumes[item.Key] = costume;
                    n["uid"] = item.Key;
                }
                // Every entry, new or cached, is refreshed from its JSON and then notified, so
                // listeners see the new state.
                costume.SetValue(n);
                
                costume.NotifyRefresh();
            }
        }
    }
    
    public List<NDCostume> GetGachaList()
    {
        List<NDCostume> sort = new List<NDCostume>();
        List<string> uids = new List<string>(_gachaCostumes.Keys);
        foreach(string uid in uids)
        {
            sort.Add(_gachaCostumes[uid]);
        }
        // The comparison is reversed (y against x), which sorts descending: grades 3, 5, 1 come
        // out as 5, 3, 1. List.Sort is not stable, so costumes with equal grades have no fixed
        // relative order.
        sort.Sort((x,y)=>{
            return y.Grade.CompareTo(x.Grade);
        });
        return sort;
    }
}
