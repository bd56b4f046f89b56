using System;
using Newtonsoft.Json.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the two-second opening card and the end-of-game result screens. The result screen fills in
/// only after another object assigns Result.
/// </summary>
public class NDGameViewing : MonoBehaviour {
	public GameObject OpeningView;
	public GameObject EndingSuccessView;
	public GameObject EndingFailView;

	public Sprite[] GradeSprites;

	public AudioClip ScoreSound;

	[Header("Opening")] public TextMeshProUGUI SongName_Opening;

	public TextMeshProUGUI AlbumName_Opening;
	public dSprite AlbumImage_Opening;
	public TextMeshProUGUI BestFans_Opening;

	public Transform Difficulty_Opening;

	[Header("Success")] public TextMeshProUGUI PerfectCount;

	public TextMeshProUGUI GreatCount;
	public TextMeshProUGUI GoodCount;
	public TextMeshProUGUI MissCount;
	public TextMeshProUGUI BonusCount;
	public Image GradeImage;
	public TextMeshProUGUI NewFans;
	public TextMeshProUGUI BestFans;
	public Image NewRecords;

	public TextMeshProUGUI SongName;
	public TextMeshProUGUI AlbumName;
	public dSprite AlbumImage;

	public RectTransform ResultPanel;

	public Transform Difficulty;

	[Header("Fail")] public TextMeshProUGUI NewFans_Fail;

	public TextMeshProUGUI BestFans_Fail;

	public TextMeshProUGUI SongName_Fail;
	public TextMeshProUGUI AlbumName_Fail;
	public dSprite AlbumImage_Fail;
	public RectTransform ResultPanel_Fail;
	public GameObject Gradation_Fail;
	public Transform Difficulty_Fail;

	public JObject Result;

	/// <summary>
	/// _skipTime of -1 means no phase is being timed. Update advances it only while it is above -1.
	/// </summary>
	AudioSource _source;
	float _skipTime;

	// Use this for initialization
	void Start() {
		_source = GetComponent<AudioSource>();
		_skipTime = -1f;
		OpeningView.SetActive(false);
		EndingSuccessView.SetActive(false);
		EndingFailView.SetActive(false);
	}

	void OnDestroy() {
		OpeningView = null;
		EndingSuccessView = null;
		EndingFailView = null;
		for (int i = 0; i < GradeSprites.Length; i++) {
			GradeSprites[i] = null;
		}

		SongName_Opening = null;
		AlbumName_Opening = null;
		AlbumImage_Opening = null;
		BestFans_Opening = null;

		PerfectCount = null;
		GreatCount = null;
		GoodCount = null;
		MissCount = null;
		BonusCount = null;
		GradeImage = null;
		NewFans = null;
		BestFans = null;
		NewRecords = null;
		SongName = null;
		AlbumName = null;
		AlbumImage = null;
		ResultPanel = null;
		NewFans_Fail = null;
		BestFans_Fail = null;
		SongName_Fail = null;
		AlbumName_Fail = null;
		AlbumImage_Fail = null;
		ResultPanel_Fail = null;
		Result = null;
		_source = null;
	}

	public void Opening() {
		// Played before anything else, so the sound starts with the card.
		_source.PlayOneShot(NDGameBehaviour.Instance.IntroEffectSound);
		// Moving this object to the last sibling index draws it above its siblings.
		transform.SetSiblingIndex(transform.parent.childCount - 1);
		OpeningView.SetActive(true);
		EndingSuccessView.SetActive(false);
		EndingFailView.SetActive(false);
		SongName_Opening.text = NDGameManager.Instance.SelectSong.Name;
		AlbumName_Opening.text = NDGameManager.Instance.SelectAlbum.Name;
		if (NDGameManager.Instance.GameType == NDGame.Type.PROMOTION) {
			BestFans_Opening.text = dUtils.getComma((ulong) NDGameManager.Instance.GameMiniSong.BestFan);
		} else if (NDGameManager.Instance.GameType == NDGame.Type.TRAINING) {
			BestFans_Opening.text = dUtils.getComma((ulong) NDGameManager.Instance.GameMiniDance.BestFan);
		}

		AlbumImage_Opening.LoadNetImage(dHttpPost.ASSET_CDN + NDGameManager.Instance.SelectAlbum.CoverNet);
		int diff = NDGameManager.Instance.SelectSong.Difficulty;
		// The first Difficulty children stay on, one per level. For example, Difficulty 3 shows
		// children 0 to 2.
		for (int i = 0; i < Difficulty_Opening.childCount; i++) {
			Difficulty_Opening.GetChild(i).gameObject.SetActive(i < diff);
		}

		// AddTo(this) disposes the timer if this object is destroyed within the two seconds.
		Observable.Timer(TimeSpan.FromSeconds(2d)).Subscribe(x => { OpeningView.SetActive(false); }).AddTo(this);
	}

