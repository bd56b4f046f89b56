// The start, first-run tutorial: the tutorial view the UI manager copies over the top canvas (a prefab, not in the scene),
// with the dark backdrop image its Awake reads, and the buttons and panels of the views it copies, bound as in the scene.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Player;

static class Tutorial
{
    public static void Build(NDUIManager m)
    {
        Transform contents = m.Contents.transform;
        Object.DestroyImmediate(m.TutorialView.gameObject);
        m.TutorialView = Resources.Load<NDTutorialView>("Prefab/NDTutorialView");
        m.TutorialView.gameObject.AddComponent<Image>();
        var bottom = View<NDMainBottomView>(contents);
        string[] names = { "Home", "Avatar", "Cam", "Gacha", "Shop" };
        for (int i = 0; i < names.Length; i++)
        {
            int index = i;
            Button(bottom.transform, names[i], () => bottom.OnClickBtn(index));
        }
        var gacha = View<NDGachaView>(contents);
        Button(gacha.transform, "Btn_One", () => gacha.OnClickBtn(3));
        Path(View<NDPurchasePopup>(contents).transform, "BtnBack").AddComponent<Button>();
        var main = View<NDMainView>(contents);
        Button(main.transform, "btnStory", main.btnStoryTouch);
        Button(main.transform, "btnChallenge", main.btnChallengeTouch);
        var challenge = View<NDChallengeView>(contents);
        Place(challenge._tblView, Path(challenge.transform, "Panel"), "TableView");
        var story = View<NDStoryView>(contents);   // the story's panels under "bg", the stage select's under "view", as the tutorial names them
        story._viewContents.transform.SetParent(Path(story.transform, "bg").transform, false);
        var select = View<NDStorySelectView>(contents);
        select._viewFan.transform.SetParent(Path(select.transform, "view").transform, false);
        (story._viewContents.name, select._viewFan.name) = ("viewContents", "viewFan");
        Button(select.transform, "view/viewBottom/btnNext", select.btnStartTouch);
        var deck = View<NDStoryDeckView>(contents);
        Button(deck.transform, "view/viewBottom/btnNext", deck.btnGameTouch);
        var resultFriend = View<NDStoryResultFriendView>(contents);   // the results: a friend request, the items, the fans
        Button(resultFriend.transform, "viewBottom/btnOk", resultFriend.btnStartTouch);
        var resultItem = View<NDStoryResultItemView>(contents);
        Button(resultItem.transform, "viewBottom/btnNext", resultItem.btnOkTouch);
        var resultScore = View<NDStoryResultScoreView>(contents);
        Button(resultScore.transform, "viewBottom/btnNext", resultScore.btnStartTouch);
        var bonus = View<NDStoryBonusView>(contents);   // the stadium's clear: its day's bonus
        Button(bonus.transform, "view/viewBottom/btnNext", bonus.btnStartTouch);
        var avatar = View<NDAvatarView>(contents);
        Button(avatar.transform, "Btn/Setting", () => avatar.OnClickBtn(0));
        Button(avatar.transform, "Btn/Enchant", () => avatar.OnClickBtn(1));
        Button(avatar.transform, "Btn/Evolution", () => avatar.OnClickBtn(2));
        var enchant = View<NDAvatarEnchantView>(contents);   // the material cells' panel as the tutorial names it
        enchant._materialPan.transform.SetParent(Path(enchant.transform, "Panel/Material Item").transform, false);
        enchant._materialPan.name = "Material Item";
        Path(enchant.transform, "Panel/Base Item/Stat_After");
        Button(enchant.transform, "Panel/BtnOk", () => enchant.OnClickBtn(1));
        var materials = View<NDAvatarEnchantListView2>(contents);
        ((RectTransform)materials._tblView.transform).sizeDelta = new Vector2(560, 600);   // rows enough for its three materials
        Button(materials.transform, "Item/BtnOk", () => materials.OnClickBtn(2));
        var setting = View<NDAvatarSettingView>(contents);
        Button(setting.transform, "BtnInit", () => setting.OnClickBtn(4));
        (setting._unitStat1.name, setting._unitStat2.name, setting._itemList.name, setting._itemSelect.name) = ("Unit Stat 1", "Unit Stat 2", "Item List", "Item Select");
        Path(setting._unitStat1.transform, "Basic").AddComponent<Image>();
        Place(setting._tblView, setting._itemList, "TableView");
        Place(setting._skillView._tbl, setting._itemSelect, "TableView_Skill");   // a row of two pages (style, dance skills) the arrows flip
        RectTransform skills = setting._skillView._tbl.GetComponent<ScrollRect>().content;
        Object.DestroyImmediate(skills.GetComponent<VerticalLayoutGroup>());
        skills.gameObject.AddComponent<HorizontalLayoutGroup>();
        ((RectTransform)setting._skillView._tbl.transform).sizeDelta = new Vector2(560, 300);
        var page = setting._skillView._skillCell.GetComponent<NDSkillCell>();
        (page._layerPSkill.name, page._layerASkill.name) = ("PSkill", "ASkill");
        Button(setting._itemSelect.transform, "BtnRight", () => setting.OnClickBtn(12));
        Button(setting._itemSelect.transform, "Btn_Equip", () => setting.OnClickBtn(9));
        Button(setting._itemList.transform, "Back", () => setting.OnClickBtn(10));
        Button(setting.transform, "BtnFace", () => setting.OnClickBtn(5));
        Button(setting._itemList.transform, "Sorting", () => setting.OnClickBtn(2));   // in the face list: the face chosen
        var evolutions = View<NDAvatarEvolutionListView>(contents);   // the restyle: its list, its view, the detail after it
        Button(evolutions.transform, "Item/BtnBack", () => evolutions.OnClickBtn(0));
        var evolution = View<NDAvatarEvolutionView>(contents);
        Button(evolution.transform, "Item/BtnOk", () => evolution.OnclickBtn(1));
        var detail = View<NDAvatarDetailView>(contents);
        Button(detail.transform, "Item/Btn_Back", () => detail.OnClickBtn(0));
    }

    // an object at the path under the view (made where missing) holding a button bound to the call
    static void Button(Transform view, string path, UnityAction call) => Path(view, path).AddComponent<Button>().onClick.AddPersistentListener(call);

    // a table moved under its panel with the scene's names (its cells are named after its content: "Content item at (N)")
    static void Place(dTableView tbl, GameObject panel, string name)
    {
        tbl.transform.SetParent(panel.transform, false);
        tbl.name = name;
        tbl.GetComponent<ScrollRect>().content.name = "Content";
    }

    static GameObject Path(Transform t, string path)
    {
        foreach (string name in path.Split('/'))
        {
            Transform c = t.Find(name);
            if (c == null) (c = new GameObject(name).transform).SetParent(t, false);
            t = c;
        }
        return t.gameObject;
    }
}
