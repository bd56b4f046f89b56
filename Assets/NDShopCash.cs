/*
 * Cash shop entry that adds the store ids and banner after the base fields, and resolves a display
 * price from the store's in-app product list.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class NDShopCash : NDShop{
    
    private string _banner;
    
    public NDShopCash(){
        
    }
    
    public string Banner {
        get { return _banner; }
    }
    
	public override void Init (Newtonsoft.Json.Linq.JObject json)
	{
        base.Init(json);
        try{
            
            _uid = json["cash_id"].Value<string>();
            _packageid = json["cash_shop_id"].Value<string>();
            _banner = json["banner"].Value<string>();
            
        }catch(System.Exception e){
            throw e;
        }
	}
    
    /// <summary>
    /// Returns the localized price of the first product whose identifier equals the package id.
    /// With no match, it builds a fallback string: a jpy value of 480 gives "JPY480".
    /// </summary>
    public string GetLocalizedPrice()
    {
        foreach(VoxelBusters.NativePlugins.BillingProduct product in NDShopManager.Instance.ArrInappProducts)
        {
            if(this._packageid == product.ProductIdentifier)
            {
                return product.LocalizedPrice;
            }
        }
        
        return "JPY" + this._jpy.ToString();
    }
}
