// The start, mini games: the story deck's start button, the mini-game loading scene, the song and dance scenes and their
// tutorials, with the objects their code finds and the components it reads from them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Player;

static class MiniGames
{
    // the deck view (the unit table that flips through the user's units, one NDStoryDeckCell each)
    public static void Build(Transform contents)
    {
        Add<TextMeshProUGUI>(View<NDStoryDeckView>(contents)._cell.AddComponent<NDStoryDeckCell>(), "txtIndex");
    }

    // the mini games' loading screen: its event system, the canvas its error dialog goes on and the two dolls it dresses for the game
    public static void Loading(NDMiniLoadingScene s)
    {
        Canvases(s);
        GameObject dialog = Resources.Load<GameObject>("Prefab/View/NDDefaultDialog");   // its error dialog's prefab, with the backdrop image it darkens
        if (dialog.GetComponent<Image>() == null) dialog.AddComponent<Image>();
        Player.Doll(s.User);
        Player.Doll(s.Friend);
        s._imgBg.gameObject.AddComponent<Canvas>();
    }

    // the song mini game: its audio, the lane panel, the judge board, the topbar, the tutorial, the pause menu and the result viewer
    public static void Song(NDGameSongBehaviour b)
    {
        b.gameObject.AddComponent<AudioSource>();
        Canvases(b);
        Player.Doll(b.User);
        Player.Doll(b.Friend);
        var board = Child(b, "JudgeBoard");
        b.Judge.transform.SetParent(board.transform, false);
        UnityEngine.Object.DestroyImmediate(b.Topbar.Behaviour.gameObject);
        UnityEngine.Object.DestroyImmediate(b.TutorialComp.Behaviour.gameObject);
        b.Topbar.Behaviour = b.TutorialComp.Behaviour = b;
        b.Menu.Cameras = new[] { b.TutorialComp.UICamera };
        Viewer(b.Viewing);
        foreach (Component c in new Component[] { b.NotePanel, board.transform, b.FeverImage, b.Topbar, b.TutorialComp, b.Menu, b.Viewing })
            c.gameObject.AddComponent<Canvas>();
        b.LifeMax = b.Life;   // the full gauge the tutorial's heal note tops up to (the game sets both from the server's hp after it)
    }

