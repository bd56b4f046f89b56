/*
 * Holds the state of the current play session in a singleton that is created on first use, and
 * wraps the server calls that drive that session. Each request method posts JSON through
 * NDHttpPost.Post. In its callback, mostly only when status is 1, it rebuilds the matching cached
 * fields (game id and type, friend and album lists, challenge stadiums, result, story) and then
 * passes status and response on to the caller's handler. SetValue loads session data from a start
 * response and SetChallengeStage switches to challenge mode. Callers must set the Select
 * properties before the start calls that read them. The calls that end a game build their score
 * payload from NDRJudgeDataCheckManager counters and report the outcome through SendTapjoyGame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The constructor is private, so the only instance is the one handed out by Instance.
/// </summary>
public class NDGameManager : IDataManager
{
	// ===============================================================================

	public const int RetryConcertPrice = 50;

	// ===============================================================================

	private bool _isOnGame = false;
	
	/// <summary>
	/// Set from the start response in SetValue, from the stage in SetChallengeStage, and by
	/// StartMiniGame for PROMOTION or TRAINING; InitClearLogView, GameBannerUrl and SendTapjoyGame
	/// all branch on it.
	/// </summary>
	private NDGame.Type _gameType;
	private string _gameName;
	/// <summary>
	/// Taken from start responses and sent back as gameid by GetBonus, EndMiniGame and
	/// EndMusicGame, and as retryid by RetryConcert.
	/// </summary>
	private string _gameId;

	private NDStadium _stadium;

	private bool _onGacha = false;
	/// <summary>
	/// First is the current step and Second the total; GetFriend and SendTapjoyGame read First.
	/// </summary>
	private Pair<int, int> _step = new Pair<int, int>();
	/// <summary>
	/// First is the current fan count and Second the value read from the response key next.
	/// </summary>
	private Pair<int, int> _fan = new Pair<int, int>();
	/// <summary>
	/// The getters expose these same list instances, so anyone holding one sees SetValue clear and
	/// refill it.
	/// </summary>
	private List<NDItem> _arrDropItem = new List<NDItem>();
    private List<NDItem> _arrDropMaterial = new List<NDItem>();
	private List<NDAlbum> _arrAlbum = new List<NDAlbum>();
	private List<NDFriend> _arrFriend = new List<NDFriend>();
	/// <summary>
	/// Filled either by SetValue from every bannerInfo key or by StartChallenge with five fixed
	/// types; GameBannerUrl reads it.
	/// </summary>
	private Dictionary<NDGame.Type, string> _dicBanner = new Dictionary<NDGame.Type, string>();

	private NDStage _selectChallengeStage;
	/// <summary>
	/// True from SetChallengeStage until the next SetValue; while true, the start and end calls add
	/// stadium and stage from _selectChallengeStage, and SendTapjoyGame uses that stage's ids.
	/// </summary>
	private bool _isChallengeGame = false;

	/// <summary>
	/// EndMusicGame sets this when the result reports FailedScene 1; callers can also set it
	/// through IsRetryConcert.
	/// </summary>
	private bool _isRetryConcert = false;

	/// <summary>
	/// Created by a successful StartMusicGame; EndMusicGame and EndMusicGameTutorial use it without
	/// a null check, so that start must come first.
	/// </summary>
	private NDGameMusic _gameMusic;
	private NDGameMiniDance _gameMiniDance;
	private NDGameMiniSong _gameMiniSong;
	private NDGameStory _gameStory;
    /// <summary>
    /// SetValue replaces this with a new list each time, so after SetValue it is empty rather than
    /// null when dailyBonus is absent.
    /// </summary>
    private List<NDGift> _gameDailyBonusGifts;
	private int _gameDailyBonusPrice;

	/// <summary>
	/// StartMiniGame and StartMusicGame read friend, song and unit, and their callbacks write into
	/// the album, so all four must be set beforehand.
	/// </summary>
	private NDFriend _selectFriend;
	private NDSong _selectSong;
	private NDAlbum _selectAlbum;
	private NDUnit _selectUnit;
	/// <summary>
	/// Replaced by each successful EndMiniGame, EndMusicGame or EndStory.
	/// </summary>
	private NDResult _result;

	/// <summary>
	/// Rebuilt by StartChallenge and kept in descending StadiumId order.
	/// </summary>
	private List<NDChallengeStadium> _challengeStadiums = new List<NDChallengeStadium>();
	
	/// <summary>
	/// Set from outside through JsonClearLog; InitClearLogView reads episode, normalFirstClear,
	/// sFirstClear, stage.normal and stage.S_grade from it.
	/// </summary>
	private JObject _jsonClearLog = new JObject();

	// ===============================================================================
	// constructor
	// ===============================================================================
	
	private NDGameManager()
	{
		this._isOnGame = false;
	}
	
	// ===============================================================================
	// instance
	// ===============================================================================
	
	private static NDGameManager _instance = null;
	public static NDGameManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// Created on first access and reused by every later call.
				_instance = new NDGameManager();
			}
			return _instance;
		}
	}
	
	// ===============================================================================
	
	public bool IsOnGame
	{
		get{ return this._isOnGame; }
		set{ this._isOnGame = value; }
	}

	public NDGame.Type GameType
	{
		get{ return this._gameType; }
	}
	
	public string GameName
	{
		get{ return this._gameName; }
	}
	
	public string GameId
	{
		get{ return this._gameId; }
	}

	public NDStadium Stadium
	{
		get{ return this._stadium; }
	}

    public bool OnGacha
    {
        get { return this._onGacha; }
        set { this._onGacha = value; }
    }

    public Pair<int, int> Step
    {
        get { return this._step; }
    }

    public Pair<int, int> Fan
    {
        get { return this._fan; }
    }

    public List<NDItem> ArrDropItem
    {
        get { return this._arrDropItem; }
    }

    public List<NDItem> ArrDropMaterial
    {
        get { return this._arrDropMaterial; }
    }

    public List<NDAlbum> ArrAlbum
    {
        get { return this._arrAlbum; }
    }

    public List<NDFriend> ArrFriend
    {
        get { return this._arrFriend; }
    }

    public Dictionary<NDGame.Type, string> DicBanner
    {
        get { return this._dicBanner; }
    }

	public NDGameMusic GameMusic
	{
		get{ return this._gameMusic; }
	}

	public NDGameMiniDance GameMiniDance
	{
		get{ return this._gameMiniDance; }
	}

	public NDGameMiniSong GameMiniSong
	{
		get{ return this._gameMiniSong; }
	}

	public NDGameStory GameStory
	{
		get{ return this._gameStory; }
		set{ this._gameStory = value; }
	}

    public List<NDGift> GameDailyBonusGifts
	{
        get { return this._gameDailyBonusGifts; }
	}
	
	public int GameDailyBonusPrice
	{
		get{ return this._gameDailyBonusPrice; }
	}

    public NDFriend SelectFriend
    {
        get { return this._selectFriend; }
        set { this._selectFriend = value; }
    }

    public NDSong SelectSong
    {
        get { return this._selectSong; }
        set { this._selectSong = value; }
    }

    public NDAlbum SelectAlbum
    {
        get { return this._selectAlbum; }
        set { this._selectAlbum = value; }
    }

    public NDUnit SelectUnit
    {
        get { return this._selectUnit; }
        set { this._selectUnit = value; }
    }

    public NDResult Result
    {
        get {return this._result;}
    }
	
	public List<NDChallengeStadium> ChallengeStadiums
	{
		get{ return this._challengeStadiums; }
	}
	
	public JObject JsonClearLog
	{
		get{ return this._jsonClearLog;}
		set{ this._jsonClearLog = value; }
	}

	public NDStage SelectChallengeStage
	{
		get{ return this._selectChallengeStage; }
	}
	
	public bool IsChallengeGame
	{
		get{ return this._isChallengeGame; }
	}

	public bool IsRetryConcert
	{
		get{ return this._isRetryConcert; }
		set{ this._isRetryConcert = value; }
	}

	/// <summary>
	/// The Dictionary indexer throws KeyNotFoundException when no banner is stored for the current
	/// type, for example for ACT_1 after StartChallenge, which stores only five types.
	/// </summary>
	public string GameBannerUrl()
	{
		return this._dicBanner[this._gameType];
	}

	// ===============================================================================

    public void RefreshData(JObject json)
    {

    }

	// startgame / retryConcert : info{gameType, gameid, stadium{uid,name,desc}, step{current,total}, fan{current,next},
	// drops{item[costumeid], material[matid]}, dailyBonus{drops[], price}, ACT: ストーリー(npc, npc_intimacy...)}, bannerInfo
	public bool SetValue(JObject json)
	{
		// The info object is required; most keys under it are optional and are read only when
		// present.
		JObject info = json["info"].Value<JObject>();
		JToken token;
		// A normal start leaves challenge mode; _selectChallengeStage itself is kept but is no
		// longer read.
		this._isChallengeGame = false;
		// Enum.Parse is case-sensitive here and throws ArgumentException when the text names no
		// NDGame.Type member.
		this._gameType = (NDGame.Type)Enum.Parse(typeof(NDGame.Type), info["gameType"].Value<string>());
		// Reads a public static string field by reflection, e.g. type ACT_1 looks up
		// NDGame.GameName_ACT_1; if no such field exists, GetField returns null and GetValue
		// throws NullReferenceException.
		this._gameName = typeof(NDGame).GetField("GameName_" + this._gameType).GetValue(null) as string;
		// Each optional key is assigned only when present, so an absent one keeps the value from
		// the previous session.
		if(info.TryGetValue("gameid", out token)) this._gameId = token.Value<string>();
		if(info.TryGetValue("onGacha", out token)) this._onGacha = token.Value<bool>();
		if(info.TryGetValue("stadium", out token))
			this._stadium = new NDStadium(token["uid"].Value<int>(), token["name"].Value<string>(), token["desc"].Value<string>());
		if(info.TryGetValue("step", out token))
			this._step = new Pair<int, int>(token["current"].Value<int>(), token["total"].Value<int>());
		if(info.TryGetValue("fan", out token))
			this._fan = new Pair<int, int>(token["current"].Value<int>(), token["next"].Value<int>());

		// Both lists are emptied first, so a response without drops leaves no drops from an
		// earlier session; when drops is present, it must hold both an item and a material array.
		this._arrDropItem.Clear();
		this._arrDropMaterial.Clear();
		if(info.TryGetValue("drops", out token))
		{
			foreach(JToken id in token["item"])
			{
				NDCostume costume = NDInventoryManager.Instance.GetConstCostum(id.Value<string>());
				// Ids that GetConstCostum does not resolve are skipped; for found ones the list
				// gets the result of Clone() rather than the costume that was looked up.
				if(costume != null) this._arrDropItem.Add((NDItem)costume.Clone());
			}
			foreach(JToken id in token["material"])
			{
				NDMaterial material = new NDMaterial();
				material.Init(id.Value<string>());
				this._arrDropMaterial.Add(material);
			}
		}

		this._gameDailyBonusGifts = new List<NDGift>();
		if(info.TryGetValue("dailyBonus", out token))
		{
			foreach(JToken drop in token["drops"])
			{
				NDGift gift = new NDGift();
				gift.Init(drop.Value<JObject>());
				this._gameDailyBonusGifts.Add(gift);
			}
			// The price is updated only when dailyBonus is present; otherwise the earlier price
			// remains.
			this._gameDailyBonusPrice = token["price"].Value<int>();
		}

		// The story exists only for ACT_1 and ACT_2, where NDGameStory.Init reads it from the
		// whole info object; for every other type it is null.
		this._gameStory = null;
		if(this._gameType == NDGame.Type.ACT_1 || this._gameType == NDGame.Type.ACT_2)
		{
			this._gameStory = new NDGameStory();
			this._gameStory.Init(info);
		}

		// bannerInfo sits at the top level of the response, not under info; when present it
		// replaces all entries, with keys parsed to NDGame.Type just as gameType is.
		if(json.TryGetValue("bannerInfo", out token))
		{
			this._dicBanner.Clear();
			foreach(JProperty banner in token.Value<JObject>().Properties())
				this._dicBanner[(NDGame.Type)Enum.Parse(typeof(NDGame.Type), banner.Name)] = banner.Value.Value<string>();
		}
		// Returns true on every path that completes; bad input surfaces as exceptions instead.
		return true;
	}

    /// <summary>
    /// Switches to challenge mode with the stage's game type; _stadium and _step are left
    /// untouched, and the mode lasts until the next SetValue.
    /// </summary>
    public void SetChallengeStage(NDStage stage)
	{
		this._isChallengeGame = true;
		this._gameType = stage.GameType;
		this._selectChallengeStage = stage;
	}

	/// <summary>
	/// For ACT types, hides sView, moves nView into its place and shows only the episode marks; for
	/// other types, shows both views with the normal and S_grade marks. Each view needs direct
	/// children named imgBlack and imgGet with Image components.
	/// </summary>
	public void InitClearLogView(GameObject nView, GameObject sView)
	{
		JObject jsonClearLog = this._jsonClearLog;
		Image nImgBlack = nView.transform.FindChild("imgBlack").GetComponent<Image>();
		Image nImgGet = nView.transform.FindChild("imgGet").GetComponent<Image>();

        // Reads the type through the singleton, which for this instance is the same as _gameType.
        switch (NDGameManager.Instance.GameType)
        {
            case NDGame.Type.ACT_1:
            case NDGame.Type.ACT_2:
			{
				sView.SetActive(false);
				nView.SetActive(true);
				
				// nView takes the local position of the hidden sView, so the single view fills its
				// slot.
				nView.GetComponent<RectTransform>().localPosition = sView.GetComponent<RectTransform>().localPosition;
				
				// imgBlack and imgGet are always switched together by the same flag; ani_scale
				// plays on imgGet only when the first-clear flag is true.
				nImgBlack.gameObject.SetActive(jsonClearLog["episode"].Value<bool>());
				nImgGet.gameObject.SetActive(jsonClearLog["episode"].Value<bool>());
				if(jsonClearLog["normalFirstClear"].Value<bool>())
				{
					nImgGet.GetComponent<Animation>().Play("ani_scale");
				}

                break;
			}
            default:
			{
				sView.SetActive(true);
				nView.SetActive(true);
				
				Vector3 v3Pos = new Vector3();
				v3Pos = nView.GetComponent<RectTransform>().localPosition;
				// Only x is forced to 154; y and z keep nView's current values.
				v3Pos.x = 154f;
				nView.GetComponent<RectTransform>().localPosition = v3Pos;
				
				nImgBlack.gameObject.SetActive(jsonClearLog["stage"]["normal"].Value<bool>());
				nImgGet.gameObject.SetActive(jsonClearLog["stage"]["normal"].Value<bool>());
				if(jsonClearLog["normalFirstClear"].Value<bool>())
				{
					nImgGet.GetComponent<Animation>().Play("ani_scale");
				}
				
				// sView's children are looked up only in this branch, so for ACT types sView needs
				// no such children.
				Image sImgBlack = sView.transform.FindChild("imgBlack").GetComponent<Image>();
				Image sImgGet = sView.transform.FindChild("imgGet").GetComponent<Image>();
				sImgBlack.gameObject.SetActive(jsonClearLog["stage"]["S_grade"].Value<bool>());
				sImgGet.gameObject.SetActive(jsonClearLog["stage"]["S_grade"].Value<bool>());
				if(jsonClearLog["sFirstClear"].Value<bool>())
				{
					sImgGet.GetComponent<Animation>().Play("ani_scale");
				}

                break;
			}
		}
	}

    // ===============================================================================

    public void StartGame(dHttpPost.ResponseHandler handler)
	{
		JObject jsonParams = new JObject();
        // The response is not stored here; the handler gets status and json unchanged whatever the
        // status.
        jsonParams["gametype"] = "story";

		NDHttpPost.Post("startgame", jsonParams, delegate(int status, JObject json) {
			if(status == 1)
			{
			}

			handler(status, json);
		});
	}

	public void StartChallenge(dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("startchallenge", null, delegate(int status, JObject json) {
			if(status == 1)
			{
				JToken jsonInfo = null;
				// On success banners are cleared even if bannerInfo is absent; Add is safe only
				// because of this Clear, and all five keys must be present in bannerInfo.
				this._dicBanner.Clear();
				if(json.TryGetValue("bannerInfo", out jsonInfo))
				{
					this._dicBanner.Add(NDGame.Type.CONCERT, jsonInfo["CONCERT"].Value<string>());
					this._dicBanner.Add(NDGame.Type.REHEARSAL, jsonInfo["REHEARSAL"].Value<string>());
					this._dicBanner.Add(NDGame.Type.PROMOTION, jsonInfo["PROMOTION"].Value<string>());
					this._dicBanner.Add(NDGame.Type.TRAINING, jsonInfo["TRAINING"].Value<string>());
					this._dicBanner.Add(NDGame.Type.DAILYBONUS, jsonInfo["DAILYBONUS"].Value<string>());
				}

				if(json.TryGetValue("stadiumList", out jsonInfo))
				{
					// Stadiums are cleared only when stadiumList is present, so a response without
					// it keeps the previous list.
					this._challengeStadiums.Clear();

					foreach(KeyValuePair<string, JToken> item in jsonInfo.Value<JObject>())
					{
						JObject jsonObj = item.Value.Value<JObject>();
						// Each key is a stadium number in text; int.Parse turns it into stadiumNum
						// inside the response object before SetValue reads it, so the handler's
						// json also carries it, and a non-numeric key throws FormatException.
						jsonObj["stadiumNum"] = int.Parse(item.Key);

						NDChallengeStadium challengeStadium = new NDChallengeStadium();
						challengeStadium.SetValue(jsonObj);
						this._challengeStadiums.Add(challengeStadium);
					}
					// target2 is compared with target1, giving descending order: StadiumIds 1, 3,
					// 2 become 3, 2, 1.
					this._challengeStadiums.Sort( delegate(NDChallengeStadium target1, NDChallengeStadium target2) {
						return target2.StadiumId.CompareTo(target1.StadiumId);
					});
				}
            }
			handler(status, json);
		});
	}

	public void GetFriend(dHttpPost.ResponseHandler<List<NDFriend>> handler)
	{
		JObject jsonParams = new JObject();
		// Uses the stadium and current step from the last SetValue, so _stadium must be set before
		// calling.
		jsonParams["stadium"] = this._stadium.UID;
		jsonParams["step"] = this._step.First;

		NDHttpPost.Post("getingamefriend", jsonParams, delegate(int status, JObject json) {
			// The list is cleared before the status check, so a failed call hands the handler an
			// empty list.
			this._arrFriend.Clear();
			// Only an object under list is read; any other token type leaves the list empty.
			if(status == 1 && json["list"].Type == JTokenType.Object)
			{
				foreach(KeyValuePair<string, JToken> item in json["list"].Value<JObject>())
				{
					NDFriend friend = new NDFriend();
					// The key is the user id; it is written into the friend object as userid
					// before Init, which also changes the json passed to the handler.
					item.Value.Value<JObject>()["userid"] = item.Key;
					friend.Init(item.Value.Value<JObject>());
					this._arrFriend.Add(friend);
				}
			}
    		// Most recent login first: LastLoginTime values 100, 300, 200 end up as 300, 200, 100.
    		this._arrFriend.Sort( (x, y)=>{ 
    		    if(x.LastLoginTime == y.LastLoginTime) return 0;
    		    if(x.LastLoginTime > y.LastLoginTime) return -1; return 1; });
         
			handler(status, json, this._arrFriend);
		});
	}

	/// <summary>
	/// Same flow as the overload above but with explicit ids; stage is sent under the key step.
	/// </summary>
	public void GetFriend(int stadium, int stage, dHttpPost.ResponseHandler<List<NDFriend>> handler)
	{
		JObject jsonParams = new JObject();
		jsonParams["stadium"] = stadium;
		jsonParams["step"] = stage;
		
		NDHttpPost.Post("getingamefriend", jsonParams, delegate(int status, JObject json) {
			this._arrFriend.Clear();
			if(status == 1 && json["list"].Type == JTokenType.Object)
			{
				foreach(KeyValuePair<string, JToken> item in json["list"].Value<JObject>())
				{
					NDFriend friend = new NDFriend();
					item.Value.Value<JObject>()["userid"] = item.Key;
					friend.Init(item.Value.Value<JObject>());
					this._arrFriend.Add(friend);
				}
			}
    		this._arrFriend.Sort( (x, y)=>{ 
    		    if(x.LastLoginTime == y.LastLoginTime) return 0;
    		    if(x.LastLoginTime > y.LastLoginTime) return -1; return 1; });
         
			handler(status, json, this._arrFriend);
		});
	}

	public void GetAlbum(dHttpPost.ResponseHandler<List<NDAlbum>> handler)
	{
        NDHttpPost.Post("getsonglist", null, delegate(int status, JObject json) {
			this._arrAlbum.Clear();
			if(status == 1)
			{
				foreach(JProperty property in json["info"].Value<JObject>().Properties())
				{
					NDAlbum album = new NDAlbum();
					// The property name is the album id and is injected as albumid before Init
					// reads the object.
					property.Value.Value<JObject>()["albumid"] = property.Name;
					album.Init(property.Value.Value<JObject>());

					this._arrAlbum.Add(album);
				}

			}

			// Ascending by Sort: values 3, 1, 2 become 1, 2, 3; List.Sort is not stable, so albums
			// with equal Sort keep no set order.
			this._arrAlbum.Sort( delegate(NDAlbum x, NDAlbum y) {
				if(x.Sort == y.Sort) 
					return 0;
				else if(x.Sort < y.Sort) 
					return -1;
				else 
					return 1;
			});

			handler(status, json, this._arrAlbum);
		});
	}

	public void GetBonus(string type, dHttpPost.ResponseHandler<NDGift> handler)
	{
		JObject jsonParams = new JObject();
		jsonParams["gameid"] = this._gameId;
		jsonParams["type"] = type;

		NDHttpPost.Post("receivedailybonus", jsonParams, delegate(int status, JObject json)
			{
				NDGift gift = null;
				
				JToken jsonInfo = null;
				// A gift is built only when status is 1 and info.dailyBonus.drops is an array, and
				// only from its first element; otherwise the handler receives null.
				if(status == 1 && json["info"]["dailyBonus"].Value<JObject>().TryGetValue("drops", out jsonInfo) && jsonInfo.Type == JTokenType.Array)
				{
					gift = new NDGift();
					gift.Init(jsonInfo.Value<JArray>()[0].Value<JObject>());
				}
				
				// The story is dropped on every response, including failures, and rebuilt only
				// when endingData is an object; ending is set to true in it before SetValue reads
				// it.
				this._gameStory = null;
				if(status == 1 && json["info"].Value<JObject>().TryGetValue("endingData", out jsonInfo) && jsonInfo.Type == JTokenType.Object)
				{
					jsonInfo["ending"] = true;
					this._gameStory = new NDGameStory();
					this._gameStory.SetValue(jsonInfo.Value<JObject>());
				}
				
				handler(status, json, gift);
			});
	}

	// ===============================================================================
	// mini game
	// ===============================================================================
	
	public void StartMiniGame(dHttpPost.ResponseHandler handler)
	{
		JObject jsonParams = new JObject();
		jsonParams["frienduid"] = this._selectFriend.UserId;
		jsonParams["songid"] = this._selectSong.UId;
		// The costume parameter carries the selected unit's UnitId.
		jsonParams["costume"] = this._selectUnit.UnitId;
		
		if(this._isChallengeGame)
		{
			jsonParams["stadium"] = this._selectChallengeStage.StadiumId;
			jsonParams["stage"] = this._selectChallengeStage.StageId;
		}
		
		NDHttpPost.Post("startminigame", jsonParams, delegate(int status, JObject json) {
			if(status == 1)
			{
				// Song info from the response is written into the selected album, so _selectAlbum
				// must not be null.
				this._selectAlbum.SetValue(json["songinfo"].Value<JObject>());
				this._gameId = json["info"]["gameid"].Value<string>();
				
				string gameType = json["info"]["gameType"].Value<string>();
				// Only PROMOTION and TRAINING are handled; any other type string updates _gameId
				// but leaves _gameType and both mini-game objects as they were.
				switch(gameType)
				{
                    case "PROMOTION":
					{
						this._gameType = NDGame.Type.PROMOTION;
						this._gameMiniSong = new NDGameMiniSong();
						this._gameMiniSong.Init(json["info"].Value<JObject>());
						break;
					}
                    case "TRAINING":
					{
						this._gameType = NDGame.Type.TRAINING;
						this._gameMiniDance = new NDGameMiniDance();
						this._gameMiniDance.Init(json["info"].Value<JObject>());
						break;
					}
				}
			}
			handler(status, json);
		});
	}

	public void EndMiniGame(JObject param, dHttpPost.ResponseHandler handler)
	{
		JObject jsonParams = new JObject();
		jsonParams["gameid"] = this._gameId;
		
		if(this._isChallengeGame)
		{
			jsonParams["stadium"] = this._selectChallengeStage.StadiumId;
			jsonParams["stage"] = this._selectChallengeStage.StageId;
		}
		// The caller's param is sent as result without changes.
		jsonParams["result"] = param;
		
		NDHttpPost.Post("endminigame", jsonParams, delegate(int status, JObject json) {
			if(status == 1)
			{
				this._result = new NDResult();
				this._result.Init(json["gameresult"].Value<JObject>());
				// SendTapjoyGame runs after the result is stored and uses the current _gameType
				// and challenge state to label the event.
				this.SendTapjoyGame(json["gameresult"].Value<JObject>());
			}
			handler(status, json);
		});
	}

	// ===============================================================================
	// music game
	// ===============================================================================

    public void StartMusicGame(dHttpPost.ResponseHandler handler)
	{
		JObject jsonParams = new JObject();
		jsonParams["frienduid"] = this._selectFriend.UserId;
		jsonParams["songid"] = this._selectSong.UId;
		jsonParams["costume"] = this._selectUnit.UnitId;
		
		if(this._isChallengeGame)
		{
			jsonParams["stadium"] = this._selectChallengeStage.StadiumId;
			jsonParams["stage"] = this._selectChallengeStage.StageId;
		}

		NDHttpPost.Post("startmusicgame", jsonParams, delegate(int status, JObject json) {
			if(status == 1)
			{
				JObject songInfo = json["songinfo"].Value<JObject>();

				this._selectAlbum.SetValue(songInfo);

                this._gameId = json["info"]["gameid"].Value<string>();

                this._gameMusic = new NDGameMusic();
                this._gameMusic.Init(json["info"].Value<JObject>());
                // The server's best score for the song is copied onto the selected song.
                this._selectSong.BestScore = json["info"]["songBest"].Value<int>();
			}
			handler(status, json);
		});
	}

	public void EndMusicGame(dHttpPost.ResponseHandler handler)
	{
		NDRJudgeDataCheckManager judgeManager = NDRJudgeDataCheckManager.Instance;

		JObject jsonParams = new JObject();
		jsonParams["background"] = true;

		jsonParams["gameid"] = this._gameId;

		if(this._isChallengeGame)
		{
			jsonParams["stadium"] = this._selectChallengeStage.StadiumId;
			jsonParams["stage"] = this._selectChallengeStage.StageId;
		}

		JObject jsonResult = new JObject();
		// Counts come from NDRJudgeDataCheckManager as they stand at this call. normal, boost and
		// critical each hold 6 keys of 3 note kinds with 4 counts, so 3 × 6 × 3 × 4 = 216 numbers.
		jsonResult["item"] =  judgeManager.GIFT_NOTE_GET_CNT;
		jsonResult["coin"] =  judgeManager.COIN_NOTE_GET_CNT;
		jsonResult["clear"] = judgeManager.R_GAME_IS_CLEAR;
		jsonResult["remainMusicRate"] = judgeManager.REMAIN_MUSIC_RATE;
		jsonResult["normal"] = this.getJudge("normal");
		jsonResult["boost"] = this.getJudge("boost");
		jsonResult["critical"] = this.getJudge("critical");
		jsonResult["continue"] =  NDRGameDataManager.Instance.R_GAME_DATA.CONTINUE_CNT;
		jsonParams["result"] = jsonResult;

		NDHttpPost.Post("endmusicgame", jsonParams, delegate(int status, JObject json)
			{
				if(status == 1)
				{
					this._result = new NDResult();
					this._result.Init(json["gameresult"].Value<JObject>());
					
					// FailedScene 1 switches to retry mode and builds the story from
					// FailedSceneData.
					if(this._result.FailedScene == 1) {
						this._isRetryConcert = true;
						this._gameStory = new NDGameStory();
						this._gameStory.SetValue(this._result.FailedSceneData);
					}

					// Needs the _gameMusic created by StartMusicGame.
					this._gameMusic.SetValue(json["gameresult"].Value<JObject>());
					
					this.SendTapjoyGame(json["gameresult"].Value<JObject>());
				}
				handler(status, json);
			});
	}

	public void EndMusicGameTutorial(dHttpPost.ResponseHandler handler)
	{
        JObject jsonParams = new JObject();
        jsonParams["background"] = true;
        jsonParams["tutorialtype"] = "musicgame";

        NDHttpPost.Post("tutorialdone", jsonParams, delegate(int status, JObject json) {
            if(status == 1)
            {
                // Only the existing _gameMusic is flagged; no new object is created.
                this._gameMusic.IsTutorial = true;
            }
            handler(status, json);
        });
	}

    public void RetryConcert(dHttpPost.ResponseHandler handler)
    {
        JObject jsonParams = new JObject();
        // The current game id is sent as retryid; the response is only passed to the handler.
        jsonParams["retryid"] = this._gameId;

        NDHttpPost.Post("retryConcert", jsonParams, delegate(int status, JObject json) {
            if(status == 1)
            {

            }
            handler(status, json);
        });
    }

	// ===============================================================================
	// story
	// ===============================================================================

	public void StartStory(dHttpPost.ResponseHandler handler)
	{
		NDHttpPost.Post("startstory", null, delegate(int status, JObject json) {
			if(status == 1)
			{
				// _gameStory must already exist, from SetValue for an ACT type or from the ending
				// data of GetBonus or EndMusicGame.
				this._gameStory.SetValue(json["result"].Value<JObject>());
			}
			handler(status, json);
		});
	}

	public void EndStory(string answer, dHttpPost.ResponseHandler handler)
	{
		JObject jsonParams = new JObject();
		// act is 1 for ACT_1 and 2 for any other type.
		jsonParams["act"] = (this._gameStory.Act == NDGame.Type.ACT_1 ? 1 : 2);
		jsonParams["episode"] = this._gameStory.Episode;
		jsonParams["answer"] = answer;

		NDHttpPost.Post("endstory", jsonParams, delegate(int status, JObject json) {
			if(status == 1)
			{
				this._result = new NDResult();
				this._result.Init(json["gameresult"].Value<JObject>());

				this.SendTapjoyGame(json["gameresult"].Value<JObject>());
			}
			handler(status, json);
		});
	}

	// ===============================================================================

	private void SendTapjoyGame(JObject json)
	{
		NDTapjoy.Category category;
		string category_str = "Stadium ";
		string locate;
		string target = string.Empty;
		
		// In challenge mode the ids come from the selected stage; otherwise from _stadium and
		// _step. For example, stadium UID 3 at step 5 gives category_str "Stadium 3" and locate
		// "3-5".
		if(this._isChallengeGame)
		{
			category = NDTapjoy.Category.Practice1;
			category_str += this._selectChallengeStage.StadiumId;
			locate = this._selectChallengeStage.StadiumId + "-" + this._selectChallengeStage.StageId;
		}
		else
		{
			category = NDTapjoy.Category.Story;
			category_str += this._stadium.UID.ToString();
			locate = this._stadium.UID.ToString() + "-" + this._step.First.ToString();
		}
		
		// Starts as Concert, so any type not listed below, such as DAILYBONUS, is reported as
		// Concert.
		NDTapjoy.Parameter parameter = NDTapjoy.Parameter.Concert;
		if(this._gameType == NDGame.Type.CONCERT)
		{
			parameter = NDTapjoy.Parameter.Concert;
		} 
		else if(this._gameType == NDGame.Type.REHEARSAL)
		{
			parameter = NDTapjoy.Parameter.Rehearsal;
		}
		else if(this._gameType == NDGame.Type.PROMOTION)
		{
			parameter = NDTapjoy.Parameter.SingLesson;
		}
		else if(this._gameType == NDGame.Type.TRAINING)
		{
			parameter = NDTapjoy.Parameter.DanceLesson;
		}
        else if(this._gameType == NDGame.Type.ACT_1)
        {
        	parameter = NDTapjoy.Parameter.Act_1;
        }
        else if(this._gameType == NDGame.Type.ACT_2)
        {
            parameter = NDTapjoy.Parameter.Act_2;
        }

		// target is always empty and the count is always 1.
		NDTapjoyManager.Instance.SendEvent( NDTapjoy.GetCategory(category),
		                                    category_str,
		                                    locate,
		                                    target, 
		                                    NDTapjoy.GetParameter(parameter), 1);
	}

	// ===============================================================================
	private JObject getJudge(string type)
	{
         // Keys map to boostList indexes 5, 0, 1, 2, 3, 4 in the order listed here, as chosen by
         // getJudgeSub.
         JObject json =  new JObject()
         {
                { "0", this.getJudgeSub(type, "0") },
                { "1", this.getJudgeSub(type, "1") },
                { "1.1", this.getJudgeSub(type, "1.1") },
                { "1.15", this.getJudgeSub(type, "1.15") },
                { "1.2", this.getJudgeSub(type, "1.2") },
                { "1.25", this.getJudgeSub(type, "1.25") },
         };

		return json;
	}

	private JObject getJudgeSub(string type, string typeSub)
	{
		NDRJudgeDataCheckManager judgeManager = NDRJudgeDataCheckManager.Instance;
		NDRStatusCnt judgeStatusCnt;
		// normal picks index 0 and boost index 1; any other type, including critical, falls to
		// index 2.
		if(type == "normal")
		{
			judgeStatusCnt = judgeManager.skillStatusCntList[0];
		} 
		else if(type == "boost")
		{
			judgeStatusCnt = judgeManager.skillStatusCntList[1];
		}
		else
		{
			judgeStatusCnt = judgeManager.skillStatusCntList[2];
		}
		NDRBoostCnt judgeBoostCnt;
		// "1" through "1.25" pick indexes 0 to 4; any other string, including "0", picks index 5.
		if(typeSub == "1")
		{
			judgeBoostCnt = judgeStatusCnt.boostList[0];
		}
		else if(typeSub == "1.1")
		{
			judgeBoostCnt = judgeStatusCnt.boostList[1];
		}
		else if(typeSub == "1.15")
		{
			judgeBoostCnt = judgeStatusCnt.boostList[2];
		}
		else if(typeSub == "1.2")
		{
			judgeBoostCnt = judgeStatusCnt.boostList[3];
		}
		else if(typeSub == "1.25")
		{
			judgeBoostCnt = judgeStatusCnt.boostList[4];
		}
		else
		{
			judgeBoostCnt = judgeStatusCnt.boostList[5];
		}
		
		// noteTypeList indexes 0, 1 and 2 become short, long and direction, each with PERFECT,
		// GREAT, GOOD and MISS counts.
		JObject judgeSubJson = new JObject()
			{
				{"short", 
					new JObject()
						{
							{"PERFECT", judgeBoostCnt.noteTypeList[0].perfectCnt},
							{"GREAT", judgeBoostCnt.noteTypeList[0].greatCnt},
							{"GOOD", judgeBoostCnt.noteTypeList[0].goodCnt},
							{"MISS", judgeBoostCnt.noteTypeList[0].missCnt}
						}
				},
				{"long", 
					new JObject()
						{
							{"PERFECT", judgeBoostCnt.noteTypeList[1].perfectCnt},
							{"GREAT", judgeBoostCnt.noteTypeList[1].greatCnt},
							{"GOOD", judgeBoostCnt.noteTypeList[1].goodCnt},
							{"MISS", judgeBoostCnt.noteTypeList[1].missCnt}
						}
				},
				{"direction", 
					new JObject()
						{
							{"PERFECT", judgeBoostCnt.noteTypeList[2].perfectCnt},
							{"GREAT", judgeBoostCnt.noteTypeList[2].greatCnt},
							{"GOOD", judgeBoostCnt.noteTypeList[2].goodCnt},
							{"MISS", judgeBoostCnt.noteTypeList[2].missCnt}
						}
				}
			};
		
		return judgeSubJson;
	}
}
