/*
 * Keeps the signed-in player's account state in a lazily created singleton and wraps the game
 * server's HTTP endpoints for login, missions, attendance, friends, gifts, push settings and
 * ranking. SetValue and RefreshData take the server's startup JSON and feed the account object.
 * Through initETC they also rebuild the alert, the pending dialog queue and the banner list, and
 * SetValue records a clock offset that RealTime uses. Each request method posts through
 * NDHttpPost.Post and parses the response inside its callback only when status is 1, turning keyed
 * JSON objects into model lists before handing status, raw JSON and the result to the caller's
 * handler. Some callbacks also update shared state here, such as the friend list, the attendance
 * record or the main user's rank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reached only through Instance, because the constructor is private.
/// </summary>
public class NDAccountManager : IDataManager {
	private static NDAccountManager _instance;
	private NDAccount _account;
	private NDAttendance _attend;
	/// <summary>
	/// Holds the "init" object from the latest SetValue that found one; it is replaced each time,
	/// not merged.
	/// </summary>
	private Newtonsoft.Json.Linq.JObject _accountJson = new Newtonsoft.Json.Linq.JObject();
	private NDAlert _alert = new NDAlert();
	/// <summary>
	/// Queue of messages waiting to be shown: initETC refills it and ChkDialog shows and removes
	/// one entry per call.
	/// </summary>
	private List<string> _arrDialog = new List<string>();
	private List<NDBanner> _arrBanner = new List<NDBanner>();

	private List<NDFriend> _friends = new List<NDFriend>();
	/// <summary>
	/// First is the friend limit and Second the current friend count, both written by GetFriend
	/// from the response's cnt object.
	/// </summary>
	private Pair<int, int> _friendMaxCur = new Pair<int, int>();

	/// <summary>
	/// Offset between server and local clocks, set in SetValue as serverTS minus the local
	/// timestamp and added back in RealTime.
	/// </summary>
	protected long _updateTime;
	protected long _serverTime;
	static readonly string PREF_ATTEND = "pref_attend";

	Newtonsoft.Json.Linq.JObject _jsonClearLog = new Newtonsoft.Json.Linq.JObject();

	/// <summary>
	/// Restores the saved user id and email from PlayerPrefs, falling back to empty strings when
	/// nothing has been stored.
	/// </summary>
	private NDAccountManager()
	{
		_account = new NDAccount();
		_account.UserId = PlayerPrefs.GetString(NDAccount.PREF_USERID, string.Empty);
		_account.UserEmail = PlayerPrefs.GetString(NDAccount.PREF_USEREMAIL, string.Empty);
	}
	
	/// <summary>
	/// Created on first access; every later access returns that same object.
	/// </summary>
	public static NDAccountManager Instance {
		get {
			if (_instance == null) {
				_instance = new NDAccountManager();
			}
			return _instance;
		}
	}
	
	public NDAccount MainUser {
		get { return _account; }
	}
	
	public List<NDFriend> Friends {
		get { return _friends; }
	}
	
	public Pair<int, int> FriendMaxCur {
		get { return _friendMaxCur; }
	}

	public Newtonsoft.Json.Linq.JObject AccountJson {
		get { return _accountJson; }
	}
	
	public NDAttendance Attend {
		get { return _attend; }
		set { _attend = value; }
	}
	
	public NDAlert Alert {
		get { return _alert; }
	}
	
	public List<string> ArrDialog {
		get { return _arrDialog; }
		set { _arrDialog = value; }
	}

	public List<NDBanner> ArrBanner {
		get { return _arrBanner; }
	}

	public long ServerTime {
		get { return _serverTime; }
		set { _serverTime = value; }
	}

	/// <summary>
	/// Passes the whole response to MainUser.Init and runs initETC only when an "init" key exists;
	/// any exception is handed to dLog.Analyze instead of propagating, so a partial update can
	/// remain applied.
	/// </summary>
	public void RefreshData(Newtonsoft.Json.Linq.JObject json)
	{
		try {
			MainUser.Init(json);
			
			Newtonsoft.Json.Linq.JToken t;
			if (json.TryGetValue("init", out t)) {
				initETC(json);
			}
		}
		catch (Exception e) {
			dLog.Analyze(json, e);
		}
	}	
	
	/// <summary>
	/// Returns true when no "init" key is present and also after a full update, and returns false
	/// only when a step throws. Steps run in order: account, cached JSON, initETC, clock offset,
	/// Tapjoy user info. A failure part way, such as a missing serverTS, leaves the earlier steps
	/// applied.
	/// </summary>
	public bool SetValue(Newtonsoft.Json.Linq.JObject json) 
	{
		try
		{
			Newtonsoft.Json.Linq.JToken t;
			if (json.TryGetValue("init", out t)) {
				_account.SetValue(t.Value<Newtonsoft.Json.Linq.JObject>());
				_accountJson = t.Value<Newtonsoft.Json.Linq.JObject>();

				initETC(json);

				_serverTime = t["serverTS"].ToObject<long>();
				// Example: serverTS 1000 with a local timestamp of 990 gives an offset of 10, so
				// RealTime later reports local 995 as 1005.
				_updateTime = _serverTime - dUtils.TimeStamp(DateTime.UtcNow);

				// Runs only after the account and clock have been updated, so the user info sent
				// reflects the new data.
				NDTapjoyManager.Instance.SendUserInfo();

			}

			return true;
		}
		catch (Exception e) {
			dLog.Analyze(json, e);
		}
		return false;
	}

	/// <summary>
	/// Expects json["init"]["dialog"] to hold both the dailyMission and achivement flags; a missing
	/// key throws, which SetValue and RefreshData catch and log.
	/// </summary>
	void initETC(Newtonsoft.Json.Linq.JObject json)
	{
		Newtonsoft.Json.Linq.JToken t;
		if (json["init"].Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("attend", out t) && t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
			// Attendance is created from init only when none exists yet; later calls keep the
			// existing record, and only GetAttendance replaces it.
			if(_attend == null) {
				_attend = new NDAttendance();
				_attend.Init(t.Value<Newtonsoft.Json.Linq.JObject>());
			}
		}
		
		// A new alert is built on every call, so flags from an earlier init never carry over.
		_alert = new NDAlert();
		_alert.Init(json["init"].Value<Newtonsoft.Json.Linq.JObject>());
		
		// The queue is emptied first, then refilled with up to two fixed messages: the
		// daily-mission one ahead of the achievement one, so ChkDialog shows it first.
		_arrDialog.Clear();
		if (json["init"]["dialog"]["dailyMission"].Value<bool>()&&
			!_arrDialog.Contains("本日の課題達成！")) {
			_arrDialog.Add("本日の課題達成！");
		}
		
		if (json["init"]["dialog"]["achivement"].Value<bool>()&&
			!_arrDialog.Contains("クエスト達成！")) {
			_arrDialog.Add("クエスト達成！");
		}
		
		Newtonsoft.Json.Linq.JToken tBanner;
		// Banners are cleared only when "banner" is an array; if it is absent or another type, the
		// previous banners stay.
		if (json["init"].Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("banner", out tBanner) && tBanner.Type == Newtonsoft.Json.Linq.JTokenType.Array) {
			_arrBanner.Clear();			
			// Every array element is cast to a JObject, and each key/value pair inside it becomes
			// one banner with idx set to the key and img set to the value.
			foreach (Newtonsoft.Json.Linq.JObject bannerList in tBanner.Value<Newtonsoft.Json.Linq.JArray>()) {
				foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> itemBanner in bannerList) {
					// Empty image strings are skipped. Example: [{"1":"a.png","2":""}] yields one
					// banner with idx "1" and img "a.png".
					if (itemBanner.Value.Value<String>().Length > 0) {
						Newtonsoft.Json.Linq.JObject jsonBanner = new Newtonsoft.Json.Linq.JObject();
						jsonBanner["idx"] = itemBanner.Key;
						jsonBanner["img"] = itemBanner.Value.Value<String>();
						
						NDBanner banner = new NDBanner();
						banner.Init(jsonBanner);
						_arrBanner.Add(banner);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds the offset only once a positive serverTS has been stored; before that it returns the
	/// plain local timestamp.
	/// </summary>
	public long RealTime{
		get{
			long now = dUtils.TimeStamp(DateTime.UtcNow);
			if(0 < _serverTime){
				return now + _updateTime;
			}
			else{
				return now;
			}
		}
	}

	/// <summary>
	/// Shows only the oldest queued message per call and removes it, so callers must call again to
	/// reach the next one.
	/// </summary>
	public void ChkDialog()
	{
		List<string> arrDialog = Instance.ArrDialog;
		if (arrDialog.Count > 0) {
			NDTopMessageDialog.Create(arrDialog[0]);
			arrDialog.RemoveAt(0);
		}
	}
	
	///// 공통 /////

	public void GetGameinfo(dHttpPost.ResponseHandler handler)
	{
		Newtonsoft.Json.Linq.JObject sendJson = new Newtonsoft.Json.Linq.JObject();
		sendJson["background"] = true;
		NDHttpPost.Post("getgameinfo", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			handler(status, json);
		});
	}
	
	///// 로그인 /////

	public void Logout()
	{
		// Swaps in a blank account and resets inventory, socket connection, shop state and the
		// Tapjoy send flag; Logout itself does not touch PlayerPrefs.
		_account = null;
		_account = new NDAccount();

		NDInventoryManager.Instance.init();
		NDSocketManager.Instance.Disconnect();

		NDShopManager.Instance.RemoveNewItemList();
		NDShopManager.Instance.init();

		NDTapjoyManager.Instance.IsSendUserId = false;
	}
	
	public void LogIn(dHttpPost.ResponseHandler handler)
	{
		Newtonsoft.Json.Linq.JObject sendJson = new Newtonsoft.Json.Linq.JObject();
		sendJson["background"] = true;
		NDHttpPost.Post("login", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			handler(status, json);
		});
	}
	
	
	/// 아이디 로그인
	public void LogInEmail(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("loginemail", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
				// On success all PlayerPrefs are wiped and Logout runs before the new user id is
				// stored. The assignment must follow Logout, because Logout replaces _account.
				PlayerPrefs.DeleteAll();
				
				NDAccountManager.Instance.Logout();
				// Reads the user id from the loginemail object of the response and persists it
				// under PREF_USERID; the handler is called whether or not login succeeded.
				_account.UserId = json["loginemail"]["userid"].Value<string>();
				PlayerPrefs.SetString(NDAccount.PREF_USERID, _account.UserId);
			}

			handler(status, json);
		});
	}
	
	public void Signup(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("signup", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			handler(status, json);
		});
	}
	
	public void PassReset(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("pwdreset", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
			}
			
			handler(status, json);
		});
	}
	
	public void PassChange(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("changepwd", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
			}
			
			handler(status, json);
		});
	}
	
	///// 업적 /////
	
	public void GetAchivement(dHttpPost.ResponseHandler<List<NDAchievement>> handler)
	{
		// Posts with no body; the result list stays empty unless status is 1 and an "achivement"
		// object is present.
		NDHttpPost.Post("getachivement", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDAchievement> result = new List<NDAchievement>();
			
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("achivement", out t)) {
				foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					NDAchievement achive = new NDAchievement();
					// Each entry's key is written into its own object as "id" before Init, which
					// also changes the JSON the handler receives.
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["id"] = item.Key;
					
					achive.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
					result.Add(achive);
				}
			}

			handler(status, json, result);
		});
	}
	
	public void ReceiveAchivement(NDAchievement achive, dHttpPost.ResponseHandler<NDAchievement> handler)
	{
		Newtonsoft.Json.Linq.JObject sendJson = new Newtonsoft.Json.Linq.JObject();
		sendJson["achivementid"] = achive.Id;
		NDHttpPost.Post("receiveachivement", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			// The Tapjoy quest event is sent only on success, and the handler gets back the same
			// achievement object that was passed in.
			if (status == 1) {
				// Tapjoy
				NDTapjoyManager.Instance.SendEvent(
					NDTapjoy.GetCategory(NDTapjoy.Category.Quest),	NDTapjoy.GetEventName(NDTapjoy.EventName.Quest),
					achive.Id,		achive.Desc,		null,		1);
			}
			handler(status, json, achive);
		});
	}
	
	///// 일일과제 /////
	
	public void GetDailyMission(dHttpPost.ResponseHandler<List<NDDailyMission>> handler)
	{
		NDHttpPost.Post("getdailymission", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDDailyMission> result = new List<NDDailyMission>();
			
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("dailymission", out t)) {
				foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					NDDailyMission mission = new NDDailyMission();
					// As with achievements, the entry key becomes the mission's "id" inside the
					// response JSON before Init reads it.
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["id"] = item.Key;
					
					mission.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
					result.Add(mission);
				}
			}

			handler(status, json, result);
		});
	}
	
	public void ReceiveDailyMission(NDDailyMission mission, dHttpPost.ResponseHandler<NDDailyMission> handler)
	{
		Newtonsoft.Json.Linq.JObject sendJson = new Newtonsoft.Json.Linq.JObject();
		sendJson["dailymissionid"] = mission.Id;
		NDHttpPost.Post("receivedailymission", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			// Only on success is a daily-mission event sent to Tapjoy, with the mission's id and
			// description and a count of 1.
			if (status == 1) {
				// Tapjoy
				NDTapjoyManager.Instance.SendEvent(
					NDTapjoy.GetCategory(NDTapjoy.Category.Quest),	NDTapjoy.GetEventName(NDTapjoy.EventName.DailyMission),
					mission.Id,		mission.Desc,		null,		1);
			}
			handler(status, json, mission);
		});
	}
	
	///// 출석부 /////
	
	public void GetAttendance(dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("attend", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {			
			Newtonsoft.Json.Linq.JToken t;
			// The attendance record is replaced only when the response holds a "schedule" object.
			if (status == 1 && 
				json.TryGetValue("schedule", out t) && t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
				_attend = new NDAttendance();
				// Init receives the whole response, not just the schedule object.
				_attend.Init(json);
			}

			handler(status, json);
		});
	}
	
	///// 설정 /////
	
	public void ChangeNick(string comment, dHttpPost.ResponseHandler handler)
	{
		Newtonsoft.Json.Linq.JObject sendJson = new Newtonsoft.Json.Linq.JObject();
		sendJson["nick"] = comment;
		NDHttpPost.Post("changenick", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			// After a successful nickname change the socket manager is told to refresh its info,
			// and this happens before the caller's handler runs.
			if (status == 1) {
				// data update
				NDSocketManager.Instance.UpdateInfo();
			}
			
			handler(status, json);
		});
	}
	
	public void ChangeComment(string comment, dHttpPost.ResponseHandler handler)
	{
		Newtonsoft.Json.Linq.JObject sendJson = new Newtonsoft.Json.Linq.JObject();
		sendJson["comment"] = comment;
		NDHttpPost.Post("changecomment", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			handler(status, json);
		});
	}
	
	///// 친구 /////
	
	public void GetFriend(dHttpPost.ResponseHandler<List<NDFriend>> handler)
	{
		// The shared list is emptied before the request goes out, so readers of Friends see it
		// empty until the callback refills it, and it stays empty on failure.
		_friends.Clear();
		NDHttpPost.Post("getfriendlist", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
				// The cnt object is read without a presence check whenever status is 1.
				_friendMaxCur.First = json["cnt"]["max"].Value<int>();
				_friendMaxCur.Second = json["cnt"]["current"].Value<int>();
				
				Newtonsoft.Json.Linq.JToken t;
				if (json.TryGetValue("friendList", out t) && 
					t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
					foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
						NDFriend friend = new NDFriend();
						// The map key is stored as "friendlistuid" so NDFriend.Init can read it as
						// a field.
						item.Value.Value<Newtonsoft.Json.Linq.JObject>()["friendlistuid"] = item.Key;
						
						friend.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
						_friends.Add(friend);
					}
				}
			}

			// The handler receives the same list object exposed by Friends, not a copy.
			handler(status, json, _friends);
		});
	}
	
	public void GetFindFriend(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler<NDFriend> handler)
	{
		NDHttpPost.Post("findfriend", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			NDFriend friend = null;
			
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("friend", out t)) {
				
				// Only one friend is returned: each entry overwrites the last, so the final entry
				// wins, and the result is null when status is not 1 or "friend" is missing.
				foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					friend = new NDFriend();
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["userid"] = item.Key;
					
					friend.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
				}
			}

			handler(status, json, friend);
		});
	}
	
	public void GetReceiveFriendRequest(dHttpPost.ResponseHandler<List<NDFriend>> handler)
	{
		NDHttpPost.Post("getreceiverequest", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDFriend> result = new List<NDFriend>();
			
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("receiveRequestList", out t) && t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
				foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					NDFriend friend = new NDFriend();
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["friendlistuid"] = item.Key;
					
					friend.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
					result.Add(friend);
				}
			}

			handler(status, json, result);
		});
	}
	
	public void GetSendFriendRequest(dHttpPost.ResponseHandler<List<NDFriend>> handler)
	{
		NDHttpPost.Post("getsendrequest", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDFriend> result = new List<NDFriend>();
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("sendRequestList", out t) && t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
				foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					NDFriend friend = new NDFriend();
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["friendlistuid"] = item.Key;
					
					friend.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
					result.Add(friend);
				}

			}
			handler(status, json, result);
		});
	}

	public void GetRecommendFriend(dHttpPost.ResponseHandler<List<NDFriend>> handler)
	{
		NDHttpPost.Post("getrecommendlist", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDFriend> result = new List<NDFriend>();
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("recommendList", out t) && t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
				foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					NDFriend friend = new NDFriend();
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["friendlistuid"] = item.Key;
					
					friend.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
					result.Add(friend);
				}
				
			}
			handler(status, json, result);
		});
	}
	
	public void SendFriendRequest(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("sendrequest", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
			}

			handler(status, json);
		});
	}
	
	/// <summary>
	/// Posts to whatever endpoint name the caller passes, so one method serves several friend-list
	/// actions.
	/// </summary>
	public void ActionFriendList(string url, Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post(url, sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
			}

			handler(status, json);
		});
	}
	
	///// 선물BOX /////
	
	public void GetGiftList(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler<List<NDGift>> handler)
	{
		NDHttpPost.Post("getgiftlist", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDGift> result = new List<NDGift>();
			if (status == 1) {
				Newtonsoft.Json.Linq.JToken t;
				if (json.TryGetValue("list", out t) && 
					t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
					foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
						NDGift gift = new NDGift();	
						item.Value.Value<Newtonsoft.Json.Linq.JObject>()["giftid"] = item.Key;
						// Gifts from this list are flagged isHistory false, while GetHistoryList
						// flags its entries true.
						item.Value.Value<Newtonsoft.Json.Linq.JObject>()["isHistory"] = false;
						
						gift.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());					
						result.Add(gift);
					}
				}
				
				// Sorts newest first by ServerTS, and only when status is 1. Example: stamps 100,
				// 300, 200 come out as 300, 200, 100; ties compare equal and keep no guaranteed
				// order.
				result.Sort(delegate(NDGift x, NDGift y) {
					if (x.ServerTS == y.ServerTS) {
						return 0;
					} else if (x.ServerTS > y.ServerTS) {
						return -1;
					}
					
					return 1;
				});
			}

			handler(status, json, result);
		});
	}
	
	public void GetHistoryList(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler<List<NDGift>> handler)
	{
		NDHttpPost.Post("getgifthistory", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDGift> result = new List<NDGift>();
			
			Newtonsoft.Json.Linq.JToken t;
			if (status == 1 && 
				json.TryGetValue("list", out t) && 
				t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
				foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
					NDGift gift = new NDGift();					
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["giftid"] = item.Key;
					// History entries are not sorted here; they keep the order in which the
					// response object lists them.
					item.Value.Value<Newtonsoft.Json.Linq.JObject>()["isHistory"] = true;
					
					gift.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());					
					result.Add(gift);
				}
			}

			handler(status, json, result);
		});
	}
	
	public void ReceiveGift(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler<string, List<NDGift>> handler)
	{
		NDHttpPost.Post("receivegift", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDGift> result = new List<NDGift>();
			string retStr = string.Empty;

			if (status == 1) {
				Newtonsoft.Json.Linq.JObject retJson = json["result"].Value<Newtonsoft.Json.Linq.JObject>();
				Newtonsoft.Json.Linq.JToken t;
				// After a successful receive, the response's "list" object is parsed into the gift
				// list, the same way GetGiftList does it.
				if (json.TryGetValue("list", out t) && 
					t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
					foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
						NDGift gift = new NDGift();		
						item.Value.Value<Newtonsoft.Json.Linq.JObject>()["giftid"] = item.Key;
						item.Value.Value<Newtonsoft.Json.Linq.JObject>()["isHistory"] = false;
						
						gift.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());					
						result.Add(gift);
					}
				}
			}

			handler(status, json, retStr, result);
		});
	}

	///// 푸쉬 /////
	public void Push(Newtonsoft.Json.Linq.JObject sendJson, dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("pushonoff", sendJson, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			if (status == 1) {
			}

			handler(status, json);
		});
	}

	public void GetRankList(dHttpPost.ResponseHandler<List<NDFriend>> handler) 
	{
		NDHttpPost.Post("getranking", null, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
			List<NDFriend> result = new List<NDFriend>();
			if (status == 1) {
				// The callback replaces json with the inner getranking object, so on success the
				// handler receives that inner object rather than the full response.
				json = json["getranking"].Value<Newtonsoft.Json.Linq.JObject>();

				Newtonsoft.Json.Linq.JToken t;
				if (json.TryGetValue("list", out t) && 
					t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
					foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
						NDFriend friend = new NDFriend();
						
						// Each list key is stored as "rank" on its entry before NDFriend.Init
						// reads it.
						item.Value.Value<Newtonsoft.Json.Linq.JObject>()["rank"] = item.Key;
						friend.Init(item.Value.Value<Newtonsoft.Json.Linq.JObject>());
						
						result.Add(friend);
					}
				}

				if (json.TryGetValue("myrank", out t) && 
					t.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
					// Each myrank key is converted to an int and becomes the main user's Rank,
					// with percentage and fan read from its value; if there are several entries,
					// the last one wins.
					foreach(KeyValuePair<string, Newtonsoft.Json.Linq.JToken> item in t.Value<Newtonsoft.Json.Linq.JObject>()) {
						NDAccount account = NDAccountManager.Instance.MainUser;
						account.Rank = System.Convert.ToInt32(item.Key);
						account.RankPercent = item.Value.Value<Newtonsoft.Json.Linq.JObject>()["percentage"].Value<int>();
						account.RankFan = item.Value.Value<Newtonsoft.Json.Linq.JObject>()["fan"].Value<int>();
					}
				}
			}

			handler(status, json, result);
		});
	}
}
