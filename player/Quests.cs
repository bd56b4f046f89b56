// The start, challenge mode and rewards: the objects the challenge views, quest, achievement, attendance and gift popups
// hold in their scene and prefabs that the code looks up by name or component.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Player;

static class Quests
{
    // the cost cell prefab: its image loads from the CDN
    internal static void CostCell(GameObject go) => go.AddComponent<NDCostCell>()._imgItem.gameObject.AddComponent<dSprite>();

    public static void Build(Transform contents)
    {
        // challenge: the stadium and stage tables share the cell NDChallengeCell, its first layer a stadium's parts, its second a stage's
        var challenge = View<NDChallengeView>(contents);
        var stage = View<NDStageView>(contents);
        foreach (var (tbl, cell) in new[] { (challenge._tblView, challenge._cell), (stage._tblView, stage._cell) })
        {
            Table<VerticalLayoutGroup>(tbl);
            var c = cell.AddComponent<NDChallengeCell>();
            cell.AddComponent<dButton>().onClick.AddPersistentListener(c.OnClick);
            c._imgStadiumBg.gameObject.AddComponent<dSprite>();
            c._imgStage.gameObject.AddComponent<dSprite>();
            foreach (Component w in new Component[] { c._txtStadiumTitle, c._txtStadiumTag, c._txtStadiumClear, c._imgStadiumBg, c._prsClear,
                c._objStadiumEnable.transform, c._objStadiumTagNew.transform, c._objStadiumTag.transform }) w.transform.SetParent(c._layerChallenge1.transform, false);
            foreach (Component w in new Component[] { c._txtStageTitle, c._txtStageDesc, c._txtStageTag, c._txtStageTicket, c._objStageEnable.transform,
                c._objStageTag.transform, c._objNClear.transform, c._objSClear.transform, c._aniNClear, c._aniSClear, c._imgStage }) w.transform.SetParent(c._layerChallenge2.transform, false);
        }

        // daily quests and achievements: a row with its progress, its reward and a button with an image
        var quest = View<NDQuestPopup>(contents);
        Table<VerticalLayoutGroup>(quest._tblView);
        var qc = quest._cell.AddComponent<NDQuestCell>();
        qc._btnOk.gameObject.AddComponent<Image>();
        CostCell(qc._costCell);
        var achievement = View<NDAchievementPopup>(contents);
        Table<VerticalLayoutGroup>(achievement._tblView);
        var ac = achievement._cell.AddComponent<NDAchievementCell>();
        ac._btnOk.gameObject.AddComponent<Image>();
        CostCell(ac._costCell);

        // attendance: a slot a day, each with its reward holder and its marks
        var attend = View<NDAttendancePopup>(contents);
        attend._viewAttendance = Enumerable.Range(1, 7).Select(d => Child(attend.gameObject, "day" + d)).ToArray();
        foreach (GameObject day in attend._viewAttendance)
        {
            Child(day, "viewItem");
            Child(day, "imgBlack");
            Child(day, "imgGet").AddComponent<Animation>();
        }
        CostCell(attend._costCell);

        // gift box: the menu button's label, the gift row, and the reward animation's row (its item pops in with an animation)
        var gift = View<NDGiftPopup>(contents);
        Table<VerticalLayoutGroup>(gift._tblView);
        Child(gift._btnMenu.gameObject, "Text").AddComponent<TextMeshProUGUI>();
        CostCell(gift._cell.AddComponent<NDGiftCell>()._costCell);
        var giftAni = View<NDGiftAniPopup>(contents);
        Table<VerticalLayoutGroup>(giftAni._tblView);
        var gc = giftAni._cell.AddComponent<NDGiftAniCell>();
        gc._viewItem.AddComponent<dAnimation>();
        var pop = gc._viewItem.AddComponent<Animation>().clip = new AnimationClip { length = 0.5f };
        pop.AddEvent(new AnimationEvent { functionName = "OnAniEvent", time = 0.5f });
        CostCell(gc._costCell);
    }
}
