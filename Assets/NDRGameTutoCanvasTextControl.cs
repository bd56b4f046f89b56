/*
 * Shows the tutorial dialog while the tutorial runs. Each physics tick it shows the text and
 * background while the song is paused and hides them otherwise. It copies the tutorial manager's
 * current script line into the label.
 */
using TMPro;
using UnityEngine;

public class NDRGameTutoCanvasTextControl : MonoBehaviour
{
    public GameObject _tutoTextBG;
    public TextMeshProUGUI _TmTutoText;

    private string _prvStr;
    private string _curStr;

    private void Awake()
    {
        // A cleared tutorial disables this object in Awake, so Start and FixedUpdate never run.
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            this.gameObject.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        _prvStr = string.Empty;
        _curStr = string.Empty;
    }

    void FixedUpdate()
    {
        if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PAUSE)
        {
            _TmTutoText.gameObject.SetActive(true);
            _tutoTextBG.SetActive(true);
            
            int tutoStep = NDRGameTutorialManager.Instance.TUTO_STEP;
            
            // The line is copied only for steps still in text mode, and only when it differs from
            // the last one written, so the label is not reassigned every tick.
            if (NDRGameTutorialManager.Instance.IS_TUTO_TEXT_MODE[tutoStep])
            {
                _curStr = NDRGameTutorialManager.Instance._strTutorialScript;

                if (_curStr != _prvStr)
                {
                    _prvStr = _curStr;
                    _TmTutoText.text = _curStr;
                }
            }
        }
        else
        {
            _TmTutoText.gameObject.SetActive(false);
            _tutoTextBG.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (_tutoTextBG != null)
        {
            Destroy(_tutoTextBG);
            _tutoTextBG = null;
        }

        if (_TmTutoText != null)
        {
            Destroy(_TmTutoText);
            _TmTutoText = null;
        }
    }
}
