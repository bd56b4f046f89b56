// The start, the hub: the objects the main view, the menus, the settings and the intro scene hold in their scene and
// that the code looks up by name or component.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Player;

static class HubScene
{
    static void Buttons(GameObject parent, string names)
    {
        foreach (string n in names.Split(' ')) Child(parent.transform, n).AddComponent<Image>().gameObject.AddComponent<Button>();
    }

    // the main view's banner strip (its cells load their image from the CDN), the touch effect and back key, and the buttons
    // the menus and settings find by name
    public static void Build(Transform contents)
    {
        var main = View<NDMainView>(contents);
        Table<HorizontalLayoutGroup>(main._tblView);
        main._tblView.GetComponent<RectTransform>().sizeDelta = main._cell.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 200);
        main._cell.AddComponent<NDMainBannerCell>()._imgBanner.gameObject.AddComponent<dSprite>();
        contents.parent.gameObject.AddComponent<NDTouch>();
        contents.Find("NDTopMessageDialog").gameObject.AddComponent<dAnimation>();
        Buttons(View<NDTopMenuView>(contents)._viewTopMenuSub, "btnNotice btnGift btnQuest btnAchievement btnRank btnFriend btnSetting btnAccount btnSupport btnWiki btnGameInfo");
        Buttons(View<NDArtistWebPopup>(contents)._viewButton, "btnTwitter btnOfficial btnYoutube");
        var setting = View<NDSettingPopup>(contents);
        Buttons(setting._viewPush, "btnOn btnOff");
        Buttons(setting._view4_gamegraphic, "btnL btnM btnH");
        Buttons(setting._view5_gamevib, "btnOn btnOff");
    }

    // the intro's five shots, each with its camera animation, the objects its code finds by path, and its two songs
    public static void Intro(NDStoryIntro s)
    {
        s.Scenes = "Scene_1 Scene_2 Scene_2_out Scene_3 Scene_4".Split(' ').Select(n => Child(s.transform, n)).ToArray();
        s.DefaultAnimation = s.Scenes.Select(g => Child(g.transform, "Camera").AddComponent<Animation>()).ToArray();
        s.BGMs = new[] { new AudioClip(), new AudioClip() };
        Child(s.Scenes[0].transform, "stadium002");
        Child(s.Scenes[0].transform, "Camera 1").AddComponent<VacuumShaders.CurvedWorld.CurvedWorld_EagleEye>();
        Child(s.Scenes[3].transform, "black_out").AddComponent<MeshRenderer>();
        Child(s.Scenes[4].transform, "User");
        Child(s.Scenes[4].transform, "logo");
        // the story's name input that follows the intro (prefab Story/Transition/input_name): its OK button and nick field
        Transform view = Child(Resources.Load<GameObject>("Story/Transition/input_name").transform, "view").transform;
        Child(view, "btnOk").AddComponent<Button>();
        Child(Child(Child(view, "viewSub").transform, "Nick").transform, "editNick").AddComponent<InputField>();
    }
}
