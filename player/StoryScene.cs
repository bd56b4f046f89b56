// The start, story mode: the objects the story views' scene and prefabs hold that the code looks up by name or component.
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Player;

static class StoryScene
{
    // the friends' and songs' tables, where the tutorial finds them: "<view>/view/tblView"
    static dTableView Place(dTableView tbl)
    {
        // Puts a "view" node between the table and its old parent, which gives
        // <view>/view/tblView.
        tbl.transform.SetParent(Add<RectTransform>(tbl.transform.parent, "view"), false);
        tbl.name = "tblView";
        return tbl;
    }

    // the stage banner: its children are found in OnCreate, which the d-library runs as the scene creates a view inside a view
    static void Banner(NDStorySelectBannerView banner)
    {
        Transform desc = Add<RectTransform>(banner, "viewDesc");
        Add<TextMeshProUGUI>(desc, "txtDesc"); Add<RectTransform>(desc, "lineCenter"); Add<TextMeshProUGUI>(desc, "txtEpisode");
        foreach (string clear in new[] { "viewNClear", "viewSClear" })
        {
            Transform t = Add<RectTransform>(banner, clear);
            Add<Image>(t, "imgBlack"); Add<Image>(t, "imgGet").gameObject.AddComponent<Animation>();
        }
        Add<RectTransform>(banner, "viewTag");
        Add<Image>(banner, "imgGame").gameObject.AddComponent<dSprite>();
        // Called last, because the children added above must exist before OnCreate looks them up.
        banner.OnCreate();
    }

    // the item cell prefab: its six grade marks
    static void ItemCell(GameObject go) => Grades(go.AddComponent<NDItemCell>());

