/*
 * Holds the main screen's bottom menu. OnResume refreshes the new-item badge and the record
 * animation from the shop and camera managers. OnClickBtn maps indexes 0 to 4 to NDMainView,
 * NDAvatarView, camera recording, NDGachaView and NDShopView.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDMainBottomView : NDView
{
	[Space(10)]
	public GameObject _avatarBadge;
	public Animator _amtRecord;

	public Image _recordStart;
	public Image _recordStop;


	public override void OnCreate()
	{
		_aniEnable = false;
	}

	public override void OnResume()
	{
		if(NDShopManager.Instance.NewItemUids.Count > 0)
		{
			_avatarBadge.SetActive(true);
		}
		else
		{
			_avatarBadge.SetActive(false);
		}

		if(NDCamManager.Instance.IsRecording)
		{
			_amtRecord.SetTrigger("On");
		}
		else
		{
			_amtRecord.SetTrigger("Off");
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_avatarBadge = null;
		_amtRecord = null;

		_recordStart = null;
		_recordStop = null;
	}

	public void OnClickBtn(int index)
	{
		// Taps are ignored entirely while the UI manager disables touch; the record button (index
		// 2) plays no click sound, and an index outside 0 to 4 only plays the sound.
		if(NDUIManager.Instance.TouchEnable == false)
		{
			return;
		}

		if(index != 2)
		{
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		}

		switch(index)
		{
		case 0: // - 보관함
			NDMainView storageView = NDUIManager.Instance.FindView<NDMainView>("NDMainView");
			storageView.AddRootView(NDUIManager.Instance.UI_Content);

			// The main placement event is sent only when the user's TutorialStep is 0.
			if(NDAccountManager.Instance.MainUser.TutorialStep == 0)
			{
				NDTapjoyManager.Instance.MainPlaceMent();
			}

			break;

		case 1: // - 코디
			NDAvatarView avatarView = NDUIManager.Instance.FindView<NDAvatarView>("NDAvatarView");
			avatarView.AddRootView(NDUIManager.Instance.UI_Content);
			break;

		case 2: // - 캠
			if(NDCamManager.Instance.IsReady == false)
			{
				return;
			}

			// Record's return value picks the trigger, so the animation follows the state the
			// camera manager reports after the call.
			if(NDCamManager.Instance.Record() == true)
			{
				_amtRecord.SetTrigger("On");
			}
			else
			{
				_amtRecord.SetTrigger("Off");
			}
			break;

		case 3: // - 가챠
			// The gacha and shop views open only after their server request returns status 1.
			NDShopManager.Instance.GetGachaInfo(delegate(int status, JObject result)
				{
					if(status == 1)
					{
						NDGachaView gachaView = NDUIManager.Instance.FindView<NDGachaView>("NDGachaView");
						gachaView.AddRootView(NDUIManager.Instance.UI_Content);
					}
				});
			break;

		case 4: // - 뉴샵
			NDShopManager.Instance.GetShopList(delegate(int status, JObject result)
				{
					if(status == 1)
					{
						NDShopView shopView = NDUIManager.Instance.FindView<NDShopView>("NDShopView");
						shopView.AddRootView(NDUIManager.Instance.UI_Content, 1);
					}
				});

			// These Tapjoy calls run right away, without waiting for the shop list response.
			NDTapjoyManager.Instance.SendEvent(NDTapjoy.Category.Purchase, NDTapjoy.EventName.P1);
			NDTapjoyManager.Instance.ShopPlaceMent();
			break;
		}
	}
}
