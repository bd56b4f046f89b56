using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Loading scene between the main flow and a mini game. It loads the song assets and costumes, then
/// swaps the dressed dolls into the loaded game scene.
/// </summary>
public class NDMiniLoadingScene : dComponent
{
    #region Static
    /// <summary>
    /// Static so the screenshot can be handed over before this scene exists. It is released and
    /// cleared in OnDestroy.
    /// </summary>
    static RenderTexture _tex = null;
    public static void LoadLevel(bool blur, params Camera[] cameras)
    {
        LoadLevel(dUtils.GetScreenShot(blur, cameras));
    }

    public static void LoadLevel(RenderTexture tex)
    {
        _tex = tex;
        dSceneManager.LoadScene("NDMiniLoadingScene", LoadSceneMode.Single);
    }
    #endregion

    #region ISceneScripter
    public NDDoll User;

    public NDDoll Friend;

    public RawImage _imgBg;

    private bool _isSuccess = true;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        User = null;
        Friend = null;
        if (_tex != null)
        {
            _tex.Release();
            _tex = null;
        }
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(loadScene());
    }
    #endregion

    private IEnumerator loadScene()
    {
        dLog.Debug("Mini - Start");

        #region 1. 씬 로딩전 이미지/사운드 로딩
        yield return new WaitForEndOfFrame();

        // UI이미지 중 쓰지 않는 이미지는 nulling
        dLog.Debug("Mini - Release Sprite");
        Image[] imgs = Resources.FindObjectsOfTypeAll<Image>();
        foreach (Image img in imgs)
        {
            // Sprites are cleared only on destroyed Images, so UnloadUnusedAssets below can free
            // them.
            if (img.IsDestroyed())
            {
                img.sprite = null;
            }
        }

        yield return new WaitForEndOfFrame();

        // With no screenshot the background is plain black.
        if (_tex == null)
        {
            _imgBg.color = Color.black;
        }
        else {
            _imgBg.texture = _tex;
            _imgBg.color = Color.white;
        }

        yield return new WaitForEndOfFrame();

        AsyncOperation _async = Resources.UnloadUnusedAssets();
        while (!(_async.isDone))
            yield return true;

        NDSong song = NDGameManager.Instance.SelectSong;

        #region 노래 로딩
        // Raise RetainCount before LoadAsync. notifyRefresh lowers it, so the loop ends once the
        // load reports back. The MP3 and note loads run one after the other.
        RetainCount++;
        song.Mp3Asset.LoadAsync(this);
        while (RetainCount > 0)
            yield return null;

        RetainCount++;
        song.NoteAsset.LoadAsync(this);
        while (RetainCount > 0)
            yield return null;
        #endregion

        #region Costume 변경
        //start 이전에 Friends Costume 변경
        NDGame.Type type = NDGameManager.Instance.GameType;
        
        //마이캐릭터 장착.
        NDInventoryManager.Instance.ChangeCostume(User, NDGameManager.Instance.SelectUnit);

        // Waits until the doll's own RetainCount drops to zero before dressing the partner.
        while (User.RetainCount > 0)
            yield return null;
        
        
        //파트너캐릭터 장착.
        NDInventoryManager.Instance.ChangeCostume(Friend, NDGameManager.Instance.SelectFriend.MainUnit);

        while (Friend.RetainCount > 0)
            yield return null;
        #endregion
        
        
        #endregion
        _async = null;

        #region 실패
        //로딩 실패, 에러처리
        if (!_isSuccess){
            connectionFailDialog();

            //팝업이 뜨고, 사유를 끌때 까지 대기
            while(!_isSuccess){
                yield return null;
            }

            //MainScene으로 이동.
            NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
            Dictionary<Transform, Stack<Transform>> stackofview = dView.ViewStack;
            stackofview.Clear();
            // Scene index 0 is loaded additively, then NDMainScene is made active.
            _async = dSceneManager.LoadSceneAsync(0, LoadSceneMode.Additive);
            while (!_async.isDone)
                yield return true;
            Scene main = SceneManager.GetSceneByName("NDMainScene");
            SceneManager.SetActiveScene(main);
            // Waits until the current layer is UI before this loader destroys itself.
            while (NDApplication.Instance.CurrentLayer != NDUIManager.Layer.UI)
            {
                yield return null;
            }
        }
        #endregion

        #region 성공
        else { 
            //EventSystem날림.
            Destroy(EventSystem.current.gameObject);
            // Scene Async로드 해서 도중에 로딩 UI 사라짐..
            for (int i = 0; i < 30; i++)
                yield return new WaitForEndOfFrame();

            string sceneName = string.Empty;
            if (type == NDGame.Type.PROMOTION)
            {
                sceneName = "NDMiniSongScene";
            }
            else if (type == NDGame.Type.TRAINING)
            {
                sceneName = "NDMiniDanceScene";
            }
            // The view stack is cleared before the new scene loads its views.
            Dictionary<Transform, Stack<Transform>> stackofview = dView.ViewStack;
            stackofview.Clear();

            _async = dSceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            while (!_async.isDone)
                yield return new WaitForEndOfFrame();

            dLog.Debug("Mini - LoadSceneAsync wait done");

            Scene scene = SceneManager.GetSceneByName(sceneName);
            SceneManager.SetActiveScene(scene);

            dLog.Debug("Mini - LoadSceneAsync set active scene");

            //FixedUpdate되면 씬이 로드 될 것 같음.
            yield return new WaitForFixedUpdate();

            NDGameBehaviour behaviour = FindObjectOfType<NDGameBehaviour>();

            yield return new WaitForFixedUpdate();
            
            if (type == NDGame.Type.TRAINING)
            {
                //기존에 씬에 생성되었던 Doll 제거.
                
                NDDoll prev = ((NDGameDanceBehaviour)behaviour).UserDoll;
                // The doll dressed here takes the parent, local pose, animator controller and
                // active state of the scene's own doll. That doll is destroyed, and every
                // reference that pointed to it is repointed.
                User.transform.SetParent(prev.transform.parent, false);
                User.transform.localPosition = prev.transform.localPosition;
                User.transform.localRotation = prev.transform.localRotation;
                User.GetComponent<Animator>().runtimeAnimatorController = prev.GetComponent<Animator>().runtimeAnimatorController;
                User.gameObject.SetActive(prev.gameObject.activeSelf);
                Destroy(prev.gameObject);
                ((NDGameDanceBehaviour)behaviour).UserDoll = User;
                // The dance scene's fever direction also holds the dolls, so it is repointed too.
                behaviour.GetComponent<NDGameDanceFeverDirection>().UserDoll = User.gameObject;

                prev = ((NDGameDanceBehaviour)behaviour).FriendDoll;
                Friend.transform.SetParent(prev.transform.parent, false);
                Friend.transform.localPosition = prev.transform.localPosition;
                Friend.transform.localRotation = prev.transform.localRotation;
                // The partner doll in the dance scene takes its controller through BaseAnimator.
                Friend.BaseAnimator.runtimeAnimatorController = prev.GetComponent<Animator>().runtimeAnimatorController;
                Friend.gameObject.SetActive(prev.gameObject.activeSelf);
                Destroy(prev.gameObject);
                ((NDGameDanceBehaviour)behaviour).FriendDoll = Friend;
                behaviour.GetComponent<NDGameDanceFeverDirection>().FriendDoll = Friend.gameObject;
            }
            else if (type == NDGame.Type.PROMOTION) {
                NDDoll prev = ((NDGameSongBehaviour)behaviour).User;
                User.transform.SetParent(prev.transform.parent, false);
                User.transform.localPosition = prev.transform.localPosition;
                User.transform.localRotation = prev.transform.localRotation;
                User.GetComponent<Animator>().runtimeAnimatorController = prev.GetComponent<Animator>().runtimeAnimatorController;
                User.gameObject.SetActive(prev.gameObject.activeSelf);
                Destroy(prev.gameObject);
                ((NDGameSongBehaviour)behaviour).User = User;

                prev = ((NDGameSongBehaviour)behaviour).Friend;
                Friend.transform.SetParent(prev.transform.parent, false);
                Friend.transform.localPosition = prev.transform.localPosition;
                Friend.transform.localRotation = prev.transform.localRotation;
                Friend.GetComponent<Animator>().runtimeAnimatorController = prev.GetComponent<Animator>().runtimeAnimatorController;
                Friend.gameObject.SetActive(prev.gameObject.activeSelf);
                Destroy(prev.gameObject);
                ((NDGameSongBehaviour)behaviour).Friend = Friend;
            }
            // Started only after the swap, so valueInit sees the replaced dolls.
            behaviour.StartCoroutine("valueInit");
        }
        #endregion

        yield return new WaitForEndOfFrame();

        dLog.Debug("Mini - Destroy");

        // The loader removes itself once the next scene is active.
        Destroy(gameObject);
    }

    #region Error Handling

    void connectionFailDialog() {
        string alert = "通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。";
        
        GameObject MainCanvas = GameObject.FindGameObjectWithTag("MainCanvas");
        if (MainCanvas != null) {
            // The callback ignores isOk, so any button clears the failure and lets loadScene go on
            // to the main scene.
            GameObject dialog = NDDefaultDialog.Create(MainCanvas.GetComponent<RectTransform>(), alert,
                            (hdlg, isOk) =>
                            {
                                Destroy(hdlg.gameObject);
                                Destroy(EventSystem.current.gameObject);
                                _isSuccess = true;
                            });
            dialog.layer = LayerMask.NameToLayer("UI");

            // Its own Canvas with overrideSorting and order 1000 draws the dialog above other
            // canvases. The GraphicRaycaster lets its buttons receive clicks.
            Canvas canvas = dialog.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UI";
            canvas.sortingOrder = 1000;
            dialog.AddComponent<GraphicRaycaster>();
        }
    }

    #endregion

    protected override void notifyRefresh(object source)
    {
        // A load fails when the asset named as source has no Bundle. A null source only lowers the
        // count.
        if (source != null)
        {
            NDSong song = NDGameManager.Instance.SelectSong;
            if (((object)song.Mp3Asset == source) && song.Mp3Asset.Bundle == null ||
                ((object)song.CoverAsset == source) && song.CoverAsset.Bundle == null ||
                ((object)song.NoteAsset == source) && song.NoteAsset.Bundle == null)
            {
                _isSuccess = false;
            }
        }

        // Runs on every notification, matching the increment made before each LoadAsync.
        RetainCount--;
    }
}
