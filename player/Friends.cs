// The start, friends, ranking, profile and chat: the friend and rank tables list downwards with their cells (a friend cell's
// button holds its title, icon and background), the profile's costume slots, stat texts and doll stand, the chat cells' layout
// and item parts, and the scene object that keeps the chat connection, as their scene objects and prefabs would hold them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Player;

static class Friends
{
    public static void Build(Transform contents)
    {
        var list = View<NDFriendListPopup>(contents);
        var rank = View<NDRankPopup>(contents);
        foreach (var (tbl, content) in new[] { (list._tblView, "FriendList"), (rank._tblView, "Ranking") })
            Table<VerticalLayoutGroup>(tbl, content);
        var cell = list._cell.AddComponent<NDFriendListCell>();
        Object.DestroyImmediate(cell._parentList.gameObject);   // set by the list that fills the cell
        Add<TextMeshProUGUI>(cell._btnOk, "txtTitle");
        Add<Image>(cell._btnOk, "imgIcon");
        Add<Image>(cell._btnOk, "bg");
        rank._cell.AddComponent<NDRankCell>();
        var info = View<NDUserInfoView>(contents);
        var edit = View<NDUserInfoEditPopup>(contents);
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
