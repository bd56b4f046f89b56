/*
 * Drives four stacked screen layers (UI, top bar, dialog and overlap), each with its own camera
 * and canvas, in front of a doll scene and a skybox camera. OnEnable picks the first view from the
 * world state; most states load the doll scene additively, after which StartMain attaches the top
 * bar, tutorial, main view and bottom bar and switches to UI. SwitchLayer renders every layer
 * below the chosen one into a half-size RenderTexture, shows it on that layer's Hidden image,
 * turns the lower cameras off, then pauses or resumes the top view of each view stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.Storage;

public class NDUIManager : dUI
{
    #region Layer
    /// <summary>
    /// DIALOG and OVERLAP take the implicit values 4 and 5. OnEnable stores NONE so that the first
    /// SwitchLayer call is never skipped as a repeat.
    /// </summary>
    public enum Layer {
        NONE = -1,
        UI = 2,
        TOP = 3,
        DIALOG,
        OVERLAP
    };
    #endregion

    #region Instance
    /// <summary>
    /// Searches the scene first. With more than one manager it logs an error and returns without
    /// assigning, which gives null; with none it creates a new GameObject named NDUIManager to host
    /// one.
    /// </summary>
    new public static NDUIManager Instance
    {
        get
        {
            if (NDUIManager._instance == null)
            {
                NDUIManager[] _component = FindObjectsOfType<NDUIManager>();
                if (_component.Length > 1)
                {
                    dLog.Error("[DataManager] Singleton is must only one. Check this side.");
                    return NDUIManager._instance as NDUIManager;
                }

                NDUIManager._instance = _component.Length == 1 ? _component[0] : null;
                if (NDUIManager._instance == null)
                {
                    NDUIManager._instance = new GameObject().AddComponent<NDUIManager>();
                    NDUIManager._instance.name = NDUIManager._instance.GetType().Name;
                }
            }

            return NDUIManager._instance as NDUIManager;
        }
    }
    #endregion

    #region Doll
    [Header("Doll")]
    public GameObject Doll;
    public Camera Doll_Camera;
    public Camera Skybox_Camera;
    #endregion

    #region UI
    [Header("UI")]
    public GameObject UI;
    public Camera UI_Camera;
    public Canvas UI_Canvas;
    public GameObject UI_Content;
    #endregion

    #region TopBar
    [Header("TopBar")]
    public GameObject TopBar;
    public Camera Top_Camera;
    public RawImage Top_Hidden;
    public Canvas Top_Canvas;
    public GameObject Top_Content;
    #endregion

    #region Dialog
    [Header("Dialog")]
    public GameObject Dialog;
    public Camera Dialog_Camera;
    public RawImage Dialog_Hidden;
    public Canvas Dialog_Canvas;
    #endregion

    #region Overlap
    [Header("Overlap")]
    public GameObject Overlap;
    public Camera Overlap_Camera;
    public RawImage Overlap_Hidden;
    public Canvas Overlap_Canvas;
    #endregion

    #region Tutorial
    [Header("Tutorial")]
    public NDTutorialView TutorialView;
    #endregion

    #region Global setting
    [Space(20)]
    public bool TouchEnable;
    #endregion

    /// <summary>
    /// Canvas of the layer NDApplication records as current; NONE and any other value fall back to
    /// UI_Canvas.
    /// </summary>
    public Canvas CurrentCanvas
    {
        get
        {
            switch(NDApplication.Instance.CurrentLayer)
            {
            case NDUIManager.Layer.UI:
            default:
                return UI_Canvas;

            case NDUIManager.Layer.TOP:
                return Top_Canvas;

            case NDUIManager.Layer.DIALOG:
                return Dialog_Canvas;

            case NDUIManager.Layer.OVERLAP:
                return Overlap_Canvas;
            }
        }
    }

    /// <summary>
    /// Static, so the snapshot texture and the blur component are shared by every instance.
    /// SwitchLayer releases the previous texture before making a new one, and each method that adds
    /// a blur destroys the old one first.
    /// </summary>
    private static RenderTexture _cacheTexture;
    private static dBlur _cacheBlur;
    /// <summary>
    /// False while StartMain assembles views, so any SwitchLayer call made in the meantime is
    /// ignored.
    /// </summary>
    private bool _canSwitchCanvas;

    /// <summary>
    /// Maps child names to GameObjects and is filled once in Awake; when two children share a name,
    /// the last one is kept.
    /// </summary>
    private Dictionary<string, GameObject> _views = new Dictionary<string, GameObject>();

    private void Awake()
    {
        // Outside the MAIN state the shared view stacks start empty.
        if (NDApplication.Instance.WorldState != NDWorldManager.State.MAIN)
        {
            dView.ViewStack.Clear();
        }

        foreach (Transform child in Contents.transform)
        {
            _views[child.name] = child.gameObject;
        }
    }

    private void OnEnable()
    {
        Top_Camera.gameObject.SetActive(true);
        Top_Hidden.gameObject.SetActive(false);
        Dialog_Camera.gameObject.SetActive(false);
        Dialog_Hidden.gameObject.SetActive(false);
        Overlap_Camera.gameObject.SetActive(false);
        Overlap_Hidden.gameObject.SetActive(false);

        // Resets the recorded layer so that StartMain's SwitchLayer(UI) is not treated as already
        // current.
        NDApplication.Instance.CurrentLayer = Layer.NONE;
        Application.targetFrameRate = 60;

        _cacheTexture = null;
        _canSwitchCanvas = true;

        NDView homeView = null;
        // LOGO and WORLD attach their view to UI_Content right away. MAIN, RESULT and Gacha load
        // the doll scene first and attach their view in StartMain, with the coroutine running on
        // the world manager object rather than on this one.
        switch (NDApplication.Instance.WorldState)
        {
        case NDWorldManager.State.LOGO:
            homeView = FindView<NDLogoView>("NDLogoView");
            NDSoundManager.Instance.playBGM();
            break;
        case NDWorldManager.State.MAIN:
            NDMainView mainView = FindView<NDMainView>("NDMainView");
            NDDataManager<NDWorldManager>.Instance.StartCoroutine(LoadDollSceneAsync(mainView));
            break;
        case NDWorldManager.State.RESULT:
            NDStoryView storyView = FindView<NDStoryView>("NDStoryView");
            NDDataManager<NDWorldManager>.Instance.StartCoroutine(LoadDollSceneAsync(storyView));
            break;
        case NDWorldManager.State.WORLD:
            dLog.Warning("Please Check this Rootine");
            homeView = FindView<NDStoryView>("NDStoryView");
            break;

        case NDWorldManager.State.Gacha:
            NDGachaView gachaView = FindView<NDGachaView>("NDGachaView");
            NDDataManager<NDWorldManager>.Instance.StartCoroutine(LoadDollSceneAsync(gachaView));
            break;
        }

        if (homeView != null)
        {
            homeView.AddRootView(UI_Content.gameObject);
        }
    }

    /// <summary>
    /// Releases the shared snapshot texture and removes any blur component left on a camera.
    /// </summary>
    private void OnDisable()
    {
        if (_cacheTexture != null)
        {
            _cacheTexture.Release();
            _cacheTexture = null;
        }

        if (_cacheBlur != null)
        {
            Destroy(_cacheBlur);
        }
    }

    /// <summary>
    /// Waits for the additive load of NDMainDollScene, then takes the 1_DOLL object as the doll and
    /// Camera.main (the first enabled camera tagged MainCamera) as the doll camera. A non-null view
    /// is passed on to StartMain.
    /// </summary>
    public IEnumerator LoadDollSceneAsync(NDView attachView = null)
    {
        AsyncOperation _async = dSceneManager.LoadSceneAsync("NDMainDollScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        yield return _async;

        Doll = GameObject.Find("1_DOLL");
        Doll_Camera = Camera.main;

        if (attachView != null)
        {
            StartMain(attachView);
        }
    }

    /// <summary>
    /// Runs once the doll scene is ready. SwitchLayer stays blocked until the end of this method,
    /// where it is called for UI; if UI is already current, nothing changes.
    /// </summary>
    public void StartMain(NDView attachView = null)
    {
        _canSwitchCanvas = false;
        NDMainTopView topView = FindView<NDMainTopView>("NDMainTopView");
        if (topView != null)
        {
            topView.AddRootView(Top_Canvas.gameObject);
            TopBar = topView.gameObject;

            // Instantiate names the copy with a (Clone) suffix. After the first run TutorialView
            // points at the clone, so no further copy is made; the tutorial is cloned only while
            // TutorialStep is above zero.
            if (NDAccountManager.Instance.MainUser.TutorialStep > 0 && !TutorialView.name.Contains("(Clone)"))
            {
                GameObject go = Instantiate(TutorialView.gameObject) as GameObject;
                go.transform.SetParent(Top_Canvas.gameObject.transform, false);
                TutorialView = go.GetComponent<NDTutorialView>();
            }
        }

        NDSoundManager.Instance.playBGM();
        if (attachView == null)
        {
            NDView homeView = FindView<NDMainView>("NDMainView");
            homeView.AddRootView(UI_Content.gameObject);
        }
        else
        {
            attachView.AddRootView(UI_Content.gameObject);
        }
        
        // The RESULT state gets no bottom bar.
        if(NDApplication.Instance.WorldState != NDWorldManager.State.RESULT)
        {
            NDMainBottomView botView = FindView<NDMainBottomView>("NDMainBottomView");
            if (botView != null)
            {
                botView.AddRootView(UI_Canvas.gameObject);
            }
        }
        _canSwitchCanvas = true;
        SwitchLayer(Layer.UI);
    }
    
    /// <summary>
    /// Maps the Unity layer name of obj to a Layer; any other name logs an error and counts as UI.
    /// </summary>
    public Layer LayerToName(GameObject obj)
    {
        string layerName = LayerMask.LayerToName(obj.layer);
        if (layerName == "Top")
        {
            return Layer.TOP;
        }
        else if (layerName == "UI")
        {
            return Layer.UI;
        }
        else if (layerName == "Dialog")
        {
            return Layer.DIALOG;
        }
        else if (layerName == "Overlap")
        {
            return Layer.OVERLAP;
        }
        dLog.Error("Layer not found. Check " + obj.name + "'s Tag.");
        return Layer.UI;
    }

    /// <summary>
    /// Looks up the child registered in Awake under name and returns its T component. An unknown
    /// name gives default(T), which is null for component types.
    /// </summary>
    public T FindView<T>(string name)
    {
        dLog.Debug("findview " + name);

        GameObject obj = null;
        if(_views.TryGetValue(name, out obj))
        {
            return obj.GetComponent<T>();
        }

        return default(T);
    }

    /// <summary>
    /// Ignored while _canSwitchCanvas is false or when layer is already current. Otherwise it first
    /// restores a base state: doll, skybox, UI and top cameras on; dialog and overlap cameras off
    /// with depth-only clears; all Hidden images off; and the old texture and blur discarded.
    /// </summary>
    public void SwitchLayer(Layer layer)
    {
        if (!_canSwitchCanvas)
            return;

        RawImage hiddenView = null;
        if (NDApplication.Instance.CurrentLayer == layer)
        {
            return;
        }

        // The skybox camera is looked up by name on demand and kept once found.
        if(Skybox_Camera == null)
        {
            GameObject skyboxGO = GameObject.Find("skyboxCam");
            if(skyboxGO != null)
            {
                Skybox_Camera = skyboxGO.GetComponent<Camera>();
            }
        }

        if (_cacheTexture != null)
        {
            _cacheTexture.Release();
            _cacheTexture = null;
        }

        if (_cacheBlur != null)
        {
            Destroy(_cacheBlur);
        }

        if (Doll_Camera != null)
        {
            Doll_Camera.gameObject.SetActive(true);
        }
        if (Skybox_Camera != null)
        {
            Skybox_Camera.gameObject.SetActive(true);
        }
        UI_Camera.gameObject.SetActive(true);
        Top_Camera.gameObject.SetActive(true);
        Top_Hidden.gameObject.SetActive(false);
        Dialog_Camera.gameObject.SetActive(false);
        Dialog_Camera.clearFlags = CameraClearFlags.Depth;
        Dialog_Hidden.gameObject.SetActive(false);
        Overlap_Camera.gameObject.SetActive(false);
        Overlap_Camera.clearFlags = CameraClearFlags.Depth;
        Overlap_Hidden.gameObject.SetActive(false);
        
        // The UI layer needs no snapshot, because the base state already shows the scene and the
        // top bar.
        if (layer == Layer.UI)
        {
            UI_Canvas.gameObject.SetActive(true);
            Top_Canvas.gameObject.SetActive(true);
            viewLifeCycle(layer);
        }
        else
        {
            // Half the screen size on each axis with a 16-bit depth buffer; for example, 1920x1080
            // gives 960x540.
            _cacheTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 16);
            _cacheTexture.Create();

            // For TOP, the dBlur component is placed on the UI camera, so it is attached while
            // that camera renders into the snapshot below. Unity applies the Destroy at the end of
            // this method only after the current frame's update, which is after these renders.
            if (layer == Layer.TOP)
            {
                _cacheBlur = UI_Camera.gameObject.AddComponent<dBlur>();
            }

            // The skybox, doll and UI cameras each render into the same texture, in that order.
            // The UI canvas is enabled only for its own render and then hidden.
            if (Skybox_Camera != null)
            {
                Skybox_Camera.targetTexture = _cacheTexture;
                Skybox_Camera.Render();
                Skybox_Camera.targetTexture = null;
            }
            if (Doll_Camera != null)
            {
                Doll_Camera.targetTexture = _cacheTexture;
                Doll_Camera.Render();
                Doll_Camera.targetTexture = null;
            }
            
            UI_Canvas.gameObject.SetActive(true);
            UI_Camera.targetTexture = _cacheTexture;
            UI_Camera.Render();
            UI_Camera.targetTexture = null;
            UI_Canvas.gameObject.SetActive(false);
            hiddenView = Top_Hidden;

            // TOP: the UI and top canvases stay active, only the top camera keeps drawing, and
            // Top_Hidden is switched on to carry the snapshot.
            if (layer == Layer.TOP)
            {
                UI_Canvas.gameObject.SetActive(true);
                Top_Canvas.gameObject.SetActive(true);
                viewLifeCycle(layer);

                if (Doll_Camera != null)
                {
                    Doll_Camera.gameObject.SetActive(false);
                }
                if (Skybox_Camera != null)
                {
                    Skybox_Camera.gameObject.SetActive(false);
                }
                UI_Camera.gameObject.SetActive(false);
                Top_Hidden.gameObject.SetActive(true);
            }
            else
            {
                // DIALOG and OVERLAP also add the top bar to the snapshot; for DIALOG the dBlur
                // component is on the top camera during this render.
                if (layer == Layer.DIALOG)
                {
                    _cacheBlur = Top_Camera.gameObject.AddComponent<dBlur>();
                }
                Top_Canvas.gameObject.SetActive(true);
                Top_Camera.targetTexture = _cacheTexture;
                Top_Camera.Render();
                Top_Camera.targetTexture = null;
                Top_Canvas.gameObject.SetActive(false);
                hiddenView = Dialog_Hidden;

                // Only the dialog canvas stays live; the dialog camera clears to a solid colour,
                // and Dialog_Hidden is switched on to carry the snapshot.
                if (layer == Layer.DIALOG)
                {
                    UI_Canvas.gameObject.SetActive(false);
                    Top_Canvas.gameObject.SetActive(false);
                    Dialog_Canvas.gameObject.SetActive(true);
                    viewLifeCycle(layer);

                    if (Doll_Camera != null)
                    {
                        Doll_Camera.gameObject.SetActive(false);
                    }
                    if (Skybox_Camera != null)
                    {
                        Skybox_Camera.gameObject.SetActive(false);
                    }
                    UI_Camera.gameObject.SetActive(false);
                    Top_Camera.gameObject.SetActive(false);
                    Top_Hidden.gameObject.SetActive(false);
                    Dialog_Camera.gameObject.SetActive(true);
                    Dialog_Hidden.gameObject.SetActive(true);
                    Dialog_Camera.clearFlags = CameraClearFlags.SolidColor;
                }
                else
                {
                    // Any layer other than TOP and DIALOG also renders the dialog layer into the
                    // snapshot, with the dBlur component on the dialog camera.
                    _cacheBlur = Dialog_Camera.gameObject.AddComponent<dBlur>();
                    Dialog_Camera.gameObject.SetActive(true);
                    Dialog_Canvas.gameObject.SetActive(true);
                    Dialog_Camera.targetTexture = _cacheTexture;
                    Dialog_Camera.Render();
                    Dialog_Camera.targetTexture = null;
                    Dialog_Canvas.gameObject.SetActive(false);
                    hiddenView = Overlap_Hidden;

                    // Only for OVERLAP are the lower cameras switched off and Overlap_Hidden
                    // shown.
                    if (layer == Layer.OVERLAP)
                    {
                        UI_Canvas.gameObject.SetActive(false);
                        Top_Canvas.gameObject.SetActive(false);
                        Dialog_Canvas.gameObject.SetActive(false);
                        Overlap_Canvas.gameObject.SetActive(true);
                        viewLifeCycle(layer);

                        if (Doll_Camera != null)
                        {
                            Doll_Camera.gameObject.SetActive(false);
                        }
                        if (Skybox_Camera != null)
                        {
                            Skybox_Camera.gameObject.SetActive(false);
                        }
                        UI_Camera.gameObject.SetActive(false);
                        Top_Camera.gameObject.SetActive(false);
                        Top_Hidden.gameObject.SetActive(false);
                        Dialog_Camera.gameObject.SetActive(false);
                        Dialog_Hidden.gameObject.SetActive(false);
                        Overlap_Camera.gameObject.SetActive(true);
                        Overlap_Hidden.gameObject.SetActive(true);
                        Overlap_Camera.clearFlags = CameraClearFlags.SolidColor;
                    }
                }
            }
        }

        // The Hidden image picked above receives the finished snapshot; for UI no image is picked.
        if (hiddenView != null)
            hiddenView.texture = _cacheTexture;

        // Removed now that the snapshot renders are done.
        if (_cacheBlur != null)
        {
            Destroy(_cacheBlur);
        }

        NDApplication.Instance.CurrentLayer = layer;
    }

    /// <summary>
    /// Works on a copy of dView.ViewStack, so OnPause or OnResume can change the stacks without
    /// breaking the enumeration. For each root, the top view is resumed when the root's layer
    /// matches layer and paused otherwise. Top-layer roots count as UI, so switching to DIALOG
    /// pauses both the UI and top-bar stacks and resumes the dialog stack.
    /// </summary>
    private void viewLifeCycle(Layer layer)
    {
        Dictionary<Transform, Stack<Transform>> tmp = new Dictionary<Transform, Stack<Transform>>(dView.ViewStack);
        foreach (KeyValuePair<Transform, Stack<Transform>> kv in tmp)
        {
            if (kv.Value.Count > 0)
            {
                Transform view = kv.Value.Peek();
                if (view != null)
                {
                    Layer currentLayer = LayerToName(kv.Key.gameObject);
                    if (currentLayer == Layer.TOP)
                    {
                        currentLayer = Layer.UI;
                    }

                    if (currentLayer != layer)
                    {
                        view.GetComponent<NDView>().OnPause();
                    }
                    else
                    {
                        view.GetComponent<NDView>().OnResume();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a new half-screen texture from the skybox, doll, UI and top-bar renders, with a fresh
    /// dBlur component on the top camera for the last one. The texture is not kept here, so the
    /// caller must release it; the skybox is found by name and drawn only when a doll camera
    /// exists.
    /// </summary>
    public RenderTexture GetBluredScreen()
    {
        if (_cacheBlur != null)
        {
            Destroy(_cacheBlur);
        }

        RenderTexture screenTexture;
        screenTexture = new RenderTexture((int)(Screen.width / 2), (int)(Screen.height / 2), 16);
        screenTexture.Create();

        if (Doll_Camera != null)
        {
            GameObject skyboxGO = GameObject.Find("skyboxCam");
            if(skyboxGO != null)
            {
                Camera skyboxCamera = skyboxGO.GetComponent<Camera>();
                skyboxCamera.targetTexture = screenTexture;
                skyboxCamera.Render();
                skyboxCamera.targetTexture = null;
            }

            Doll_Camera.targetTexture = screenTexture;
            Doll_Camera.Render();
            Doll_Camera.targetTexture = null;
        }

        UI_Camera.targetTexture = screenTexture;
        UI_Camera.Render();
        UI_Camera.targetTexture = null;

        _cacheBlur = Top_Camera.gameObject.AddComponent<dBlur>();
        Top_Camera.targetTexture = screenTexture;
        Top_Camera.Render();
        Top_Camera.targetTexture = null;

        if (_cacheBlur != null)
        {
            Destroy(_cacheBlur);
        }

        return screenTexture;
    }

    /// <summary>
    /// Re-attaches the bottom bar to the UI canvas; RemoveBottomView detaches it through the view's
    /// own RemoveView.
    /// </summary>
    public void AddBottomView()
    {
        NDMainBottomView botView = FindView<NDMainBottomView>("NDMainBottomView");
        botView.AddRootView(UI_Canvas.gameObject);
    }

    public void RemoveBottomView()
    {
        NDMainBottomView botView = FindView<NDMainBottomView>("NDMainBottomView");
        botView.RemoveView();
    }

    /// <summary>
    /// Clearing the base singleton makes the next Instance access search the scene again. _views is
    /// set to null, so FindView cannot be used on this instance afterwards.
    /// </summary>
    private void OnDestroy()
    {
        if (_cacheBlur != null)
        {
            Destroy(_cacheBlur);
        }

        dUI._instance = null;

        _views.Clear();
        _views = null;
    }

    /// <summary>
    /// Returns the canvas scaler's reference resolution, which is the design size and not the
    /// current pixel size of the screen.
    /// </summary>
    public Vector2 ScreenSize
    {
        get{ return UI_Canvas.GetComponent<CanvasScaler>().referenceResolution; }
    }
}