    public static void Build(Transform contents)
    {
        // stage select: its banner, drop item cells and NPC table
        NDStorySelectView select = View<NDStorySelectView>(contents);
        Banner(select._viewBanner);
        select._viewDropMaterial.AddComponent<dAnimation>();
        ItemCell(select._itemCell);
        Table<VerticalLayoutGroup>(select._tblView, "NPCs");
        select._cell.AddComponent<NDStorySelectNPCCell>()._imgCover.gameObject.AddComponent<dSprite>();
        // the game-type roulette: a strip of banners (one a game type, the first again at the end) and the three it stops on
        NDStorySelectAniPopup roulette = View<NDStorySelectAniPopup>(contents);
        // Eight strip images and three finish images; these lengths drive the loop below.
        roulette._imgGames = new Image[8];
        roulette._imgGamesFinish = new Image[3];
        // Both strips are filled alike, with imgGame0 upward under their own slot.
        foreach (var (imgs, slot) in new[] { (roulette._imgGames, roulette._viewSlot), (roulette._imgGamesFinish, roulette._viewSlotFinish) })
            for (int i = 0; i < imgs.Length; i++)
            {
                imgs[i] = Add<Image>(slot.transform, "imgGame" + i);
                imgs[i].gameObject.AddComponent<LayoutElement>(); imgs[i].gameObject.AddComponent<dSprite>();
            }
        roulette._viewSlot.AddComponent<Animation>(); roulette._viewSlotFinish.AddComponent<Animation>();
        // the drops popup: costumes and materials, each an item cell
        NDStorySelectDropPopup drops = View<NDStorySelectDropPopup>(contents);
        Table<HorizontalLayoutGroup>(drops._tblView, "Drops");
        ItemCell(drops._cell);
        Table<HorizontalLayoutGroup>(drops._tblViewMat, "DropMaterials");
        ItemCell(drops._tblViewMat._cell);
        // helper friends: a column of friend cells, each with its select button's background
        NDStoryFriendView friends = View<NDStoryFriendView>(contents);
        Table<VerticalLayoutGroup>(Place(friends._tblView), "content");
        var friend = friends._cell.AddComponent<NDStoryFriendCell>();
        Add<Image>(friend._btnOk.transform, "bg");
        friend._btnOk.name = "btnOk";
        friends._cell.AddComponent<Button>().onClick.AddPersistentListener(friend.OnClick);   // the whole cell is its button
        // songs: the album flip table on top (it is an NDStorySongFlipTblView in the scene), the album's songs below
        NDStorySongView songs = View<NDStorySongView>(contents);
        GameObject flipObject = songs._tblViewFlip.gameObject;
        // The scene's table is removed at once, so the object ends up holding only the flip table.
        Object.DestroyImmediate(songs._tblViewFlip);
        var flip = flipObject.AddComponent<NDStorySongFlipTblView>();
        // The fresh component's _parent object is destroyed; the song view is set as parent below.
        Object.DestroyImmediate(flip._parent.gameObject);
        // The song view has to point at the new table, since the old one is gone.
        songs._tblViewFlip = flip;
        flip._parent = songs;
        Table<HorizontalLayoutGroup>(flip, "Albums");
        flip._cell.AddComponent<NDStorySongFlipCell>()._imgCover.gameObject.AddComponent<dSprite>();
        flip.OnStart();   // a view inside a view: the d-library starts it with the scene
        Table<VerticalLayoutGroup>(Place(songs._tblView), "content");
        var song = songs._cell.AddComponent<NDStorySongCell>();
        song._btnOk.gameObject.AddComponent<Image>(); song._btnOk.gameObject.AddComponent<Animator>();
        song._btnOk.name = "btnOk";
        song._btnOk.onClick.AddPersistentListener(song.btnSelectTouch);
        // the deck: the unit table flips sideways; the unit's stats and skills, its equipped parts as item cells
        NDStoryDeckView deck = View<NDStoryDeckView>(contents);
        Table<HorizontalLayoutGroup>(deck._tblView, "Units");
        ((RectTransform)deck._cell.transform).sizeDelta = new Vector2(640, 600);
        foreach (TextMeshProUGUI[] texts in new[] { deck._txtUnitStat, deck._txtUnitPSkill, deck._txtUnitASkill_1, deck._txtUnitASkill_2, deck._txtUnitASkill_3 })
            for (int i = 0; i < texts.Length; i++) texts[i] = Add<TextMeshProUGUI>(deck._viewSkill.transform, "txt" + i);
        ItemCell(deck._itemCell);
        // results: the counters count up (dTMNum), the bars fill (dAnimation); the score view has the banner again
        NDStoryResultItemView items = View<NDStoryResultItemView>(contents);
        foreach (TextMeshProUGUI t in new[] { items._txtCoin, items._txtExpCur, items._txtExpRemain }) t.gameObject.AddComponent<dTMNum>();
        items._prgExp.gameObject.AddComponent<dAnimation>();
        Table<HorizontalLayoutGroup>(items._tblView, "ResultItems");
        ItemCell(items._cell);
        NDStoryResultScoreView score = View<NDStoryResultScoreView>(contents);
        score._txtFanCur.gameObject.AddComponent<dTMNum>(); score._txtFanNext.gameObject.AddComponent<dTMNum>();
        foreach (Component c in new Component[] { score._prgFan, score._viewAniStageClear.transform, score._viewAniStageFail.transform }) c.gameObject.AddComponent<dAnimation>();
        Banner(score._viewBanner);
        ItemCell(score._itemCell);
        // lucky drops: a cell per costume part, its gifts in a row
        NDStoryResultItemLuckyView lucky = View<NDStoryResultItemLuckyView>(contents);
        var luckyCell = lucky._luckyCell.AddComponent<NDStoryResultItemLuckyCell>();
        Table<HorizontalLayoutGroup>(luckyCell._tblView, "LuckyGifts");
        ItemCell(luckyCell._itemCell);
        Quests.CostCell(luckyCell._costCell);
        View<NDLevelupAniPopup>(contents)._viewAni.AddComponent<dAnimation>();
        // daily bonus: four item slots that pop up in turn, the extra bonus box
        NDStoryBonusView bonus = View<NDStoryBonusView>(contents);
        bonus._viewItems = new GameObject[4];
        // The slots are named item0 to item3, and each gets both dAnimation and Animation.
        for (int i = 0; i < 4; i++) (bonus._viewItems[i] = Add<dAnimation>(bonus._viewItemContents.transform, "item" + i).gameObject).AddComponent<Animation>();
        ItemCell(bonus._itemCell);
        Quests.CostCell(bonus._costCell);
        bonus._viewBonus.AddComponent<dAnimation>(); bonus._viewBonus.AddComponent<Animator>();
        Add<RectTransform>(bonus._viewBonus.transform, "item");
        View<NDMainTopView>(contents)._txtCash.gameObject.AddComponent<dTMNum>();   // the top bar's gems count up after a gem bonus
        // the episode test popup: a button per episode, named after it
        Add<Button>(View<NDEpisodeTestPopup>(contents)._viewAct1.transform, "storyNormal1-1");
        // the prefabs (made once; they outlive the scene)
        GameObject npc = Resources.Load<GameObject>("Doll/Prefabs/npc_mina"), progress = Resources.Load<GameObject>("Prefab/NDStorySelectProgress");
        // These prefabs outlive the scene. An Image on the progress prefab means both prefabs were
        // already set up, so the method returns before adding duplicates.
        if (progress.GetComponent<Image>() != null) return;
        npc.AddComponent<Animator>(); npc.AddComponent<NDDollNPC>();   // the story NPC's doll (data.json's npc_mina): its face and animations
        // The effect image starts hidden.
        Add<Image>(progress.AddComponent<Image>(), "imgEffect").gameObject.SetActive(false);   // one step of the stage progress
    }

