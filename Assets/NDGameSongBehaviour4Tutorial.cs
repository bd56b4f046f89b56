/*
 * Scripted tutorial that drives NDGameSongBehaviour through a fixed note chart. Start waits for
 * StartTutorial and configures the behaviour and audio. It then alternates between letting play
 * run for a timed stretch and showing a caption that waits for Touch. Update watches the fever
 * gauge and, when it fills, hands over to Start2, which runs the fever and the closing captions
 * and then calls TutorialEnd to undo the setup. The _continue flag is the only handshake between
 * taps and the coroutines, and each wait clears it so one tap advances one caption.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NDGameSongTutorial : MonoBehaviour
{
	public bool StartTutorial;
	public Camera DollCamera;
	public Camera UICamera;
	public NDGameSongBehaviour Behaviour;
	public TMPro.TextMeshProUGUI Descript;
	public Image RaycastTarget;

	private AudioSource _source;
	private bool _continue = false;
	private float _remainTime = -1f;
	/// <summary>
	/// Set once by Update; it ends the retry loop in Start and keeps Start2 from being started
	/// twice.
	/// </summary>
	private bool _startFever = false;

	IEnumerator Start()
	{
		while (!StartTutorial)
			yield return null;
		
		UICamera.clearFlags = CameraClearFlags.SolidColor;
		UICamera.backgroundColor = Color.black;
		DollCamera.enabled = false;

		_source = Behaviour.GetComponent<AudioSource>();
		_source.clip = Resources.Load<AudioClip>("NRDGameRes/NoteAndMp3/MP3/tutobit");
		_source.loop = true;

		Behaviour.GameNotes = loadGameNote();

		Behaviour.MistakeGoodValue = 0f;
		Behaviour.MistakeGreatValue = 0f;
		Behaviour.MistakeMissValue = 0f;
		Behaviour.FeverMaxCount = 10f;
		Behaviour.FeverAmount = 1f;
		Behaviour.FeverNoteCount = 20;
		Behaviour.FeverTime = 5f;
		Behaviour.GiftRate = 0f;
		Behaviour.CoinRate = 0f;
		Behaviour.HealRate = 0f;
		Behaviour.TrapRate = 0f;
		Behaviour.NoteSpeed = 600f;
		// The panel width covers the whole chart at the note speed: the last note at 26s plus a 3s
		// margin gives 29 × 600 = 17400, by 500 high.
		Behaviour.NotePanel.sizeDelta = new Vector2((Behaviour.GameNotes[Behaviour.GameNotes.Count - 1].StartTime + 3f) * 600f, 500f);
		Behaviour.FeverImage.gameObject.SetActive(true);
		Behaviour.Judge.transform.parent.gameObject.SetActive(true);

		_source.Play();

		Descript.text = "ノートがラインの上にあれば上を、\n下にあれば下をタップだ。";
		while (!_continue)
			yield return null;
		_continue = false;

		Behaviour.RemainTime = 0f;
		Descript.gameObject.SetActive(false);
		RaycastTarget.raycastTarget = false;

		// RemainTime was reset to 0 before this wait. After it, the current value is saved in
		// _remainTime and replaced by -1 while the caption is shown, then written back.
		yield return new WaitForSeconds(6f);
		_remainTime = Behaviour.RemainTime;
		Behaviour.RemainTime = -1f;

		Descript.gameObject.SetActive(true);
		RaycastTarget.raycastTarget = true;

		Descript.text = "障害物が出たら\n反対方向をタップして避けてね。";
		while (!_continue)
			yield return null;
		_continue = false;

		Behaviour.RemainTime = _remainTime;

		Descript.gameObject.SetActive(false);
		RaycastTarget.raycastTarget = false;

		yield return new WaitForSeconds(5f);
		_remainTime = Behaviour.RemainTime;
		Behaviour.RemainTime = -1f;

		Descript.gameObject.SetActive(true);
		RaycastTarget.raycastTarget = true;

		Descript.text = "間違ったらHPが減るぞ〜";
		while (!_continue)
			yield return null;
		_continue = false;

		Descript.text = "判定には\n\nPERFECT\nGREAT\nGOOD\nMISS\n\nの4種類がある。";
		while (!_continue)
			yield return null;
		_continue = false;

		Descript.text = "GREAT以上の判定じゃないと\nコンボを繋げられないから\n注意するんだ！";
		while (!_continue)
			yield return null;
		_continue = false;

		Behaviour.FeverAmount = 5f;
		// Each pass clears JudgeValue on notes 6–9 (the four at 13–16s) and lets play resume for 6
		// seconds. If Update starts the fever during that wait, the continue skips the retry
		// caption and the loop condition then exits.
		while (Behaviour.FeverCount < Behaviour.FeverMaxCount && !_startFever)
		{
			for (int i = 6; i < 10; i++)
				Behaviour.GameNotes[i].JudgeValue = 0;

			Behaviour.RemainTime = 6f;

			Descript.gameObject.SetActive(false);
			RaycastTarget.raycastTarget = false;

			Behaviour.RemainTime = _remainTime;

			yield return new WaitForSeconds(6f);
			if (_startFever)
				continue;

			Behaviour.RemainTime = -1f;

			Descript.gameObject.SetActive(true);
			RaycastTarget.raycastTarget = true;

			Descript.text = "違う！そうじゃない！\n気を引き締めてもう一度だ！";
			while (!_continue)
				yield return null;
			_continue = false;
		}

		yield break;
	}

	IEnumerator Start2(float remainTime)
	{
		Descript.gameObject.SetActive(true);
		RaycastTarget.raycastTarget = true;

		Descript.text = "ゲージが満タンになると\nフィーバータイムが始まるぞ!";
		while (!_continue)
			yield return null;
		_continue = false;

		Descript.text = "ノートが出る方向に合わせ\nタップを維持するんだ！\n全部スコア獲得に繋がるから\n頑張ってタップしたまえ！";
		while(!_continue)
			yield return null;
		_continue = false;

		Descript.gameObject.SetActive(false);
		RaycastTarget.raycastTarget = false;

		Behaviour.RemainTime = remainTime;
		// feverStart is started by name on Behaviour, so a coroutine with exactly that name must
		// exist there; this coroutine then waits until FeverCount falls to zero.
		Behaviour.StartCoroutine("feverStart");
		while (Behaviour.FeverCount > 0f)
			yield return null;

		// Saves the RemainTime reached after the fever and holds -1 through the next three
		// captions; the saved value is restored together with the FeverAmount reset below.
		remainTime = Behaviour.RemainTime;
		Behaviour.RemainTime = -1f;

		Descript.gameObject.SetActive(true);
		RaycastTarget.raycastTarget = true;

		Descript.text = "よくやった。次は特殊ノートに\nついて説明してやる。";
		while (!_continue)
			yield return null;
		_continue = false;

		Descript.text = "特殊ノートには、プレイに役立つ\n様々な特殊機能があるぞ。";
		while (!_continue)
			yield return null;
		_continue = false;

		Descript.text = "ギフトとコイン、そして回復の\n3種類のノートがあるんだ。";
		while (!_continue)
			yield return null;
		_continue = false;

		Behaviour.FeverAmount = 1f;
		Behaviour.RemainTime = remainTime;

		Descript.gameObject.SetActive(false);
		RaycastTarget.raycastTarget = false;

		yield return new WaitForSeconds(8f);

		Behaviour.RemainTime = -1f;

		Descript.gameObject.SetActive(true);
		RaycastTarget.raycastTarget = true;

		Descript.text = "それじゃ、最初から\nおさらいの練習をしてみようか？";
		while (!_continue)
			yield return null;
		_continue = false;

		TutorialEnd();
		yield break;
	}

	void TutorialEnd()
	{
		// Reverses the setup in Start: the fever image and judge parent are hidden, the looping
		// clip is removed, the clear flags go back to Depth and DollCamera is re-enabled.
		// Deactivating this object also stops its running coroutines.
		Behaviour.FeverImage.gameObject.SetActive(false);
		Behaviour.Judge.transform.parent.gameObject.SetActive(false);
		_source.clip = null;
		_source.loop = false;
		UICamera.clearFlags = CameraClearFlags.Depth;
		Behaviour.Tutorial = false;
		DollCamera.enabled = true;
		gameObject.SetActive(false);
	}

	public void Touch()
	{
		// Sets the flag that every caption wait polls; it stays true until the waiting coroutine
		// consumes it.
		_continue = true;
	}

	void Update()
	{
		// Checked every frame. Once FeverCount reaches FeverMaxCount (10 here), the current
		// RemainTime is passed to Start2 and RemainTime is set to -1.
		if (Behaviour.FeverCount >= Behaviour.FeverMaxCount && !_startFever)
		{
			_startFever = true;
			StartCoroutine(Start2(Behaviour.RemainTime));
			Behaviour.RemainTime = -1f;
		}
	}

	List<NDGameSongBehaviour.SongNote> loadGameNote()
	{
		// Hand-built chart of 16 notes, all Type 1, at positions 1 and 2. It holds four plain
		// notes at 2–5s, two with ItemValue 5 and 6 at 8 and 9.5s, four plain ones at 13–16s
		// (indices 6–9, reused by the retry loop) and six at 21–26s with ItemValue 1, 1, 2, 2, 3,
		// 3. The list must stay in StartTime order, because Start sizes the panel from its last
		// entry.
		var notes = new List<NDGameSongBehaviour.SongNote>();

		var _note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.StartTime = 2f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 3f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.StartTime = 4f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 5f;
		notes.Add(_note);

		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.ItemValue = 5;
		_note.StartTime = 8f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.ItemValue = 6;
		_note.StartTime = 9.5f;
		notes.Add(_note);

		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.StartTime = 13f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 14f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.StartTime = 15f;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 16f;
		notes.Add(_note);

		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 21f;
		_note.ItemValue = 1;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 22f;
		_note.ItemValue = 1;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.StartTime = 23f;
		_note.ItemValue = 2;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 1;
		_note.StartTime = 24f;
		_note.ItemValue = 2;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 25f;
		_note.ItemValue = 3;
		notes.Add(_note);
		_note = new NDGameSongBehaviour.SongNote();
		_note.Type = 1;
		_note.Position = 2;
		_note.StartTime = 26f;
		_note.ItemValue = 3;
		notes.Add(_note);

		return notes;
	}
}