    // the dance mini game: eight buttons (each with its number child, effect and fever button), the camera on its switcher rig,
    // the dolls, the fever direction, the note prefabs (judge effect, judge text, long note) and the same topbar, tutorial, menu and viewer
    public static void Dance(NDGameDanceBehaviour d)
    {
        Canvases(d);
        Slots(d, 8, "JudgeButton", "FeverButton", "EffectButton");
        Slots(d, 10, "JudgeButtonSprite");
        Slots(d, 3, "TextBoardSprite");
        for (int i = 0; i < 8; i++)
        {
            d.JudgeButton[i].gameObject.AddComponent<Animator>();
            Child(d.JudgeButton[i], "Number");
            d.EffectButton[i].gameObject.AddComponent<Animator>();
            d.FeverButton[i].gameObject.AddComponent<Animation>();
            d.FeverButton[i].gameObject.AddComponent<NDGameDanceFeverButton>();
        }
        var rig = Child(d, "CameraRig");
        rig.AddComponent<CameraSwitcher>();
        d.MainCamera.transform.SetParent(rig.transform, false);
        d.MainCamera.AddComponent<AudioSource>();
        d.MainCamera.AddComponent<Reaktion.JitterMotion>();
        d.MainCamera.AddComponent<Animation>();
        foreach (Component c in new Component[] { d.ComboTextNum, d.GameText1, d.GameText2, d.ReadyBoard }) c.gameObject.AddComponent<Animation>();
        var board = Child(d, "TextBoardPanel");
        board.AddComponent<Animator>();
        d.TextBoard.transform.SetParent(board.transform, false);
        Player.Doll(d.UserDoll);
        Player.Doll(d.FriendDoll);
        d.NPCDoll.gameObject.AddComponent<Animator>();
        var fever = d.gameObject.AddComponent<NDGameDanceFeverDirection>();
        (fever.UserDoll, fever.NPCDoll, fever.FriendDoll) = (d.UserDoll.gameObject, d.NPCDoll.gameObject, d.FriendDoll.gameObject);
        fever.MainLight.gameObject.AddComponent<Animation>();
        Slots(d.JudgeEffect.AddComponent<NDGameJudgeEffect>(), 6, "Basic", "Great", "Exp_Perfect", "Guide", "Guide_Long");
        d.JudgeEffect.AddComponent<Animator>();
        d.JudgeText.AddComponent<NDGameJudgeText>();
        d.JudgeText.AddComponent<Animation>();
        Slots(d.LongNoteGuide.AddComponent<NDGameDanceLongNote>(), 4, "BaseSprite", "ProgressSprite");
        d.LongNoteGuide.AddComponent<AudioSource>();
        UnityEngine.Object.DestroyImmediate(d.Topbar.Behaviour.gameObject);
        UnityEngine.Object.DestroyImmediate(d.TutorialComp.Behaviour.gameObject);
        d.Topbar.Behaviour = d.TutorialComp.Behaviour = d;
        d.Menu.Cameras = d.ContinueView.Cameras = new[] { d.TutorialComp.UICamera };   // their background (without, the continue screen hides its gems)
        Viewer(d.Viewing);
        foreach (Component c in new Component[] { d.ButtonLayer.transform, board.transform, d.ReadyBoard, d.GameText1, d.GameText2, d.FeverImage, d.Topbar, d.TutorialComp, d.Menu, d.ContinueView, d.Viewing })
            c.gameObject.AddComponent<Canvas>();
        foreach (Image b in d.JudgeButton) b.transform.SetParent(d.ButtonLayer.transform, false);
        d.ContinueView.gameObject.SetActive(false);
        d.CoinGet.AddComponent<Animation>();   // the item-get effects they copy, played on a hit
        d.GiftGet.AddComponent<Animation>();
        d.LifeMax = d.Life;   // the full gauge the tutorial's heal note tops up to (the game sets both from the server's hp after it)
    }

    // a game scene's event system and the canvas tagged MainCanvas that NDHttpPost puts its connecting view on
    static void Canvases(Component scene)
    {
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        Add<Canvas>(scene, "MainCanvas").gameObject.tag = "MainCanvas";
    }

    // the opening and result viewer: the result panel's rows (grade, fans, notes, bonus) hold their texts
    static void Viewer(NDGameViewing v)
    {
        v.gameObject.AddComponent<AudioSource>();
        v.GradeSprites = "S A B C F".Split(' ').Select(g => Resources.Load<Sprite>("grade_" + g)).ToArray();
        v.EndingSuccessView.AddComponent<Animator>();
        v.EndingFailView.AddComponent<Animator>();
        v.NewRecords.gameObject.AddComponent<Animator>();
        Rows(v.ResultPanel, new Component[] { v.GradeImage }, new Component[] { v.NewFans, v.BestFans, v.NewRecords }, new Component[] { v.PerfectCount, v.GreatCount, v.GoodCount, v.MissCount }, new Component[] { v.BonusCount });
        Rows(v.ResultPanel_Fail, new Component[0], new Component[] { v.NewFans_Fail, v.BestFans_Fail });
        v.ResultPanel.SetParent(v.EndingSuccessView.transform, false);
        v.ResultPanel_Fail.SetParent(v.EndingFailView.transform, false);
        // the project's script execution order starts the viewer before the game, which hides it at its own start
        typeof(NDGameViewing).GetMethod("Start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(v, null);
    }

    static void Rows(Transform panel, params Component[][] rows)
    {
        for (int i = 0; i < rows.Length; i++)
        {
            var row = Child(panel, "Row" + i);
            foreach (Component c in rows[i]) c.transform.SetParent(row.transform, false);
        }
    }

}
