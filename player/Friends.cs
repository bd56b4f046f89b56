// The start, friends, ranking, profile and chat: the friend and rank tables list downwards with their cells (a friend cell's
// button holds its title, icon and background), the profile's costume slots, stat texts and doll stand, the chat cells' layout
// and item parts, and the scene object that keeps the chat connection, as their scene objects and prefabs would hold them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

static class Friends
{
    static GameObject Child(Object parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent is GameObject g ? g.transform : ((Component)parent).transform, false);
        return go;
    }

    static T Add<T>(Object parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    // an item cell: its six grade marks
    static void Grades(NDItemCell c)
    {
        for (int i = 0; i < c._imgGrade.Length; i++) c._imgGrade[i] = Add<Image>(c, "imgGrade" + i);
    }

    public static void Build(Transform contents)
    {
        T View<T>() where T : Component => contents.Find(typeof(T).Name).GetComponent<T>();
        var list = View<NDFriendListPopup>();
        var rank = View<NDRankPopup>();
        foreach (var (tbl, content) in new[] { (list._tblView, "FriendList"), (rank._tblView, "Ranking") })
        {
            GameObject go = tbl.gameObject.AddComponent<ScrollRect>().content.gameObject;
            go.name = content;   // its cells are named after it: "<content> item at (n)"
            go.AddComponent<VerticalLayoutGroup>();
            ((RectTransform)tbl.transform).sizeDelta = new Vector2(600, 600);
        }
        var cell = list._cell.AddComponent<NDFriendListCell>();
        Object.DestroyImmediate(cell._parentList.gameObject);   // set by the list that fills the cell
        Add<TextMeshProUGUI>(cell._btnOk, "txtTitle");
        Add<Image>(cell._btnOk, "imgIcon");
        Add<Image>(cell._btnOk, "bg");
        rank._cell.AddComponent<NDRankCell>();
        var info = View<NDUserInfoView>();
        var edit = View<NDUserInfoEditPopup>();
        Object.DestroyImmediate(edit.Detail.gameObject);   // set by the profile that opens it (btnEditTouch)
        Object.DestroyImmediate(edit.Parent.gameObject);
        Grades(info._itemCell.AddComponent<NDItemCell>());
        foreach (var (parent, name, texts) in new[] { (info._viewStat, "_txtUnitStat", info._txtUnitStat), (info._viewSkill, "_txtUnitPSkill", info._txtUnitPSkill),
            (info._viewSkill, "_txtUnitASkill_1", info._txtUnitASkill_1), (info._viewSkill, "_txtUnitASkill_2", info._txtUnitASkill_2), (info._viewSkill, "_txtUnitASkill_3", info._txtUnitASkill_3) })
            for (int i = 0; i < texts.Length; i++)
                texts[i] = Add<TextMeshProUGUI>(parent, name + i);
        Player.Doll(info._detailScene.AddComponent<NDDetailScene>().Mannequin);
        Resources.Load<GameObject>("Prefab/NDChatCell").AddComponent<LayoutElement>();
        Grades(Resources.Load<GameObject>("Prefab/Avatar/NDItemCell").GetComponent<NDItemCell>());
        var chatItem = Resources.Load<GameObject>("Prefab/NDChatItemCell").GetComponent<NDChatItemCell>();
        foreach (GameObject view in new[] { chatItem._viewItemFriend, chatItem._viewItemUser })
        {
            Child(view, "viewItemSlot");
            Child(view, "viewDifficulty");
            foreach (string n in new[] { "txtName", "txtNo", "txtCost" }) Add<TextMeshProUGUI>(view, n);
        }
        chatItem._txtStatFriend = new[] { 1, 2, 3 }.Select(i => Add<TextMeshProUGUI>(chatItem._viewItemFriend, "txtStat" + i)).ToArray();
        chatItem._txtStatUser = new[] { 1, 2, 3 }.Select(i => Add<TextMeshProUGUI>(chatItem._viewItemUser, "txtStat" + i)).ToArray();
        new GameObject("NDSocket").AddComponent<NDSocketBehaviour>();
    }
}
