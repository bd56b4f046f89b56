/*
 * Keeps the main screen's top bar in step with the main user: nickname, rank, gold, experience bar
 * and cash, plus a one-line ticker with the latest chat message. OnResume caches the user,
 * refreshes the badge and cash text, and registers the view with the socket manager. OnPause and
 * OnDestroy unregister it. Update rewrites name, rank, gold and experience every frame from the
 * cached user, so OnResume must run before the first Update. When notifyRefresh receives an
 * NDChat, aniText slides a copy of the old line up and out while the live label slides in with the
 * new message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

// ----------------------------------------------

public class NDMainTopView : NDView {

	// Field -----------------------------------
	public GameObject 			_viewBadge;
	public GameObject 			_viewChat;
	public TextMeshProUGUI 		_txtNick;
	public TextMeshProUGUI 		_txtLevel;
	public TextMeshProUGUI 		_txtExp;
	public TextMeshProUGUI 		_txtGold;
	public TextMeshProUGUI 		_txtCash;
	public TextMeshProUGUI 		_txtChat;
	public Image 				_prgExp;
	public ParticleEmitter 		_ptcCash;
	public Text 				_txtChatBase;
	/// <summary>
	/// Set in OnResume and read by Update, AniBuyCash and initCost, which all depend on OnResume
	/// having run first.
	/// </summary>
	private NDAccount 			_user;

	// Init ------------------------------------
	public override void OnCreate() {
	    _aniEnable = false;
	}
	
	public override void OnResume() {
		_user = NDAccountManager.Instance.MainUser;

		_viewBadge.SetActive(NDAccountManager.Instance.Alert.IsBadgeMenu());

		NDAccountManager.Instance.ChkDialog();

		// Paired with RemoveComponent in both OnPause and OnDestroy, so the view is unregistered
		// on either path.
		NDSocketManager.Instance.AddComponent(this);

		// Only the newest message, the last element, is shown. An empty list leaves the ticker
		// text as it was.
		List<NDChat> chats = NDSocketManager.Instance.CurrentChat;
		if (chats.Count > 0) {
			NDChat chat = chats[chats.Count-1];
			initChatText(chat);
		}
		
		// Cash is written directly here, while AniBuyCash and initCost drive the same label
		// through its dTMNum component.
		_txtCash.text = _user.Cash.ToString();
	}

	public override void OnPause() {
		NDSocketManager.Instance.RemoveComponent(this);
	}

	protected override void OnDestroy() {
		NDSocketManager.Instance.RemoveComponent(this);
		base.OnDestroy();
	}

	// Event -----------------------------------
	protected override void notifyRefresh(object source) {
		// Compares the exact runtime type, so only NDChat itself matches. Any other notification
		// is ignored.
		if (source.GetType() == typeof(NDChat)) aniText(source as NDChat);
	}

	private void initChatText(NDChat chat) {
		// A chat with Cos set shows one text from GetBarItemText and clears the base label.
		// Otherwise the name is colored according to IsUser, and the message goes into the
		// separate _txtChatBase label.
		if (chat.Cos == null) {
            string color = "E6C017FF";
			if (chat.IsUser) color = "44C000FF";
			_txtChat.text = string.Format("<color=#{0}>{1} : </color>", color, chat.UserName);
			_txtChatBase.text = chat.Text;

			// Places the message right after the colored name. For example, with a preferred name
			// width of 120 and a label width of 500, the message starts at x = 120 and is 380
			// wide. Its y and height are kept.
			RectTransform trans = _txtChatBase.rectTransform;
			trans.anchoredPosition = new Vector2(_txtChat.preferredWidth, trans.anchoredPosition.y);
			trans.sizeDelta = new Vector2(_txtChat.rectTransform.rect.width - _txtChat.preferredWidth, trans.sizeDelta.y);
		} else {
			_txtChat.text = chat.GetBarItemText();
			_txtChatBase.text = string.Empty;
		}
	}

	private void aniText(NDChat chat) {
		// The clone carries the old text because it is copied before initChatText overwrites
		// _txtChat below, so this order matters.
		GameObject aniObj = GameObject.Instantiate(_txtChat.gameObject);
		aniObj.transform.SetParent(_viewChat.transform, false);
		aniObj.GetComponent<RectTransform>().localPosition = new Vector3(-250f, 0f, 0f);

		dAnimation moveAni = aniObj.GetComponent<dAnimation>(); 
		// Moves the copy up by 40 over 0.3 s and names aniTextEnd on this object as the handler,
		// with the copy as its argument, which destroys it.
		moveAni.MoveTo(0.3f, new Vector3(-250f, 40f, 0f), iTween.EaseType.easeOutExpo, "aniTextEnd", base.gameObject, 0f, aniObj.gameObject);

		initChatText(chat);
		// The live label jumps 40 below rest and slides back to y = 0, so the new line appears to
		// push the old one out.
		_txtChat.GetComponent<RectTransform>().localPosition = new Vector3(-250f, -40f, 0f);
		_txtChat.GetComponent<dAnimation>().MoveTo(0.3f, new Vector3(-250f, 0f, 0f), iTween.EaseType.easeOutExpo);
    }
	
	private void aniTextEnd(GameObject obj) {
		GameObject.Destroy(obj);
	}

	// Update ----------------------------------
	void Update() {
		_txtNick.text = _user.UserName;
		_txtLevel.text = "ランク " + _user.Level.ToString();

		_txtGold.text = _user.Gold.ToString();
		// Exp is read as a triple: Third fills the bar, and First and Second are printed as
		// "First/Second".
		_prgExp.fillAmount = _user.Exp.Third;
		_txtExp.text = _user.Exp.First.ToString() + "/" + _user.Exp.Second.ToString();
	}

	// Action ----------------------------------
	public void AniBuyCash() {
		// Resets the counter to 0, starts its animation toward the current cash, then emits the
		// cash particles.
		_txtCash.GetComponent<dTMNum>().InitNumber(0);
		_txtCash.GetComponent<dTMNum>().StartAnimation(_user.Cash);
		_ptcCash.Emit();
	}

	public void initCost() {
		_txtGold.text = _user.Gold.ToString();
		// Sets the counter straight to the current cash, unlike AniBuyCash, which first resets it
		// to 0.
		_txtCash.GetComponent<dTMNum>().InitNumber(_user.Cash);
	}
	
	// Button Event
	public void btnUserTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDUserInfoView view = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");
		view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		view.InitView(NDAccountManager.Instance.MainUser);
    }

	public void btnMenuTouch() {
		if (!NDUIManager.Instance.TouchEnable) return;
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDTopMenuView view = NDUIManager.Instance.FindView<NDTopMenuView>("NDTopMenuView");
		view.AddRootView(NDUIManager.Instance.Dialog_Canvas.gameObject);
    }

	public void btnShopTouch() {
		if (!NDUIManager.Instance.TouchEnable) return;
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // The shop view opens only inside the callback, after the shop list request returns,
        // whatever its status. The event below is sent right away without waiting.
        NDShopManager.Instance.GetShopList((status, json) => {
            NDShopView view = NDUIManager.Instance.FindView<NDShopView>("NDShopView");
            view.AddRootView(NDUIManager.Instance.UI_Content, 2);
        });

        NDTapjoyManager.Instance.SendEvent(NDTapjoy.Category.Purchase, NDTapjoy.EventName.P2);
    }

	public void btnChatTouch() {
		if (!NDUIManager.Instance.TouchEnable) return;
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDChatPopup popup = NDUIManager.Instance.FindView<NDChatPopup>("NDChatPopup");
		popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
    }
}
