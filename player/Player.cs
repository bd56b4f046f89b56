// The start: does the engine's part. Builds each scene the game loads (as its scene file would hold it), loads scene 0,
// runs frames and reads standard input: "<object> <method> [argument]" taps a button, "wait <seconds>", "show",
// "key Escape" presses the back key.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    static readonly string[] Views = ("NDAchievementPopup NDArtistWebPopup NDAttendancePopup NDAvatarAddDeckPopup NDAvatarAnimation NDAvatarCNamePopup NDAvatarDetailEvoPopup " +
        "NDAvatarDetailView NDAvatarEnchantListView NDAvatarEnchantListView2 NDAvatarEnchantView NDAvatarEvolutionListView NDAvatarEvolutionView " +
        "NDAvatarListView NDAvatarMaterialEvoPopup NDAvatarMaterialListView NDAvatarRangePopup NDAvatarSellListView NDAvatarSellPopup NDAvatarSettingView " +
        "NDAvatarView NDChallengeView NDChatPopup NDChatUserPopup NDConnectView NDCouponPopup NDDefaultDialog NDEpisodeTestPopup NDFriendListPopup " +
        "NDFriendMenuPopup NDFriendInvitePopup NDFriendSearchPopup NDFullWebPopup NDGachaInfoPopup NDGachaShowView NDGachaView NDGiftAniPopup NDGiftPopup NDInfoPopup NDLevelupAniPopup " +
        "NDLoginPopup NDLoginSignPopup NDLogoInfoPopup NDLogoInfoWebPopup NDLogoView NDMainBottomView NDMainTopView NDMainView NDMaxDeckDialog " +
        "NDPurchasePopup NDQuestPopup NDRankPopup NDRecordPopup NDSettingPopup NDShopPackageDetailPopup NDShopView NDStageView NDStoryBonusView " +
        "NDStoryDeckView NDStoryFanInfoPopup NDStoryFriendView NDStoryResultFriendView NDStoryResultItemLuckyView NDStoryResultItemView NDStoryResultScoreView " +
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
        SceneManager.Register("NDIntroScene", () => Root<NDStoryIntro>("NDIntroScene", HubScene.Intro));
        SceneManager.Register("NDStoryScene", () => Root<NDStoryManager>("NDStoryScene", StoryScene.Manager));
        SceneManager.Register("NDStorySchool", () => Root<NDStoryScene>("NDStorySchool", StoryScene.Location));
        SceneManager.Register("NDGachaScene", () => Root<NDGachaScene>("NDGachaScene", GachaShop.Scene));
        SceneManager.Register("NDRGameLoading", () => Root<NDRGameLoadingScript>("NDRGameLoading", RhythmGame.Loading));
        SceneManager.Register("NDRGameScene", () => Root<NDRGameScript>("NDRGameScene", RhythmGame.Game));
        SceneManager.Register("NDMiniLoadingScene", () => Root<NDMiniLoadingScene>("NDMiniLoadingScene", MiniGames.Loading));
        SceneManager.Register("NDMiniSongScene", () => Root<NDGameSongBehaviour>("NDMiniSongScene", MiniGames.Song));
        SceneManager.Register("NDMiniDanceScene", () => Root<NDGameDanceBehaviour>("NDMiniDanceScene", MiniGames.Dance));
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

    // a new object under that parent (an object, or a component's object), as the scene's hierarchy holds it
    internal static GameObject Child(UnityEngine.Object parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent is GameObject g ? g.transform : ((Component)parent).transform, false);
        return go;
    }

    // a new object under that parent holding that component
    internal static T Add<T>(UnityEngine.Object parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    // the view of that type in the pool of views
    internal static T View<T>(Transform contents) where T : Component => contents.Find(typeof(T).Name).GetComponent<T>();

    // a table scrolls its content, laid out as a column, a row or a grid, in a window of its size; its cells are named after
    // the content ("<content> item at (n)")
    internal static T Table<T>(dTableView tbl, string content = null) where T : LayoutGroup
    {
        GameObject go = tbl.gameObject.AddComponent<ScrollRect>().content.gameObject;
        if (content != null) go.name = content;
        ((RectTransform)tbl.transform).sizeDelta = new Vector2(640, 600);
        return go.AddComponent<T>();
    }

    // an item cell: its six grade marks
    internal static void Grades(NDItemCell c)
    {
        for (int i = 0; i < c._imgGrade.Length; i++) c._imgGrade[i] = Add<Image>(c, "imgGrade" + i);
    }

    // each empty slot of a component's serialized arrays (the named ones made n long) holds what the scene's list would:
    // a child named after the field, holding the component, or a blank asset
    internal static void Slots(Component c, int n = 0, params string[] fields)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Where(f => f.FieldType.IsArray && (fields.Length == 0 ? f.IsPublic || f.IsDefined(typeof(SerializeField)) : fields.Contains(f.Name))))
        {
            Type t = f.FieldType.GetElementType();
            if (n > 0) f.SetValue(c, Array.CreateInstance(t, n));
            if (f.GetValue(c) is UnityEngine.Object[] a)
                for (int i = 0; i < a.Length; i++)
                    if (a[i] == null) a[i] = t == typeof(GameObject) ? Child(c, f.Name + i) : typeof(Component).IsAssignableFrom(t)
                        ? (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(Child(c, f.Name + i), null)
                        : Resources.Load(f.Name + i, t);
        }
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
            go.layer = LayerMask.NameToLayer("NDConnectView NDGiftAniPopup NDLevelupAniPopup NDStorySelectAniPopup NDAvatarAnimation".Split(' ').Contains(v) ? "Overlap" : v == "NDMainTopView" ? "Top" : v.EndsWith("Popup") || v.EndsWith("Dialog") ? "Dialog" : "UI");
            add.MakeGenericMethod(typeof(NDUIManager).Assembly.GetType(v)).Invoke(go, null);
        }
        var logo = m.Contents.transform.Find("NDLogoView").GetComponent<NDLogoView>();
        logo._viewAni.AddComponent<dAnimation>();
        logo._viewAni.AddComponent<Animator>();
        HubScene.Build(m.Contents.transform);
        StoryScene.Build(m.Contents.transform);
        MiniGames.Build(m.Contents.transform);
        Quests.Build(m.Contents.transform);
        GachaShop.Build(m.Contents.transform);
        Friends.Build(m.Contents.transform);
        Avatar.Build(m.Contents.transform);
        Tutorial.Build(m);
    });

    // the doll the player plays, on its stand "MainDoll" (the body the roads and the touch ray meet), seen by the main camera;
    // the world it walks in: roads of random buildings, the stadium with its fireworks, the light, the places friends appear
    static void DollScene()
    {
        var stand = new GameObject("MainDoll");
        NDDoll doll = Root<NDDoll>("1_DOLL", d =>
        {
            d.transform.SetParent(stand.transform, false);
            Doll(d);
            d.MainCamera.gameObject.tag = "MainCamera";
            d.MainCamera.gameObject.AddComponent<skybox>();
        });
        Root<NDWorldManager>("WorldManager", w =>
        {
            w.AlreadyMakeInstance = true;
            UnityEngine.Object.DestroyImmediate(w.MainDoll.gameObject);
            UnityEngine.Object.DestroyImmediate(w.ColliderLastObject.gameObject);
            w.MainDoll = doll;
            w.gameObject.AddComponent<VacuumShaders.CurvedWorld.CurvedWorld_Controller>();   // the world's bend, re-pivoted by the detail views
            NDWorldRoad[] roads = Enumerable.Range(0, 4).Select(i => Child(w.transform, "Road" + i).AddComponent<NDWorldRoad>()).ToArray();
            foreach (NDWorldRoad r in roads)
            {
                r.transform.localPosition = new Vector3(0, 0, 5 * Array.IndexOf(roads, r));
                r._Diorama = new[] { Resources.Load<GameObject>("World/Prefabs/NDWorldBuilding") };
                r.LeftBuilding = new[] { Child(r.transform, "Left").transform };
                r.RightBuilding = new[] { Child(r.transform, "Right").transform };
                r.LeftBuilding[0].localPosition = new Vector3(-5, 0, 0);
                r.RightBuilding[0].localPosition = new Vector3(5, 0, 0);
            }
            w.ColliderLastObject = roads[0];
            w.LoopLastObject = roads[3].gameObject;
            w.RespawnPosition = roads.Select(r => r.LeftBuilding[0]).ToArray();
            var stadium = Child(w.Stadium, "stadium001").AddComponent<NDWorldStadium>();
            stadium.Firework = new[] { Child(stadium.transform, "firework").AddComponent<ParticleSystem>().gameObject };
            w.LightColor = new[] { Color.white, new Color(1f, 0.6f, 0.4f), new Color(0.3f, 0.3f, 0.6f) };
            w.SkyboxColor = new[] { new HSBColor(new Color(0.5f, 0.8f, 1f)), new HSBColor(new Color(1f, 0.5f, 0.3f)), new HSBColor(new Color(0.1f, 0.1f, 0.3f)) };
        });
    }

    // a doll as its prefab holds it: the face's skinned mesh and the animator
    internal static void Doll(NDDoll d)
    {
        d.Face.gameObject.AddComponent<SkinnedMeshRenderer>();
        d.gameObject.AddComponent<Animator>();
        foreach (NDDollPart p in new NDDollPart[] { d.Body, d.Feet, d.Hands, d.Legs, d.Head })   // the bare body's meshes, under clothes
        {
            p.name = "base_" + p.name;
            p.gameObject.AddComponent<SkinnedMeshRenderer>();
        }
    }

    public static void Command(string line)
    {
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        if (w[0] == "show") { foreach (Canvas c in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null)) Show(c.transform, ""); return; }
        if (w[0] == "key") { Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); return; }
        if (w[0] == "wait") { Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return; }
        if (w[0] == "touch") { RhythmGame.Finger(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); return; }
        string[] all = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);   // a name may hold spaces ("Content item at (1)"): the longest one found
        int k = all.Length - 1;
        while (k > 1 && GameObject.Find(string.Join(" ", all.Take(k))) == null) k--;
        if (k > 1) w = new[] { string.Join(" ", all.Take(k)) }.Concat(string.Join(" ", all.Skip(k)).Split(' ', 2)).ToArray();
        GameObject go = GameObject.Find(w[0]) ?? UnityEngine.Object.FindObjectOfType<NDUIManager>()?.Contents.transform.Find(w[0])?.gameObject;   // or a view a prefab's button opens
        if (go == null && w[0].Contains('#'))   // "<name>#N": the Nth active object of that name, in the order they were made
            go = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == w[0].Split('#')[0]).ElementAtOrDefault(int.Parse(w[0].Split('#')[1]));
        int n = w.Length > 2 ? 1 : 0;
        var (target, method) = (go == null ? new Component[0] : go.GetComponents<Component>())
            .Select(c => (c, c.GetType().GetMethods().FirstOrDefault(m => m.Name == w.ElementAtOrDefault(1) && (m.GetParameters().Length == n
                || n == 0 && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(UnityEngine.EventSystems.PointerEventData))))).FirstOrDefault(p => p.Item2 != null);   // a tap: "<button> OnPointerClick"
        if (method == null) { Console.WriteLine("no " + line); return; }
        try
        {
            object[] args = n == 0 ? new object[method.GetParameters().Length] : new[] { method.GetParameters()[0].ParameterType == typeof(GameObject) ? GameObject.Find(w[2])
                : Convert.ChangeType(w[2] == "\"\"" ? "" : w[2], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        catch (Exception e) when (e is InvalidCastException or FormatException or OverflowException) { Console.WriteLine("no " + line); }   // an argument it can't take
    }

    // the active objects under a canvas, each with its text
    static void Show(Transform t, string indent)
    {
        string text = t.GetComponent<TMPro.TMP_Text>()?.text ?? t.GetComponent<Text>()?.text;
        Console.WriteLine(indent + t.name + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " ")));
        foreach (Transform c in t) if (c.gameObject.activeSelf) Show(c, indent + "  ");
    }
}
