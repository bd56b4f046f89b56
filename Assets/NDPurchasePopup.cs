/*
 * Confirmation popup for a purchase that shows one of three panels chosen by PURCHASE_TYPE, with
 * the amount held where shown and the amount needed. The caller passes the type, the needed amount
 * as text and a callback to SetInfo. OnClickBtn plays a sound and hands the choice and this popup
 * to that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using TMPro;

/// <summary>
/// 구입 가능 팝업
/// </summary>
public class NDPurchasePopup : NDView {

	#region PURCHASE_TYPE

	public enum PURCHASE_TYPE {
		JEM,
		FP,
        CASH
	}

	#endregion

	#region member variables

	[Space(10)]
	public GameObject _objJem;
	public GameObject _objFP;
	public GameObject _objCash;

	public TextMeshProUGUI _txtJemHave;
	public TextMeshProUGUI _txtJemNeed;
	public TextMeshProUGUI _txtFPHave;
	public TextMeshProUGUI _txtFPNeed;
    public TextMeshProUGUI _txtCash;

	#endregion

	#region variables

	PURCHASE_TYPE _type;

	Action<bool, NDPurchasePopup> _action;

	#endregion

	#region Abstract Methods

	/// <summary>
	/// While TutorialStep is not 0, the back button is disabled on resume.
	/// </summary>
	public override void OnResume(){
		if(NDAccountManager.Instance.MainUser.TutorialStep != 0){
			Button btnBack = transform.FindChild("BtnBack").GetComponent<Button>();
			btnBack.interactable = false;
		}
	}

	#endregion

	#region Inherited Member Methods

	override protected void OnDestroy() {
		base.OnDestroy ();
		_objJem = null;
		_objFP = null;
		_objCash = null;
		_txtJemHave = null;
		_txtJemNeed = null;
		_txtFPHave = null;
		_txtFPNeed = null;
        _txtCash = null;
		_action = null;
	}

	#endregion

	#region Public Methods

	public void SetInfo(PURCHASE_TYPE type, string need, Action<bool, NDPurchasePopup> action){
		_action = action;
		_type = type;
		if(type == PURCHASE_TYPE.JEM){
			_objJem.SetActive(true);
			_objFP.SetActive(false);
			_objCash.SetActive(false);
			// The JEM panel takes its held amount from MainUser.Cash, while the CASH panel shows
			// only the needed text.
			_txtJemHave.text = NDAccountManager.Instance.MainUser.Cash.ToString();
			_txtJemNeed.text = need;
		}else if(type == PURCHASE_TYPE.FP){

			_objJem.SetActive(false);
			_objFP.SetActive(true);
			_objCash.SetActive(false);
			_txtFPHave.text = NDAccountManager.Instance.MainUser.FriendPoint.ToString();
			_txtFPNeed.text = need;

        }else if(type == PURCHASE_TYPE.CASH){
            
            _objJem.SetActive(false);
            _objFP.SetActive(false);
            _objCash.SetActive(true);
            _txtCash.text = need;

        }
	}

	/// <summary>
	/// The callback runs at most once because it is cleared after the first call, so later clicks
	/// only play the sound.
	/// </summary>
	public void OnClickBtn(bool isOk){
        if (isOk)
        {
            NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        }
        else
        {
            NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
        }
		if(_action != null){
			_action(isOk, this);
			_action = null;
		}
	}

	#endregion
}
