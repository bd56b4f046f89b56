/*
 * One row of a friend list, whose buttons and actions depend on the list's ViewType. SetCell fills
 * the row from an NDFriend and registers the cell with that friend, so the friend's refresh and
 * destroy notifications reach notifyRefresh and notifyDestroy. Button taps send account-manager
 * requests. On success, a dialog appears and the owning NDFriendListPopup removes the friend,
 * which destroys this row through the destroy notification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDFriendListCell : dTableViewCell {
	private NDFriendListPopup.ViewType _type;
	private int _index;
	private NDFriend _friend;
	/// <summary>
	/// Holds the snapshot from NDDollProfileScene.TakeShot so that OnDestroy can release it.
	/// </summary>
	private dRenderTexture _profile;

	#region UI Prop

	public TextMeshProUGUI _txtRank;
	public TextMeshProUGUI _txtName;
	public TextMeshProUGUI _txtMessage;
	public TextMeshProUGUI _txtLastLogin;
	
	public TextMeshProUGUI _txtStat1;
	public TextMeshProUGUI _txtStat2;
	public TextMeshProUGUI _txtStat3;

	public TextMeshProUGUI _btnOkTxt;

	public GameObject _btnLeft;
	public GameObject _btnOk;

	public NDFriendListPopup _parentList;

	public RawImage _imgProfile;

	public Sprite spFind;
	public Sprite spAdd;
	public Sprite spDelete;
	
	#endregion

	public void SetCell(int index, NDFriend friend, NDFriendListPopup.ViewType type, NDFriendListPopup parentList) 
	{
		_type = type;
		_index = index;
		_friend = friend;

		_friend.AddComponent (this);

		_parentList = parentList;

		// The OK button needs children named txtTitle, imgIcon and bg; if one is missing,
		// GetComponent is called on null and throws.
		TextMeshProUGUI _txtM = _btnOk.transform.FindChild("txtTitle").GetComponent<TextMeshProUGUI>();
		Image _imgM = _btnOk.transform.FindChild("imgIcon").GetComponent<Image>();
		Image _bgM = _btnOk.transform.FindChild("bg").GetComponent<Image>();

		// FRIEND and CHEKEIN show the left button on gradient material 2. CHEKEOUT and SEARCH hide
		// it and use material 3. Each type sets its own icon and label.
		if (type == NDFriendListPopup.ViewType.FRIEND) 
		{
			_btnLeft.SetActive(true);
			_imgM.sprite = spFind;
			_bgM.material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			_btnOkTxt.text = "インフォ";
		}
		else if (type == NDFriendListPopup.ViewType.CHEKEIN) 
		{
			_btnLeft.SetActive(true);
			_imgM.sprite = spAdd;
			_bgM.material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			_btnOkTxt.text = "承認";
		}
		else if (type == NDFriendListPopup.ViewType.CHEKEOUT) 
		{
			_btnLeft.SetActive(false);
			_imgM.sprite = spDelete;
			_bgM.material = Resources.Load<Material>("UI/Material/UIGradient_Color_3");
			_btnOkTxt.text = "取消";
		}
		else if (type == NDFriendListPopup.ViewType.SEARCH) 
		{
			_btnLeft.SetActive(false);
			_imgM.sprite = spAdd;
			_bgM.material = Resources.Load<Material>("UI/Material/UIGradient_Color_3");
			_btnOkTxt.text = "招待";
		}
		
		_imgM.SetNativeSize();

		_txtRank.text = "ランク" + friend.Level;
		_txtName.text = friend.UserName;
		_txtMessage.text = friend.UserComment;
		_txtLastLogin.text = friend.GetLastLoginTime();
		// The friend's main unit needs at least three Stat entries.
		_txtStat1.text = friend.MainUnit.Stat[0].ToString();
		_txtStat2.text = friend.MainUnit.Stat[1].ToString();
		_txtStat3.text = friend.MainUnit.Stat[2].ToString();

		//店員さん
		if (NDApplication.Instance.Code != _friend.FriendMscode)
		{
			_txtM.text = "STORE";
		}

		// The snapshot arrives asynchronously; its callback sets the texture and turns the image
		// white.
		NDDollProfileScene.TakeShot(friend, delegate(dRenderTexture picture) {
			_profile = picture;
			_imgProfile.texture = picture.Texture;
			_imgProfile.color = Color.white;
		});
	}

	protected override void notifyRefresh(object source)
	{
		// Only a source whose exact type is NDFriend, not a subclass, redraws the row from the
		// stored values.
		if (source.GetType().Equals(typeof(NDFriend)))
		{
			SetCell(_index, _friend, _type, _parentList);
		}
	}
	
	protected override void notifyDestroy(object source)
	{
		if (source.GetType().Equals(typeof(NDFriend)))
		{
			Destroy(this.gameObject);
		}
	}

	#region Button Event
	
	public void btnAvatarTouch()
	{
		dLog.Debug ("btnAvatarTouch");
	}
	
	public void btnLeftTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		
		// SEARCH rows have no left action, and both CHEKEIN and CHEKEOUT send reject.
		if (_type == NDFriendListPopup.ViewType.FRIEND) // 相互
		{
			httpFriendListAction("remove");
		}
		else if (_type == NDFriendListPopup.ViewType.CHEKEIN) // 承認まち
		{
			httpFriendListAction("reject");
		}
		else if (_type == NDFriendListPopup.ViewType.CHEKEOUT) // 確認中
		{
			httpFriendListAction("reject");
		}
	}
	
	public void btnOkTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		
		if (_type == NDFriendListPopup.ViewType.FRIEND) // 相互
		{
			NDUserInfoView userInfoView = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");
			if (userInfoView != null)
			{
				userInfoView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
				userInfoView.InitView(_friend);
			}
		}
		else if (_type == NDFriendListPopup.ViewType.CHEKEOUT) // 確認中
		{
			httpFriendListAction("cancel");
		}
		else if (_type == NDFriendListPopup.ViewType.CHEKEIN) // 承認まち
		{
			// Accept is sent only when the codes match; otherwise the tap just plays the click
			// sound.
			if (NDApplication.Instance.Code == _friend.FriendMscode)
				httpFriendListAction("accept");
		}
		else if (_type == NDFriendListPopup.ViewType.SEARCH) // 検索
		{
			httpSendFriendRequest();
		}
	}
	
	#endregion

	#region HTTP

	/// <summary>
	/// url names the friend-list action (remove, reject, cancel or accept). It goes to
	/// ActionFriendList along with the friend's user id and friend-list id.
	/// </summary>
	private void httpFriendListAction(string url)
	{
		JObject jobj = new JObject();
		jobj["friendid"] = _friend.UserId;
		jobj["friendlistuid"] = _friend.FriendListId;

		NDAccountManager.Instance.ActionFriendList (url, jobj, delegate(int status, JObject json) {
			if (status == 1)
			{
				string message = string.Empty;
				JToken jtoken;
				// The message is chosen by the key the reply carries: accept first, then remove,
				// and the cancel text for anything else, including reject. Accept also sets the
				// friend count alert to 1.
				if (json.TryGetValue("accept", out jtoken))
				{
					message = "フレンド承認に成功しました。";
					NDAccountManager.Instance.Alert.SetCount(NDAlert.Type.FRIEND_COUNT, 1);
				}
				else if (json.TryGetValue("remove", out jtoken))
				{
					message = "フレンド削除に成功しました。";
				}
				else
				{
					message = "フレンド申請取消に成功しました。";
				}

				NDDefaultDialog.Create(message, true, delegate(NDDefaultDialog dlg, bool isOk) {
					dlg.RemoveView();
				});

				// RemoveFriend triggers the destroy notification, which destroys this cell, so it
				// must stay last.
				_parentList.RemoveFriend(_friend, json);
			}
		});
	}

	private void httpSendFriendRequest()
	{
		JObject jobj = new JObject();
		jobj["friendid"] = _friend.UserId;
		
		NDAccountManager.Instance.SendFriendRequest (jobj, delegate(int status, JObject json) {
			if (status == 1)
			{
				NDDefaultDialog.Create("フレンド申請に成功しました。", true, delegate(NDDefaultDialog dlg, bool isOk) {
					dlg.RemoveView();
				});
				_parentList.RemoveFriend(_friend, json);
			}
		});

	}
	
	#endregion


	public override void OnClick()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		NDUserInfoView userInfoView = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");
		if (userInfoView != null)
		{
			userInfoView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			userInfoView.InitView(_friend);
		}
	}

	protected override void OnDestroy()
	{
		// The cell unregisters from the friend before base cleanup, so later notifications skip
		// it. The snapshot texture is then released.
		if (_friend != null)
		{
			_friend.RemoveComponent(this);
		}
		base.OnDestroy();

		if (_profile != null) {
			_profile.Release();
		}

		_profile = null;
		_imgProfile.texture = null;
	}
}
