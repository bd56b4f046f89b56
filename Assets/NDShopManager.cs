/*
 * Runs the shop as a singleton that is created on first access: it loads the catalogue from the
 * server, buys items through the billing plugin and runs gacha draws. GetShopList fills the
 * package and cash lists from the server reply. When a cash shop is present, it registers those
 * products with the billing plugin and asks for their details; the stored reply reaches the
 * caller's handler from DidFinishProductsRequestEvent. BuyProduct starts the store purchase once
 * any pending product request has finished. A successful store transaction is then posted to the
 * server by SendBuyProduct, which calls the buy callback. Gacha draws add the new costume uids to
 * a JSON file in the writable path, which RefreshData reads back and RemoveNewItemList deletes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VoxelBusters.NativePlugins;
using PlatformID = VoxelBusters.NativePlugins.PlatformID;

public class NDShopManager : IDataManager
{

	#region Members

	/// <summary>
	/// Set by the Instance getter on first use, so the billing event subscriptions in the
	/// constructor are made once.
	/// </summary>
	private static NDShopManager    _instance;

	private List<NDAlbum> _arrPackage = new List<NDAlbum> ();
	private List<NDShopCash> _arrCash = new List<NDShopCash> ();
	private List<NDShopDeck> _arrDeck = new List<NDShopDeck> ();

	private List<NDGachaInfo> _arrGachaInfo = new List<NDGachaInfo>();
	private List<NDCostume> _arrGachaItem = new List<NDCostume>();
	/// <summary>
	/// Uids of costumes won from gacha, mirrored in the file under the "arrUId" array.
	/// </summary>
	private List<string> _newItemUids = new List<string>();

	/// <summary>
	/// The handler and reply from GetShopList are kept so DidFinishProductsRequestEvent can deliver
	/// them after the asynchronous product request ends.
	/// </summary>
	private dHttpPost.ResponseHandler _handlerGetShopList;
	private JObject _jsonGetShopList;

	/// <summary>
	/// True from RequestBillingProducts until DidFinishProductsRequestEvent; the buyProduct
	/// coroutine waits while it is set.
	/// </summary>
	private bool _isRequest;

	/// <summary>
	/// The waiting view is shown by moving it onto UI_Canvas or Overlap_Canvas, and hidden by
	/// moving it back under Contents.
	/// </summary>
	private NDConnectView	_connectView;

	private Action<bool>	_actionBuy;

	/// <summary>
	/// Stays null until a product request returns a non-null list; BuyProduct and SendBuyProduct
	/// search it by product identifier.
	/// </summary>
	private List<BillingProduct>	_arrInappProducts;

	/// <summary>
	/// Product found by BuyProduct, handed to Tapjoy once the server accepts the purchase, then
	/// cleared.
	/// </summary>
	private BillingProduct _curBilling;

	private NDShopManager()
	{
		Billing.DidFinishProductsRequestEvent += DidFinishProductsRequestEvent;
		Billing.DidReceiveTransactionInfoEvent += DidReceiveTransactionInfoEvent;
	}

	#endregion // Members

	/// <summary>
	/// Base name of the new-item file; each use appends ".json" and resolves it with
	/// dUtils.GetWritablePath.
	/// </summary>
	public static readonly string PREF_NEW_ITEM	= "pref_new_item";

	public static NDShopManager Instance
	{
		get 
		{
			if(_instance == null)
				_instance = new NDShopManager();

			return _instance;
		}
	}

	public List<NDAlbum> GetPackage
	{
		get{
			return _arrPackage;
		}
	}
	public List<NDShopCash> GetCash
	{
		get{
			return _arrCash;
		}
	}
	public List<NDShopDeck> GetDeck
	{
		get{
			return _arrDeck;
		}
	}

	public List<NDGachaInfo> GachaInfo
	{
		get{
			return _arrGachaInfo;
		}
	}

	public List<NDCostume> GetGachaItem
	{
		get{
			return _arrGachaItem;
		}
	}

	public List<string> NewItemUids
	{
		get{
			return _newItemUids;
		}
	}

	public List<BillingProduct> ArrInappProducts 
	{
		get{
			return _arrInappProducts;
		}
	}


	/// <summary>
	/// Rebuilds _newItemUids from the file alone; json is used only for the error log. A missing
	/// file leaves the list empty.
	/// </summary>
	public void RefreshData(JObject json)
	{
		try {
			_newItemUids.Clear();

			JObject jsonNewItem = null;
			String pathNewItem = dUtils.GetWritablePath(PREF_NEW_ITEM + ".json");
			if (File.Exists (pathNewItem)) {
				using (StreamReader file = File.OpenText(pathNewItem))
				using (JsonTextReader reader = new JsonTextReader(file))
				{
					jsonNewItem = (JObject)JToken.ReadFrom(reader);

					foreach(JToken item in jsonNewItem["arrUId"].Value<JArray>()){
						string uid = item.Value<string>();
						_newItemUids.Add(uid);
					}
				}
			}
		} catch (Exception e) {
			dLog.Analyze (json, e);
		}
	}


	/// <summary>
	/// The try block is empty, so this returns true.
	/// </summary>
	public bool SetValue(JObject json)
	{	
		try{


			return true;
		}catch (Exception e) {
			dLog.Analyze (json, e);
		}

		return false;

	}


	#region Public Methods

	public void init()
	{
		RemoveNewItemList ();
	}

	/// <summary>
	/// Deletes the new-item file, empties the in-memory list and clears the new flag on every
	/// inventory costume.
	/// </summary>
	public void RemoveNewItemList(){
		System.IO.File.Delete(dUtils.GetWritablePath(PREF_NEW_ITEM+".json"));
		_newItemUids.Clear();

		foreach(KeyValuePair<string, NDCostume> item in NDInventoryManager.Instance.Costumes) {
			item.Value.SetNew(false);
		}
	}

	public void GetShopList(dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("getshopinfo", null, delegate(int status, JObject json) {
			// The lists are cleared before status is checked, so a failed request leaves them
			// empty.
			_arrPackage.Clear();
			_arrCash.Clear();
			_arrDeck.Clear();

			_handlerGetShopList = handler;
			_jsonGetShopList = json;

			if(status == 1) {
				JToken t;

				if(json.TryGetValue("package_shop", out t)) {
					foreach(var item in json["package_shop"].Value<JObject>()) {
						NDAlbum album = new NDAlbum();

						// The dictionary key is written into the entry as "albumid" because
						// NDAlbum.Init reads the id from that field.
						item.Value.Value<JObject>()["albumid"] = item.Key;

						album.Init(item.Value.Value<JObject>());
						_arrPackage.Add(album);
					}
				}


				// The cash shop entry may be present but JSON null; that case takes the else
				// branch, as does a missing entry.
				if(json.TryGetValue("cash_shop", out t) && t.Type != JTokenType.Null) {

					List<BillingProduct> products = new List<BillingProduct>();

					foreach(var item in t.Value<JObject>()) {

						NDShopCash cash = new NDShopCash();

						cash.Init(item.Value.Value<JObject>());

						_arrCash.Add(cash);

						// The server's cash_id becomes the product identifier, and cash_shop_id is
						// used as the store id on both Android and iOS.
						products.Add(BillingProduct.Create(item.Value["cash_id"].Value<string>(), true, 
							new PlatformID[] {
								PlatformID.Android(	item.Value["cash_shop_id"].Value<string>()),
								PlatformID.IOS( item.Value["cash_shop_id"].Value<string>())
							}));
					}

					if(products.Count > 0) {
						// The waiting view sits over the UI while the product request runs.
						// DidFinishProductsRequestEvent moves it back and calls the stored
						// handler.
						_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
						_connectView.transform.SetParent(NDUIManager.Instance.UI_Canvas.transform, false);

						NPSettings.Billing.Products = products.ToArray();

						RequestBillingProducts(NPSettings.Billing.Products);
					}
				}
				else {
					// With no cash shop there is nothing to ask the store for, so the handler is
					// called at once with status 1.
					_handlerGetShopList(1, _jsonGetShopList);
				}
			}

		});
	}

	/// <summary>
	/// Builds one transaction entry from the store receipt. Currency and localized price come from
	/// the matching store product; if no product matches, both are sent as empty strings. If
	/// several match, the last one wins.
	/// </summary>
	public void SendBuyProduct(BillingTransaction trans)
	{
		dLog.Debug ("SendBuyProduct");

		dLog.Debug ("BuyProduct5");



		string curencyCode = string.Empty;
		string localizedPrice = string.Empty;

		foreach(BillingProduct item in _arrInappProducts) {
			if(item.ProductIdentifier.CompareTo(trans.ProductIdentifier) == 0) {
				curencyCode = item.CurrencyCode;
				localizedPrice = item.LocalizedPrice;
			}
		}

		JArray arrTrans = new JArray();

		JObject objTrans = new JObject();
		objTrans["raw-purchase-data"] = trans.RawPurchaseData;
		objTrans["currency"] = curencyCode;
		objTrans["price"] = localizedPrice;
		objTrans["signature"] = trans.TransactionReceipt;
		arrTrans.Add(objTrans);

		dLog.Debug ("SendBuyProduct Trans : " + objTrans.ToString ());

		JObject json = new JObject ();
		json["storeinfo"] = string.Empty;
		json["transactionlist"] = arrTrans;

		dLog.Debug ("SendBuyProduct: " + json.ToString ());

		// On status 1 the purchase is reported to Tapjoy. After any reply, if a callback is set,
		// the waiting view returns to Contents and the callback receives true.
		NDHttpPost.Post("buycashand", json, delegate(int status, JObject json1) {
			if(status == 1) { // SUCCESS
				// Tapjoy
				NDTapjoyManager.Instance.SendPurchase(_curBilling, trans);
				_curBilling = null;
			}

			if(_actionBuy != null) {
				_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
				_connectView.transform.SetParent(NDUIManager.Instance.Contents.transform, false);

				_actionBuy(true);
			}
		});
	}

	/// <summary>
	/// Posts to "buypackage" with no body and passes the server's status and reply to the handler
	/// unchanged.
	/// </summary>
	public void BuyDailyBonusPlus(dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("buypackage", null, delegate(int status, JObject json) {
			if(status == 1) {
				// SUCCESS
			}


			handler(status, json);
		});
	}

	/// <summary>
	/// Same endpoint as BuyDailyBonusPlus, but the body carries the package id.
	/// </summary>
	public void BuyPackage(string packageid, dHttpPost.ResponseHandler handler)
	{
		JObject json = new JObject();
		json["packageid"] = packageid;

		NDHttpPost.Post("buypackage", json, delegate(int status, JObject json1) {
			if(status == 1) {
				// SUCCESS
			}


			handler(status, json1);
		});
	}


	/// <summary>
	/// On status 1, rebuilds the gacha list and updates the Tapjoy flag from "tapJoyAd". Each list
	/// key is stored as "gachaId" before parsing. The handler is called for every reply.
	/// </summary>
	public void GetGachaInfo(dHttpPost.ResponseHandler handler) {
		NDHttpPost.Post("getgachainfo", null, delegate(int status, JObject json) {
			if(status == 1) {

				_arrGachaInfo.Clear();

				JToken t;
				if(json.TryGetValue("tapJoyAd", out t)){
					NDTapjoyManager.Instance.IsGachaTapJoy = t.Value<bool>();
				}

				if(json.TryGetValue("list", out t) && t.Type == JTokenType.Object) {
					foreach(var item in t.Value<JObject>()) {
						JObject tmpJson = item.Value.Value<JObject>();
						tmpJson["gachaId"] = item.Key;

						NDGachaInfo info = new NDGachaInfo();
						info.SetValue(tmpJson);
						_arrGachaInfo.Add(info);
					}

					// Orders entries by ascending Sort value, so an entry with Sort 1 comes before
					// one with Sort 3.
					_arrGachaInfo.Sort(delegate(NDGachaInfo target1, NDGachaInfo target2) {
						return target1.Sort.CompareTo(target2.Sort);
					});
				}
			}

			handler(status, json);
		});
	}

	/// <summary>
	/// Plain draw without the Tapjoy flag.
	/// </summary>
	public void RunGacha(NDGachaInfo gachaInfo, int count, dHttpPost.ResponseHandler handler) {
		RunGacha(gachaInfo, count, false, handler);
	}

	public void RunGacha(NDGachaInfo gachaInfo, int count, bool tapjoy, dHttpPost.ResponseHandler handler) {
		JObject json = new JObject();
		json["gachaid"] = gachaInfo.GachaId;
		json["gachacnt"] = count;

		// The "tapjoy" field is sent only when true, so normal draws omit it.
		if(tapjoy) {
			json["tapjoy"] = tapjoy;
		}

		NDHttpPost.Post("gacha", json, delegate(int status, JObject json1) {
			if(status == 1) {
				_arrGachaItem.Clear();

				JToken t = null;
				// t is reused: first it holds "newItems", then the "costume" object inside it.
				// Only when both exist is the new-item file updated.
				if(json1.TryGetValue("newItems", out t) && t.Value<JObject>().TryGetValue("costume", out t)) {
					JObject jsonNewItem = null;
					JArray arrTemp = null;
					String pathNewItem = dUtils.GetWritablePath(PREF_NEW_ITEM + ".json");
					// An existing file is read so the new uids are appended to the ones already
					// stored instead of replacing them.
					if (File.Exists (pathNewItem)) {
						using (StreamReader file = File.OpenText(pathNewItem))
						using (JsonTextReader reader = new JsonTextReader(file))
						{
							jsonNewItem = (JObject)JToken.ReadFrom(reader);
							arrTemp = jsonNewItem["arrUId"].Value<JArray>();
						}
					} else {
						jsonNewItem = new JObject();
						arrTemp = new JArray();
					}

					// Each key is an owned-item uid and each value names a costumeid; ids unknown
					// to the inventory are skipped and not marked new.
					foreach(var item in t.Value<JObject>()) {
						var costumeid = item.Value["costumeid"].Value<string>();
						var costume = NDInventoryManager.Instance.GetConstCostum(costumeid);

						if(costume != null) {
							costume.SetGachaStat(item.Value["stat"].Value<JObject>());
							_arrGachaItem.Add(costume);

							_newItemUids.Add(item.Key);
							arrTemp.Add(item.Key);
						}
					}

					jsonNewItem["arrUId"] = arrTemp;

					// Rewrites the whole file with the merged "arrUId" array.
					using (StreamWriter sw = File.CreateText(pathNewItem)) {
						using (JsonTextWriter writer = new JsonTextWriter(sw)) {
							jsonNewItem.WriteTo(writer);
						}
					}
				}
			}

			handler(status, json1);
		});
	}

	public void RequestBillingProducts(BillingProduct[] products)
	{
		_isRequest = true;

		// DidFinishProductsRequestEvent will clear the flag when the plugin answers.
		NPBinding.Billing.RequestForBillingProducts(products);
	}

	public void RestoreCompletedTransactions()
	{
		NPBinding.Billing.RestoreCompletedTransactions ();
	}

	public bool IsProductPurchased (string productIdentifier)
	{
		return NPBinding.Billing.IsProductPurchased (productIdentifier);
	}

	/// <summary>
	/// The product is looked up after the coroutine starts. _curBilling is read only later, when
	/// the server confirms the purchase in SendBuyProduct.
	/// </summary>
	public void BuyProduct (string productIdentifier, Action<bool> action)
	{

		_actionBuy = action;

		_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
		_connectView.transform.SetParent(NDUIManager.Instance.Overlap_Canvas.transform, false);

		UniRx.MainThreadDispatcher.StartCoroutine (buyProduct (productIdentifier, action));

		foreach (BillingProduct item in _arrInappProducts) {
			if (item.ProductIdentifier.CompareTo (productIdentifier) == 0) {
				_curBilling = item;
			}
		}
	}
	/// <summary>
	/// Polls once per frame until no product request is pending, then asks the store to buy. The
	/// result arrives through DidReceiveTransactionInfoEvent.
	/// </summary>
	private IEnumerator buyProduct (string productIdentifier, Action<bool> action)
	{
		while (_isRequest) {
			yield return null;
		}

		NPBinding.Billing.BuyProduct (productIdentifier);
	}

	#endregion // Public Methods

	#region Private Methods

	/// <summary>
	/// Runs even when the request fails. The previous product list is kept if the plugin returns
	/// null, and the stored shop handler still receives status 1.
	/// </summary>
	private void DidFinishProductsRequestEvent(BillingProduct[] regProductsList, string error)
	{	
		_isRequest = false;

		_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
		_connectView.transform.SetParent(NDUIManager.Instance.Contents.transform, false);

		if(regProductsList != null) {
			_arrInappProducts = new List<BillingProduct>(regProductsList);
		}

		_handlerGetShopList(1, _jsonGetShopList);
	}

	/// <summary>
	/// Success needs a non-null, non-empty list, an empty error and no error on the first
	/// transaction; only that first transaction is sent to the server.
	/// </summary>
	private void DidReceiveTransactionInfoEvent(BillingTransaction[] transactionList, string error)
	{
		bool isSuccess = false;

		if( transactionList != null && 
			string.IsNullOrEmpty(error) && 
			transactionList.Length > 0 && 
			string.IsNullOrEmpty(transactionList[0].Error))
		{
			isSuccess = true;

			SendBuyProduct(transactionList[0]);
		}

		if(!isSuccess) {
			dLog.Debug(error);

			if(transactionList != null && transactionList.Length > 0) {
				dLog.Debug(transactionList[0].Error);
			}

			// Moves the waiting view back under Contents, then reports false to the buy callback.
			if(_connectView != null) {
				_connectView.transform.SetParent(NDUIManager.Instance.Contents.transform, false);
				_connectView = null;
			}

			if(_actionBuy != null) {
				_actionBuy(false);
			}

			// The error and the first transaction's error are sent to dLog.Analyze only when the
			// plugin gave a non-null error.
			if(error != null) {
				string msg = error + "\n";
				if(transactionList != null && transactionList.Length > 0 && !string.IsNullOrEmpty(transactionList[0].Error)) {
					msg += transactionList[0].Error;
				}
				dLog.Analyze (msg, null);
			}
		}
	}

	#endregion // Private Methods
}

/// <summary>
/// Shop package holding an album's songs, built from one "package_shop" entry.
/// </summary>
public class NDAlbum : NDData
{
	protected string _uid;
	protected string _name;
	protected string _nameGame;
	protected string _desc;
	protected string _img;
	protected string _coverNet;
	protected string _banner;
	protected int _sort;
	protected int _cash;

	protected bool _purchased;
	protected bool _isFree;

	private List<NDSong> _arrSong = new List<NDSong>();

	public NDAlbum() : base() {
	}

	public string UId
	{
		get {
			return _uid;
		}
	}

	public string Name {
		get {
			return _name;
		}
	}

	public string NameGame {
		get {
			return _nameGame;
		}
		set {
			_nameGame = value;
		}
	}

	public string Desc {
		get {
			return _desc;
		}
	}

	public string Img
	{
		get {
			return _img;
		}
	}

	public string CoverNet
	{
		get {
			return _coverNet;
		}
	}

	public string Banner {
		get {
			return _banner;
		}
	}

	public int Sort {
		get {
			return _sort;
		}
	}

	public int Cash
	{
		get {
			return _cash;
		}
	}

	public bool Purchased
	{
		get {
			return _purchased;
		}
		set {
			_purchased = value;
		}
	}

	public bool IsFree
	{
		get {
			return _isFree;
		}
	}

	public List<NDSong> ArrSong
	{
		get {
			return _arrSong;
		}
	}

	/// <summary>
	/// Every field read here must exist in the JSON; any failure propagates to the caller.
	/// </summary>
	public override void Init(JObject json) {
		try
		{
			_uid = json["albumid"].Value<string>();
			_name = json["name"].Value<string>();
			_desc = json["desc"].Value<string>();
			_img = json["package_img"].Value<string>();
			_banner = json["package_banner"].Value<string>();
			_purchased = json["purchased"].Value<bool>();
			_sort = json["sort"].Value<int>();
			_cash = json["cash"].Value<int>();
			string cover = string.Empty;

			// Song keys are written into each entry as "songid". The album cover ends up as the
			// cover of the last song iterated. One song with cash 0 marks the album free.
			foreach(var item in json["songList"].Value<JObject>()) {
				NDSong song = new NDSong();

				item.Value.Value<JObject>()["songid"] = item.Key;

				song.Init(item.Value.Value<JObject>());
				cover = song.CoverNet;

				if(song.Cash == 0){
					_isFree = true;
				}

				_arrSong.Add(song);
			}

			_coverNet = cover;

			// Songs are ordered by ascending Sort, e.g. songs with Sort 2, 0, 1 become 0, 1, 2.
			_arrSong.Sort (delegate(NDSong x, NDSong y) {
				if(x.Sort == y.Sort) return 0;
				else if(x.Sort < y.Sort) return -1;
				else return 1;
			});


		}
		catch (Exception e) {
			throw e;
		}
	}

	/// <summary>
	/// Partial update: only "purchased" and "cover" are applied, and only when present.
	/// </summary>
	public override void SetValue(JObject json)
	{
		try {
			JToken t;
			
			if(json.TryGetValue("purchased", out t)) {
				_purchased = t.Value<bool>();
			}
			if(json.TryGetValue("cover", out t)) {
				_coverNet = t.Value<string>();
			}


		} catch (Exception e) {
			throw e;
		}
	}

}
/// <summary>
/// Song entry parsed from an album's "songList", with asset handles for its cover, audio and note
/// data.
/// </summary>
public class NDSong : NDData
{
	protected string _uid;
	protected string _name;
	protected string _coverNet;
	protected int _cash;
	protected int _sort;
	/// <summary>
	/// Stays -1 until Init reads "difficulty".
	/// </summary>
	protected int _difficulty = -1;
	protected int _bestScore;

	protected bool _purchased;

	protected dAsset<Texture2D> _coverAsset;
	protected dAsset<AudioClip> _mp3Asset;
	protected dAsset<TextAsset> _noteAsset;

	public NDSong() : base() {
	}

	public string UId
	{
		get {
			return _uid;
		}
	}

	public string Name {
		get {
			return _name;
		}
		set {
			_name = value;
		}
	}




	public string CoverNet {
		get {
			return _coverNet;
		}
	}

	public int Cash {
		get {
			return _cash;
		}
	}

	public int Sort {
		get {
			return _sort;
		}
	}

	public int Difficulty {
		get {
			return _difficulty;
		}
	}

	public int BestScore {
		get {
			return _bestScore;
		}
		set {
			_bestScore = value;
		}
	}


	
	public bool Purchased
	{
		get {
			return _purchased;
		}
		set {
			_purchased = value;
		}
	}

	public dAsset<Texture2D> CoverAsset {
		get {
			return _coverAsset;
		}
	}

	public dAsset<AudioClip> Mp3Asset {
		get {
			return _mp3Asset;
		}
	}

	public dAsset<TextAsset> NoteAsset {
		get {
			return _noteAsset;
		}
	}



	public override void Init(JObject json) {
		try
		{
			_uid = json["songid"].Value<string>();
			_name = json["name"].Value<string>();

			_coverNet = json["cover"].Value<string>();

			_purchased = json["purchased"].Value<bool>();

			_cash = json["cash"].Value<int>();
			_sort = json["sort"].Value<int>();
			_difficulty = json["difficulty"].Value<int>();

			// Each asset key joins asset.file and the field with "|"; file "a01" and cover "c.png"
			// give "a01|c.png". All three assets share asset.ver.
			_coverAsset = new dAsset<Texture2D>(dAssetType.THUMB, json["asset"]["file"].Value<string>() + "|" + json["cover"].Value<string>(), json["asset"]["ver"].Value<int>());
			_mp3Asset = new dAsset<AudioClip>(dAssetType.SONG, json["asset"]["file"].Value<string>() + "|" + json["mp3"].Value<string>(), json["asset"]["ver"].Value<int>());
			_noteAsset = new dAsset<TextAsset>(dAssetType.NOTE, json["asset"]["file"].Value<string>() + "|" + json["note"].Value<string>(), json["asset"]["ver"].Value<int>());
		}
		catch (Exception e) {
			throw e;
		}
	}

	/// <summary>
	/// The try block is empty, so this makes no change.
	/// </summary>
	public override void SetValue(JObject json)
	{
		try {
		} catch (Exception e) {
			throw e;
		}
	}

}
/// <summary>
/// Holds sound effect name constants.
/// </summary>
public class NDSound
{
	public static readonly string Eft_Test	= "Eft_Test";
}
