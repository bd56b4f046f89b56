/*
 * Parses the result payload of a finished game into gold, success, level/exp/fan before-after
 * values, drops, continue items, a recommended friend and lucky gifts grouped by part. Init only
 * delegates to SetValue, so both perform a full parse. Dropped costumes are clones of the
 * inventory manager's constant costumes, and dropped materials are built from their id keys. List
 * and dictionary results are rebuilt on every call, while the optional level, exp, fan and table
 * blocks keep their previous values when absent.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class NDResult : NDData {
    
    //gold
    protected NDGame.Type _gameType;
    protected int _gold;
    
    //레벨 정보 : 기존정보
    protected Pair<int,int> _level = new Pair<int, int>();
    //exp 정보 : 기존정보
    protected Pair<int, int> _exp = new Pair<int, int>();
    //exp 정보 : 잔여 경험치
    protected int _remainExp;
    //팬 정보 : 기존정보
    protected Tuple<int,int,int> _fan = new Tuple<int, int, int>();
    //대전 결과
    protected bool _success;
    //실패 씬
    protected int _failedScene;
    //레벨업 했는지
    protected bool _isLevelup;
    //드랍 악세서리
    protected List<NDItem> _arrDropItems;
    //계속하기 악세서리
    protected List<NDItem> _arrContinueItems;
    //추천 친구
    protected NDFriend _recommendFriend;
    //레벨 테이블
    protected Newtonsoft.Json.Linq.JObject _levelTable = new Newtonsoft.Json.Linq.JObject();
    //실패팝업정보
    protected Newtonsoft.Json.Linq.JObject _failedSceneData = new Newtonsoft.Json.Linq.JObject();
    //럭키 드랍 정보
    protected Dictionary<NDInventoryManager.PART, List<NDGift>> _dicDropLucky;
	
    public NDResult()
    {
        
    }
    
    public int Gold {
        get { return _gold; }
    }
    
    public int RemainExp {
        get { return _remainExp; }
    }
    
    public int FailedScene {
        get { return _failedScene; }
    }
    
    public bool Success {
        get { return _success; }
    }
    
    public bool IsLevelup {
        get { return _isLevelup; }
    }
    
    public NDFriend RecommendFriend {
        get { return _recommendFriend; }
    }
    
    public Tuple<int,int,int> Fan {
        get { return _fan; }
    }
    
    public Pair<int,int> Level {
        get { return _level; }
    }
    
    public Pair<int, int> Exp {
        get { return _exp; }
    }
    
    public JObject LevelTable {
        get { return _levelTable; }
    }
    
    public JObject FailedSceneData {
        get { return _failedSceneData; }
    }
    
    public List<NDItem> DropItems {
        get { return _arrDropItems; }
    }
    
    public List<NDItem> ContinueItems {
        get { return _arrContinueItems; }
    }
    
    public Dictionary<NDInventoryManager.PART, List<NDGift>> DicDropLucky {
        get { return _dicDropLucky; }
    }

	public override void Init (JObject json)
	{
		SetValue(json);
	}

	// gameresult : gold, success, failedScene, level{before,after}, exp{before,after}, fan{before,after,next}, levelTable{level:{start,end}},
	// drops{item[costumeid], material{matid:count}}, continueItems[costumeid], recommendFriend{userid, profile, stats}, lucky{PART:[gift]},
	// failedSceneData{failedScene, npc, conversation} (the story played after a failed concert)
	public override void SetValue (JObject json)
	{
        try{
			JToken token;
			// These three keys are read unconditionally, unlike the optional blocks that follow.
			_gold = json["gold"].Value<int>();
			_success = json["success"].Value<bool>();
			_failedScene = json["failedScene"].Value<int>();
			if(json.TryGetValue("level", out token))
			{
				_level = new Pair<int, int>(token["before"].Value<int>(), token["after"].Value<int>());
				// Counts as a level-up only when "after" exceeds "before": 4 then 5 gives true,
				// and 5 then 5 gives false. Without a "level" block, both fields keep their
				// earlier values.
				_isLevelup = _level.Second > _level.First;
			}
			if(json.TryGetValue("exp", out token))
				_exp = new Pair<int, int>(token["before"].Value<int>(), token["after"].Value<int>());
			if(json.TryGetValue("fan", out token))
				_fan = new Tuple<int, int, int> { First = token["before"].Value<int>(), Second = token["after"].Value<int>(), Third = token["next"].Value<int>() };
			if(json.TryGetValue("levelTable", out token))
				_levelTable = token.Value<JObject>();
			if(json.TryGetValue("failedSceneData", out token))
				_failedSceneData = token.Value<JObject>();
			// Recreated on every call, so a second SetValue does not append to the previous drops.
			_arrDropItems = new List<NDItem>();
			if(json.TryGetValue("drops", out token))
			{
				// Inside "drops", both "item" and "material" are read. Each costume is cloned, so
				// dropped items do not share state with the constant definitions.
				foreach(JToken id in token["item"])
					_arrDropItems.Add((NDItem)NDInventoryManager.Instance.GetConstCostum(id.Value<string>()).Clone());
				foreach(JProperty mat in token["material"].Value<JObject>().Properties())
				{
					NDMaterial material = new NDMaterial();
					// The material key is parsed as TYPE_GRADE and its value becomes the count.
					// For example, "CASUAL_2": 3 gives CASUAL grade 2 with count 3.
					material.Init(mat.Name);
					material.Count = mat.Value.Value<int>();
					_arrDropItems.Add(material);
				}
			}
			_arrContinueItems = new List<NDItem>();
			if(json.TryGetValue("continueItems", out token))
				foreach(JToken id in token)
					_arrContinueItems.Add((NDItem)NDInventoryManager.Instance.GetConstCostum(id.Value<string>()).Clone());
			// Reset first; a friend is built only when the value is a JSON object, so a null or
			// any other token leaves this null.
			_recommendFriend = null;
			if(json.TryGetValue("recommendFriend", out token) && token.Type == JTokenType.Object)
			{
				_recommendFriend = new NDFriend();
				_recommendFriend.Init(token.Value<JObject>());
			}
			_dicDropLucky = new Dictionary<NDInventoryManager.PART, List<NDGift>>();
			if(json.TryGetValue("lucky", out token))
			{
				foreach(JProperty part in token.Value<JObject>().Properties())
				{
					List<NDGift> gifts = new List<NDGift>();
					foreach(JToken drop in part.Value)
					{
						NDGift gift = new NDGift();
						gift.Init(drop.Value<JObject>());
						gifts.Add(gift);
					}
					// The property name must match a PART member exactly, because Enum.Parse here
					// is case-sensitive. An unknown name throws, and the exception propagates
					// through the rethrow.
					_dicDropLucky[(NDInventoryManager.PART)System.Enum.Parse(typeof(NDInventoryManager.PART), part.Name)] = gifts;
				}
			}
		}catch(System.Exception e){
			throw e;
		}
	}
}
