/*
 * Popup of recording actions. A button index picks closing, video editing, toggling the selfie
 * camera or sharing, each played with a sound effect and handled through NDCamManager. The camera
 * label is updated both on button 2 and through a callback handed to NDCamManager, and OnDestroy
 * clears that callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class NDRecordPopup : NDView
{
	public GameObject[] _btnMenus;
	public GameObject _btnClose;
	[Space(10)]
	public TMPro.TextMeshProUGUI _txtCam;

	protected override void Awake()
	{
		base.Awake();
		// Themed materials and text colour apply only when the menu colour code is on. Each menu
		// button needs children named Image and Text.
		if (NDColor.CodeEnabled_Menu)
		{
			GameObject[] btnMenus = this._btnMenus;
			for (int i = 0; i < btnMenus.Length; i++)
			{
				GameObject gameObject = btnMenus[i];
				gameObject.GetComponent<Image>().material = NDColor.Material_MenuButton;
				gameObject.transform.FindChild("Image").GetComponent<Image>().material = NDColor.Material_MenuButtonImage;
				gameObject.transform.FindChild("Text").GetComponent<TMPro.TextMeshProUGUI>().color = NDColor.Color_MenuButtonText;
			}
			this._btnClose.GetComponent<Image>().material = NDColor.Material_MenuCloseButton;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NDCamManager.Instance.CallBack = null;
		this._txtCam = null;
	}

	public void OnClickBtn(int index)
	{
		// This is set on every click, before the switch, so the manager's callback updates this
		// popup's label. It toggles through Switchcam and shows ON when that returns true.
		NDCamManager.Instance.CallBack = delegate
		{
			if (NDCamManager.Instance.Switchcam())
			{
				this._txtCam.text = "セルフィーON";
				return;
			}
			this._txtCam.text = "セルフィーOFF";
		};
		switch (index)
		{
		case 0:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			base.RemoveView();
			break;
		case 1:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			NDCamManager.Instance.EditVideo();
			break;
		case 2:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			if (NDCamManager.Instance.Switchcam())
			{
				this._txtCam.text = "セルフィーON";
			}
			else
			{
				this._txtCam.text = "セルフィーOFF";
			}
			break;
		case 3:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			NDCamManager.Instance.ShareVideo();
			break;
		}
	}

	public void Switchcam()
	{
		if (Everyplay.FaceCamIsSessionRunning())
		{
			Everyplay.FaceCamStopSession();
		}
		else
		{
			Everyplay.FaceCamStartSession();
		}
	}

	public void ShareMovie()
	{
		// The sharing modal opens only while Everyplay is not recording.
		if (!Everyplay.IsRecording())
		{
			Everyplay.ShowSharingModal();
		}
	}
}
