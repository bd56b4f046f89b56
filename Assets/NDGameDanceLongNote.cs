/*
 * Draws a long-note guide made of two Images that trade fill as the note's time runs out. Each
 * frame the base fill is 1 minus the remaining fraction and the progress fill is the remaining
 * fraction, and an effect sound plays for every 0.1 s elapsed. SetParent places and rotates the
 * guide at a lane button and sets the duration. SetMode picks the sprite pair, Reset restarts the
 * countdown and Hidden disables the guide. A _remainTime of -1 marks the hidden state.
 */
using UnityEngine;
using UnityEngine.UI;

public class NDGameDanceLongNote : MonoBehaviour
{
    //変数 ==============================

    // プライベート変数 ------------

    float _deltaTime;       // ロングノートの持続時間
    float _remainTime;      // ロングノートの残り時間
    float _effectTime;      // ロングノートの経過時間
    AudioSource _source;

    // パブリック変数 ------------

    public Image LongNoteBase, LongNoteProgress;
    public Sprite[] BaseSprite, ProgressSprite;


    // メソッド ==============================

    /// <summary>
    /// 初期化。非表示でなければUIを表示する
    /// </summary>
    void Start()
    {
        _source = GetComponent<AudioSource>();
        // If Hidden ran before the first frame, as the tutorial does right after Instantiate,
        // _remainTime is -1 and the images stay off.
        if (this._remainTime > -1)
        {
            LongNoteBase.enabled = true;
            LongNoteProgress.enabled = true;
            LongNoteBase.fillAmount = 1.0f;
            LongNoteProgress.fillAmount = 0.0f;
        }
    }

    void OnDestroy()
    {
		LongNoteBase = null;
		LongNoteProgress = null;

        for (int i=0; i < BaseSprite.Length; i++)
        {
			BaseSprite[i] = null;
		}

        for (int i = 0; i < ProgressSprite.Length; i++)
        {
			ProgressSprite[i] = null;
		}

		_source = null;
	}

    /// <summary>
    /// UIを出す感じだろう
    /// </summary>
    public void Reset()
    {
        LongNoteBase.enabled = true;
        LongNoteProgress.enabled = true;
        LongNoteBase.fillAmount = 1.0f;
        LongNoteProgress.fillAmount = 0.0f;

        _remainTime = _deltaTime;
        _effectTime = 0.0f;
    }

    /// <summary>
    /// UIを隠す感じだと思う
    /// </summary>
    public void Hidden()
    {
        LongNoteBase.enabled = false;
        LongNoteProgress.enabled = false;
        _remainTime = -1;
    }

    /// <summary>
    /// LNボタンの座標セットだろう
    /// </summary>
    /// <param name="startObj">親オブジェクト</param>
    /// <param name="start">今レーンにあるものに合わせて、回転をかけている。比較的そのままで大丈夫な模様。EndとStartの微調整はここから</param>
    /// <param name="end"></param>
    /// <param name="deltaTime">ロングノートの実際のかかる時間</param>
    public void SetParent(GameObject startObj, int start, int end, float deltaTime)
    {
        transform.SetParent(startObj.transform.parent, false);
        transform.position = startObj.transform.position;

        // Only the listed start/end pairs change the rotation; any other pair keeps the prefab's
        // local rotation. For example, start 0 and end 5 turn the guide 270° about z.
        if ((start == 0 && end == 2) || (start == 5 && end == 7))
        {
            transform.localRotation = Quaternion.identity;
        }
        else if ((start == 0 && end == 5) || (start == 2 && end == 7))
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 270.0f));
        }
        else if ((start == 2 && end == 0) || (start == 7 && end == 5))
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
        }
        else if ((start == 5 && end == 0) || (start == 7 && end == 2))
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));
        }

        // Both fields get the duration so Reset can later restore the countdown from _deltaTime.
        _deltaTime = _remainTime = deltaTime;
    }

    /// <summary>
    /// モードセットだ。
    /// </summary>
    /// <param name="mode"></param>
    public void SetMode(int mode)
    {
        LongNoteBase.sprite = BaseSprite[mode];
        LongNoteProgress.sprite = ProgressSprite[mode];
    }

    /// <summary>
    /// 毎フレームのアップデート。
    /// </summary>
    void Update()
    {
        // A hidden note (-1) or a finished one falls to the else branch and stays disabled until
        // Reset.
        if (_remainTime > 0.0f)
        {
            _remainTime -= Time.smoothDeltaTime;
            float progress = (_remainTime / _deltaTime);
            //SE再生
            if (_effectTime + 0.1f < (_deltaTime - _remainTime) && _effectTime < _deltaTime)
            {
                _effectTime += 0.1f;
                _source.PlayOneShot(NDGameBehaviour.Instance.LongNoteEffectSound);
            }

            LongNoteBase.fillAmount = 1.0f - progress;
            LongNoteProgress.fillAmount = progress;
        }
        else
        {
            LongNoteBase.enabled = false;
            LongNoteProgress.enabled = false;
        }
    }
}
