/*
 * Popup that plays an Animator-driven effect: AddView attaches it to the parent, then fires the
 * "run" trigger on _anim from a zero-delay timer coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ----------------------------------------------

public class NDQuestAniPopup : NDView {

	public GameObject _viewEffect;
	public Image _imgItem;
	public TextMeshProUGUI _txtItem;
	public Animator _anim;

	// Init ------------------------------------
	public override void OnCreate() {
		_aniEnable = false;
	}

	public override void OnStart() {
		_viewEffect.GetComponent<dAnimation>().AniCallBack = (index) => {

		};
	}
	
	public override void AddView(GameObject parent) {
		base.AddView(parent);

		// Uses StartCoroutine, so the popup's GameObject must be active after base.AddView for the
		// trigger to fire.
		StartCoroutine(dTimer.Start(0.0f, false, (repeatCount, runTimer) => {
			_anim.SetTrigger("run");
		}));
	}

	public void InitView(NDDailyMission mission) {

	}
}
