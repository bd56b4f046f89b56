/*
 * Holds an NPC's id, name, thumbnail and intimacy, read from JSON. It keeps the JSON it was
 * initialised with so that Clone can build a new object by running Init again on that same data.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;

public class NDNPC : NDData{
    
    private Newtonsoft.Json.Linq.JObject _setJson;
    
    private string _id;
    private string _name;
    private string _img;
    
    //친밀도
    private int _intimacy;
    
    public NDNPC(){
        
    }
    
    public string Id {
        get { return _id; }
    }
    
    public string Name {
        get { return _name; }
    }
    
    public string Img {
        get { return _img; }
    }
    
    public int Intimacy {
        get { return _intimacy; }
    }
    
	public override void Init (Newtonsoft.Json.Linq.JObject json)
	{
        // Stored before parsing so Clone replays the same source. The clone receives this same
        // JObject instance, not a copy of it.
        _setJson = json;
        
        try{
            
            JToken temp;
            
            // Every key is optional. A missing key leaves the field at its previous value, which
            // is null or 0 on a new object.
            if(json.TryGetValue("id", out temp))
            {
                _id = temp.Value<string>();
            }
            
            if(json.TryGetValue("name", out temp))
            {
                _name = temp.Value<string>();
            }
            
            if(json.TryGetValue("thumb", out temp))
            {
                _img = temp.Value<string>();
            }
            
            if(json.TryGetValue("intimacy", out temp))
            {
                _intimacy = temp.Value<int>();
            }
            
        }catch(System.Exception e){
            throw e;
        }
	}
	
	public override void SetValue (Newtonsoft.Json.Linq.JObject json)
	{
		try{
            

		}catch(System.Exception e){
			throw e;
		}
	}
    
    /// <summary>
    /// Expects Init to have run first. With no stored JSON, the Init call on the clone receives
    /// null and fails.
    /// </summary>
    public object Clone(){
        
        NDNPC myClone = new NDNPC();
        myClone.Init(_setJson);
        
        return myClone;
    }
}
