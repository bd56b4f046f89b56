/*
 * Shop entry that adds a song list, empty at construction; all other fields come from NDShop.Init.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class NDShopPackage : NDShop {
    
    protected List<NDSong> _arrSong = new List<NDSong>();
    
    public NDShopPackage(){
        
    }
    
    public List<NDSong> ArrSong {
        get { return _arrSong; }
    }
}
