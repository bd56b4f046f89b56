/*
 * Settings popup that keeps each option in PlayerPrefs and mirrors it in buttons and labels.
 * AddView loads every stored value with its default and takes snapshots of the push flag and the
 * sync offset. The touch handlers then step, clamp, save and redisplay one value each. BGM and
 * effect volume go straight to NDSoundManager's audio sources, while a push change reaches the
 * server only in RemoveView, which compares it with the snapshot.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NDSettingPopup : NDView
{
	public TMPro.TextMeshProUGUI _txtBgmValue;
	public TMPro.TextMeshProUGUI _txtFxValue;
	public TMPro.TextMeshProUGUI _txtGameFxValue;
	public TMPro.TextMeshProUGUI _txtGameSyncValue;
	public GameObject _viewPush;
	public GameObject _view4_gamegraphic;
	public GameObject _view5_gamevib;
	/// <summary>
	/// Push flag as it was when the popup opened; RemoveView compares against it.
	/// </summary>
	private int _prePush;
	/// <summary>
	/// Sync offset as it was when the popup opened; btnGameSyncTouch restores it for any index
	/// other than 1 or -1.
	/// </summary>
	private float _preSync;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this._txtBgmValue = null;
		this._txtFxValue = null;
		this._viewPush = null;
	}

	public override void AddView(GameObject parent)
	{
		base.AddView(parent);
		this._txtBgmValue.text = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_BGM, 100).ToString() + " %";
		this._txtFxValue.text = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_FX, 100).ToString() + " %";
		this._prePush = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_PUSH, 1);
		this.initPush();
		int i = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_GRAPHIC, 1);
		// Saves the same value back and highlights its button.
		this.btnGameGraphicTouch(i);
		i = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_VIB, 0);
		// The stored vibration value and the button index are inverted: stored 0 selects the On
		// button (index 1), and btnGameVibTouch(1) writes 0 back.
		if (i == 0)
		{
			i = 1;
		}
		else
		{
			i = 0;
		}
		this.btnGameVibTouch(i);
		float gameSound = PlayerPrefs.GetFloat(NDAccount.PREF_SETTING_GAMESOUND, 1f);
		this._txtGameFxValue.text = ((int)Mathf.Round(gameSound * 100f)).ToString() + " %";
		this._preSync = PlayerPrefs.GetFloat(NDAccount.PREF_SETTING_GAMESYNC, 0f);
		// Shown as hundredths with no unit, so 0.05 shows 5 and -0.12 shows -12.
		this._txtGameSyncValue.text = ((int)Mathf.Round(this._preSync * 100f)).ToString();
	}

	public override void RemoveView()
	{
		int push = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_PUSH, 1);
		// The server is told only when the flag differs from the opening snapshot, and removal
		// waits for its reply whatever the status.
		if (this._prePush != push)
		{
			JObject jObject = new JObject();
			// A push value of 1 sends true; any other value sends false.
			jObject["bool"] = ((push != 1) ? false : true);
			NDAccountManager.Instance.Push(jObject, delegate(int status, JObject json)
			{
				base.RemoveView();
			});
		}
		else
		{
			base.RemoveView();
		}
	}

	public void btnBgmTouch(bool isUp)
	{
		int volume = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_BGM, 100);
		if (isUp)
		{
			volume += 10;
			if (volume > 100)
			{
				volume = 100;
			}
		}
		else
		{
			volume -= 10;
			if (volume <= 0)
			{
				volume = 0;
			}
		}
		PlayerPrefs.SetInt(NDAccount.PREF_SETTING_BGM, volume);
		this._txtBgmValue.text = volume.ToString() + " %";
		// Applied live as a 0..1 fraction, so 70 gives 0.7.
		NDSoundManager.Instance.AudioBgm.volume = (float)volume / 100f;
	}

	public void btnFxTouch(bool isUp)
	{
		int volume = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_FX, 100);
		if (isUp)
		{
			volume += 10;
			if (volume > 100)
			{
				volume = 100;
			}
		}
		else
		{
			volume -= 10;
			if (volume <= 0)
			{
				volume = 0;
			}
		}
		PlayerPrefs.SetInt(NDAccount.PREF_SETTING_FX, volume);
		this._txtFxValue.text = volume.ToString() + " %";
		NDSoundManager.Instance.AudioFx.volume = (float)volume / 100f;
	}

	public void initPush()
	{
		int push = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_PUSH, 1);
		Button btnOn = this._viewPush.transform.FindChild("btnOn").GetComponent<Button>();
		Button btnOff = this._viewPush.transform.FindChild("btnOff").GetComponent<Button>();
		// The active choice is highlighted and made non-interactable, so only the other button can
		// be pressed. Any value other than 1 counts as off.
		if (push == 1)
		{
			btnOn.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnOff.GetComponent<Image>().material = null;
			btnOn.interactable = false;
			btnOff.interactable = true;
		}
		else
		{
			btnOn.GetComponent<Image>().material = null;
			btnOff.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnOn.interactable = true;
			btnOff.interactable = false;
		}
	}

	public void btnPushTouch()
	{
		int push = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_PUSH, 1);
		// 1 becomes 0 and any other value becomes 1. Only the pref changes here; the server call
		// waits for RemoveView.
		push = ((push != 1) ? 1 : 0);
		PlayerPrefs.SetInt(NDAccount.PREF_SETTING_PUSH, push);
		this.initPush();
	}

	public void btnGameGraphicTouch(int index)
	{
		PlayerPrefs.SetInt(NDAccount.PREF_SETTING_GRAPHIC, index);
		Button btnLow = this._view4_gamegraphic.transform.FindChild("btnL").GetComponent<Button>();
		Button btnMid = this._view4_gamegraphic.transform.FindChild("btnM").GetComponent<Button>();
		Button btnHigh = this._view4_gamegraphic.transform.FindChild("btnH").GetComponent<Button>();
		btnLow.GetComponent<Image>().material = null;
		btnMid.GetComponent<Image>().material = null;
		btnHigh.GetComponent<Image>().material = null;
		btnLow.interactable = true;
		btnMid.interactable = true;
		btnHigh.interactable = true;
		// 0, 1 and 2 select low, mid and high. Any other index is still saved but leaves no button
		// highlighted.
		if (index == 0)
		{
			btnLow.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnLow.interactable = false;
		}
		else if (index == 1)
		{
			btnMid.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnMid.interactable = false;
		}
		else if (index == 2)
		{
			btnHigh.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnHigh.interactable = false;
		}
	}

	public void btnGameVibTouch(int index)
	{
		Button btnOn = this._view5_gamevib.transform.FindChild("btnOn").GetComponent<Button>();
		Button btnOff = this._view5_gamevib.transform.FindChild("btnOff").GetComponent<Button>();
		btnOn.GetComponent<Image>().material = null;
		btnOff.GetComponent<Image>().material = null;
		btnOn.interactable = true;
		btnOff.interactable = true;
		// Index 1 stores 0 and index 0 stores 1. Any other index writes nothing and leaves both
		// buttons unhighlighted.
		if (index == 1)
		{
			PlayerPrefs.SetInt(NDAccount.PREF_SETTING_VIB, 0);
			btnOn.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnOn.interactable = false;
		}
		else if (index == 0)
		{
			PlayerPrefs.SetInt(NDAccount.PREF_SETTING_VIB, 1);
			btnOff.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			btnOff.interactable = false;
		}
	}

	public void btnGameEffectTouch(bool isUp)
	{
		float gameSound = PlayerPrefs.GetFloat(NDAccount.PREF_SETTING_GAMESOUND, 1f);
		if (isUp)
		{
			// Repeated 0.1 float steps can drift slightly, so the label rounds the value times 100
			// to a whole percent.
			gameSound += 0.1f;
			if (gameSound > 1f)
			{
				gameSound = 1f;
			}
		}
		else
		{
			gameSound -= 0.1f;
			if (gameSound <= 0f)
			{
				gameSound = 0f;
			}
		}
		// The value is only stored here; unlike BGM and effects, no audio source is updated.
		PlayerPrefs.SetFloat(NDAccount.PREF_SETTING_GAMESOUND, gameSound);
		this._txtGameFxValue.text = ((int)Mathf.Round(gameSound * 100f)).ToString() + " %";
	}

	public void btnGameSyncTouch(int index)
	{
		float sync = PlayerPrefs.GetFloat(NDAccount.PREF_SETTING_GAMESYNC, 0f);
		// Index 1 adds 0.01 and -1 subtracts 0.01, kept within -1..1: 1.00 stepped up gives 1.01,
		// clamped to 1.
		if (index == 1)
		{
			sync += 0.01f;
			if (sync > 1f)
			{
				sync = 1f;
			}
		}
		else if (index == -1)
		{
			sync -= 0.01f;
			if (sync < -1f)
			{
				sync = -1f;
			}
		}
		else
		{
			sync = this._preSync;
		}
		PlayerPrefs.SetFloat(NDAccount.PREF_SETTING_GAMESYNC, sync);
		this._txtGameSyncValue.text = ((int)Mathf.Round(sync * 100f)).ToString();
	}
}
