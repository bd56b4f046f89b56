/*
 * Account menu that shows only the login, sign-up, password and logout buttons that suit the
 * current user's state. It routes each button to NDLoginSignPopup or to a logout confirmation.
 * AddView hides all five buttons, then enables two of them based on whether the main user has an
 * id and an email. Logout wipes saved preferences and reloads the logo scene.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;

public class NDLoginPopup : NDView
{
	public GameObject[] _btnMenus = null;
	public GameObject _btnClose = null;

	public GameObject _btnLogin = null;
	public GameObject _btnSign = null;
	public GameObject _btnPassReset = null;
	public GameObject _btnPassChange = null;
	public GameObject _btnLogout = null;

	protected override void Awake()
	{
		base.Awake();

		if (NDColor.CodeEnabled_Menu)
		{
			foreach (GameObject target in _btnMenus)
			{
				target.GetComponent<Image>().material = NDColor.Material_MenuButton;
				target.transform.FindChild("Image").GetComponent<Image>().material = NDColor.Material_MenuButtonImage;
				target.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().color = NDColor.Color_MenuButtonText;
			}

			_btnClose.GetComponent<Image>().material = NDColor.Material_MenuCloseButton;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_btnLogin = null;
		_btnSign = null;
		_btnPassReset = null;
		_btnPassChange = null;
		_btnLogout = null;
	}

	public override void AddView(GameObject parent)
	{
		base.AddView(parent);

		_btnLogin.SetActive(false);
		_btnSign.SetActive(false);
		_btnPassReset.SetActive(false);
		_btnPassChange.SetActive(false);
		_btnLogout.SetActive(false);

		string id = NDAccountManager.Instance.MainUser.UserId;
		string email = NDAccountManager.Instance.MainUser.UserEmail;
		// No id and no email shows login and password reset. An id without an email shows login
		// and sign-up. Any email, with or without an id, shows password change and logout.
		if (id == string.Empty && email == string.Empty)
		{
			_btnLogin.SetActive(true);
			_btnPassReset.SetActive(true);
		}
		else if (id != string.Empty && email == string.Empty)
		{
			_btnLogin.SetActive(true);
			_btnSign.SetActive(true);
		}
		else
		{
			_btnPassChange.SetActive(true);
			_btnLogout.SetActive(true);
		}
	}

	/// UI EVENT
	/// <param name="type">Type. 1:Login 2:Sign 3:PassReset 4:PassChange 5:Logout</param>
	public void btnLoginSignTouch(int type)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDLoginSignPopup view = NDUIManager.Instance.FindView<NDLoginSignPopup>("NDLoginSignPopup");
		// InitView runs before AddView. A type outside 1 to 5 adds the popup without initialising
		// it.
		if (type == 1)
		{
			view.InitView(NDLoginSignPopup.ViewType.LOGIN);
		}
		else if (type == 2)
		{
			view.InitView(NDLoginSignPopup.ViewType.SIGN);
		}
		else if (type == 3)
		{
			view.InitView(NDLoginSignPopup.ViewType.PASSRESET);
		}
		else if (type == 4)
		{
			view.InitView(NDLoginSignPopup.ViewType.PASSCHANGE);
		}
		else if (type == 5)
		{
			NDDefaultDialog.Create("ログアウトしますか？", false, (dlg, isOk) =>
			{
				dlg.RemoveView();
				if (isOk != false)
				{
					// All PlayerPrefs keys are deleted, not only account keys, before logging out
					// and returning to the logo scene.
					PlayerPrefs.DeleteAll();
					NDAccountManager.Instance.Logout();
					NDApplication.Instance.WorldState = NDWorldManager.State.LOGO;
					dSceneManager.LoadScene((int)NDWorldManager.SCENE.LOGO);
				}
			});
			// Returns early so the login popup is never added for logout.
			return;
		}

		view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
	}
}
