/*
 * Deck shop entry: after the base Init it takes its uid from "deck_id" and always overwrites the
 * description with "name".
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class NDShopDeck : NDShop{
    
    public NDShopDeck(){
        
    }
    
	public override void Init (Newtonsoft.Json.Linq.JObject json)
	{
        base.Init(json);
        try{
            _uid = json["deck_id"].Value<string>();
            _desc = json["name"].Value<string>();
            
        }catch(System.Exception e){
            throw e;
        }
	}
}
