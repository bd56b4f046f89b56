/*
 * Shows a ranking popup. When the popup is added to a parent, it requests the rank list from
 * NDAccountManager, and the reply fills in the signed-in user's summary, the countdown to the
 * weekly limit and the table. The popup is also the dTableView delegate, so the table asks it for
 * the cell count and for cells built from the stored list. The table is initialized only inside
 * that reply, after _arrRank has been set.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NDRankPopup : NDView, dTableViewDelegate
{
	public TMPro.TextMeshProUGUI _txtRank;
	public TMPro.TextMeshProUGUI _txtPercent;
	public TMPro.TextMeshProUGUI _txtName;
	public TMPro.TextMeshProUGUI _txtMessage;
	public TMPro.TextMeshProUGUI _txtFan;
	public TMPro.TextMeshProUGUI _txtTime;
	public RawImage _imgProfile;
	/// <summary>
	/// Holds the rank entries from the server reply. It stays null until the GetRankList callback
	/// runs, which is why the table is set up only after it is filled.
	/// </summary>
	private List<NDFriend> _arrRank;

	/// <summary>
	/// Render texture of the user's profile shot, released in OnDestroy.
	/// </summary>
	private dRenderTexture _profile;

	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
	public GameObject _cell;

	public NDRankPopup()
	{
	}

	public override void OnCreate()
	{
		// Registers the popup as delegate so the table can call back for counts and cells.
		this._tblView.Delegate = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this._txtRank = null;
		this._txtPercent = null;
		this._txtName = null;
		this._txtMessage = null;
		this._txtFan = null;
		this._txtTime = null;
		this._tblView = null;
		this._cell = null;
		// The shot arrives asynchronously, so it may not exist yet when the popup is destroyed.
		if (this._profile != null)
		{
			this._profile.Release();
		}
		this._profile = null;
		this._imgProfile.texture = null;
	}

	public override void AddView(GameObject parent)
	{
		base.AddView(parent);
		NDAccountManager.Instance.GetRankList(delegate(int status, JObject json, List<NDFriend> value)
		{
			this._arrRank = value;
			this.initUser();
			// weeklimit is read as a long, and initWeekTime treats its difference from RealTime as
			// seconds.
			this.initWeekTime(json["weeklimit"].Value<long>());
			this._tblView.Init();
			this._tblView.invalidate();
		});
	}

	private void initUser()
	{
		NDAccount mainUser = NDAccountManager.Instance.MainUser;
		this._txtRank.text = "ランク\n" + mainUser.Rank.ToString();
		this._txtPercent.text = "上位\n" + mainUser.RankPercent.ToString() + " %";
		this._txtName.text = mainUser.UserName;
		this._txtMessage.text = mainUser.UserComment;
		this._txtFan.text = mainUser.RankFan.ToString() + " Fan";
		NDDollProfileScene.TakeShot(mainUser, delegate(dRenderTexture picture)
		{
			this._profile = picture;
			this._imgProfile.texture = (Texture)picture.Texture;
			this._imgProfile.color = Color.white;
		});
	}

	private void initWeekTime(long time)
	{
		// Only the largest unit is shown: 90000 seconds is 1 day 1 hour and shows 1 day. Anything
		// under an hour, including a deadline already passed, falls to the fixed one-hour text.
		double seconds = (double)time - NDAccountManager.Instance.RealTime;
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		string text = string.Empty;
		if (timeSpan.Days > 0)
		{
			text = string.Format("残り日数 : {0}日", timeSpan.Days);
		}
		else if (timeSpan.Hours > 0)
		{
			text = string.Format("残り時間 : {0}時", timeSpan.Hours);
		}
		else
		{
			text = string.Format("残り時間 : 1時", new object[0]);
		}
		this._txtTime.text = text;
	}

	public int GetCellCount()
	{
		return this._arrRank.Count;
	}

	public Rect GetCellRect()
	{
		// Every cell is sized from the template's rect.
		return this._cell.GetComponent<RectTransform>().rect;
	}

	public float GetCellHeight(int index)
	{
		return 0f;
	}

	public GameObject GetCell(int index)
	{
		// Each call builds a fresh copy of the template and fills it from the rank entry at the
		// same index.
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this._cell);
		NDRankCell component = gameObject.GetComponent<NDRankCell>();
		component.SetCell(this._arrRank[index]);
		return gameObject;
	}

	public void FocusCellIndex(int index)
	{
	}

	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
}
