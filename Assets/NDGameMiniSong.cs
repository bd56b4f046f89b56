/*
 * Reads game settings from a JSON object. NDGameMiniSong.Init calls the base Init and then reads
 * optional keys into fields: stage and stadium numbers, per-judgement tables for score, recovery
 * and HP loss, an item-drop object, a single NDGameMiniSongDifficulty and fever extras.
 * NDGameMiniSongDifficulty converts percentage fields to fractions and keeps the rest as given. An
 * exception inside Init's try is caught and handed to dLog.Analyze. Fields read before the failing
 * key keep their new values.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

/// <summary>
/// タッチダンスの個々の難易度の情報
/// </summary>
public class NDGameMiniSongDifficulty
{
	float						_itemRate;				// アイテム降りる率
	float						_coinRate;				// コイン振る確率
	float						_recoveryRate;			// 回復ノート発生確率
	Pair<float, float>			_feverGauge;			// フィーバーゲージ
	float						_feverTime;				// フィーバー秒
	float						_noteSpeed;				// ノーツスピード
	int							_feverPattern;			// 演出数
	float						_trapRate;				// トラップノート率
	int							_feverNoteCount;		// フィーバータイムにノーツを振る数

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="json"></param>
	public NDGameMiniSongDifficulty(JObject json)
	{
		// Percent fields are divided by 100, so an itemRate of 30 becomes 0.3. trapRate is
		// converted the same way.
		_itemRate			= json["itemRate"].Value<float>()/100.0f;
		_coinRate			= json["coinRate"].Value<float>()/100.0f;
		_recoveryRate		= json["recoveryRate"].Value<float>()/100.0f;
		// FeverGauge pairs max first and charge second. Every key read in this constructor is
		// required, so a missing one makes the lookup or Value call throw.
		_feverGauge			= new Pair<float, float>(json["feverGage"]["max"].Value<float>(), json["feverGage"]["charge"].Value<float>());
		_feverTime			= json["feverTime"].Value<float>();
		_noteSpeed			= json["noteSpeed"].Value<float>();
		_feverPattern		= json["feverPattern_min"].Value<int>();
		_trapRate			= json["trapRate"].Value<float>()/100.0f;
		_feverNoteCount		= json["feverNoteCnt"].Value<int>();
	}

#region Properties
	public float ItemRate						{ get { return _itemRate; }}
	public float CoinRate						{ get { return _coinRate; }}
	public float RecoveryRate					{ get { return _recoveryRate; }}
	public Pair<float, float> FeverGauge		{ get { return _feverGauge; }}
	public float FeverTime						{ get { return _feverTime; }}
	public float NoteSpeed						{ get { return _noteSpeed; }}
	public int FeverPattern						{ get { return _feverPattern; }}
	public float TrapRate						{ get { return _trapRate; }}
	public int FeverNoteCount					{ get { return _feverNoteCount; }}
#endregion
}

/// <summary>
/// タッチダンスコンテナ
/// </summary>
public class NDGameMiniSong : NDGame
{
	int									_stage;				// ステージ情報
	int									_stadium;			// スタジアム情報

	float								_plusFeverSec;
	/// <summary>
	/// Filled from the plusNoteCnt key.
	/// </summary>
	int									_plusFeverNoteCnt;

	/// <summary>
	/// Holds the itemMaxDrop object as parsed, without converting its contents.
	/// </summary>
	JObject																	_jsonItemDrop;
	/// <summary>
	/// Stays null until Init finds stadiumDifficulty, and holds one difficulty object rather than a
	/// list.
	/// </summary>
	NDGameMiniSongDifficulty												_difficulty;
	Dictionary<NDGame.NoteGageType, float>									_noteScoreInfo		= new Dictionary<NDGame.NoteGageType, float>();
	Dictionary<NDGame.NoteGageType, float>									_recoveryInfo		= new Dictionary<NDGame.NoteGageType, float>();
	Dictionary<NDGame.NoteGageType, float>									_decreaseHpInfo		= new Dictionary<NDGame.NoteGageType, float>();

#region Properties
	public JObject JsonItemDrop				{ get { return _jsonItemDrop; }}
	public NDGameMiniSongDifficulty Difficulty { get { return _difficulty; }}
	public Dictionary<NDGame.NoteGageType, float> NoteScoreInfo { get { return _noteScoreInfo; }}
	public Dictionary<NDGame.NoteGageType, float> RecoveryInfo { get { return _recoveryInfo; }}
	public Dictionary<NDGame.NoteGageType, float> DecreaseHpInfo { get { return _decreaseHpInfo; }}
	public float PlusFeverSec					{ get { return _plusFeverSec; }}
	public int PlusFeverNoteCount				{ get { return _plusFeverNoteCnt; }}
	public int Stage							{ get { return _stage; }}
	public int Stadium							{ get { return _stadium; }}
#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="json"></param>
	public override void Init(JObject json)
	{
		// base Init runs outside the try, so its exceptions reach the caller instead of
		// dLog.Analyze.
		base.Init(json);

		try
		{
			// item is reused for every optional key. A missing key leaves its field unchanged, so
			// Difficulty stays null and the numbers stay 0 on a fresh instance.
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
				// Only the four judgement names are mapped, case-sensitively. Add throws on a type
				// already present, such as on a second Init, and that exception goes to the catch
				// below.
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
				_difficulty				= new NDGameMiniSongDifficulty(item.Value<JObject>());

			// フィーバー秒プラス数
			if(json.TryGetValue("plusFeverSec", out item))
				_plusFeverSec			= item.Value<float>();

			// フィーバーノート追加数
			if(json.TryGetValue("plusNoteCnt", out item))
				_plusFeverNoteCnt		= item.Value<int>();
		}
		catch(Exception e){ dLog.Analyze("[NDGameMiniSong] Init Error", e); }
	}

	/// <summary>
	/// 更新
	/// </summary>
	/// <param name="json"></param>
	public override void SetValue(JObject json)
	{
		try{}
		catch(Exception e){ dLog.Analyze("[NDGameMiniSong] SetValue Error", e); }
	}
}
