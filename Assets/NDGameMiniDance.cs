/*
 * Loads game settings from a JSON object. NDGameMiniDance.Init runs the base Init and then reads
 * optional keys: stage and stadium numbers, per-judgement tables for score, recovery and HP loss,
 * an item-drop object, a list of difficulties and two extra-seconds values.
 * NDGameMiniDanceDifficulty reads one difficulty entry and turns its percentage fields into
 * fractions. A missing key leaves its field at its default. A malformed value throws, and the
 * catch rethrows it. SetValue does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDGameMiniDanceDifficulty
{
	int						_difficulty;
	Pair<int, int>			_noteCount;

	float					_itemRate;
	float					_coinRate;
	float					_recoveryRate;
	float					_gameSpeed;

	Pair<float, float>		_feverGauge;
	float					_feverTime;
	float[]					_feverNote			= new float[4];
	float					_longNoteRate;

	float					_feverNoteGap;			// 間隔秒

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="json"></param>
	public NDGameMiniDanceDifficulty(JObject json)
	{
		// The id must convert to an int. For entries built by Init it holds the entry's key, so a
		// key such as "abc" throws here.
		_difficulty			= json["id"].Value<int>();

		// noteCount is an array whose first and last elements form the pair. For example, [10, 15,
		// 20] gives (10, 20), and [12] gives (12, 12).
		int start			= json["noteCount"][0].Value<int>();
		int end				= json["noteCount"].Value<JArray>().Last.Value<int>();

		_noteCount			= new Pair<int, int>(start, end);

		// Percent fields are divided by 100, so 25 becomes 0.25. Speed, the fever gauge values and
		// the times are kept as given.
		_itemRate			= json["itemRate"].Value<float>()/100.0f;
		_coinRate			= json["coinRate"].Value<float>()/100.0f;
		_recoveryRate		= json["recoveryRate"].Value<float>()/100.0f;
		_gameSpeed			= json["speed"].Value<float>();

		_feverGauge			= new Pair<float, float>(json["feverGage"]["max"].Value<float>(), json["feverGage"]["charge"].Value<float>());
		_feverTime			= json["feverTime"].Value<float>();

		// Indexes 0 to 3 hold the normal, two, three and trap rates in that order, each as a
		// fraction.
		_feverNote[0]		= json["note"]["normal"].Value<float>()/100.0f;
		_feverNote[1]		= json["note"]["two"].Value<float>()/100.0f;
		_feverNote[2]		= json["note"]["three"].Value<float>()/100.0f;
		_feverNote[3]		= json["note"]["trap"].Value<float>()/100.0f;
		_longNoteRate		= json["longNoteRate"].Value<float>()/100.0f;
		_feverNoteGap		= json["feverNote_term"].Value<float>();
	}

	#region Properties
	public int Difficulty				{ get { return _difficulty; }}
	public Pair<int, int> NoteCount		{ get{ return _noteCount; }}

	public float ItemRate				{ get { return _itemRate; }}
	public float CoinRate				{ get { return _coinRate; }}
	public float RecoveryRate			{ get { return _recoveryRate; }}
	public float GameSpeed				{ get { return _gameSpeed; }}

	public Pair<float, float> FeverGauge{ get { return _feverGauge; }}
	public float FeverTime				{ get { return _feverTime; }}
	public float[] FeverNote			{ get { return _feverNote; }}
	public float LongNoteRate			{ get { return _longNoteRate; }}

	public float FeverNoteGap			{ get { return _feverNoteGap; }}

	#endregion
}

/// <summary>
/// タッチダンスクラス
/// </summary>
public class NDGameMiniDance : NDGame
{
	int									_stadium;
	int									_stage;

	float								_plusFeverSec;
	float								_plusNoteInvisibleSec;

	JObject																	_jsonItemDrop;
	Dictionary<NDGame.NoteGageType, float>									_noteScoreInfo		= new Dictionary<NDGame.NoteGageType, float>();
	Dictionary<NDGame.NoteGageType, float>									_recoveryInfo		= new Dictionary<NDGame.NoteGageType, float>();
	Dictionary<NDGame.NoteGageType, float>									_decreaseHpInfo		= new Dictionary<NDGame.NoteGageType, float>();

	List<NDGameMiniDanceDifficulty>											_arrDifficulty		= new List<NDGameMiniDanceDifficulty>();

	/// <summary>
	/// プロパティ
	/// </summary>
	#region Properties
	public float PlusFeverSec				{ get { return _plusFeverSec; }}
	public float PlusNoteInvisibleSec		{ get { return _plusNoteInvisibleSec; }}
	public JObject JsonItemDrop				{ get { return _jsonItemDrop; }}
	public List<NDGameMiniDanceDifficulty> ArrDifficulty	{ get { return _arrDifficulty; }}

	public Dictionary<NDGame.NoteGageType, float> NoteScoreInfo { get { return _noteScoreInfo; }}
	public Dictionary<NDGame.NoteGageType, float> RecoveryInfo { get { return _recoveryInfo; }}
	public Dictionary<NDGame.NoteGageType, float> DecreaseHpInfo { get { return _decreaseHpInfo; }}

	public int Stage						{ get { return _stage; }}
	public int Stadium						{ get { return _stadium; }}

	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="json"></param>
	public override void Init(JObject json)
	{
		base.Init(json);

		try
		{
			// item is reused for every optional key. An absent key leaves its field unchanged, so
			// stage, stadium and both seconds values stay 0 on a fresh instance.
			JToken	item;

			// ステージ情報
			if(json.TryGetValue("stage", out item))
				_stage					= item.Value<int>();

			// スタジアム情報
			if(json.TryGetValue("stadium", out item))
				_stadium				= item.Value<int>();

			// 判定ノーツスコアー情報
			if(json.TryGetValue("noteScore", out item))
			{
				// Only the four judgement names are mapped, matched case-sensitively, and other
				// keys are skipped. Add throws if the type is already present, as on a second Init
				// of the same instance, and the catch rethrows that exception.
				foreach(var tmp in item.Value<JObject>())
				{
					if(tmp.Key == "PERFECT")
						_noteScoreInfo.Add(NDGame.NoteGageType.PERFECT, tmp.Value.Value<float>());

					else if(tmp.Key == "GREAT")
						_noteScoreInfo.Add(NDGame.NoteGageType.GREAT, tmp.Value.Value<float>());

					else if(tmp.Key == "GOOD")
						_noteScoreInfo.Add(NDGame.NoteGageType.GOOD, tmp.Value.Value<float>());

					else if(tmp.Key == "MISS")
						_noteScoreInfo.Add(NDGame.NoteGageType.MISS, tmp.Value.Value<float>());
				}
			}

			// 回復ゲージ時の回復量
			if(json.TryGetValue("recovery", out item))
			{
				foreach (var tmp in item.Value<JObject>())
				{
					if(tmp.Key == "PERFECT")
						_recoveryInfo.Add(NDGame.NoteGageType.PERFECT, tmp.Value.Value<float>());

					else if(tmp.Key == "GREAT")
						_recoveryInfo.Add(NDGame.NoteGageType.GREAT, tmp.Value.Value<float>());

					else if(tmp.Key == "GOOD")
						_recoveryInfo.Add(NDGame.NoteGageType.GOOD, tmp.Value.Value<float>());

					else if(tmp.Key == "MISS")
						_recoveryInfo.Add(NDGame.NoteGageType.MISS, tmp.Value.Value<float>());
				}
			}

			// HP減少情報
			if(json.TryGetValue("decreaseHp", out item))
			{
				foreach (var tmp in item.Value<JObject>())
				{
					if(tmp.Key == "PERFECT")
						_decreaseHpInfo.Add(NDGame.NoteGageType.PERFECT, tmp.Value.Value<float>());

					else if(tmp.Key == "GREAT")
						_decreaseHpInfo.Add(NDGame.NoteGageType.GREAT, tmp.Value.Value<float>());

					else if(tmp.Key == "GOOD")
						_decreaseHpInfo.Add(NDGame.NoteGageType.GOOD, tmp.Value.Value<float>());

					else if(tmp.Key == "MISS")
						_decreaseHpInfo.Add(NDGame.NoteGageType.MISS, tmp.Value.Value<float>());
				}
			}

			// アイテム情報
			if(json.TryGetValue("itemMaxDrop", out item))
				_jsonItemDrop			= json["itemMaxDrop"].Value<JObject>();

			// 難易度情報
			if(json.TryGetValue("stadiumDifficulty", out item))
			{
				// Clear makes a repeated Init replace the difficulty list instead of appending to
				// it.
				_arrDifficulty.Clear();

				// List order follows the property order inside stadiumDifficulty.
				foreach(var tmp in item.Value<JObject>())
				{
					// The entry's key is written into its own id field, changing the input JSON,
					// so the constructor can read it as Difficulty. For example, key "2" gives
					// Difficulty 2.
					tmp.Value.Value<JObject>()["id"] = tmp.Key;

					var add = new NDGameMiniDanceDifficulty(tmp.Value.Value<JObject>());
					_arrDifficulty.Add(add);
				}
			}

			// プラスフィーバー秒
			if(json.TryGetValue("plusFeverSec", out item))
				_plusFeverSec			= item.Value<float>();

			// プラスノートインビジブル秒
			if(json.TryGetValue("plusNoteInvisibleSec", out item))
				_plusNoteInvisibleSec	= item.Value<float>();

		}
		catch(Exception e){ throw e; }
	}

	/// <summary>
	/// 更新
	/// </summary>
	/// <param name="json"></param>
	public override void SetValue(JObject json)
	{
		try{}
		catch(Exception e){ throw e; }
	}
}
