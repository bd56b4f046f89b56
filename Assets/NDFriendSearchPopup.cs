/*
 * Lets the player look up another user by the code typed into _editUserCode, then send that user a
 * friend request, within one popup that has two panels. AddView always opens on the code-entry
 * panel. A successful lookup stores the returned NDFriend in _friend, switches _curViewType to
 * ADDFRIEND and fills the profile panel. btnMenuTouch acts on _curViewType, so the same two
 * buttons either search or send, and cancel either closes the popup or steps back. The profile
 * picture's render texture stays in _profile until OnDestroy releases it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDFriendSearchPopup : NDView
{
	public GameObject _viewUserCode = null;
	public GameObject _viewAddFriend = null;
	public InputField _editUserCode = null;

	public TextMeshProUGUI _txtRank = null;
	public TextMeshProUGUI _txtName = null;
	public TextMeshProUGUI _txtMessage = null;
	public TextMeshProUGUI _txtLastLogin = null;
	public TextMeshProUGUI _txtStat1 = null;
	public TextMeshProUGUI _txtStat2 = null;
	public TextMeshProUGUI _txtStat3 = null;
	public RawImage _imgProfile = null;

	/// <summary>
	/// Tracks which panel is showing. Every panel switch sets it together with the two SetActive
	/// calls, so button handling matches what is visible.
	/// </summary>
	ViewType _curViewType = ViewType.USERCODE;

	NDFriend _friend = null;
	dRenderTexture _profile = null;
	enum ViewType
	{
		USERCODE, ADDFRIEND
	}

	public override void AddView(GameObject parent)
	{
		base.AddView(parent);

		_curViewType = ViewType.USERCODE;
		_viewUserCode.SetActive(true);
		_viewAddFriend.SetActive(false);
		_friend = null;
		_editUserCode.text = string.Empty;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_viewUserCode = null;
		_viewAddFriend = null;
		_editUserCode = null;

		_txtRank = null;
		_txtName = null;
		_txtMessage = null;
		_txtLastLogin = null;
		_txtStat1 = null;
		_txtStat2 = null;
		_txtStat3 = null;

		_friend = null;
		if (_profile != null)
		{
			_profile.Release();
		}
		_profile = null;
		_imgProfile.texture = null;
	}

	void httpFindFriend()
	{
		// {"friendtag":"0000000001"}
		JObject jsonData = new JObject();
		jsonData["friendtag"] = _editUserCode.text;
		NDAccountManager.Instance.GetFindFriend(jsonData, (int status, JObject json, NDFriend friend) =>
		{
			// Any status other than 1 leaves the popup on the code-entry panel and shows no
			// message.
			if (status == 1)
			{
				_friend = friend;
				_curViewType = ViewType.ADDFRIEND;
				_viewUserCode.SetActive(false);
				_viewAddFriend.SetActive(true);

				initFriendAdd();
			}
		});
	}

	void httpSendFriendRequest()
	{
		JObject jsonData = new JObject();
		// Uses _friend from a successful lookup; this method is only reached from the ADDFRIEND
		// panel.
		jsonData["friendid"] = _friend.UserId;
		NDAccountManager.Instance.SendFriendRequest(jsonData, (int status, JObject json) =>
		{
			if (status == 1)
			{
				NDDefaultDialog.Create("フレンド申請に成功しました。", true, (dlg, isOk) =>
				{
					// Closing both the dialog and this popup ends the flow once the request is
					// accepted.
					dlg.RemoveView();
					RemoveView();
				});
			}
		});
	}

	void initFriendAdd()
	{
		NDFriend friend = _friend;
		_txtRank.text = "ランク" + friend.Level.ToString();
		_txtName.text = friend.UserName;
		_txtLastLogin.text = friend.GetLastLoginTime();
		_txtStat1.text = friend.MainUnit.Stat[ (int)NDConstant.Stat.ATK].ToString();
		_txtStat2.text = friend.MainUnit.Stat[(int)NDConstant.Stat.DEF].ToString();
		_txtStat3.text = friend.MainUnit.Stat[(int)NDConstant.Stat.SPD].ToString();

		// The picture arrives asynchronously, and only then does the image turn white. The texture
		// is kept in _profile so that OnDestroy can release it.
		NDDollProfileScene.TakeShot(friend, (picture) =>
		{
			_profile = picture;
			_imgProfile.texture = picture.Texture;
			_imgProfile.color = Color.white;
		});
	}

	/// UI EVENT
	///type: 1:Cancel / 2:Search&Send //
	public void btnMenuTouch(int type)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		if (type == 1)
		{
			if (_curViewType == ViewType.USERCODE)
			{
				RemoveView();
			}
			else if (_curViewType == ViewType.ADDFRIEND)
			{
				// Going back keeps _friend and the typed code; the next search overwrites them.
				_curViewType = ViewType.USERCODE;
				_viewUserCode.SetActive(true);
				_viewAddFriend.SetActive(false);
			}
		}
		else if (type == 2)
		{
			// find & addfriend
			if (_curViewType == ViewType.USERCODE)
			{
				httpFindFriend();

			}
			else if (_curViewType == ViewType.ADDFRIEND)
			{
				httpSendFriendRequest();
			}
		}
	}

	public void btnAvatarTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDUserInfoView view = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");
		if (view != null)
		{
			view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			view.InitView(_friend);
		}
	}
}
