/*
 * Holds the logged-in account's profile and currencies, filled from server JSON into protected
 * fields that subclasses share. Init reads the login or signup command and writes the user id and
 * email to PlayerPrefs. SetValue reads the init payload. Both go through read, which leaves a
 * field untouched when its key is absent or null, so a partial response keeps earlier values.
 * MainUnit falls back to an inventory lookup by id, and TutorialValue changes cash in memory
 * before animating the top bar.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// ログインユーザー（NDFriendの基底）。login/signup応答と init から値を受け取る。
/// </summary>
public class NDAccount : NDData
{
	/// <summary>
	/// PlayerPrefs keys; of these, only the id, email and invite keys are written in this class.
	/// </summary>
	public const string PREF_USERID = "pref_userid";
	public const string PREF_USEREMAIL = "pref_useremail";
	public const string PREF_USEREMAIL_INVITE = "pref_useremail_invite";
	public const string PREF_SETTING_BGM = "pref_setting_bgm";
	public const string PREF_SETTING_FX = "pref_setting_fx";
	public const string PREF_SETTING_PUSH = "pref_setting_push";
	public const string PREF_SETTING_VIB = "pref_setting_vib";
	public const string PREF_SETTING_GAMESYNC = "pref_setting_gamesync";
	public const string PREF_SETTING_GAMESOUND = "pref_setting_gamesound";
	public const string PREF_SETTING_GRAPHIC = "pref_setting_graphic";

	protected string _userId = string.Empty;
	protected string _userEmail = string.Empty;
	protected string _userName = string.Empty;
	protected string _userTag = string.Empty;
	protected string _userComment = string.Empty;
	protected int _level;
	protected int _cost;
	protected int _cash;
	protected int _gold;
	protected int _friendPoint;
	protected int _ticketChallenge;
	protected int _totalFan;
	protected int _maxInventory;
	protected int _inventoryCashDeck;
	protected int _tutorialStep;
	/// <summary>
	/// Allocated up front so SetValue can assign its members in place; it stays at zero until an
	/// exp object arrives.
	/// </summary>
	protected Tuple<int, int, float> _exp = new Tuple<int, int, float>();
	protected long _lastLoginTime;
	protected NDUnit _mainUnit;
	protected string _mainUnitId = string.Empty;
	protected int _rank;
	protected int _rankFan;
	protected float _rankPercent;

	public string UserId { get { return _userId; } set { _userId = value; } }
	public string UserEmail { get { return _userEmail; } set { _userEmail = value; } }
	public string UserName { get { return _userName; } }
	public string UserTag { get { return _userTag; } }
	/// <summary>
	/// Joins name and tag, so "abc" and "123" give "abc(123)"; an empty tag still yields the
	/// parentheses.
	/// </summary>
	public string UserNameWithTag { get { return _userName + "(" + _userTag + ")"; } }
	public string UserComment { get { return _userComment; } }
	public int Level { get { return _level; } }
	public int Cost { get { return _cost; } }
	public int Cash { get { return _cash; } set { _cash = value; } }
	public int Gold { get { return _gold; } }
	public int FriendPoint { get { return _friendPoint; } }
	public int TicketChallenge { get { return _ticketChallenge; } }
	public int TotalFan { get { return _totalFan; } }
	public int MaxInventory { get { return _maxInventory; } }
	public int InventoryCashDeck { get { return _inventoryCashDeck; } }
	public int TutorialStep { get { return _tutorialStep; } set { _tutorialStep = value; } }
	/// <summary>First=現在経験値, Second=次ランクまでの経験値, Third=割合</summary>
	public Tuple<int, int, float> Exp { get { return _exp; } }
	public long LastLoginTime { get { return _lastLoginTime; } }
	/// <summary>フレンドは応答のユニット、本人は所持ユニット（init.maincostume）</summary>
	public NDUnit MainUnit { get { return _mainUnit ?? NDInventoryManager.Instance.GetMyUnit(_mainUnitId); } }
	public int Rank { get { return _rank; } set { _rank = value; } }
	public int RankFan { get { return _rankFan; } set { _rankFan = value; } }
	public float RankPercent { get { return _rankPercent; } set { _rankPercent = value; } }

	/// <summary>
	/// login/signup応答（data全体）: 各コマンドの userid, email を保存する
	/// </summary>
	public override void Init(JObject json)
	{
		JToken tok;
		// The login command wins when both are present; with neither, nothing is read or stored.
		if (!json.TryGetValue("login", out tok) && !json.TryGetValue("signup", out tok))
			return;
		JObject cmd = tok.Value<JObject>();
		// PlayerPrefs is written only when the key is present and non-null, so an absent email
		// keeps both the in-memory value and the stored one.
		if (read(cmd, "userid", ref _userId))
			PlayerPrefs.SetString(PREF_USERID, _userId);
		if (read(cmd, "email", ref _userEmail))
			PlayerPrefs.SetString(PREF_USEREMAIL, _userEmail);
		// Runs after the email read, so an address kept from an earlier response also suppresses
		// the flag; once set to 1 it is not cleared here.
		if (string.IsNullOrEmpty(_userEmail) && PlayerPrefs.GetInt(PREF_USEREMAIL_INVITE, 0) == 0)
			PlayerPrefs.SetInt(PREF_USEREMAIL_INVITE, 1);	// メール未登録: メイン画面で一度だけ会員加入を勧める
	}

	/// <summary>
	/// init: usertag, profile{nick,comment,level,cost}, cash, gold, friendPoint, ticket, totalFan,
	/// maxInventory, cashDeck, tutorialStep, maincostume, exp{current,next}
	/// </summary>
	public override void SetValue(JObject json)
	{
		JToken tok;
		read(json, "usertag", ref _userTag);
		if (json.TryGetValue("profile", out tok))
		{
			JObject profile = tok.Value<JObject>();
			read(profile, "nick", ref _userName);
			read(profile, "comment", ref _userComment);
			read(profile, "level", ref _level);
			read(profile, "cost", ref _cost);
		}
		read(json, "cash", ref _cash);
		read(json, "gold", ref _gold);
		read(json, "friendPoint", ref _friendPoint);
		read(json, "ticket", ref _ticketChallenge);
		read(json, "totalFan", ref _totalFan);
		read(json, "maxInventory", ref _maxInventory);
		read(json, "cashDeck", ref _inventoryCashDeck);
		read(json, "tutorialStep", ref _tutorialStep);
		read(json, "maincostume", ref _mainUnitId);
		if (json.TryGetValue("exp", out tok))
		{
			_exp.First = tok["current"].Value<int>();
			_exp.Second = tok["next"].Value<int>();
			// Progress ratio: current 30 and next 120 give 0.25, while a next of zero or less
			// gives 0 instead of dividing.
			_exp.Third = _exp.Second > 0 ? (float)_exp.First / _exp.Second : 0f;
		}
	}

	/// <summary>
	/// チュートリアルのGEM支給: 次に案内する「1回ガチャる」の分を持たせ、トップバーに表示する
	/// </summary>
	public void TutorialValue()
	{
		// Uses the first GachaInfo entry's Price1; cash changes only in memory here, and the top
		// bar animation plays afterwards.
		_cash += NDShopManager.Instance.GachaInfo[0].Price1;
		NDUIManager.Instance.FindView<NDMainTopView>("NDMainTopView").AniBuyCash();
	}

	/// <summary>
	/// Returns false and leaves field unchanged when the key is missing or holds JSON null;
	/// otherwise converts the token to T and assigns it.
	/// </summary>
	static bool read<T>(JObject json, string key, ref T field)
	{
		JToken tok;
		if (!json.TryGetValue(key, out tok) || tok.Type == JTokenType.Null)
			return false;
		field = tok.Value<T>();
		return true;
	}
}
