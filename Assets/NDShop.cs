/*
 * Base shop entry filled from JSON, which subclasses extend by calling base.Init first and then
 * reading their own id fields. "img" and "cash" are read unconditionally, while "jpy", "title" and
 * "deviceos" are optional and keep their defaults when absent.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;

public class NDShop : NDData{
    
    protected string _uid;
    protected string _packageid;
    protected string _title;
    protected string _desc;
    protected string _deviceos;
    protected string _img;
    
    //cost
    protected int _jpy;
    //캐시
    protected int _cash;
    
    public NDShop(){
        
    }

    public string UID {
        get { return _uid; }
    }
    
    public string PackageId {
        get { return _packageid; }
    }
    
    public string Title {
        get { return _title; }
    }
    
    public string Desc {
        get { return _desc; }
    }
    
    public string Deviceos {
        get { return _deviceos; }
    }
    
    public string Img {
        get { return _img; }
    }
    
    public int Jpy {
        get { return _jpy; }
    }
    
    public int Cash {
        get { return _cash; }
    }
    
	public override void Init (Newtonsoft.Json.Linq.JObject json)
	{
        try{
            _img = json["img"].Value<string>();
            _cash = json["cash"].Value<int>();
            JToken temp;
            
            if(json.TryGetValue("jpy", out temp))
            {
                _jpy = temp.Value<int>();
            }
            
            if(json.TryGetValue("title", out temp))
            {
                _title = temp.Value<string>();
            }
            
            // "desc" takes priority; "name" is used only when "desc" is absent.
            if (json.TryGetValue("desc", out temp))
            {
               _desc = temp.Value<string>();
            }
            else if (json.TryGetValue("name", out temp))
            {
               _desc = temp.Value<string>();
            }

            if(json.TryGetValue("deviceos", out temp))
            {
               _deviceos = temp.Value<string>();
            }
            
        }catch(Exception e){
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
}