	public void Ending(bool isSucc, NDGameTopbar topBar) {
		// Cleared first so setResult waits for a result given after this call, not one left from
		// an earlier game.
		Result = null;
		transform.SetSiblingIndex(transform.parent.childCount - 1);
		OpeningView.SetActive(false);
		bool isSuccess = isSucc;
		EndingSuccessView.SetActive(isSuccess);
		EndingFailView.SetActive(!isSuccess);
		if (isSuccess) {
			_source.PlayOneShot(NDGameBehaviour.Instance.SuccessEffectSound);
			EndingSuccessView.GetComponent<Animator>().SetTrigger("Success");
		}
		else {
			_source.PlayOneShot(NDGameBehaviour.Instance.FailEffectSound);
			EndingFailView.GetComponent<Animator>().SetTrigger("Fail");
		}

		StartCoroutine(setResult(isSucc, topBar));
	}

	System.Collections.IEnumerator setResult(bool isSuccess, NDGameTopbar topBar) {
		//애니메이션 다 재생 될때 까지 대기.
		Animator anim = isSuccess ? EndingSuccessView.GetComponent<Animator>() : EndingFailView.GetComponent<Animator>();
		// After two seconds the animator is frozen (speed 0) until Result arrives, then it
		// resumes.
		yield return new WaitForSeconds(2f);
		anim.speed = 0f;

		//API 결과값 받기
		while (Result == null)
			yield return null;

		//애니메이션 재생
		anim.speed = 1f;

		topBar.gameObject.SetActive(false);

		if (isSuccess) {
			// Child 0 is skipped, so child[0], child[1] and child[2] are panel children 1, 2 and
			// 3. The panel needs at least four children.
			var child = new System.Collections.Generic.List<Transform>(); //하위 컴포넌트 얻어오기
			for (int i = 0; i < ResultPanel.childCount; i++) {
				if (i != 0) {
					child.Add(ResultPanel.GetChild(i));
					ResultPanel.GetChild(i).gameObject.SetActive(false);
				}
			}

			SongName.text = NDGameManager.Instance.SelectSong.Name;
			AlbumName.text = NDGameManager.Instance.SelectAlbum.Name;
			AlbumImage.LoadNetImage(dHttpPost.ASSET_CDN + NDGameManager.Instance.SelectAlbum.CoverNet);
			int diff = NDGameManager.Instance.SelectSong.Difficulty;
			for (int i = 0; i < Difficulty.childCount; i++) {
				Difficulty.GetChild(i).gameObject.SetActive(i < diff);
			}

			// "S", "A", "B" and "C" map to sprites 0 to 3. Any other grade uses sprite 4, so
			// GradeSprites needs five entries.
			string grade = Result["grade"].Value<string>();
			if (grade == "S") {
				GradeImage.sprite = GradeSprites[0];
			}
			else if (grade == "A") {
				GradeImage.sprite = GradeSprites[1];
			}
			else if (grade == "B") {
				GradeImage.sprite = GradeSprites[2];
			}
			else if (grade == "C") {
				GradeImage.sprite = GradeSprites[3];
			}
			else {
				GradeImage.sprite = GradeSprites[4];
			}

			//Grade 표출 전 딜레이
			_skipTime = 0f;
			while (_skipTime < 1.5f)
				yield return null;

			_skipTime = -1f;
			yield return new WaitForSeconds(.5f);
			child[0].gameObject.SetActive(true);

			int newfans = Result["earningFan"].Value<int>();
			int bestfans = Result["bestFan"].Value<int>();

			_skipTime = 0f;
			BestFans.text = dUtils.getComma((ulong) bestfans);
			// The new-record badge shows only when fans earned are above the stored best.
			bool isHigh = bestfans < newfans;
			NewRecords.gameObject.SetActive(isHigh);
			if (isHigh) {
				NewRecords.GetComponent<Animator>().enabled = true;
			}

			float total = 0f;
			int step = 0;
			while (_skipTime < 1.5f) {
				// Adds 1/90 of the value per frame. For example, 900 fans adds 10 each frame,
				// reaching 900 after 90 frames, which is 1.5 s at 60 fps. The loop stops on time,
				// not on the count.
				total += newfans / 90f;
				NewFans.text = dUtils.getComma((ulong) total);
				// The tick sound plays on frames 0, 3, 6 and so on, not every frame.
				if (step++ % 3 == 0) {
					_source.PlayOneShot(ScoreSound);
				}

				yield return null;
			}

			// Writing the exact value replaces whatever the frame-based count reached.
			NewFans.text = dUtils.getComma((ulong) newfans);

			_skipTime = -1f;
			yield return new WaitForSeconds(.5f);
			child[1].gameObject.SetActive(true);

			int perfect = Result["noteCnt"]["PERFECT"].Value<int>();
			int great = Result["noteCnt"]["GREAT"].Value<int>();
			int good = Result["noteCnt"]["GOOD"].Value<int>();
			int miss = Result["noteCnt"]["MISS"].Value<int>();

			_skipTime = 0f;

			float cntPer = 0f;
			float cntGre = 0f;
			float cntGoo = 0f;
			float cntMis = 0f;
			step = 0;
			while (_skipTime < 1.5f) {
				cntPer += perfect / 90f;
				cntGre += great / 90f;
				cntGoo += good / 90f;
				cntMis += miss / 90f;
				PerfectCount.text = dUtils.getComma((ulong) cntPer);
				GreatCount.text = dUtils.getComma((ulong) cntGre);
				GoodCount.text = dUtils.getComma((ulong) cntGoo);
				MissCount.text = dUtils.getComma((ulong) cntMis);
				if (step++ % 3 == 0) {
					_source.PlayOneShot(ScoreSound);
				}

				yield return null;
			}

			PerfectCount.text = dUtils.getComma((ulong) perfect);
			GreatCount.text = dUtils.getComma((ulong) great);
			GoodCount.text = dUtils.getComma((ulong) good);
			MissCount.text = dUtils.getComma((ulong) miss);

			_skipTime = -1f;
			yield return new WaitForSeconds(.5f);
			child[2].gameObject.SetActive(true);

			int fanscore = Result["fanScore"].Value<int>();

			_skipTime = 0f;
			total = 0f;
			step = 0;
			while (_skipTime < 1.5f) {
				total += fanscore / 90f;
				BonusCount.text = dUtils.getComma((ulong) total);
				if (step++ % 3 == 0) {
					_source.PlayOneShot(ScoreSound);
				}

				yield return null;
			}

			BonusCount.text = dUtils.getComma((ulong) fanscore);

			_skipTime = -1f;
			yield return new WaitForSeconds(.5f);
		}
		else {
			Gradation_Fail.SetActive(true);
			var child = new System.Collections.Generic.List<Transform>(); //하위 컴포넌트 얻어오기
			for (int i = 0; i < ResultPanel_Fail.childCount; i++) {
				if (i != 0) {
					child.Add(ResultPanel_Fail.GetChild(i));
					ResultPanel_Fail.GetChild(i).gameObject.SetActive(false);
				}
			}

			SongName_Fail.text = NDGameManager.Instance.SelectSong.Name;
			AlbumName_Fail.text = NDGameManager.Instance.SelectAlbum.Name;
			AlbumImage_Fail.LoadNetImage(dHttpPost.ASSET_CDN + NDGameManager.Instance.SelectAlbum.CoverNet);
			int diff = NDGameManager.Instance.SelectSong.Difficulty;
			for (int i = 0; i < Difficulty_Fail.childCount; i++) {
				Difficulty_Fail.GetChild(i).gameObject.SetActive(i < diff);
			}

			_skipTime = 0f;
			while (_skipTime < 1.5f)
				yield return null;

			_skipTime = -1f;
			yield return new WaitForSeconds(.5f);
			child[0].gameObject.SetActive(true);

			int newfans = Result["earningFan"].Value<int>();
			int bestfans = Result["bestFan"].Value<int>();
			BestFans_Fail.text = dUtils.getComma((ulong) bestfans);
			_skipTime = 0f;

			float total = 0f;
			int step = 0;
			while (_skipTime < 1.5f) {
				total += newfans / 90f;
				NewFans_Fail.text = dUtils.getComma((ulong) total);
				if (step++ % 3 == 0) {
					_source.PlayOneShot(ScoreSound);
				}

				yield return null;
			}

			NewFans_Fail.text = dUtils.getComma((ulong) Result["earningFan"].Value<int>());

			_skipTime = -1f;
			yield return new WaitForSeconds(.5f);
		}

		// _skipTime is -1 here, so Update no longer advances it. Only Skip() ends this wait and
		// clears Result.
		while (_skipTime < 10f)
		{
			yield return null;
		}

		Result = null;
	}

	/// <summary>
	/// Setting 10 ends both the 1.5-second phase waits and the final wait.
	/// </summary>
	public void Skip() {
		_skipTime = 10f;
	}

	/// <summary>
	/// Phases are timed with scaled deltaTime, so timeScale changes their length.
	/// </summary>
	void Update() {
		if (_skipTime > -1f) {
            _skipTime += Time.deltaTime;
        }
	}
}
