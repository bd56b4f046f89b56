/*
 * Runs a song rhythm mini game in which the player taps up or down as scrolling notes reach the
 * line. valueInit, once started, loads settings from the game manager, waits out any tutorial,
 * generates random notes, plays a three-second opening and then starts the clip. After that,
 * Update advances the RemainTime clock, scrolls the panel, spawns note objects, turns late notes
 * into misses and starts a fever when the gauge is full. Touch picks the pending note within 0.3 s
 * of the clock and grades it, and judge applies score, life, fever gauge and item effects.
 * RemainTime is the shared run flag: -1 makes Update, Touch and Pause do nothing; it is set by
 * Start and gameEnd and cleared to 0 when play begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

/// <summary>
/// ボーカルレッスン（PROMOTION）のミニゲーム。ノートがラインの上なら上(1)、下なら下(2)をタップ。
/// 障害物(ItemValue 5,6)は反対方向、ギフト(1)・コイン(2)・回復(3)は特殊ノート。NDMiniLoadingScene がユーザーとフレンドのドールを差し替える
/// </summary>
public class NDGameSongBehaviour : NDGameBehaviour
{
    /// <summary>
    /// gameEnd gives this doll a happy or sad face by outcome, and Friend its own pair of faces.
    /// </summary>
    public NDDoll User;
    public NDDoll Friend;

    [Header("Objects")]
    public RectTransform NotePanel;
    public GameObject NoteObject;
    public Image FeverImage;
    public TextMeshProUGUI Judge;
    public NDGameViewing Viewing;
    public NDGameTopbar Topbar;
    public NDGameMenu Menu;
    public NDGameSongTutorial TutorialComp;

    [Space(20)]
    public float NoteSpeed = 600f;
    /// <summary>
    /// One of four stacked probability bands that loadData tests with a single random roll.
    /// </summary>
    public float TrapRate;
    /// <summary>
    /// How many fever notes feverStart spreads over FeverTime.
    /// </summary>
    public int FeverNoteCount = 20;

    public class SongNote
    {
        public int Type;        // 1: ノート, 2: フィーバーノート
        public int Position;    // 1: 上, 2: 下
        /// <summary>
        /// Seconds on the RemainTime clock, and the note is due when the clock reaches it.
        /// </summary>
        public float StartTime;
        public int ItemValue;   // 1: ギフト, 2: コイン, 3: 回復, 5,6: 障害物
        public int JudgeValue;  // 0: 未判定, 1: 判定済み
        /// <summary>
        /// Created by Update within 3 s of StartTime, then destroyed and cleared by judge.
        /// </summary>
        public GameObject Note;
    }

    /// <summary>
    /// valueInit replaces this list after any tutorial, and feverStart appends Type 2 notes and
    /// removes them when the fever ends.
    /// </summary>
    public List<SongNote> GameNotes = new List<SongNote>();

    AudioSource _source;
    NDGameMiniSong _data;

    void Start()
    {
        _source = GetComponent<AudioSource>();
        // -1 keeps Update and Touch idle until valueInit finishes the opening.
        RemainTime = -1f;
        FeverImage.gameObject.SetActive(false);
        Judge.transform.parent.gameObject.SetActive(false);
        Viewing.gameObject.SetActive(false);
        Menu.gameObject.SetActive(false);
    }

    IEnumerator valueInit()
    {
        // With Debug set, the inspector values and Tutorial stay as they are.
        if (!Debug)
        {
            _data = NDGameManager.Instance.GameMiniSong;
            Tutorial = _data.IsTutorial;
        }

        if (Tutorial)
        {
            TutorialComp.StartTutorial = true;
            // Polls each frame until Tutorial is cleared elsewhere; the lesson then starts from
            // the reset state below.
            while (Tutorial)
                yield return null;
        }
        else
        {
            TutorialComp.gameObject.SetActive(false);
        }

        if (!Debug)
        {
            _source.clip = NDGameManager.Instance.SelectSong.Mp3Asset.Bundle;
            // The game ends once RemainTime passes the clip length.
            GameRemainTime = _source.clip.length;

            LifeMax = Life = _data.Hp;
            GiftMaxCount = _data.JsonItemDrop["item"].Value<int>();
            CoinMaxCount = _data.JsonItemDrop["coin"].Value<int>();
            HealMaxCount = _data.JsonItemDrop["recovery"].Value<int>();

            PerfectScore = _data.NoteScoreInfo[NDGame.NoteGageType.PERFECT];
            GreatScore = _data.NoteScoreInfo[NDGame.NoteGageType.GREAT];
            GoodScore = _data.NoteScoreInfo[NDGame.NoteGageType.GOOD];
            PerfectHeal = _data.RecoveryInfo[NDGame.NoteGageType.PERFECT];
            GreatHeal = _data.RecoveryInfo[NDGame.NoteGageType.GREAT];
            GoodHeal = _data.RecoveryInfo[NDGame.NoteGageType.GOOD];
            MistakeGreatValue = _data.DecreaseHpInfo[NDGame.NoteGageType.GREAT];
            MistakeGoodValue = _data.DecreaseHpInfo[NDGame.NoteGageType.GOOD];
            MistakeMissValue = _data.DecreaseHpInfo[NDGame.NoteGageType.MISS];

            NDGameMiniSongDifficulty diff = _data.Difficulty;
            // First is the full gauge size and Second is what each non-fever hit adds.
            FeverMaxCount = diff.FeverGauge.First;
            FeverAmount = diff.FeverGauge.Second;
            FeverTime = diff.FeverTime + _data.PlusFeverSec;
            FeverNoteCount = diff.FeverNoteCount + _data.PlusFeverNoteCount;
            NoteSpeed = diff.NoteSpeed;
            GiftRate = diff.ItemRate;
            CoinRate = diff.CoinRate;
            HealRate = diff.RecoveryRate;
            TrapRate = diff.TrapRate;
        }

        // Resets counters so a lesson that follows the tutorial starts from zero.
        FeverCount = 0f;
        Combo = 0;
        Score = 0f;
        countInit();
        Topbar.Reset();

        // Regenerates notes here, so notes left from the tutorial are discarded.
        GameNotes = loadData();
        // Width covers the song plus 3 s of lookahead, e.g. (60 + 3) * 600 = 37800 for a
        // one-minute clip.
        NotePanel.sizeDelta = new Vector2((GameRemainTime + 3f) * NoteSpeed, 500f);

        Viewing.gameObject.SetActive(true);
        Viewing.Opening();
        // RemainTime is still -1 here, so nothing scrolls during the opening.
        yield return new WaitForSeconds(3f);
        Viewing.gameObject.SetActive(false);

        FeverImage.gameObject.SetActive(true);
        Judge.transform.parent.gameObject.SetActive(true);
        _source.Play();
        // Starts the clock on the same frame as the clip so note times follow the music.
        RemainTime = 0f;
    }

    // フィーバー: FeverTime の間に FeverNoteCount 個のノートが出る。出た方向をタップすれば全部 PERFECT
    IEnumerator feverStart()
    {
        _isFever = true;
        _source.PlayOneShot(FeverEffectSound);
        for (int i = 0; i < FeverNoteCount; i++)
        {
            SongNote note = new SongNote();
            note.Type = 2;
            note.Position = Random.Range(1, 3);
            // Example: with FeverTime 3 and 6 notes, the notes fall at +0.25, 0.75 … 2.75 s.
            note.StartTime = RemainTime + FeverTime * (i + 0.5f) / FeverNoteCount;   // 最後のノートもフィーバー中に叩ける
            GameNotes.Add(note);
        }
        // Drains FeverMaxCount / FeverTime per second, so a full gauge empties in FeverTime
        // seconds.
        while (FeverCount > 0f)
        {
            FeverCount -= Time.deltaTime * (FeverMaxCount / FeverTime);
            yield return null;
        }
        FeverCount = 0f;
        _isFever = false;
        // Removes unhit fever notes together with their objects so they are never judged later.
        foreach (SongNote note in GameNotes.FindAll(n => n.Type == 2))
            Destroy(note.Note);
        GameNotes.RemoveAll(n => n.Type == 2);
    }

    List<SongNote> loadData()
    {
        List<SongNote> notes = new List<SongNote>();
        // Places notes from 2 s to 1 s before the end, with gaps of 0.5–1.5 s.
        for (float t = 2f; t < GameRemainTime - 1f; t += Random.Range(0.5f, 1.5f))
        {
            SongNote note = new SongNote();
            note.Type = 1;
            note.Position = Random.Range(1, 3);
            note.StartTime = t;

            // A roll is checked against cumulative bands, e.g. trap 0.1, heal 0.05, gift 0.05,
            // coin 0.1. A roll of 0.12 falls in heal. If heal's count is used up, the same roll
            // falls through to gift, because it is also below that band's sum. A roll above every
            // band leaves a plain note (ItemValue 0).
            float itemRnd = Random.value;
            // A trap becomes 5 above the line and 6 below, so judge and Touch can read the side
            // from it.
            if (itemRnd < TrapRate)
                note.ItemValue = 4 + note.Position;
            else if (itemRnd < TrapRate + HealRate && (HealMaxCount--) > 0)
                note.ItemValue = 3;
            else if (itemRnd < TrapRate + HealRate + GiftRate && (GiftMaxCount--) > 0)
                note.ItemValue = 1;
            else if (itemRnd < TrapRate + HealRate + GiftRate + CoinRate && (CoinMaxCount--) > 0)
                note.ItemValue = 2;
            notes.Add(note);
        }
        return notes;
    }

    void Update()
    {
        if (RemainTime <= -1f)
            return;

        // The tutorial can't end the game; outside it, the game ends when life runs out or the
        // clock passes the clip length.
        if (!Tutorial && (Life <= 0f || RemainTime > GameRemainTime))
        {
            // Stops any running fever. gameEnd sets RemainTime to -1 before its first yield, so
            // this branch runs only once.
            StopAllCoroutines();
            StartCoroutine(gameEnd(Life > 0f));
            return;
        }

        RemainTime += Time.deltaTime;
        NotePanel.anchoredPosition = new Vector2(-RemainTime * NoteSpeed, 0f);

        foreach (SongNote note in GameNotes)
        {
            if (note.JudgeValue != 0)
                continue;
            // A note due at 10 s appears once the clock passes 7 s, placed at x = 6000 for speed
            // 600.
            if (note.Note == null && note.StartTime - RemainTime < 3f)
            {
                note.Note = Instantiate(NoteObject);
                note.Note.transform.SetParent(NotePanel, false);
                note.Note.name = (note.Type == 2 ? "Fever" : note.ItemValue > 4 ? "Trap" : note.ItemValue == 1 ? "Gift" : note.ItemValue == 2 ? "Coin" : note.ItemValue == 3 ? "Heal" : "Note") + (note.Position == 1 ? " UP " : " DOWN ") + note.StartTime.ToString("0.0");
                note.Note.transform.localPosition = new Vector3(note.StartTime * NoteSpeed, note.Position == 1 ? 100f : -100f, 0f);
            }
            // Notes more than 0.3 s late leave the window that Touch accepts.
            if (RemainTime - note.StartTime > 0.3f && _isFever && note.Type == 1)
            {
                // フィーバー中の通常ノートは判定しない（ダンスと同じ）
                note.JudgeValue = 1;
                Destroy(note.Note);
            }
            else if (RemainTime - note.StartTime > 0.3f)
                judge(note, NDGame.NoteGageType.MISS);
        }

        FeverImage.fillAmount = FeverCount / FeverMaxCount;
        // The tutorial is excluded because it starts the fever itself; the string form lets
        // StopAllCoroutines stop it too.
        if (!Tutorial && !_isFever && FeverCount >= FeverMaxCount)
            StartCoroutine("feverStart");
    }

    /// <summary>
    /// 上(1)・下(2)のボタン
    /// </summary>
    public void Touch(int position)
    {
        if (RemainTime <= -1f)
            return;

        // During a fever only Type 2 notes match, and otherwise only Type 1. Find takes the first
        // match in list order.
        SongNote note = GameNotes.Find(n => n.JudgeValue == 0 && (n.Type == 2) == _isFever && Mathf.Abs(RemainTime - n.StartTime) < 0.3f);
        if (note == null)
            return;

        float diff = Mathf.Abs(RemainTime - note.StartTime);
        // A trap asks for the other side: 3 - Position turns 1 into 2 and 2 into 1.
        if (position != (note.ItemValue > 4 ? 3 - note.Position : note.Position))
            judge(note, NDGame.NoteGageType.MISS);
        else if (note.Type == 2 || diff < 0.1f)
            judge(note, NDGame.NoteGageType.PERFECT);
        else
            judge(note, diff < 0.2f ? NDGame.NoteGageType.GREAT : NDGame.NoteGageType.GOOD);
    }

    void judge(SongNote note, NDGame.NoteGageType type)
    {
        // Marking the note judged keeps both Update and Touch from picking it again.
        note.JudgeValue = 1;
        Destroy(note.Note);
        note.Note = null;
        Judge.text = type.ToString();
        // A fever note never changes combo, life or the gauge.
        if (note.Type == 2)
        {
            if (type == NDGame.NoteGageType.PERFECT)
            {
                // ダンスと同じくフィーバーのヒットも数える
                countScore(NDGame.NoteGageType.PERFECT, 1f);
                countScore(NDGame.NoteGageType.PERFECT, -1f);
                // A fever hit adds the plain PerfectScore without a combo multiplier.
                Score += PerfectScore;
            }
            return;
        }

        // Uses the combo before this hit, e.g. Combo 25 gives 1.15.
        float comboMul = Combo < 10 ? 1f : Combo < 20 ? 1.1f : Combo < 40 ? 1.15f : Combo < 60 ? 1.2f : 1.25f;
        countScore(type, comboMul);
        if (type == NDGame.NoteGageType.MISS)
        {
            Combo = 0;
            Life -= MistakeMissValue;
            return;
        }

        _source.PlayOneShot(NoteEffectSound);
        // GOOD breaks the combo just as MISS does.
        Combo = type == NDGame.NoteGageType.GOOD ? 0 : Combo + 1;
        // Example: PERFECT worth 100 at combo 12 adds 110.
        Score += (type == NDGame.NoteGageType.PERFECT ? PerfectScore : type == NDGame.NoteGageType.GREAT ? GreatScore : GoodScore) * comboMul;
        Life -= type == NDGame.NoteGageType.GREAT ? MistakeGreatValue : type == NDGame.NoteGageType.GOOD ? MistakeGoodValue : 0f;
        // The gauge doesn't grow during a fever and is capped at full.
        if (!_isFever)
            FeverCount = Mathf.Min(FeverCount + FeverAmount, FeverMaxCount);

        // Item effects apply only to hits that weren't misses, and traps add nothing beyond a
        // normal hit.
        if (note.ItemValue == 1)
        {
            countItem(SpecialNote.GIFT);
            Topbar.TakeItem("gift");
            _source.PlayOneShot(GetGiftEffectSound);
        }
        else if (note.ItemValue == 2)
        {
            countItem(SpecialNote.COIN);
            Topbar.TakeItem("coin");
            _source.PlayOneShot(GetCoinEffectSound);
        }
        else if (note.ItemValue == 3)
        {
            countItem(SpecialNote.HEAL);
            // Heals by judgement grade but never above LifeMax.
            Life = Mathf.Min(Life + (type == NDGame.NoteGageType.PERFECT ? PerfectHeal : type == NDGame.NoteGageType.GREAT ? GreatHeal : GoodHeal), LifeMax);
        }
    }

    IEnumerator gameEnd(bool isSuccess)
    {
        _source.Pause();
        // Stops Update, Touch and Pause from acting any further.
        RemainTime = -1f;
        _isFever = false;
        FeverImage.gameObject.SetActive(false);
        Judge.transform.parent.gameObject.SetActive(false);

        Viewing.gameObject.SetActive(true);
        Viewing.Ending(isSuccess, Topbar);

        JObject jobj = new JObject();
        jobj["clear"] = isSuccess;
        int itemCount = 0;
        // Counts default to 0 when no item of that kind was taken.
        jobj["item"] = (_itemCount.TryGetValue((int)SpecialNote.GIFT, out itemCount) ? itemCount : 0);
        jobj["coin"] = (_itemCount.TryGetValue((int)SpecialNote.COIN, out itemCount) ? itemCount : 0);
        jobj["continue"] = Continue;
        JObject scoreJObj = new JObject();
        foreach (KeyValuePair<string, JObject> tmp in _scoreCount)
            scoreJObj[tmp.Key] = tmp.Value;
        jobj["normal"] = scoreJObj;

        // Status 1 hands the server's result to the viewer; any other status returns straight to
        // the main scene.
        NDGameManager.Instance.EndMiniGame(jobj, (int status, JObject json) =>
        {
            if (status == 1)
                Viewing.Result = json["gameresult"].Value<JObject>();
            else
            {
                NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
                NDMainLoadingScene.LoadScene(true, Menu.Cameras);
            }
        });
        yield return new WaitForSeconds(2f);

        // Waits for the result before showing the dolls' faces.
        while (Viewing.Result == null)
            yield return null;

        User.Emotion(isSuccess ? "face_emotion_happy" : "face_emotion_sad");
        Friend.Emotion(isSuccess ? "face_emotion_smile" : "face_emotion_dizzy");

        // Leaves for the result scene only after Result has been set back to null.
        while (Viewing.Result != null)
            yield return null;

        NDApplication.Instance.WorldState = NDWorldManager.State.RESULT;
        NDMainLoadingScene.LoadScene(true, Menu.Cameras);
    }

    public void Pause()
    {
        // Pausing is ignored during the tutorial and before play starts.
        if (Tutorial || RemainTime <= -1f)
            return;

        Menu.Pause(_source, () =>
        {
            // Exiting from the menu also stops a running fever and ends the game as a failure.
            StopAllCoroutines();
            StartCoroutine(gameEnd(false));
        });
    }
}
