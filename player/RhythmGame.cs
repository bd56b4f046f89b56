// The start, rhythm game: the loading scene and the game scene as their scene files hold them (the objects and arrays their
// code reads), and the note prefabs with the parts the note code finds in them.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class RhythmGame
{
    // the loading screen under its canvas, with its event system, the eight guide images it picks from and the tutorial chart
    public static void Loading(NDRGameLoadingScript s)
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
        canvas.gameObject.tag = "MainCanvas";                                   // where a failed download's dialog goes
        s.transform.SetParent(canvas.transform, false);
        s.imgGuide = new Sprite[8];
        s.tutorialData = Resources.Load<TextAsset>("NRDGameRes/NoteAndMp3/tutorial");
        // The start, event and long-note head and tail prefabs all get timing effects and a
        // direction part. The long-note middle gets only its mesh.
        Note("ndr_start_note_pref", "ndrTimingGEffectS", "ndrTimingGEffectES", "ndrNoteDirection");
        Note("ndr_event_note_pref", "ndrTimingGEffectS", "ndrTimingGEffectES", "ndrNoteDirection");
        Note("ndr_l_start_note_pref", "ndrLongEffectS", "ndrTimingGEffectS", "ndrTimingGEffectES", "ndrNoteDirection");
        Note("ndr_l_note_mid_pref");
        Note("ndr_l_end_note_pref", "ndrLongEffectE", "ndrTimingGEffectS", "ndrTimingGEffectES", "ndrNoteDirection");
    }

    // a note prefab: a mesh with the named parts, each a mesh of its own
    static void Note(string name, params string[] parts)
    {
        GameObject prefab = Resources.Load<GameObject>("NRDGameRes/GameNoteMatAndPrefabs/Prefabs/" + name);
        // Resources prefabs outlive the scene. An existing MeshRenderer means this prefab was
        // already set up, so no parts are added twice.
        if (prefab.GetComponent<MeshRenderer>() != null) return;
        prefab.AddComponent<MeshRenderer>();
        foreach (string p in parts) Part<MeshRenderer>(prefab.transform, p);
    }

    static T Part<T>(Transform parent, string name, Action<T> set = null) where T : Component
    {
        T c = Player.Add<T>(parent, name);
        set?.Invoke(c);
        return c;
    }

    // the game: its sound, the touch input bound to the game's handler, the stages, characters, panels and the HUD
    public static void Game(NDRGameScript g)
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();   // the HUD's buttons (the skills) take taps
        g.gameObject.AddComponent<MSSound>();
        var input = g.gameObject.AddComponent<dActionManager>();
        input.InputAction = new Delegate();
        // NDRGameScript.Instance is read on each action rather than g being captured, so actions
        // go to whatever instance is live then.
        input.InputAction.events.Add(new DelegateMessage { callback = (sender, action) => NDRGameScript.Instance.InputAction((dAction)action) });
        g.defaultCam.gameObject.tag = "MainCamera";
        Player.Doll(g.MainDall);   // the doll on stage, as its prefab holds it
        // 1136x640 is the panel size; the front UI layer below is sized to match it.
        g.UIRectTransformPanel.sizeDelta = new Vector2(1136, 640);
        g.stage = Objects(g.transform, "stage stageSkill");
        // Order follows the names: index 0 is cha1, 1 is cha2, 2 is cha3.
        g.chaAnim = Parts<Animator>(g.transform, "cha1 cha2 cha3");
        g.skillGaugeGetAnim = Parts<Animator>(g.transform, "gauge1 gauge2 gauge3");
        // each skill's ready and active notices, one by each of the three characters
        (g._ReadyNoticeSkill_1, g._ReadyNoticeSkill_2, g._ReadyNoticeSkill_3) = (Notices(g.transform, "Ready1", 1), Notices(g.transform, "Ready2", 2), Notices(g.transform, "Ready3", 3));
        (g._ActiveNoticeSkill_1, g._ActiveNoticeSkill_2, g._ActiveNoticeSkill_3) = (Notices(g.transform, "Active1", -1), Notices(g.transform, "Active2", -2), Notices(g.transform, "Active3", -3));
        // A single empty clip each, so neither array is empty.
        g.touchSound = new[] { new AudioClip() };
        g.longNoteTouchSound = new[] { new AudioClip() };
        g.gameObject.AddComponent<NDRGameReady>();
        g.gameObject.AddComponent<NDRNoteActiveControl>();   // the notes under its panel, shown as their time nears, gone with the scene
        Transform hud = Part<Canvas>(g.transform, "HUD").transform;
        Part<NDRSetScoreScript>(hud, "Score");
        // the judge and combo texts twice, the judge's off until a judgement: the judge manager takes turns between effect 0 and 1
        Part<NDRSetComboText>(hud, "Combo");
        // EffectType 1 marks the second text of the pair. The first keeps the field's default.
        Part<NDRSetComboText>(hud, "Combo2", c => c.EffectType = 1);
        Part<NDRJudgeAniControl>(hud, "Judge", j => j.JudgeTextGroup = Hidden(j.transform, "Perfect Great Good Miss"));
        // Same split as the combo: the second judge gets EffectType 1, and both start with their
        // texts hidden.
        Part<NDRJudgeAniControl>(hud, "Judge2", j => (j.EffectType, j.JudgeTextGroup) = (1, Hidden(j.transform, "Perfect Great Good Miss")));
        Part<NDRSoundProgressAniControl>(hud, "Progress");
        Part<NDRGameGradeGuideControl>(hud, "Grade", k => k.gradeGroup = Parts<RectTransform>(k.transform, "C B A"));
        Part<RectTransform>(hud, "Layer7Canvas_UI_Front_1").sizeDelta = g.UIRectTransformPanel.sizeDelta;
        Part<NDRJoyStickControl>(hud, "JoyStick");
        Part<NDRCoinNoticeControl>(hud, "Coin");
        Part<NDRGiftNoticeAniControl>(hud, "Gift");
        Part<NDRGetItemTextAniControl>(hud, "ItemText");
        Part<NDRComboColorAni3PComponent>(hud, "ComboColor");
        // The emitter goes on the particle object that the component already holds.
        Part<NDRTouchParticleAniContorl>(hud, "TouchParticle", t => t._objTouchParticleAni.AddComponent<EllipsoidParticleEmitter>());
        Part<NDRTouchingLineEffectAniContorl>(hud, "TouchingLine");
        Part<NDRLongNoteEffectAni>(hud, "LongNoteEffect");
        Part<NDRGameIntroAniControl>(hud, "Intro", i => i.difficulty_intro_star = Objects(i.transform, "Star1 Star2 Star3"));
        g.gameObject.AddComponent<TutoNDRGameScript>();
        Part<NDRGameTutoCanvasTextControl>(hud, "TutoText");
        Part<NDRGameSkillOrNormalControl>(g.transform, "SkillOrNormal", k =>
            (k._camGroup, k._cam) = (Objects(k.transform, "Normal Rehearsal Skill End"), Parts<Camera>(k.transform, "CamNormal CamSkill CamEnd")));
        Part<NDRGameMainCharacterContorl>(g.transform, "MainCharacter", c =>
            (c.handTailEffect_Left, c.handTailEffect_Right) = (Objects(c.transform, "Left1 Left2 Left3"), Objects(c.transform, "Right1 Right2 Right3")));
        Part<NDRSkillFlagControlComponent>(hud, "SkillFlag", f =>
        {
            (f.readyInitFlag, f.readyRoofInitFlag, f.activeInitFlag, f.activeRoofInitFlag, f.skillGaugeGainInitFlag) = (new bool[3], new bool[3], new bool[3], new bool[3], new bool[3]);
            (f.readyCnt, f.readyRoofCnt, f.activeCnt, f.activeRoofCnt, f.skillGaugeGainCnt) = (new int[3], new int[3], new int[3], new int[3], new int[3]);
        });
        Part<NDRSkillGaugeAniControl>(hud, "SkillGauge", k =>
        {
            k._skillGaugeGetAnim = g.skillGaugeGetAnim;
            (k._skillActive, k._equippedSkillIcon, k._unequippedSkillIcon, k._skillGaugeColor) = (new Sprite[3], new Sprite[3], new Sprite[3], new Color[3]);
            (k._skillIcon, k._skillGauge, k._skillWaitTime, k._skillAciveHighlight) = (Parts<Image>(k.transform, "Icon1 Icon2 Icon3"), Parts<Image>(k.transform, "Gauge1 Gauge2 Gauge3"),
                Parts<Image>(k.transform, "Wait1 Wait2 Wait3"), Parts<Image>(k.transform, "Highlight1 Highlight2 Highlight3"));
            k._skillButton = Parts<Button>(k.transform, "Stamina Support Performance");
            // Button order follows the names: 0 Stamina, 1 Support, 2 Performance.
            k._skillButton[0].onClick.AddPersistentListener(k.onActiveStaminaSkill);
            k._skillButton[1].onClick.AddPersistentListener(k.onActiveSupportSkill);
            k._skillButton[2].onClick.AddPersistentListener(k.onActivePerformanceSkill);
            k._directionParticle = Objects(k.transform, "Particle1 Particle2 Particle3");
            // the gauge turns each skill's icon as its gauge gains and makes its highlight glow while it is active; a particle turns beside it
            for (int i = 0; i < 3; i++)
            {
                // Skill types start at 1, so index 0 maps to type 1 and index 2 to type 3.
                var skill = (NDRGameSkillData.R_SKILL_TYPE)(i + 1);
                var r = k.gameObject.AddComponent<NDRSkillRotateAniComponent>();
                (r.curObjAniType, r.curSkillType, r.curRoofAniType, r._obj) = (NDRSkillRotateAniComponent.NDRSkillAniType.SKILL_ETC, skill, NDRSkillRotateAniComponent.NDRSKillAniRootType.NDR_SKILL_ANI_GAIN_GAUGE, new[] { k._skillIcon[i].gameObject });
                (r.EndVecP1, r.StartVecP2, r.SmoothFactorP1, r.SmoothFactorP2, r.SmoothFactorP3) = (new Vector3(0, 0, 15), new Vector3(0, 0, 15), 0.1f, 0.1f, 0.1f);
                var c = k.gameObject.AddComponent<NDRSkillColorAniComponent>();
                (c.curObjAniType, c.curSkillType, c.curRoofAniType, c._objImg) = (NDRSkillColorAniComponent.NDRSkillAniType.SKILL_ACTIVE, skill, NDRSkillColorAniComponent.NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ROOF, new[] { k._skillAciveHighlight[i] });
                (c.P1_ObjColorEndRGB255, c.P2_ObjColorStartRGB255, c.SmoothFactor_P1, c.SmoothFactor_P2, c.SmoothFactor_P3) = (new Vector4(255, 255, 255, 255), new Vector4(255, 255, 255, 255), 0.5f, 0.5f, 0.1f);
                // ActiveParticle1 to ActiveParticle3 pair with skill types 1 to 3.
                Part<NDRSkillActiveParticleEffectRotate>(k.transform, "ActiveParticle" + (i + 1), e => (e.curSkillType, e.speed) = (skill, 3f));
            }
        });
        Part<NDRSkillAutoPlayPadMarkOnOff>(hud, "AutoPlay");   // the stamina skill's auto-play mark
        var result = g._gameResultPanel.AddComponent<NDRGameInResultScript>();
        result.spGrade = new Sprite[5];
        result._stepPanel = Objects(result.transform, "Step1 Step2 Step3 Step4");
        result.result_success.SetActive(false);                                 // the game's code switches them on
        result.result_fail.SetActive(false);
        var cont = g._gameContinuePanel.AddComponent<NDGameContinue>();
        cont.Cameras = new[] { g.defaultCam };
        hud.gameObject.AddComponent<NDRLifeAniControl>()._continueView = cont;
        // Button order follows the names: Resume, Setting, Sync, Exit.
        g._gamePausePanel.AddComponent<NDRGamePauseDialogControl>()._transPauseDialogButton = Parts<Transform>(g._gamePausePanel.transform, "Resume Setting Sync Exit");
        var setting = g._gameSettingPanel.AddComponent<NDRGameSettingControl>();
        setting._imgBtnGrpahicQuality = Parts<Image>(setting.transform, "Low Middle High");
        setting._imgBtnVibration = Parts<Image>(setting.transform, "VibrationOn VibrationOff");
        g._gameSyncPanel.AddComponent<NDRGameSyncDialogControl>();
        // The panels move under the HUD only after their components are set up, and each starts
        // hidden.
        foreach (GameObject panel in new[] { g._gameResultPanel, g._gameContinuePanel, g._gamePausePanel, g._gameSettingPanel, g._gameSyncPanel })
        {
            panel.transform.SetParent(hud, false);
            panel.SetActive(false);
        }
    }

    // a skill's notices (ready, or active by a negative skill), one by each character under their group: off until the game's
    // code shows them; the group pops a ready one up and slides an active one in on the skill's flag
    static GameObject[] Notices(Transform parent, string name, int skill)
    {
        GameObject group = Player.Child(parent, name);
        // Children take a, b, c suffixes, so for example "Ready2" gives Ready2a, Ready2b and
        // Ready2c.
        GameObject[] notices = Hidden(group.transform, name + "a " + name + "b " + name + "c");
        // The sign is dropped here, so -2 and 2 both give skill type 2.
        var type = (NDRGameSkillData.R_SKILL_TYPE)Math.Abs(skill);
        if (skill > 0)
        {
            var s = group.AddComponent<NDRSkillScaleAniComponent>();
            (s.curSkillType, s._obj, s.StartVecP1, s.EndVecP1, s.StartVecP2) = (type, notices, new Vector2(-1, -1), new Vector2(0.2f, 0.2f), new Vector2(0.2f, 0.2f));
            (s.SmoothFactorP1, s.SmoothFactorP2, s.SmoothFactorP3) = (0.2f, 0.1f, 0.1f);
            return notices;
        }
        var m = group.AddComponent<NDRSkillMoveAniComponent>();
        (m.curObjAniType, m.curSkillType, m._obj, m.StartVecP1) = (NDRSkillMoveAniComponent.NDRSkillAniType.SKILL_ACTIVE, type, notices, new Vector2(-100, 0));
        (m.SmoothFactorP1, m.SmoothFactorP2, m.SmoothFactorP3) = (0.2f, 0.1f, 0.1f);
        return notices;
    }

    /// <summary>
    /// Select has a side effect here; ToArray forces it to run for every object.
    /// </summary>
    static GameObject[] Hidden(Transform parent, string names) => Objects(parent, names).Select(o => { o.SetActive(false); return o; }).ToArray();

    static GameObject[] Objects(Transform parent, string names) => Parts<Transform>(parent, names).Select(t => t.gameObject).ToArray();

    /// <summary>
    /// Names are split on single spaces, so a double space would give an empty name. The results
    /// come back in the order of the names.
    /// </summary>
    static T[] Parts<T>(Transform parent, string names) where T : Component => names.Split(' ').Select(n => Part<T>(parent, n)).ToArray();

    // "touch <phase> <x> <y>": a finger on the screen (pixels from the bottom left) for one frame, read through Input as the
    // touch screen gives it; a finger that began or moved stays down (Stationary) until a touch that ends it
    public static void Finger(string[] w)
    {
        // The phase is its TouchPhase name as written, for example Began or Ended. x and y parse
        // with '.' as the decimal point whatever the locale.
        var t = new Touch { phase = Enum.Parse<TouchPhase>(w[1]), tapCount = 1,
            position = new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)) };
        Input.touches = new[] { t };
        // The frame runs with the given phase, and the touch is rewritten for the frames after it.
        Engine.Step();
        t.phase = TouchPhase.Stationary;
        // Ended and Canceled come after Stationary in TouchPhase, so ">= Ended" lifts the finger;
        // any other phase leaves it down as Stationary.
        Input.touches = Input.touches[0].phase >= TouchPhase.Ended ? new Touch[0] : new[] { t };
    }
}
