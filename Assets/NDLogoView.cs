/*
 * Runs the title screen: it loads the logo art, shows an intro animation after half a second, and
 * fetches game info once per process through a static flag shared by every instance. The start and
 * sign buttons first show the terms notice when the stored user has neither an ID nor an email;
 * otherwise they go straight to Login or the login popup. Login shows the connect overlay and
 * branches on the server status into the main scene, the intro scene or back to the title.
 * loadMainScene waits for game info, loads the doll scene and then starts the main UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDLogoView : NDView
{
	public Image BG;
	public Image Artist;
	public Image Title;

	[Space(10)]
	public GameObject _viewAni;
	public Button _btnSign;
	public TextMeshProUGUI _txtVersion;

	private NDConnectView _connectView;
	private bool _firstEnter = true;
	/// <summary>
	/// Static, so once any request succeeds, later logo views and loadMainScene skip the game info
	/// fetch.
	/// </summary>
	private static bool _gameinfo = false;


	public override void OnCreate()
	{
		_aniEnable = false;

		Sprite spArtist = Resources.Load<Sprite>("UI/img_logo_artist");
		Sprite spBG = Resources.Load<Sprite>("UI/img_logo_bg");
		Sprite spTitle = Resources.Load<Sprite>("UI/img_logo_title");

		BG.sprite = spBG;
		Artist.sprite = spArtist;
		Title.sprite = spTitle;
	}

	public override void OnStart()
	{
		_txtVersion.text = "Version " + dApplication.Version;

		// The animation setup runs only on the first OnStart of this instance; the callback
		// disables the Animator when dAnimation reports, and the timer shows the animated object
		// 0.5 seconds later.
		if(_firstEnter == true)
		{
			_firstEnter = false;

			_viewAni.SetActive(false);
			_viewAni.GetComponent<dAnimation>().AniCallBack = delegate(int index)
			{
				_viewAni.GetComponent<Animator>().enabled = false;
			};
			StartCoroutine(dTimer.Start(0.5f, false, delegate(int repeatCount, dTimer runTimer)
				{
					_viewAni.SetActive(true);
				}));
		}

		// gameinfo.
		if(_gameinfo == false)
		{
			NDAccountManager.Instance.GetGameinfo(delegate(int status, JObject result)
			{
				if(status == 1)
				{
					_gameinfo = true;
					_viewAni.SetActive(true);
				}
			});
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_viewAni = null;
		_btnSign = null;
		_txtVersion = null;
		_connectView = null;

		BG.sprite = null;
		Artist.sprite = null;
		Title.sprite = null;
	}

	public void Login()
	{
		_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
		if(_connectView != null)
		{
			_connectView.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
		}

		NDAccountManager.Instance.LogIn(delegate(int status, JObject result)
			{
				if(status == 1)
				{
					loadMainScenePrepare();
				}
				else if(status == -100)
				{
					// Status -100 loads the intro scene instead, with a story built from the
					// response's intro object.
					NDGameStory gameStory = new NDGameStory();
					gameStory.SetValue(result["intro"].Value<JObject>());

					NDGameManager.Instance.GameStory = gameStory;
					NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
					dSceneManager.LoadScene("NDIntroScene");
				}
				else
				{
					_connectView.RemoveViewImmediate();
					_connectView = null;
				}
			});
	}

	public void loadMainScenePrepare()
	{
		// Started on UniRx's MainThreadDispatcher rather than on this view, so the coroutine's
		// running does not depend on this view's own coroutine lifetime.
		UniRx.MainThreadDispatcher.StartCoroutine(loadMainScene());

		_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView");
		if(_connectView != null)
		{
			_connectView.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
		}
	}

	IEnumerator loadMainScene()
	{
		// gameinfo.
		if(_gameinfo == false)
		{
			bool gameinfoDone = false;
			NDAccountManager.Instance.GetGameinfo(delegate(int status, JObject result)
			{
				if(status == 1)
				{
					_gameinfo = true;
				}
				gameinfoDone = true;
			});
			// Ends when this request answers or when the static flag is set by another request,
			// such as the one OnStart sends; if game info is still missing, the overlay closes and
			// loading stops.
			while(gameinfoDone == false && _gameinfo == false)
			{
				yield return null;
			}
			if(_gameinfo == false)
			{
				_connectView.RemoveViewImmediate();
				_connectView = null;
				yield break;
			}
		}

		yield return UniRx.MainThreadDispatcher.StartCoroutine(NDUIManager.Instance.LoadDollSceneAsync());

		_connectView.RemoveViewImmediate();

		NDTapjoyManager.Instance.AppLaunchPlaceMent();
		NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
		NDUIManager.Instance.StartMain();
	}

	public void btnStartTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		string userId = NDAccountManager.Instance.MainUser.UserId;
		string userEmail = NDAccountManager.Instance.MainUser.UserEmail;

		// 프라이버시정책 및 이용약관고지.
		if(userId == string.Empty && userEmail == string.Empty)
		{
			// With both ID and email empty, the terms popup comes first with isSign false, and its
			// agree button then calls Login.
			NDLogoInfoPopup popup = NDUIManager.Instance.FindView<NDLogoInfoPopup>("NDLogoInfoPopup");
			popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			popup.InitView(this, false);
		}
		else
		{
			Login();
		}
	}

	public void btnCacheTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDDefaultDialog.Create("注意\nキャッシュを削除し、再度ダウンロードしますか？", false, delegate(NDDefaultDialog dlg, bool isOk)
			{
				dlg.RemoveView();
				if(isOk == true)
				{
					// Only files directly in persistentDataPath are deleted, not subfolders;
					// Caching.CleanCache then clears Unity's asset bundle cache.
					DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath);
					foreach(FileInfo s in info.GetFiles())
					{
						s.Delete();
					}
					Caching.CleanCache();
				}
			});
	}

	public void btnSignTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		string userId = NDAccountManager.Instance.MainUser.UserId;
		string userEmail = NDAccountManager.Instance.MainUser.UserEmail;

		if(userId == string.Empty && userEmail == string.Empty)
		{
			NDLogoInfoPopup popup = NDUIManager.Instance.FindView<NDLogoInfoPopup>("NDLogoInfoPopup");
			popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			popup.InitView(this, true);
		}
		else
		{
			NDLoginPopup popup = NDUIManager.Instance.FindView<NDLoginPopup>("NDLoginPopup");
			popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
		}
	}
}
