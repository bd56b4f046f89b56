/*
 * Drives one popup that serves four account forms (login, signup, password reset and password
 * change), chosen by InitView. InitView stores the form type, clears and shows every input, then
 * hides the inputs that form does not use and sets its texts. btnOkTouch reads that stored type
 * and checks input lengths locally, stopping with a one-button dialog on the first failure;
 * otherwise it sends a JObject to NDAccountManager. A successful email login continues in
 * httpLogin, which runs the general login call and closes this popup. It then either hands off to
 * the logo view's main-scene loading or confirms with a dialog and starts the main world itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDLoginSignPopup : NDView
{
	/// <summary>
	/// Selects which inputs and texts InitView shows and which request btnOkTouch sends; only these
	/// four values are handled.
	/// </summary>
	public enum ViewType
	{
		LOGIN,
		SIGN,
		PASSRESET,
		PASSCHANGE
	}

	public TextMeshProUGUI _txtTitle;
	public TextMeshProUGUI _txtDesc1;
	public TextMeshProUGUI _txtDesc2;
	public InputField _editEmail;
	public InputField _editCurPass;
	public InputField _editPass;
	public InputField _editPassConfirm;

	/// <summary>
	/// Set only by InitView, and btnOkTouch branches on it, so InitView must run before the OK
	/// button is used.
	/// </summary>
	private ViewType _viewType;
	/// <summary>
	/// Loading overlay found by httpLogin and closed in its login callback.
	/// </summary>
	private NDConnectView _connectView;


	protected override void OnDestroy()
	{
		base.OnDestroy();

		_txtTitle = null;
		_txtDesc1 = null;
		_txtDesc2 = null;
		_editEmail = null;
		_editCurPass = null;
		_editPass = null;
		_editPassConfirm = null;
		_connectView = null;
	}

	/// <summary>
	/// Resets all four inputs to empty and visible first, so a popup reused for another form type
	/// starts from a known state; each branch then only hides what its form does not need. For
	/// example, PASSRESET leaves just the email field, while PASSCHANGE hides only the email field.
	/// </summary>
	public void InitView(ViewType viewType)
	{
		_viewType = viewType;

		_editEmail.text = string.Empty;
		_editCurPass.text = string.Empty;
		_editPass.text = string.Empty;
		_editPassConfirm.text = string.Empty;

		_editEmail.gameObject.SetActive(true);
		_editCurPass.gameObject.SetActive(true);
		_editPass.gameObject.SetActive(true);
		_editPassConfirm.gameObject.SetActive(true);

		if(_viewType == ViewType.LOGIN)
		{
			_editCurPass.gameObject.SetActive(false);
			_editPassConfirm.gameObject.SetActive(false);

			_txtTitle.text = "ログイン";
			_txtDesc1.text = "メールアドレスとパスワードを入力してください。";
			_txtDesc2.text = "アカウントをお持ちではない方は、\nアカウントメニューから作成をお願いします。";
			_editPass.placeholder.GetComponent<Text>().text = "パスワード";
		}
		else if(_viewType == ViewType.SIGN)
		{
			_editCurPass.gameObject.SetActive(false);

			_txtTitle.text = "アカウント作成";
			_txtDesc1.text = "登録するメールアドレスを入力してください。";
			_txtDesc2.text = "パスワードは半角英数字8文字以上で作成してください。";
			_editPass.placeholder.GetComponent<Text>().text = "パスワード";
			_editPassConfirm.placeholder.GetComponent<Text>().text = "パスワード再入力";
		}
		else if(_viewType == ViewType.PASSRESET)
		{
			_editCurPass.gameObject.SetActive(false);
			_editPass.gameObject.SetActive(false);
			_editPassConfirm.gameObject.SetActive(false);

			_txtTitle.text = "パスワードリセット";
			_txtDesc1.text = "登録するメールアドレスを入力してください。";
			_txtDesc2.text = "登録されたメールアドレスに、\nパスワード変更用のリンクをお送りします。";
		}
		else if(_viewType == ViewType.PASSCHANGE)
		{
			_editEmail.gameObject.SetActive(false);

			_txtTitle.text = "パスワード変更";
			_txtDesc1.text = "変更に必要な情報を入力してください。";
			_txtDesc2.text = "パスワードは半角英数字8文字以上で作成してください。";
			_editPass.placeholder.GetComponent<Text>().text = "新しいパスワード確認";
			_editPassConfirm.placeholder.GetComponent<Text>().text = "新しいパスワード再入力";
		}
	}

	public void CallBackEndEdit(InputField input)
	{
	}

	public void btnOkTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		// Each branch validates only the fields its form shows; every failed check opens a dialog
		// that removes itself on close, and returns before any request is sent.
		if(_viewType == ViewType.SIGN)
		{
			if(_editEmail.text.Length < 5)
			{
				NDDefaultDialog.Create("メールアドレスは、5文字以上を入力してください。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			// Both password fields need at least five characters before they are compared, so
			// "abcd" in either field fails here even if both match.
			if(_editPass.text.Length < 5 || _editPassConfirm.text.Length < 5)
			{
				NDDefaultDialog.Create("パスワードは、5文字以上を入力してください。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			if(_editPass.text != _editPassConfirm.text)
			{
				NDDefaultDialog.Create("パスワードが合っていません。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			JObject json = new JObject();
			json["email"] = _editEmail.text;
			json["pwd"] = _editPass.text;
			NDAccountManager.Instance.Signup(json, delegate(int status, JObject result)
				{
					// Only a signup status of 80 in the response shows its status_desc and closes
					// the popup; any other status leaves it open with no message from this code.
					if(result["signup"]["status"].Value<int>() == 80) // 正常
					{
						NDDefaultDialog.Create(result["signup"]["status_desc"].Value<string>(), delegate(NDDefaultDialog dlg, bool isOk)
							{
								dlg.RemoveView();
							});

						RemoveRootView();
					}
				});
		}
		else if(_viewType == ViewType.LOGIN)
		{
			if(_editEmail.text.Length < 5)
			{
				NDDefaultDialog.Create("メールアドレスは、5文字以上を入力してください。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			if(_editPass.text.Length < 5)
			{
				NDDefaultDialog.Create("パスワードは、5文字以上を入力してください。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			JObject json = new JObject();
			json["email"] = _editEmail.text;
			json["pwd"] = _editPass.text;
			// Status 1 from the email login moves on to httpLogin; other statuses leave the popup
			// open.
			NDAccountManager.Instance.LogInEmail(json, delegate(int status, JObject result)
				{
					if(status == 1)
					{
						httpLogin();
					}
				});

		}
		else if(_viewType == ViewType.PASSRESET)
		{
			if(_editEmail.text.Length < 5)
			{
				NDDefaultDialog.Create("メールアドレスは、5文字以上を入力してください。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			JObject json = new JObject();
			json["email"] = _editEmail.text;
			NDAccountManager.Instance.PassReset(json, delegate(int status, JObject result)
				{
					NDDefaultDialog.Create("登録メールアドレス宛てにパスワード再設定に必要なご案内をお送りしました。", true, delegate(NDDefaultDialog dlg, bool isOk)
						{
							dlg.RemoveView();
						});
				});
		}
		else if(_viewType == ViewType.PASSCHANGE)
		{
			if(_editPass.text.Length < 5 || _editPassConfirm.text.Length < 5)
			{
				NDDefaultDialog.Create("パスワードは、5文字以上を入力してください。", true, delegate(NDDefaultDialog dlg, bool isOk)
					{
						dlg.RemoveView();
					});
				return;
			}

			JObject json = new JObject();
			// The current password goes as pwd and both new copies as newpwd and newpwdre;
			// whatever the status, the callback closes this popup.
			json["pwd"] = _editCurPass.text;
			json["newpwd"] = _editPass.text;
			json["newpwdre"] = _editPassConfirm.text;
			NDAccountManager.Instance.PassChange(json, delegate(int status, JObject result)
				{
					RemoveView();
				});
		}
	}

	/// <summary>
	/// Shows the connect overlay on the overlap canvas while NDAccountManager.LogIn runs, then
	/// closes it and this popup's root view before acting on the status.
	/// </summary>
	private void httpLogin()
	{
		_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
		if(_connectView != null)
		{
			_connectView.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
		}

		NDAccountManager.Instance.LogIn(delegate(int status, JObject result)
			{
				_connectView.RemoveViewImmediate();

				RemoveRootViewImmediate();

				if(status == 1)
				{
					// The socket connection is dropped before the main world is started for the
					// new login.
					NDSocketManager.Instance.Disconnect();

					NDLogoView logoView = NDUIManager.Instance.FindView<NDLogoView>("NDLogoView");
					// If the logo view is found parented under UI_Content, it takes over loading
					// the main scene; otherwise the main world is started from the success
					// dialog's callback below.
					if(logoView != null && logoView.transform.parent == NDUIManager.Instance.UI_Content.transform)
					{
						logoView.loadMainScenePrepare();
					}
					else
					{
						NDDefaultDialog.Create("ログインを成功しました。", true, delegate(NDDefaultDialog dlg, bool isOk)
							{
								dlg.RemoveViewImmediate();

								RemoveRootViewImmediate();

								NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
								NDUIManager.Instance.StartMain();
								NDDataManager<NDWorldManager>.Instance.StartMainImmediate();
							});
					}
				}
			});
	}
}
