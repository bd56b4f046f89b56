/*
 * Drives a loading screen that resets the rhythm-game managers, loads the chosen song's audio,
 * note chart and cover image (or the tutorial chart), turns every note group into a game object,
 * and then switches to the game scene. Start is a coroutine that runs these steps in order,
 * waiting on the asset loads through RetainCount, which notifyRefresh decrements as each load
 * reports back. Event notes (gift, coin, heal) are picked per group while the objects are built,
 * using counters kept in fields. The shared percentage field is written by Start and drawn by
 * FixedUpdate as text and a bar width.
 */
using dEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using System.Runtime;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NDRGameLoadingScript : dComponent
{
    [Header("Tutorial Game Data")]
    public TextAsset tutorialData;

    [Header("Normal Game Data")]
    public TextAsset noteData;

    public TextMeshProUGUI	PercentText;
    public RectTransform	ProgressBar;
    public RawImage			blurUIBg;
    /// <summary>
    /// Static, so it outlives this component: ResetAllData picks the background tint from whether
    /// it is set, and OnDestroy releases the texture and clears the reference.
    /// </summary>
    public static RenderTexture BluredScreenTexture = null;

    public Sprite[] imgGuide;
    public Image imgGuideImage;
		
	public dSprite dSpriteCoverImage;
	
    /// <summary>
    /// Load progress from 0 to 1: the first 0.1 covers unloading unused assets, and the remaining
    /// 0.9 is split evenly across the note groups.
    /// </summary>
    private float 			percentage;
    private bool flag;
    private bool _mp3load;
    /// <summary>
    /// Set only when notifyRefresh receives the matching asset, or by the failure dialog's
    /// callback; Start treats either one still false as a network failure.
    /// </summary>
    private bool _noteLoad;
    private bool _coverLoad;

    int 	CUR_GEN_EVENT_NOTE_GIFT = 0;		//	현재 기프트 갯수
    int 	PROB_EVENT_NOTE_GIFT = 0;			//	기프트 발생확률 1 ~ 10000
    int 	MAX_EVENT_NOTE_GIFT;				//	최대 기프트 갯수
    int 	CUR_GEN_EVENT_NOTE_COIN = 0;		//	현재 코인 갯수
    int 	PROB_EVENT_NOTE_COIN = 0;			//	코인 발생확률 1 ~ 10000
    int 	MAX_EVENT_NOTE_COIN;				//	최대 코인 갯수
    int 	CUR_GEN_EVENT_NOTE_HEAL = 0;		//	현재 치유 갯수
    int 	PROB_EVENT_NOTE_HEAL = 0;			//	치유 발생확률 1 ~ 10000
    int 	MAX_EVENT_NOTE_HEAL;				//	최대 치유 갯수

    Vector4 whiteColor = Vector4.one;
    Vector4 blackColor = new Vector4(0, 0, 0, 1);

    Vector3 scale = Vector3.one;

    /// <summary>
    /// Every manager is released before any is re-initialised, and the tutorial flag is set before
    /// the server data is applied.
    /// </summary>
    void ResetAllData(){
        NDRGameDataManager.Instance.Release ();
        NDRGameObjectManager.Instance.Release ();
        NDRPreLoadNoteManager.Instance.Release ();
        NDRJudgeDataCheckManager.Instance.Release ();

        NDRGameDataManager.Instance.R_GAME_DATA.init ();
        NDRGameDataManager.Instance.R_SOUND_DATA.init ();
        NDRJudgeDataCheckManager.Instance.Init ();

        // With a selected song, the song's own tutorial flag is used; otherwise the flag falls
        // back to the tutorial manager's finished state.
        NDGameMusic gameMusic = NDGameManager.Instance.GameMusic;
        if(gameMusic != null)
            NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR = gameMusic.IsTutorial;
        else
            NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR = NDRGameTutorialManager.Instance.IS_TUTO_DONE;
        
        NDRJudgeDataCheckManager.Instance.setSeverData ();
        NDRGameSkillDataManager.Instance.setSeverData ();

        MSJudgeManager.Instance.init ();

		// A RawImage with no texture draws a plain fill in its color, so black gives a dark
		// background, while white shows the blurred capture without tinting it.
		if(BluredScreenTexture == null)
		{
			blurUIBg.color = blackColor;
	        blurUIBg.texture = BluredScreenTexture;
		}
		else 
		{
			blurUIBg.color = whiteColor;
	        blurUIBg.texture = BluredScreenTexture;
		}
    }

    public void changeGuideImage(){
        if (flag == false) {
            flag = true;
            // Random.Range with integers excludes the upper bound, so the index is 0 to 7 and
            // imgGuide must hold at least 8 sprites.
            int temp = UnityEngine.Random.Range (0, 8);
            imgGuideImage.sprite = imgGuide [temp];
        } else {
            flag = false;
            int temp = UnityEngine.Random.Range (0, 8);
            imgGuideImage.sprite = imgGuide [temp];
        }
    }

    /// <summary>
    /// Callback from LoadAsync: it identifies which asset finished by reference and stores that
    /// asset's bundle where the game reads it.
    /// </summary>
    protected override void notifyRefresh(System.Object source) {
        if(source == NDGameManager.Instance.SelectSong.Mp3Asset) {
            NDRGameDataManager.Instance.R_SOUND_DATA.SELECT_SONG_CLIP[0] =
                NDGameManager.Instance.SelectSong.Mp3Asset.Bundle;
            _mp3load = true;
        } 
        else if(source == NDGameManager.Instance.SelectSong.NoteAsset) {
            noteData = null;
            noteData = NDGameManager.Instance.SelectSong.NoteAsset.Bundle;
            _noteLoad = true;
        }
        // Decremented on every notification, so each wait loop in Start ends once the single load
        // it started has reported back.
        RetainCount--;
    }
	/// <summary>
	/// Cover-image callback: it marks the cover as done before checking for an image, so Start
	/// stops waiting even when no sprite is available.
	/// </summary>
	private void ImageLoadEnded()
    {
		_coverLoad = true;
        if (dSpriteCoverImage != null && dSpriteCoverImage._image != null)
        {
            NDRPreLoadGameObjectManager.Instance.albumCoverSprite = dSpriteCoverImage._image.sprite;            
        }
    }
    

    /// <summary>
    /// Steps run strictly in order: audio, then chart, then cover, each waiting for the one before
    /// it, so that noteData is set before LoadNote reads it.
    /// </summary>
    IEnumerator Start() {

        changeGuideImage ();
        ResetAllData ();

        // Unload progress is scaled to the first tenth of the bar.
        AsyncOperation unload = Resources.UnloadUnusedAssets ();
        while (!unload.isDone) {
			percentage = 0.1f * unload.progress;
			yield return new WaitForEndOfFrame();
        }

		// IS_TUTO_CLEAR was just set by ResetAllData; when it is false, the bundled tutorialData
		// is used and no downloads happen.
		bool isTutorial = !NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR;
        if(!isTutorial) {
            NDGameManager gameManager = NDGameManager.Instance;
            
            if(gameManager.SelectSong != null) {

                if(gameManager.SelectSong.Mp3Asset != null) {
                    gameManager.SelectSong.Mp3Asset.LoadAsync(this);
                    RetainCount++;
                }

                // Spins one frame at a time until notifyRefresh brings RetainCount back to 0.
                while(RetainCount > 0)
                    yield return null;

                if(gameManager.SelectSong.NoteAsset != null) {
                    gameManager.SelectSong.NoteAsset.LoadAsync(this);
                    RetainCount++;
                }

                while(RetainCount > 0)
                    yield return null;


				// The cover URL is the CDN base joined with the album's CoverNet path, and the
				// image is requested at 128 by 128.
				dSpriteCoverImage.LoadNetImage(dHttpPost.ASSET_CDN + gameManager.SelectAlbum.CoverNet, new Vector2(128, 128), ImageLoadEnded);
				while (_coverLoad == false)
					yield return null;

                //네트워크 통신에러가 발생했으므로 메인 Scene으로 이동
                if (_mp3load == false || _noteLoad == false)
                {
                    connectionFailDialog();

                    // Only the dialog's close callback sets both flags, so this loop holds the
                    // loading screen until the player dismisses the dialog.
                    while (_mp3load == false || _noteLoad == false)
                    {
                        yield return null;
                    }
                   
                   
                    NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
			        Dictionary<Transform, Stack<Transform>> stackofview = dView.ViewStack;
			        stackofview.Clear();
                    // The view stack is cleared first, then the scene is loaded additively, and
                    // the scene named NDMainScene is made active once loading is done.
                    AsyncOperation _async = dSceneManager.LoadSceneAsync(0, LoadSceneMode.Additive);		        
                    while (!_async.isDone)
                        yield return null;
		            Scene main = SceneManager.GetSceneByName("NDMainScene");
		            SceneManager.SetActiveScene(main);
                    yield break;
                }
            }

            LoadNote (noteData, false);
        }
        else {
            LoadNote (tutorialData, true);
        }

		// Fixes progress at 0.1 after the chart is parsed, in case the unload loop stopped below
		// that.
		percentage = 0.1f;
		yield return new WaitForEndOfFrame();

        List<List<MSNote>> _note = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;
        // Notes are built only when the list already exists; it is replaced by a new, empty list
        // before the objects are added.
        if (NDRPreLoadNoteManager.Instance._NOTE_OBJ != null) {
            NDRPreLoadNoteManager.Instance._NOTE_OBJ.Clear ();
            NDRPreLoadNoteManager.Instance._NOTE_OBJ = null;
            NDRPreLoadNoteManager.Instance._NOTE_OBJ = new List<GameObject> ();

            for (int i = 0; i < _note.Count; i++) {
                if (i < 0)
                    continue;

                GameObject obj;
                bool pIsEventNote = false;
                List<MSNote> childNotes = _note [i];

                // After the tutorial, only groups whose first note has Type 1 can become random
                // event notes; in the tutorial, the choice depends on position alone.
                if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR) {
                    if(childNotes[0].Type == 1) {
                        pIsEventNote = isEventNote (_note, childNotes);
                    }
                }
                else {
                    // Tutorial placement: with 10 groups, indexes 8 and 9 become gift notes and
                    // indexes 6 and 7 become coin notes.
                    if (_note.Count - 3 < i && i <= _note.Count - 1) {
                        pIsEventNote = setGiftEventNote (_note, childNotes);
                    }

                    else if (_note.Count - 5 < i && i <= _note.Count) {
                        pIsEventNote = setCoinEventNote (_note, childNotes);
                    }
                }

                obj = MSGameNoteComponent.Create (childNotes, i, pIsEventNote);
                // Type 1 groups are named by their start time, and other groups by the span from
                // the first note's start to the last note's end, which makes them easy to find in
                // the hierarchy.
                if (childNotes [0].Type == 1)
                    obj.name = "[" + i + "] " + childNotes [0].StartTime;
                else
                    obj.name = "[" + i + "] " + childNotes [0].StartTime + " ~ " + childNotes [childNotes.Count - 1].EndTime;
                obj.SetActive (true);

                NDRPreLoadNoteManager.Instance._NOTE_OBJ.Add (obj);

                // Each group adds an equal share of the 0.9, and the loop yields once per group,
                // so the bar moves while objects are created.
                percentage += (0.9f / _note.Count);				
		        yield return new WaitForEndOfFrame();
            }
        }

        playGame();
    }

    /// <summary>
    /// Logs which input was missing, the chart or the loader singleton, instead of throwing an
    /// error.
    /// </summary>
    private void LoadNote(TextAsset noteAsset, bool isTutorial) {
        if (NDRGameDataManager.Instance.MS_NOTE_LOAD != null) {
            if (noteAsset != null) {
                NDRGameDataManager.Instance.MS_NOTE_LOAD.LoadNote (noteAsset);
            } else {
                if (isTutorial)
                    dLog.Debug ("Tutorial Note NULL");
                else
                    dLog.Debug ("Note NULL");
            }
        } else {
            dLog.Debug ("Note Load Singleton NULL");
        }
    }

    /// <summary>
    /// Makes at most one event type per call, trying gift, then coin, then heal, and raises that
    /// type's running count so no type goes above its maximum.
    /// </summary>
    public bool isEventNote(List<List<MSNote>> _note, List<MSNote> _childNotes) {
        float GIFT_NOTE_PROB_TMP;
        float COIN_NOTE_PROB_TMP;
        float HEAL_NOTE_PROB_TMP;

        NDGameMusic gameMusic = NDGameManager.Instance.GameMusic;
        if(gameMusic != null) {
            NDRJudgeDataCheckManager.Instance.GIFT_NOTE_PROB = gameMusic.DropRate["item"];
            NDRJudgeDataCheckManager.Instance.HEAL_NOTE_PROB = gameMusic.DropRate["recovery"];
            NDRJudgeDataCheckManager.Instance.COIN_NOTE_PROB = gameMusic.DropRate["coin"];

            // DropRate values are scaled by 100 onto a 1 to 10000 scale: a rate of 5 becomes 500,
            // a 5% chance.
            GIFT_NOTE_PROB_TMP = NDRJudgeDataCheckManager.Instance.GIFT_NOTE_PROB * 100.0f;
            COIN_NOTE_PROB_TMP = NDRJudgeDataCheckManager.Instance.COIN_NOTE_PROB * 100.0f;
            HEAL_NOTE_PROB_TMP = NDRJudgeDataCheckManager.Instance.HEAL_NOTE_PROB * 100.0f;
            
            if(_note != null) {
                // The cap is a share of the groups, rounded down: 200 groups at 500 give floor(200
                // × 0.05) = 10 gift notes at most.
                MAX_EVENT_NOTE_GIFT = Mathf.FloorToInt (_note.Count * (GIFT_NOTE_PROB_TMP * 0.0001f));
                MAX_EVENT_NOTE_COIN = Mathf.FloorToInt (_note.Count * (COIN_NOTE_PROB_TMP * 0.0001f));
                MAX_EVENT_NOTE_HEAL = Mathf.FloorToInt (_note.Count * (HEAL_NOTE_PROB_TMP * 0.0001f));
            }
        }
        else {
            // Without a selected song, fixed rates of 1%, 2% and 3% are used for gift, coin and
            // heal.
            GIFT_NOTE_PROB_TMP = 100.0f;
            COIN_NOTE_PROB_TMP = 200.0f;
            HEAL_NOTE_PROB_TMP = 300.0f;

            MAX_EVENT_NOTE_GIFT = Mathf.FloorToInt (_note.Count * (GIFT_NOTE_PROB_TMP * 0.0001f));
            MAX_EVENT_NOTE_COIN = Mathf.FloorToInt (_note.Count * (COIN_NOTE_PROB_TMP * 0.0001f));
            MAX_EVENT_NOTE_HEAL = Mathf.FloorToInt (_note.Count * (HEAL_NOTE_PROB_TMP * 0.0001f));
        }

        int GIFT_NOTE_PROB_NUM = Mathf.FloorToInt (GIFT_NOTE_PROB_TMP);
        PROB_EVENT_NOTE_GIFT = GIFT_NOTE_PROB_NUM;
        int InverseProbGift = 10000 - PROB_EVENT_NOTE_GIFT;
        // Draws an integer from 1 to 9999; with a rate of 500, the inverse is 9500, so only draws
        // from 9501 to 9999 succeed.
        int Rand_num = UnityEngine.Random.Range (1, 10000);

        int COIN_NOTE_PROB_NUM = Mathf.FloorToInt (COIN_NOTE_PROB_TMP);
        PROB_EVENT_NOTE_COIN = COIN_NOTE_PROB_NUM;
        int InverseProbCoin = 10000 - PROB_EVENT_NOTE_COIN;
        int Rand_num2 = UnityEngine.Random.Range (1, 10000);

        int HEAL_NOTE_PROB_NUM = Mathf.FloorToInt (HEAL_NOTE_PROB_TMP);
        PROB_EVENT_NOTE_HEAL = HEAL_NOTE_PROB_NUM;
        int InverseProbHeal = 10000 - PROB_EVENT_NOTE_HEAL;
        int Rand_num3 = UnityEngine.Random.Range (1, 10000);

        // Coin is tried only when gift was not chosen, and heal only when neither was, so a gift
        // success uses up the call even if the other draws also passed.
        if(CUR_GEN_EVENT_NOTE_GIFT < MAX_EVENT_NOTE_GIFT && InverseProbGift < Rand_num) {
            CUR_GEN_EVENT_NOTE_GIFT++;
            _childNotes [0].NOTE_EVENT_TYPE = MSNote.NoteEventType.GIFT;
            return true;
        }

        else if(CUR_GEN_EVENT_NOTE_COIN < MAX_EVENT_NOTE_COIN && InverseProbCoin < Rand_num2) {
            CUR_GEN_EVENT_NOTE_COIN++;
            _childNotes [0].NOTE_EVENT_TYPE = MSNote.NoteEventType.COIN;
            return true;
        }

        else if(CUR_GEN_EVENT_NOTE_HEAL < MAX_EVENT_NOTE_HEAL) {
            if (InverseProbHeal < Rand_num3) {
                CUR_GEN_EVENT_NOTE_HEAL++;
                _childNotes [0].NOTE_EVENT_TYPE = MSNote.NoteEventType.HEAL;
                return true;
            } else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Tags the group's first note as a coin and always reports an event note, whether or not the
    /// lists were null.
    /// </summary>
    bool setCoinEventNote(List<List<MSNote>> _note, List<MSNote> _childNotes) {
        if (_note != null && _childNotes != null) {
            _childNotes [0].NOTE_EVENT_TYPE = MSNote.NoteEventType.COIN;
        }

        return true;
    }

    bool setGiftEventNote(List<List<MSNote>> _note, List<MSNote> _childNotes) {
        if (_note != null && _childNotes != null) {
            _childNotes [0].NOTE_EVENT_TYPE = MSNote.NoteEventType.GIFT;
        }

        return true;
    }

    /// <summary>
    /// The EventSystem and this screen's parent are destroyed before the game scene is loaded by
    /// name.
    /// </summary>
    void playGame() {
        Destroy (EventSystem.current.gameObject);
        Destroy (transform.parent.gameObject);
        Application.LoadLevel("NDRGameScene");
    }

    void FixedUpdate() {
       
        // Convert.ToInt32 rounds to the nearest integer instead of truncating, so 0.995 shows as
        // 100; larger values are capped at 100.
        int tempNum = Convert.ToInt32(percentage * 100.0f);
        if (tempNum >= 100)
            tempNum = 100;

        PercentText.text = string.Empty + (tempNum) + " %";

        if (percentage < 1.0f) {
            // The bar grows by its x scale alone, capped at full width.
            scale.x = percentage;    
        } else {
            scale.x = 1.0f;    
        }
        
        ProgressBar.localScale = scale;        
    }

    protected override void OnDestroy() {
        base.OnDestroy ();
        tutorialData = null;
        noteData = null;
        PercentText = null;
        ProgressBar = null;
        blurUIBg = null;
        if (imgGuide != null) {
            for (int i = 0; i < imgGuide.Length; i++)
                imgGuide [i] = null;
        }
        imgGuideImage = null;
		dSpriteCoverImage = null;

        // Releasing the shared texture here means the next loading screen starts with the black
        // background unless something sets it again.
        if(BluredScreenTexture != null) {
			BluredScreenTexture.Release();
			BluredScreenTexture = null;
		}
    }

    /// <summary>
    /// Shows a retry notice on the canvas tagged MainCanvas; without that canvas, no dialog is
    /// created.
    /// </summary>
    void connectionFailDialog() {
        string content = "通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。";
        GameObject _uiRootMain = GameObject.FindGameObjectWithTag ("MainCanvas");
        if (_uiRootMain != null) {
            // Closing the dialog, by either button, sets both load flags to true, which lets Start
            // leave its wait and return to the main scene.
            GameObject dlg = NDDefaultDialog.Create (_uiRootMain.GetComponent<RectTransform> (), content, delegate(NDDefaultDialog _dlg, bool _isOk) {
                Destroy (_dlg.gameObject);
                Destroy (EventSystem.current.gameObject);
                _mp3load = true;
                _noteLoad = true;
            }
            );

            dlg.layer = LayerMask.NameToLayer ("UI");
            // A separate canvas with override sorting at order 1000 draws the dialog above
            // lower-ordered canvases, and the GraphicRaycaster lets it take clicks.
            Canvas newCanvas = dlg.AddComponent<Canvas> ();
            newCanvas.overrideSorting = true;
            newCanvas.sortingLayerName = "UI";
            newCanvas.sortingOrder = 1000;
            dlg.AddComponent<GraphicRaycaster> ();
        }
    }
}
