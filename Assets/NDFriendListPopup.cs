/*
 * A popup that lists friends in one of four modes: mutual friends, received requests, sent
 * requests and recommended users. InitView sets the layout and texts for the mode, then fetches
 * the list asynchronously from NDAccountManager, stores it and reloads the table. The table, with
 * this popup as its delegate, builds NDFriendListCell rows through GetCellCount and GetCell. Rows
 * call RemoveFriend after a successful action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDFriendListPopup : NDView , dTableViewDelegate
{
	[Flags]
	public enum ViewType
	{
		FRIEND		= 1,
		CHEKEIN     = 2,
		CHEKEOUT	= 3,
		SEARCH		= 4,	
	}


	public GameObject _btnClose;
	public GameObject _btnSearch;
	
	public TextMeshProUGUI _txtTitle;
	public TextMeshProUGUI _txtCount;
	public TextMeshProUGUI _txtDesc;

	private ViewType _viewType;
	/// <summary>
	/// Each fetch callback replaces this list, and it is set to null on RemoveView and on destroy.
	/// </summary>
	private List<NDFriend> _arrFriend;
	private int _curCount;
	private int _maxCount;


	#region TableView

	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
		
	public GameObject _cell;

	#endregion

	public override void OnStart ()
	{
		_tblView.Delegate = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_btnClose = null;
		_btnSearch = null;

		_txtTitle = null;
		_txtCount = null;
		_txtDesc = null;

		_tblView = null;
		_cell = null;
		
		if (_arrFriend != null)
		{
			_arrFriend.Clear();
			_arrFriend = null;
		}
	}

	public override void RemoveView ()
	{
		base.RemoveView ();
		if (_arrFriend != null)
		{
			_arrFriend.Clear();
			_arrFriend = null;
		}
	}

	public void InitView(int type)
	{
		_tblView.Init();
		_viewType = (ViewType)type;
		// Only SEARCH shows the search button, with the close button moved to x = -160; the other
		// modes centre it at x = 0. An int outside 1 to 4 also takes this branch but fetches
		// nothing.
		if (_viewType == ViewType.FRIEND || _viewType == ViewType.CHEKEIN || _viewType == ViewType.CHEKEOUT)
		{
			_btnClose.GetComponent<RectTransform>().localPosition = new Vector3(0, _btnClose.GetComponent<RectTransform>().localPosition.y, 0); 
			_btnSearch.SetActive(false);
		}
		else
		{
			_btnClose.GetComponent<RectTransform>().localPosition = new Vector3(-160, _btnClose.GetComponent<RectTransform>().localPosition.y, 0); 
			_btnSearch.SetActive(true);
		}

		if (_viewType == ViewType.FRIEND)
		{
			_txtTitle.text = "フレンドリスト";
			_txtDesc.text = "フレンドになった相手の確認、\nリストからの削除などを行う事が出来ます。";

			NDAccountManager.Instance.GetFriend(delegate(int status, JObject json, List<NDFriend> value) {
				_arrFriend = value;
				_tblView.invalidate();
				// Opening the friend list resets the friend count alert to 0.
				NDAccountManager.Instance.Alert.SetCount(NDAlert.Type.FRIEND_COUNT, 0);
				initCount(json);
			});
		}
		else if (_viewType == ViewType.CHEKEIN) // 承認まち
		{
			_txtTitle.text = "フレンド承認";
			_txtDesc.text = "フレンド申請が来てないかチェック！";

			NDAccountManager.Instance.GetReceiveFriendRequest(delegate(int status, JObject json, List<NDFriend> value) {
				_arrFriend = value;
				_tblView.invalidate();
				initCount(json);
			});
		}
		else if (_viewType == ViewType.CHEKEOUT) // 確認中
		{
			_txtTitle.text = "フレンド申請中";
			_txtDesc.text = "フレンド申請相手の確認、申請取消を行う事ができます。";

			NDAccountManager.Instance.GetSendFriendRequest(delegate(int status, JObject json, List<NDFriend> value) {
				_arrFriend = value;
				_tblView.invalidate();
				initCount(json);
			});
		}
		else if (_viewType == ViewType.SEARCH) // 検索
		{
			_txtTitle.text = "ID検索";
			_txtDesc.text = "ID検索で、新たなフレンドを探しましょう！";

			NDAccountManager.Instance.GetRecommendFriend(delegate(int status, JObject json, List<NDFriend> value) {
				_arrFriend = value;
				_tblView.invalidate();
				initCount(json);
			});
		}
	}

	public void initCount(JObject json)
	{
		JToken jtoken;
		// With a cnt object such as current 12 and max 50, the label shows 12/50. Without cnt, the
		// label is hidden.
		if (json.TryGetValue("cnt", out jtoken))
		{
			_curCount = json["cnt"]["current"].Value<int>();
			_maxCount = json["cnt"]["max"].Value<int>();
			
			_txtCount.gameObject.SetActive(true);
			_txtCount.text = "保有数 : " + _curCount + "/" + _maxCount;
		}
		else
		{
			_txtCount.gameObject.SetActive(false);
		}
	}

	//フレンドリストから削除する
	public void RemoveFriend(NDFriend friend, JObject json)
	{
		// NotifyDestroy makes each registered cell destroy itself, so the table is not reloaded
		// here. The list is shortened so that row indexes and counts match.
		friend.NotifyDestroy();
		_arrFriend.Remove(friend);

		initCount(json);
	}
	
	//フレンドリストに挿入する
	public void AddFriend(NDFriend friend, JObject json)
	{
		// New friends go to the top, and the table is rebuilt.
		_arrFriend.Insert(0, friend);
		_tblView.invalidate();
		
		initCount(json);
	}

	public int GetCellCount()
	{
		// Before the first fetch returns, the list is null and the table has no rows.
		if (_arrFriend != null)
			return _arrFriend.Count;
		
		return 0;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}

	public float GetCellHeight(int index)
	{
		return 0;
	}
	
	public GameObject GetCell(int index)
	{
		// Each call instantiates a fresh row from the _cell prefab and binds it to the friend at
		// that index.
		GameObject obj = Instantiate(_cell) as GameObject;
		NDFriendListCell cell = obj.GetComponent<NDFriendListCell>();
		cell.SetCell(index, _arrFriend[index], _viewType, this);
		return obj;
	}

	public void FocusCellIndex(int index)
	{
		
	}

	public void onCellClicked(dTableViewCell cell , int index)
	{
		
	}
}