    // the story player (scene NDStoryScene): the choice template with its parts, the light and sky colours for day, evening, night
    public static void Manager(NDStoryManager m)
    {
        m.LightColor = new[] { Color.white, new Color(1f, 0.7f, 0.5f), new Color(0.4f, 0.4f, 0.7f) };
        // Three default HSBColors are created; only the light colours are given values here.
        m.SKyboxColor = new HSBColor[3];
        m._Canvas.gameObject.tag = "MainCanvas";   // a request's connect view goes on it
        // The parts keep their local layout as they move under the canvas.
        foreach (Component c in new Component[] { m.Curtain, m.Name, m.Desc, m.SelectPanel, m.ButtonYes, m.ButtonNo }) c.transform.SetParent(m._Canvas.transform, false);
        Add<UnityEngine.EventSystems.EventSystem>(m, "EventSystem");
        Transform panel = Add<RectTransform>(m.SelectView, "Panel");
        Add<TextMeshProUGUI>(panel, "npc"); Add<TextMeshProUGUI>(panel, "intimacy"); Add<dSprite>(panel, "picture"); Add<Image>(panel, "disable");
        Button select = Add<Button>(m.SelectView, "select");
        Add<TextMeshProUGUI>(select, "Text"); Add<Image>(select, "bg"); Add<Image>(select, "disable");
    }

    // a story location (scene NDStory<Location>): the places a doll stands (npc_position 1-3), each seen by its camera
    public static void Location(NDStoryScene s)
    {
        // the user's doll as the story shows it (a prefab; its parts go with the story's scenes, so it is made again with them)
        GameObject user = Resources.Load<GameObject>("Doll/Prefabs/1112_costume_base");
        // A doll without a Face is removed so that the next line adds a fresh one. A doll with a
        // Face is kept.
        if (user.GetComponent<NDDoll>() is NDDoll old && !old.Face) Object.DestroyImmediate(old);
        // Runs on the first load, or after the removal above.
        if (user.GetComponent<NDDoll>() == null) Player.Doll(user.AddComponent<NDDoll>());
        s.Zones = new NDStoryZone[3];
        // Camera1 to Camera3 and Zone1 to Zone3 fill zones 0 to 2.
        for (int i = 0; i < 3; i++)
            s.Zones[i] = new NDStoryZone { Camera = Add<Camera>(s, "Camera" + (i + 1)).gameObject, Zone = Add<RectTransform>(s, "Zone" + (i + 1)).gameObject };
    }
}
