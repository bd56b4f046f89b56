/*
 * Level-up popup whose animation object appears 0.5 s after the view is added, together with a
 * sound. The full-screen close button stays disabled until the dAnimation callback fires.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NDLevelupAniPopup : NDView
{
	public GameObject _viewAni = null;
	public Button _btnCloseFull = null;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_viewAni = null;
		_btnCloseFull = null;
	}

	public override void OnCreate()
	{
		_aniEnable = false;
	}

	public override void AddView(GameObject parent)
	{
		base.AddView(parent);

		_btnCloseFull.interactable = false;
		_viewAni.GetComponent<dAnimation>().AniCallBack = (index) =>
		{
			_btnCloseFull.interactable = true;
		};

		_viewAni.SetActive(false);
		dTimer.Timer(0.5f, false, (count, timer) =>
		{
			_viewAni.SetActive(true);
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.ENCHANT);
		});
	}
}
