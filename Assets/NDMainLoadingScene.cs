/*
 * Shows a still image while the game returns to the first scene: a static RenderTexture, taken
 * from a screenshot or passed in, survives the scene load and becomes the background. The
 * coroutine spreads its steps over frames. It clears sprites left on destroyed Images, shows the
 * texture or black, unloads unused assets and then loads build index 0. OnDestroy releases the
 * texture and clears the static.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NDMainLoadingScene : MonoBehaviour
{
	private static RenderTexture _tex = null;

	public RawImage _imgBg;


	public static void LoadScene(bool blur, params Camera[] cameras)
	{
		LoadScene(dUtils.GetScreenShot(blur, cameras));
	}

	public static void LoadScene(RenderTexture tex)
	{
		_tex = tex;

		dSceneManager.LoadScene("NDMainLoadingScene");
	}

	private void Start()
	{
		StartCoroutine(loadScene());
	}

	private IEnumerator loadScene()
	{
		yield return new WaitForEndOfFrame();

		#region 메모리 정리.
		Image[] imgs = Resources.FindObjectsOfTypeAll<Image>();

		foreach(Image img in imgs)
		{
			if(img.IsDestroyed())
			{
				img.sprite = null;
			}
		}
		#endregion

		yield return new WaitForEndOfFrame();

		if(_tex == null)
		{
			_imgBg.color = Color.black;
		}
		else
		{
			_imgBg.texture = _tex;
			_imgBg.color = Color.white;
		}

		yield return new WaitForEndOfFrame();

		AsyncOperation _async = Resources.UnloadUnusedAssets();
		while(!_async.isDone)
		{
			yield return true;
		}

		Destroy(gameObject);

		Application.LoadLevel(0);
	}

	private void OnDestroy()
	{
		if(_tex != null)
		{
			_tex.Release();
			_tex = null;
		}
	}
}
