/*
 * Main home screen with buttons for story, challenge, gift, record, quest and help, plus a banner
 * table fed from the account manager. Awake can restyle the menu buttons, and AddRootView wires
 * the table, switches the world to the main state and loads the banners. OnResume refreshes badges
 * and counters and may queue an attendance popup. After the appear animation, a zero-delay timer
 * fires the tutorial event and shows at most one of two follow-up popups. The class is also the
 * table's delegate and builds one NDMainBannerCell per banner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

// ----------------------------------------------

public class NDMainView : NDView, dTableViewDelegate {

	// Field -----------------------------------
	public GameObject[] _btnMenus;

	// page 2
	public GameObject		_viewBadgeGift;
	public GameObject		_viewBadgeMission;

	// page 1
	public TextMeshProUGUI	_numStoryFan;

	// page 3
	public TextMeshProUGUI	_numChallenge;

	/// <summary>
	/// Set in AddRootView from the account manager. Until then the table reports zero cells.
	/// </summary>
	private List<NDBanner> 	_arrBanner;

	[Space(5)]
	[Header("TableView")]
	public dTableView		_tblView;
	public GameObject		_cell;

	// Init ------------------------------------
	protected override void Awake() {
		base.Awake();
		
		// Runs only when the color code flag is on. Each button's image and its Bg child get
		// materials, and the Icon and Text children share one tint.
		if (NDColor.CodeEnabled_TopMenu) {
			for (int i = 0; i < _btnMenus.Length; i++) {
				GameObject btn = _btnMenus[i];
				btn.GetComponent<Image>().material = NDColor.Material_TopMenuButton as Material;
				btn.transform.FindChild("Bg").GetComponent<Image>().material = NDColor.Material_TopMenuButtonBg as Material;
				btn.transform.FindChild("Icon").GetComponent<Image>().color = NDColor.Color_TopMenuButtonIn;
				btn.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().color = NDColor.Color_TopMenuButtonIn;
			}
		}
	}

	public override void OnCreate() {
	    _aniEnable = false;
	}
	
	public override void OnResume() {
		initBadge();
	}

	protected override void appearAnimationFinished(Transform parent) {
		base.appearAnimationFinished(parent);

		// Deferred through a zero-second timer instead of running inline in the animation
		// callback.
		dTimer.Timer(0f, false, (repeatCount, runTimer) => {
            // The tutorial event fires whenever TutorialStep is above 0, independent of the popups
            // below.
            if (NDAccountManager.Instance.MainUser.TutorialStep > 0) {
                NDUIManager.Instance.TutorialView.EventListener("step3-1");
            }

			// A pref value of 1 means the invite prompt is pending. It is set to 2 before showing,
			// so the prompt appears once. Because of the else-if, when both conditions hold the
			// retry popup waits for a later appearance, when the pref is already 2.
			if (PlayerPrefs.GetInt(NDAccount.PREF_USEREMAIL_INVITE, 0) == 1) {
				PlayerPrefs.SetInt(NDAccount.PREF_USEREMAIL_INVITE, 2);

				NDDefaultDialog.Create("皆様の大切なプレイデータを安全に保護し、\nまた、トラブルなどが発生した際の円滑な対処のため、\n会員加入を行っていただく事を強くオススメいたします\n\n「メニュー」⇒「アカウント」より会員加入を行うと、\nデータの安全な保存以外にも、端末故障や機種変更時に\nゲームデータを引き継いでプレイできます。",
                    false, (dlg, isOk) => {
                    dlg.RemoveView();

                    // The dialog closes either way. Only OK opens the sign-up popup, in SIGN mode.
                    if (isOk == true) {
                        NDLoginSignPopup signPop = NDUIManager.Instance.FindView<NDLoginSignPopup>("NDLoginSignPopup");
                        signPop.InitView(NDLoginSignPopup.ViewType.SIGN);
                        signPop.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                    }
                });
			}
            else if (NDGameManager.Instance.IsRetryConcert) {
				// Cleared before opening so the popup shows once per retry.
				NDGameManager.Instance.IsRetryConcert = false;

                NDStoryFanInfoPopup popup = NDUIManager.Instance.FindView<NDStoryFanInfoPopup>("NDStoryFanInfoPopup");
				popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			}
		});
	}

    protected override void OnDestroy() {
		// Only clears references. No base OnDestroy call is made here.
		_viewBadgeGift = null;
		_viewBadgeMission = null;
		_numChallenge = null;
		_tblView = null;
		_cell = null;
		_arrBanner = null;
	}

	// Event -----------------------------------
	public override void AddRootView(GameObject parent) {
		base.AddRootView(parent);

		// The delegate is set before invalidate so the table asks this class for its cells.
		_tblView.Delegate = this;
		_tblView.invalidate();

		// Switches the world to the main state and starts its main scene with the doll facing
		// forward.
		NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
		NDDataManager<NDWorldManager>.Instance.StartMain(NDDoll.LookAt.FORWARD);

		_arrBanner = NDAccountManager.Instance.ArrBanner;
	}

	private void initBadge() {
		_viewBadgeGift.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.GIFT));
		_viewBadgeMission.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.MISSON));
		_numChallenge.text = dUtils.getComma(NDAccountManager.Instance.MainUser.TicketChallenge);
		_numStoryFan.text = dUtils.getComma(NDAccountManager.Instance.MainUser.TotalFan);

        // During the tutorial (TutorialStep above 0) badges and counters are still updated, but
        // the attendance popup is never queued.
        if (NDAccountManager.Instance.MainUser.TutorialStep > 0) return;

		// A non-null Attend opens the attendance popup on a zero-delay timer, with IsAni set
		// before AddView.
		if (NDAccountManager.Instance.Attend != null) {
			dTimer.Timer(0.0f, false, (repeatCount, runTimer) => {
				NDAttendancePopup popup = NDUIManager.Instance.FindView<NDAttendancePopup>("NDAttendancePopup");
				popup.IsAni = true;
				popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			});
		}
	}

	// Button Event --------------------------------
	public void btnGiftTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDGiftPopup popup = NDUIManager.Instance.FindView<NDGiftPopup>("NDGiftPopup");
		popup.AniDirection = AnimationDirection.SCALE;
		popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
	}

	public void btnRecordTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDRecordPopup popup = NDUIManager.Instance.FindView<NDRecordPopup>("NDRecordPopup");
		popup.AniDirection = AnimationDirection.SCALE;
		popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
    }

	public void btnQuestTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDQuestPopup popup = NDUIManager.Instance.FindView<NDQuestPopup>("NDQuestPopup");
		popup.AniDirection = AnimationDirection.SCALE;
		popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
	}

	public void btnStoryTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		// Story play is blocked once the costume count reaches the limit. For example, 50 costumes
		// with MaxInventory 50 opens NDMaxDeckDialog instead of starting a game.
		int max = NDAccountManager.Instance.MainUser.MaxInventory;
		int count = NDInventoryManager.Instance.Costumes.Count;

		if(count >= max) {
			NDMaxDeckDialog maxDeckDlg = NDUIManager.Instance.FindView<NDMaxDeckDialog>("NDMaxDeckDialog");
			maxDeckDlg.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			return;
		}

		// The story view opens only when status is 1. DAILYBONUS games open it in BONUS mode, and
		// every other type opens it in SELECT mode.
		NDGameManager.Instance.StartGame((status, json) => {
			if (status == 1) {
				NDStoryView storyView = NDUIManager.Instance.FindView<NDStoryView>("NDStoryView");
				storyView.AddView(NDUIManager.Instance.UI_Content);

				switch (NDGameManager.Instance.GameType) {
				case NDGame.Type.DAILYBONUS: storyView.InitView(NDStoryView.ViewType.BONUS); break;
				default: storyView.InitView(NDStoryView.ViewType.SELECT); break;
				}
            }
		});
	}

	public void btnChallengeTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		// Same pattern for challenges: the view is added only when status is 1.
		NDGameManager.Instance.StartChallenge((status, json) => {
			if (status == 1) {
				NDChallengeView challengeView = NDUIManager.Instance.FindView<NDChallengeView>("NDChallengeView");
				challengeView.AddView(NDUIManager.Instance.UI_Content, false);
			}
		});
	}

	public void btnInfoTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDFullWebPopup popup = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
		popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		// The help page path is appended to the configured web base URL, and AddView runs before
		// InitWebView.
		popup.InitWebView(NDApplication.Instance.UrlWeb + "help/home");
	}

	public void btnEpisodeTestTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDEpisodeTestPopup popup = NDUIManager.Instance.FindView<NDEpisodeTestPopup>("NDEpisodeTestPopup");
		popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
    }

	// TableView dataSource ---------------------
	public int GetCellCount() {
		// One cell per banner, and zero while the list is null.
		if (_arrBanner == null) return 0;
		return _arrBanner.Count;
	}

	public Rect GetCellRect() {
		// Every cell takes its size from the _cell template's rect.
		return _cell.GetComponent<RectTransform>().rect;
	}

	public float GetCellHeight(int index) {
		return 0;
	}

	public GameObject GetCell(int index) {
		// Each call makes a fresh copy of the template and fills it with the banner at index,
		// which must be below GetCellCount.
		GameObject cell = GameObject.Instantiate(_cell);
		NDMainBannerCell cellData = cell.GetComponent<NDMainBannerCell>();
		cellData.SetCell(_arrBanner[index]);

		return cell;
	}

	public void FocusCellIndex(int index) {
	}

	public void onCellClicked(dTableViewCell cell, int index) {
	}
}
