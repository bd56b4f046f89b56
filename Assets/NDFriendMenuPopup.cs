/*
 * A friend menu popup. It themes its buttons when colour coding is enabled and shows badges for
 * friend alerts on resume. A tapped button opens the shared friend list popup in the mode that
 * button passes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDFriendMenuPopup : NDView
{
	public GameObject[] _btnMenus;
	public GameObject _btnClose;
	public GameObject viewBadgeCount;
	public GameObject viewBadgeReceive;
	public GameObject viewBadgeSend;

	protected override void Awake()
	{
		base.Awake();
		// Each entry in _btnMenus needs children named Image and Text; the close button only gets
		// a material.
		if (NDColor.CodeEnabled_Menu)
		{
			// MenuButton
			Image _img;
			foreach (GameObject _btn in _btnMenus)
			{
				_img = _btn.GetComponent<Image>();
				_img.material = NDColor.Material_MenuButton;
				_img = _btn.transform.FindChild("Image").GetComponent<Image>();
				_img.material = NDColor.Material_MenuButtonImage;
				TextMeshProUGUI _txt = _btn.transform.FindChild("Text").GetComponent<TextMeshProUGUI>();
				_txt.color = NDColor.Color_MenuButtonText;
			}

			// Close
			_img = _btnClose.GetComponent<Image>();
			_img.material = NDColor.Material_MenuCloseButton;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		viewBadgeCount = null;
		viewBadgeReceive = null;
		viewBadgeSend = null;
	}

	public override void OnResume ()
	{
		// Badges are refreshed on every resume, so an alert reset while the list popup was open,
		// such as the friend count, shows on return.
		viewBadgeCount.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.FRIEND_COUNT));
		viewBadgeReceive.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.FRIEND_RECEIVE));
		viewBadgeSend.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.FRIEND_SEND));
	}

	public override void AddView(GameObject parent)
	{
		base.AddView(parent);
	}

	public void btnMenuTouch(int type)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		NDFriendListPopup listPopup = NDUIManager.Instance.FindView<NDFriendListPopup>("NDFriendListPopup");
		listPopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		// The int becomes the list's ViewType (1 FRIEND, 2 CHEKEIN, 3 CHEKEOUT, 4 SEARCH). The
		// view is added before InitView fetches its data.
		listPopup.InitView(type);
	}
}
