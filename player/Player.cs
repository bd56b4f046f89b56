// The start: does the engine's part. Builds each scene the game loads (as its scene file would hold it), loads scene 0,
// runs frames and reads standard input: "<object> <method> [argument]" taps a button, "wait <seconds>", "show".
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    static readonly string[] Views = ("NDAchievementPopup NDArtistWebPopup NDAttendancePopup NDAvatarAddDeckPopup NDAvatarAnimation NDAvatarCNamePopup " +
        "NDAvatarDetailView NDAvatarEnchantListView NDAvatarEnchantListView2 NDAvatarEnchantView NDAvatarEvolutionListView NDAvatarEvolutionView " +
        "NDAvatarListView NDAvatarMaterialEvoPopup NDAvatarMaterialListView NDAvatarRangePopup NDAvatarSellListView NDAvatarSellPopup NDAvatarSettingView " +
        "NDAvatarView NDChallengeView NDChatPopup NDChatUserPopup NDConnectView NDCouponPopup NDDefaultDialog NDEpisodeTestPopup NDFriendListPopup " +
        "NDFriendMenuPopup NDFullWebPopup NDGachaInfoPopup NDGachaShowView NDGachaView NDGiftAniPopup NDGiftPopup NDInfoPopup NDLevelupAniPopup " +
        "NDLoginPopup NDLoginSignPopup NDLogoInfoPopup NDLogoInfoWebPopup NDLogoView NDMainBottomView NDMainTopView NDMainView NDMaxDeckDialog " +
        "NDPurchasePopup NDQuestPopup NDRankPopup NDRecordPopup NDSettingPopup NDShopPackageDetailPopup NDShopView NDStageView NDStoryBonusView " +
        "NDStoryFanInfoPopup NDStoryFriendView NDStoryResultFriendView NDStoryResultItemLuckyView NDStoryResultItemView NDStoryResultScoreView " +
        "NDStorySelectAniPopup NDStorySelectDropPopup NDStorySelectView NDStorySongView NDStoryView NDTopMenuView NDTopMessageDialog " +
        "NDUserInfoEditPopup NDUserInfoView").Split(' ');

    public static void Main()
    {
        Boot();
        for (string line; (line = Console.ReadLine()) != null;) Command(line);
    }

    public static void Boot()
    {
        SceneManager.Register("NDMainScene", MainScene);
        SceneManager.Register("NDMainDollScene", DollScene);
        SceneManager.Register("NDMainLoadingScene", () => Root<NDMainLoadingScene>("NDMainLoadingScene"));
        SceneManager.Register("NDIntroScene", () => Root<NDStoryIntro>("NDIntroScene"));
        SceneManager.Register("NDStoryScene", () => Root<NDStoryManager>("NDStoryScene"));
        SceneManager.Register("school", () => Root<NDStoryScene>("school"));
        SceneManager.Register("NDGachaScene", () => Root<NDGachaScene>("NDGachaScene"));
        SceneManager.Register("NDRGameLoading", () => Root<NDRGameLoadingScript>("NDRGameLoading"));
        SceneManager.Register("NDRGameScene", () => Root<NDRGameScript>("NDRGameScene"));
        SceneManager.Register("NDMiniLoadingScene", () => Root<NDMiniLoadingScene>("NDMiniLoadingScene"));
        SceneManager.Register("NDMiniSongScene", () => Root<NDGameSongBehaviour>("NDMiniSongScene"));
        SceneManager.Register("NDMiniDanceScene", () => Root<NDGameDanceBehaviour>("NDMiniDanceScene"));
        SceneManager.LoadScene(0);
        Engine.Step();
    }

    // a root object holding the script, its serialized fields set before it wakes
    static T Root<T>(string name, Action<T> scene = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        scene?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static void Nest(Component child, string name, string layer, Component parent = null)
    {
        if (parent != null) child.transform.SetParent(parent.transform, false);
        child.name = name;
        child.gameObject.layer = LayerMask.NameToLayer(layer);
    }

    // the UI manager with its layers (2_UI/UI Canvas/UI Content, the top, dialog and overlap canvases) and the pool of views
    static void MainScene() => Root<NDUIManager>("NDUIManager", m =>
    {
        m.TouchEnable = true;
        m.UI.name = "2_UI";
        Nest(m.UI_Canvas, "UI Canvas", "UI", m.UI.transform);
        Nest(m.UI_Content.transform, "UI Content", "UI", m.UI_Canvas);
        Nest(m.Top_Canvas, "Top_Canvas", "Top");
        Nest(m.Top_Content.transform, "Top_Content", "Top", m.Top_Canvas);
        Nest(m.Dialog_Canvas, "Dialog_Canvas", "Dialog");
        Nest(m.Overlap_Canvas, "Overlap_Canvas", "Overlap");
        m.UI_Canvas.gameObject.AddComponent<CanvasScaler>();
        m.Contents.SetActive(false);
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
        foreach (string v in Views)
        {
            GameObject go = Child(m.Contents.transform, v);
            go.layer = LayerMask.NameToLayer(v == "NDConnectView" ? "Overlap" : v == "NDMainTopView" ? "Top" : v.EndsWith("Popup") || v.EndsWith("Dialog") ? "Dialog" : "UI");
            add.MakeGenericMethod(typeof(NDUIManager).Assembly.GetType(v)).Invoke(go, null);
        }
        var logo = m.Contents.transform.Find("NDLogoView").GetComponent<NDLogoView>();
        logo._viewAni.AddComponent<dAnimation>();
        logo._viewAni.AddComponent<Animator>();
        m.Contents.transform.Find("NDMainView").GetComponent<NDMainView>()._tblView.gameObject.AddComponent<ScrollRect>();
    });

    // the doll the player plays and the world it walks in, seen by the main camera
    static void DollScene()
    {
        NDDoll doll = Root<NDDoll>("1_DOLL", d =>
        {
            d.Face.gameObject.AddComponent<SkinnedMeshRenderer>();
            d.MainCamera.gameObject.tag = "MainCamera";
            d.MainCamera.gameObject.AddComponent<skybox>();
        });
        Root<NDWorldManager>("World", w =>
        {
            UnityEngine.Object.DestroyImmediate(w.MainDoll.gameObject);
            w.MainDoll = doll;
            w.ColliderLastObject.LeftBuilding = w.ColliderLastObject.RightBuilding = new[] { w.ColliderLastObject.transform };
            w.LightColor = new Color[3];
            w.SkyboxColor = new HSBColor[3];
        });
    }

    public static void Command(string line)
    {
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        if (w[0] == "show") { foreach (Canvas c in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null)) Show(c.transform, ""); return; }
        if (w[0] == "wait") { Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return; }
        GameObject go = GameObject.Find(w[0]);
        int n = w.Length > 2 ? 1 : 0;
        var (target, method) = (go == null ? new Component[0] : go.GetComponents<Component>())
            .Select(c => (c, c.GetType().GetMethods().FirstOrDefault(m => m.Name == w.ElementAtOrDefault(1) && m.GetParameters().Length == n))).FirstOrDefault(p => p.Item2 != null);
        if (method == null) { Console.WriteLine("no " + line); return; }
        object[] args = n == 0 ? null : new[] { Convert.ChangeType(w[2], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        try { method.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    // the active objects under a canvas, each with its text
    static void Show(Transform t, string indent)
    {
        string text = t.GetComponent<TMPro.TMP_Text>()?.text ?? t.GetComponent<Text>()?.text;
        Console.WriteLine(indent + t.name + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " ")));
        foreach (Transform c in t) if (c.gameObject.activeSelf) Show(c, indent + "  ");
    }
}
