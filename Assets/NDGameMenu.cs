/*
 * Pause stores an audio source and exit callback, pauses them along with game time and enables
 * this menu. OnEnable then renders each camera into a half-size texture that becomes the
 * background image. Resume or Exit restore time and disable the menu, and OnDisable releases the
 * texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NDGameMenu : MonoBehaviour
{
	public Camera[]	Cameras;
	public RawImage	Background;

	Action			_exit;
	RenderTexture	_tex;
	AudioSource		_source;

	void OnEnable()
	{
		// 昔のゴミ情報が残るので子ノード非表示
		for(int i = 0;i < transform.childCount;++i)
			transform.GetChild(i).gameObject.SetActive(false);

		// Half the screen size with a 16-bit depth buffer, so a 1920x1080 screen gives 960x540.
		_tex = new RenderTexture(Screen.width/2, Screen.height/2, 16);
		_tex.Create();

		dBlur blur = null;
		Camera last = Cameras[Cameras.Length-1];

		foreach(var cam in Cameras)
		{
			// Only the last camera gets dBlur for its render, and the component is destroyed after
			// the loop.
			if(last == cam)
				blur = cam.gameObject.AddComponent<dBlur>();

			cam.targetTexture = _tex;
			cam.Render();
			cam.targetTexture = null;
		}

		Background.texture = _tex;

		if(blur != null)
		{
			Destroy(blur);
			blur = null;
		}

		// 子ノードを再度表示
		for(int i = 0;i < transform.childCount;++i)
			transform.GetChild(i).gameObject.SetActive(true);

		transform.SetAsLastSibling();
	}

	void OnDisable()
	{
		// ここで解放しないと、ゲームシーンからメニュー呼んでポーズ解除の時に、ゲームシーンに描画される
		if(_tex != null)
		{
			_tex.Release();
			_tex = null;
		}
	}

	void OnDestroy()
	{
		for(int i = 0;i < Cameras.Length;++i)
			Cameras[i] = null;

		Background	= null;
		_exit		= null;
		_tex		= null;
		_source		= null;
	}

	/// <summary>
	/// ポーズメニュー表示
	/// </summary>
	/// <param name="source"></param>
	/// <param name="exit"></param>
	public void Pause(AudioSource source, Action exit)
	{
		_source = source;
		_exit	= exit;

		_source.Pause();
		Time.timeScale	= 0.0f;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 再生再開
	/// </summary>
	public void Resume()
	{
		_source.UnPause();
		Time.timeScale	= 1;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// シーン終了
	/// </summary>
	public void Exit()
	{
		Time.timeScale	= 1;
		gameObject.SetActive(false);

		// With no callback, Resume unpauses the stored source and disables the menu again.
		if(_exit != null)
			_exit();
		else
			Resume();
	}
}
