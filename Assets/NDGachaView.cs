/*
 * Drives a gacha screen that shows one entry of NDShopManager.Instance.GachaInfo at a time, chosen
 * by _selectIndex, and starts draws from it. AddRootView restarts the main doll, sets its camera
 * through OnResume, resets the index to 0 and calls SetInfo, which fills texts, images and button
 * styling depending on whether the entry is CASH. Button handlers cycle the index, open a details
 * view, or open a purchase popup whose confirm callback calls RunGacha with 1 or 10 draws and
 * loads "NDGachaScene" when the status is 1. For a non-event FPOINT entry, the single-draw button
 * instead goes through an ad check, a dialog and RunTapJoy before drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using dUtil;
using TMPro;

public class NDGachaView : NDView
{
	#region INSPECTOR_FIELDS

	[Space(10.0f)]
	public TextMeshProUGUI _txtTitle;
	public TextMeshProUGUI _txtDesc;
	public TextMeshProUGUI _txtOne;
	public TextMeshProUGUI _txtTen;
	public Image _imgBanner;
	public Image _imgBadge;

	public Image _imgBtnOne;
	public Image _imgBtnTen;
	public Image _imgBtnOne2;
	public Image _imgBtnTen2;

	public GameObject _imgOneIcon;
	public GameObject _imgTenIcon;
	public GameObject _imgOneIcon2;
	public GameObject _imgTenIcon2;

	public GameObject _objNormal;
	public GameObject _objTapjoy;

	public Material _matRed;
	public Material _matGreen;
	public Material _matTapjoy;

	#endregion // INSPECTOR_FIELDS

	/// <summary>
	/// Position in GachaInfo; SetInfo and the draw paths index the list with it directly after only
	/// checking that the list is non-empty.
	/// </summary>
	private int _selectIndex = 0;
	/// <summary>
	/// Set back to true by every SetInfo call; cleared when no ad is available, so IsADTapjoy stays
	/// false until the next SetInfo and button 3 falls back to the purchase popup.
	/// </summary>
	bool _isEnableTapjoy;

	#region BASE_METHODS

	public override void OnResume()
	{
		NDUIManager.Instance.AddBottomView();
		NDDoll mainDoll = NDDataManager<NDWorldManager>.Instance.MainDoll;
		mainDoll.CameraDistance = 3.5f;
		mainDoll.CameraHeight = 1.5f;
		// Focus depends on which way the doll looks; FORWARD and BACK share one focus point.
		switch(mainDoll.CurLook)
		{
		case NDDoll.LookAt.LEFT:
			mainDoll.CameraFocus = new Vector3(0.9f, 1.59f, -1.0f);
			break;
		case NDDoll.LookAt.RIGHT:
			mainDoll.CameraFocus = new Vector3(-1.0f, 1.59f, 1.09f);
			break;
		case NDDoll.LookAt.FORWARD:
		case NDDoll.LookAt.BACK:
			mainDoll.CameraFocus = new Vector3(0.61f, 1.59f, -1.0f);
			break;
		}
		// The tutorial only hears this event while TutorialStep is nonzero.
		if(NDAccountManager.Instance.MainUser.TutorialStep!=0)
			NDUIManager.Instance.TutorialView.EventListener("enter_gacha_view");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_txtTitle = null;
		_txtDesc = null;
		_txtOne = null;
		_txtTen = null;
		_imgBanner = null;
		_imgBadge = null;
		_imgBtnOne = null;
		_imgBtnTen = null;
		_imgBtnOne2 = null;
		_imgBtnTen2 = null;
		_imgOneIcon = null;
		_imgTenIcon = null;
		_imgOneIcon2 = null;
		_imgTenIcon2 = null;
		_objNormal = null;
		_objTapjoy = null;
		_matRed = null;
		_matGreen = null;
		_matTapjoy = null;
	}

	#endregion // BASE_METHODS

	#region PUBLIC_METHOD

	public override void AddRootView(GameObject parent)
	{
		// In the Gacha state the doll is restarted facing LEFT and OnResume runs again once it is
		// ready, so the camera values land on the loaded doll; WORLD restarts facing FORWARD with
		// no callback, and other states skip the restart.
		if(NDApplication.Instance.WorldState == NDWorldManager.State.Gacha)
		{
			NDDataManager<NDWorldManager>.Instance.StartMain(NDDoll.LookAt.LEFT, 
			(doll)=>
			{
				OnResume();
			});
		}
		else if(NDApplication.Instance.WorldState == NDWorldManager.State.WORLD)
		{
			NDDataManager<NDWorldManager>.Instance.StartMain(NDDoll.LookAt.FORWARD, null);
		}

		base.AddRootView(parent);

		// Every entry into the view starts from the first gacha entry.
		_selectIndex = 0;

		OnResume();
		SetInfo();
	}

	public void SetInfo()
	{
		_isEnableTapjoy = true;
		// With an empty list nothing on screen is updated, though _isEnableTapjoy has already been
		// reset.
		if (NDShopManager.Instance.GachaInfo.Count <= 0)
			return;

		NDGachaInfo info = NDShopManager.Instance.GachaInfo[_selectIndex];

		_txtTitle.text = info.Name;
		_txtOne.text = info.Price1.ToString();
		_txtTen.text = info.Price10.ToString();
		_imgBanner.GetComponent<dSprite>().LoadNetImage(info.ImgBanner, new Vector2(_imgBanner.rectTransform.sizeDelta.x, _imgBanner.rectTransform.sizeDelta.y));

		// The badge is hidden whenever the entry has no ImgBadge.
		if(info.ImgBadge != null)
		{
			_imgBadge.gameObject.SetActive(true);
			_imgBadge.GetComponent<dSprite>().LoadNetImage(info.ImgBadge, new Vector2(_imgBadge.rectTransform.sizeDelta.x, _imgBadge.rectTransform.sizeDelta.y));
		}else
			_imgBadge.gameObject.SetActive(false);

		// CASH entries get red buttons and their own description; every other type gets green
		// buttons and the ad check.
		if (info.Type == NDGachaInfo.TYPE.CASH)
		{
			_txtDesc.text = info.Desc;

			_imgOneIcon.SetActive(true);
			_imgTenIcon.SetActive(true);
			_imgOneIcon2.SetActive(false);
			_imgTenIcon2.SetActive(false);

			_imgBtnOne.material = _matRed;
			_imgBtnTen.material = _matRed;
			_imgBtnOne2.color = new Color32((byte)187, (byte)0, (byte)30, byte.MaxValue);
			_imgBtnTen2.color = new Color32((byte)187, (byte)0, (byte)30, byte.MaxValue);

			_objNormal.SetActive(true);
			_objTapjoy.SetActive(false);
		}
		else
		{
			// Non-cash entries show the user's friend points in place of info.Desc.
			_txtDesc.text = "FP : " + NDAccountManager.Instance.MainUser.FriendPoint;

			_imgOneIcon.SetActive(false);
			_imgTenIcon.SetActive(false);
			_imgOneIcon2.SetActive(true);
			_imgTenIcon2.SetActive(true);
			
			_imgBtnOne.material = _matGreen;
			_imgBtnTen.material = _matGreen;
			_imgBtnOne2.color = new Color32((byte)49, (byte)140, (byte)0, byte.MaxValue);
			_imgBtnTen2.color = new Color32((byte)49, (byte)140, (byte)0, byte.MaxValue);

			// Runs after the green styling so it can replace the single button's material and swap
			// _objNormal/_objTapjoy.
			SetTapJoyBtn(IsADTapjoy());
		}

		// Rebind resets the button animators so their animation starts again on the newly shown
		// entry.
		_imgBtnOne.GetComponent<Animator>().Rebind();
		_imgBtnTen.GetComponent<Animator>().Rebind();
	}

	/// <summary>
	/// Only the single-draw button changes material; the ten-draw button keeps whatever SetInfo
	/// gave it.
	/// </summary>
	public void SetTapJoyBtn(bool enable)
	{
		if (enable)
		{
			_objNormal.SetActive(false);
			_objTapjoy.SetActive(true);
			_imgBtnOne.material = _matTapjoy;
		}
		else
		{
			_objNormal.SetActive(true);
			_objTapjoy.SetActive(false);
			_imgBtnOne.material = _matGreen;
		}
	}

	/// <summary>
	/// A false argument (dialog cancelled) does nothing. Otherwise the chain is ad result, then
	/// SendServer, then a one-draw RunGacha, then the scene load; a false result or a status other
	/// than 1 at any step ends the chain without feedback.
	/// </summary>
	public void RunTapJoy(bool enable)
	{
		if (enable)
		{
			Action<bool> onAdResult = (isEnable) =>
			{
				if (isEnable)
				{
					NDTapjoyManager.Instance.SendServer(true, (status, json) =>
					{
						if(status == 1)
						{
							// _selectIndex is read when the server replies, not when the button
							// was pressed.
							NDShopManager.Instance.RunGacha(NDShopManager.Instance.GachaInfo[_selectIndex], 1, true, (status2, json2)=>
							{
								if(status2 == 1)
								{
									NDSoundManager.Instance.StopBgm();
									dSceneManager.LoadScene("NDGachaScene");
								}
							});
						}
					});
				}
			};

			NDTapjoyManager.Instance.RunADPlace(onAdResult, true);
		}

	}

	/// <summary>
	/// True only for a non-event FPOINT entry while both the local flag and
	/// NDTapjoyManager.IsGachaTapJoy are set; false for an empty list.
	/// </summary>
	public bool IsADTapjoy()
	{
		bool ret = false;
		if (NDShopManager.Instance.GachaInfo.Count <= 0)
			return false;

		NDGachaInfo info = NDShopManager.Instance.GachaInfo[_selectIndex];
		if (info.Type == NDGachaInfo.TYPE.FPOINT && !info.IsEvent)
		{
			if (_isEnableTapjoy && NDTapjoyManager.Instance.IsGachaTapJoy)
				ret = true;
			else
				ret = false;
		}
		return ret;
	}

	#endregion // PUBLIC_METHOD

	#region BUTTON_EVENT

	/// <summary>
	/// Index 0 is previous, 1 next, 2 details, 3 single draw, 4 ten draws.
	/// </summary>
	public void OnClickBtn(int index)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		switch (index)
		{
		case 0:
			// Wraps around: with 3 entries, going back from 0 gives -1 and then 2, and going
			// forward from 2 gives 0.
			_selectIndex--;
			if (_selectIndex < 0)
				_selectIndex = NDShopManager.Instance.GachaInfo.Count - 1;
			SetInfo();
			break;
		case 1:
			_selectIndex++;
			if (_selectIndex > NDShopManager.Instance.GachaInfo.Count - 1)
				_selectIndex = 0;
			SetInfo();
			break;
		case 2:
			if (NDShopManager.Instance.GachaInfo.Count <= 0)
				return;

			NDGachaShowView ndGachaShowView = NDUIManager.Instance.FindView<NDGachaShowView>("NDGachaShowView");
			ndGachaShowView.SetInfo(NDShopManager.Instance.GachaInfo[_selectIndex]);
			ndGachaShowView.AddView(NDUIManager.Instance.UI_Content);
			break;
		case 3:
			if (NDShopManager.Instance.GachaInfo.Count <= 0)
				return;

			// The ad path replaces the purchase popup for the single draw.
			if (IsADTapjoy())
			{
				Action<bool> isEnable = (enable) =>
				{
					if (enable)
					{
						string text = "動画広告を再生すると、1日1回「FPガチャチケット」をプレゼントいたします。動画を再生しますか？ ";
						NDDefaultDialog.Create(text, false, (dlg, isOk) =>
						{
							dlg.RemoveView();
							RunTapJoy(isOk);
						});
					}
					else
					{
						// With no ad to play, the flag and the button are turned off so the next
						// tap opens the purchase popup instead.
						_isEnableTapjoy = false;
						SetTapJoyBtn(false);
						string text = "再生できる動画広告がありません。明日以降に再度お試しください。";
						NDDefaultDialog.Create(text, (dlg, isOk) =>
						{
							dlg.RemoveView();
						});
					}
				};
				NDTapjoyManager.Instance.SetADPlacesMent(isEnable, true);
			}
			else
			{
				Action<bool, NDPurchasePopup> onCallBack = (isOk, popup) =>
				{
					if (isOk)
					{
						// Confirming closes the popup immediately before the draw request;
						// cancelling uses the normal RemoveView.
						popup.RemoveViewImmediate();
						NDShopManager.Instance.RunGacha(NDShopManager.Instance.GachaInfo[_selectIndex], 1,
                        (status, json) =>
                        {
                            if (status == 1)
                            {
                                NDSoundManager.Instance.StopBgm();
                                dSceneManager.LoadScene("NDGachaScene");
                            }
                        });
					}
					else
					{
						popup.RemoveView();
					}
				};

				NDPurchasePopup ndPurchasePopup = NDUIManager.Instance.FindView<NDPurchasePopup>("NDPurchasePopup");
				ndPurchasePopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
				NDGachaInfo info = NDShopManager.Instance.GachaInfo[_selectIndex];
				// The popup currency follows the entry type, and the single draw shows Price1.
				if (info.Type == NDGachaInfo.TYPE.CASH)
					ndPurchasePopup.SetInfo(NDPurchasePopup.PURCHASE_TYPE.JEM, info.Price1.ToString(), onCallBack);	//ジェム
				else
					ndPurchasePopup.SetInfo(NDPurchasePopup.PURCHASE_TYPE.FP, info.Price1.ToString(), onCallBack);	//FP

			}
			break;
		case 4:
			if (NDShopManager.Instance.GachaInfo.Count <= 0)
			{
				return;
			}
			// Same flow as the single draw, but with 10 draws and Price10 and no ad path.
			Action<bool, NDPurchasePopup> onCallBack2 = (isOk, popup) =>
			{
				if (isOk)
				{
					popup.RemoveViewImmediate();
					NDShopManager.Instance.RunGacha(NDShopManager.Instance.GachaInfo[_selectIndex], 10,
                    (status, json)=>
                    {
                        if(status == 1)
                        {
                            NDSoundManager.Instance.StopBgm();
                            dSceneManager.LoadScene("NDGachaScene");
                        }
                    });
				}
				else
				{
					popup.RemoveView();
				}
			};
			NDPurchasePopup ndPurchasePopup2 = NDUIManager.Instance.FindView<NDPurchasePopup>("NDPurchasePopup");
			ndPurchasePopup2.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			NDGachaInfo info2 = NDShopManager.Instance.GachaInfo[_selectIndex];
			if (info2.Type == NDGachaInfo.TYPE.CASH)
				ndPurchasePopup2.SetInfo(NDPurchasePopup.PURCHASE_TYPE.JEM, info2.Price10.ToString(), onCallBack2);	//ジェム
			else
				ndPurchasePopup2.SetInfo(NDPurchasePopup.PURCHASE_TYPE.FP, info2.Price10.ToString(), onCallBack2);	//FP

			break;
		}
	}

	#endregion // BUTTON_EVENT
}
