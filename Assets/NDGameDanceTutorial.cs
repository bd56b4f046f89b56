/*
 * Runs the dance tutorial as one coroutine in Start. It waits for StartTutorial, tunes
 * NDGameDanceBehaviour for a simple lesson, then steps through dialogue lines, each advanced when
 * Touch sets _continue. Between lines it loads small hand-built charts through loadGameNote and
 * starts the behaviour's playNPC, playUser or playFever coroutines. The short-note practice
 * repeats until the player scores, and the long-note practice repeats until the fever gauge fills.
 * TutorialEnd restores the cameras and audio source and clears Behaviour.Tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NDGameDanceTutorial : MonoBehaviour
{
    // 変数 ==============================

    // パブリック ------------

    public bool StartTutorial;
    public Camera DollCamera;
    public Camera UICamera;
    public NDGameDanceBehaviour Behaviour;
    public TextMeshProUGUI Descript;
    public GameObject EnterMark;
    public Image RaycastTarget;

    // プライベート ------------

    bool _continue;
    bool _active = true;
    AudioSource _source;


    // イベント ==============================

    IEnumerator Start()
    {
        // Yields every frame until other code sets StartTutorial; nothing in this class sets it.
        while (StartTutorial == false)
        {
            yield return null;
        }

        UICamera.clearFlags = CameraClearFlags.Color;
        UICamera.backgroundColor = Color.black;

        DollCamera.enabled = false;
        // Borrows the main camera's AudioSource for looping tutorial music; TutorialEnd clears its
        // clip and looping afterwards.
        _source = Behaviour.MainCamera.GetComponent<AudioSource>();
        _source.clip = Resources.Load<AudioClip>("NRDGameRes/NoteAndMp3/MP3/tutobit");
        _source.loop = true;

        Behaviour.MistakeGoodValue = Behaviour.MistakeGreatValue = Behaviour.MistakeMissValue = 0.0f;   // クリア条件に関わるので削除
        Behaviour.FeverMaxCount = 10.0f;    // 必要数
        Behaviour.FeverAmount = 1.0f;       // フィーバー時演奏倍率
        Behaviour.FeverTime = 10.0f;        // フィーバー時間
        Behaviour.GiftRate = 0.0f;
        Behaviour.CoinRate = 0.0f;
        Behaviour.HealRate = 0.0f;
        Behaviour.FeverNoteRate[1] = 0.2f;
        Behaviour.FeverNoteRate[2] = 0.2f;
        Behaviour.FeverNoteRate[3] = 0.2f;
        Behaviour.GameSpeed = 1.0f;         // ゲーム本来の速度
        Descript.text = "ダンスレッスンでは、\n私が先に踊るからそれを良く見て\n真似ればいいさ。簡単だろう？";
        EnterMark.SetActive(true);
        // The chart depends on Behaviour.CurrentWave: wave -1 gives six short notes, wave 0 gives
        // three long-note pairs, and any other wave gives an empty list.
        Behaviour.GameNotes = loadGameNote(false);

        // Each wait spins until Touch sets _continue, then clears it, so one or more taps between
        // frames advance exactly one line.
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        EnterMark.SetActive(false);
        Descript.text = "ダンスレッスンでは\nボタンに表記された数字を\nよく覚えるのが一番重要だぞ。";

        // The coroutine is started by name on Behaviour, so it belongs to that object's lifetime
        // rather than this one. The method name must match exactly.
        Behaviour.StartCoroutine("playNPC");
        // While _active is false, Touch ignores taps, so the player cannot skip ahead during the 7
        // s demonstration.
        _active = false;
        yield return new WaitForSeconds(7.0f);       // レーンに出現してからの判定のために
        _active = true;
        EnterMark.SetActive(true);
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "数字を思い出しながら、\n円が番号にぴったり合った時に\nタップするんだ！\n最初は難しいだろうけど、\nやってる内に慣れるはずだ。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "ノートには2種類があって、\n一般ノートと特殊ノートがある。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "中でも特殊ノートには\nプレイに役立つ様々な\n特殊機能があるんだ。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "種類は全部で3種。\nギフトとコイン、そして回復だ。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;

        // Each pass resets every note's IsJudge to -1. It hides the dialogue and turns off the
        // raycast blocker so taps reach the game, then runs playUser. The chart's last NoteStart
        // is 6.0, inside the 7 s wait. If Score is still 0, it scolds the player and waits for a
        // tap.
        while (Behaviour.Score == 0)
        {//一度で何も反応がなかった場合もう一度行ってもらう。
            for (int i = 0; i < Behaviour.GameNotes.Count; ++i)
            {
                Behaviour.GameNotes[i].IsJudge = -1;
            }
            Descript.gameObject.SetActive(false);
            RaycastTarget.raycastTarget = false;

            Behaviour.StartCoroutine("playUser");
            yield return new WaitForSeconds(7.0f);

            if (Behaviour.Score == 0)
            {
                Descript.gameObject.SetActive(true);
                RaycastTarget.raycastTarget = true;
                Descript.text = "違う！そうじゃない！\n気を引き締めてもう一度だ！";
                while (_continue == false)
                {
                    yield return null;
                }
                _continue = false;
            }
        }

        EnterMark.SetActive(false);
        Behaviour.GameNotes = loadGameNote(false);
        Descript.gameObject.SetActive(true);
        RaycastTarget.raycastTarget = true;
        Descript.text = "ショートノートは1度タップすれば\nOKだけどロングノートは違う。";
        Behaviour.StartCoroutine("playNPC");
        _active = false;
        yield return new WaitForSeconds(7.0f);       // レーンに出現してからの判定のために
        _active = true;
        EnterMark.SetActive(true);
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "最初から終わりの部分まで\nタップし続ける必要があるんだ。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Behaviour.StartCoroutine("playUser");
        // FeverAmount goes up to 3 for the long-note practice, and the loop ends once FeverCount
        // reaches FeverMaxCount, which is set to 10 above.
        Behaviour.FeverAmount = 3.0f;
        // Unlike the short-note loop, playUser is started once before this loop, and each pass
        // only resets Behaviour.DeltaTime to 0.
        while (Behaviour.FeverCount < Behaviour.FeverMaxCount)
        {//一度で何も反応がなかった場合もう一度行ってもらう。
            for (int i = 0; i < Behaviour.GameNotes.Count; ++i)
            {//ついでにLongNote取っておこう。
                Behaviour.GameNotes[i].IsJudge = -1;
                // Builds one guide for each type-2 note that has none yet, running to the
                // following note. In the wave 0 chart the first pair goes from lane 0 to lane 2
                // and lasts 2.0 - 1.0 = 1 s.
                if (Behaviour.GameNotes[i].LongNote == null && Behaviour.GameNotes[i].Type == 2)
                {
                    // curNote refers to the same list entry, so setting its LongNote stops a guide
                    // from being built again on later passes.
                    NDGameDanceBehaviour.DanceNote curNote = Behaviour.GameNotes[i];
                    GameObject longNote = Instantiate(Behaviour.LongNoteGuide);
                    NDGameDanceLongNote longnotecomp = longNote.GetComponent<NDGameDanceLongNote>();
                    longnotecomp.SetParent(Behaviour.JudgeButton[curNote.Position].gameObject, curNote.Position, Behaviour.GameNotes[i + 1].Position, Behaviour.GameNotes[i + 1].NoteStart - curNote.NoteStart);
                    // Sprite pair 1 is used. Hidden keeps the guide disabled with _remainTime -1
                    // until Reset is called.
                    longnotecomp.SetMode(1);
                    longnotecomp.Hidden();
                    curNote.LongNote = longNote;
                }
            }
            Descript.gameObject.SetActive(false);
            RaycastTarget.raycastTarget = false;
            Behaviour.DeltaTime = 0.0f;
            yield return new WaitForSeconds(7.0f);

            if (Behaviour.FeverCount < Behaviour.FeverMaxCount)
            {
                Descript.gameObject.SetActive(true);
                RaycastTarget.raycastTarget = true;
                Descript.text = "違う！そうじゃない！\n気を引き締めてもう一度だ！";
                while (_continue == false)
                {
                    yield return null;
                }
                _continue = false;
            }
        }
        Descript.gameObject.SetActive(true);
        RaycastTarget.raycastTarget = true;
        Descript.text = "真ん中のゲージが一杯になると、\nフィーバータイムの始まりだ！";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false; 
        Descript.text = "画面に登場するノートを\n絶え間なくタップするんだ！";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "ちなみに、お前が緊張を\nゆるめないようにするため\nいくつかの要素を用意したんだ。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "スカルノートをタップすると\nフィーバータイムが減るからね。\n頑張ってよけるんだ！";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.text = "X2とX3ノートは、\n書かれた数字分タップしてね。";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;
        Descript.gameObject.SetActive(false);
        RaycastTarget.raycastTarget = false;

        // With FeverTime 10 set above, the fever chart holds 20 notes.
        Behaviour.GameNotes = loadGameNote(true);
        Behaviour.StartCoroutine("playFever");
        yield return new WaitForSeconds(15.0f);
        Behaviour.FeverCount = 0;
        Behaviour.DeltaTime = -1.0f;
        Behaviour.GameNotes.Clear();
        Descript.gameObject.SetActive(true);
        RaycastTarget.raycastTarget = true;
        Descript.text = "それじゃ、最初から\nおさらいの練習をしてみようか？";
        while (_continue == false)
        {
            yield return null;
        }
        _continue = false;

        TutorialEnd();
    }

    /// <summary>
    /// Deactivating this object also stops this component's coroutines. Values written to Behaviour
    /// in Start, such as rates and fever settings, are not restored here.
    /// </summary>
    void TutorialEnd()
    {
        _source.clip = null;
        _source.loop = false;
        UICamera.clearFlags = CameraClearFlags.Depth;
        Behaviour.Tutorial = false;
        DollCamera.enabled = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Taps while _active is false are dropped, not queued.
    /// </summary>
    public void Touch()
    {
        if (_active == true)
        {
            _continue = true;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// テキストチュートリアル用の用意した譜面ファイル
    /// </summary>
    /// <param name="isFever"></param>
    /// <returns></returns>
    List<NDGameDanceBehaviour.DanceNote> loadGameNote(bool isFever)
    {
        List<NDGameDanceBehaviour.DanceNote> notes = new List<NDGameDanceBehaviour.DanceNote>();

        if (isFever == false)
        {
            switch (Behaviour.CurrentWave)
            {
                case -1:
                    {
                        NDGameDanceBehaviour.DanceNote note;
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 1;
                        note.Position = 0;
                        note.NoteStart = 1.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 1;
                        note.Position = 2;
                        note.NoteStart = 2.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 1;
                        note.Position = 5;
                        note.NoteStart = 3.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 1;
                        note.Position = 7;
                        note.NoteStart = 4.0f;
                        note.UseItem = 3;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 1;
                        note.Position = 1;
                        note.NoteStart = 5.0f;
                        note.UseItem = 4;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 1;
                        note.Position = 6;
                        note.NoteStart = 6.0f;
                        note.UseItem = 5;
                        notes.Add(note);
                        break;
                    }
                case 0:
                    {
                        NDGameDanceBehaviour.DanceNote note;
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 2;
                        note.Position = 0;
                        note.NoteStart = note.NoteEnd = 1.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 3;
                        note.Position = 2;
                        note.NoteStart = note.NoteEnd = 2.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 2;
                        note.Position = 5;
                        note.NoteStart = note.NoteEnd = 3.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 3;
                        note.Position = 7;
                        note.NoteStart = note.NoteEnd = 4.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 2;
                        note.Position = 0;
                        note.NoteStart = note.NoteEnd = 5.0f;
                        notes.Add(note);
                        note = new NDGameDanceBehaviour.DanceNote();
                        note.Type = 3;
                        note.Position = 5;
                        note.NoteStart = note.NoteEnd = 6.0f;
                        notes.Add(note);
                        break;
                    }
            }
        }
        else
        {
            int j = 0;
            // Makes one note per half-second slot up to FeverTime, so i runs 0, 0.5 … 9.5 for
            // FeverTime 10. Only the 3rd, 6th and 9th notes get special IsJudge values (-2, 11,
            // 12); later multiples of 3, such as the 12th, stay ordinary.
            for (float i = 0.0f; i < Behaviour.FeverTime; i += 0.5f)
            {
                NDGameDanceBehaviour.DanceNote note = new NDGameDanceBehaviour.DanceNote();
                note.Type = 1;
                j++;
                if (j % 3 == 0)
                {
                    if (j == 3)
                    {
                        note.IsJudge = -2;
                    }
                    else if (j == 6)
                    {
                        note.IsJudge = 11;
                    }
                    else if (j == 9)
                    {
                        note.IsJudge = 12;
                    }
                }
                // Start times are jittered within each slot, so slot 1.0 yields 0.92 to 1.42.
                // Neighbouring notes can swap order, and the first note can start at -0.08.
                note.NoteStart = i - 0.08f + UnityEngine.Random.Range(0.0f, 0.5f);
                notes.Add(note);
            }
        }

        return notes;
    }
}
