/*
 * Edits graphics quality, vibration and effect volume from the pause menu. Start loads all three
 * from PlayerPrefs, highlights the matching buttons and shows the volume. The option handlers
 * change only the fields, highlights and label. optionOk writes the values back to PlayerPrefs and
 * game data before returning to the pause panel, while optionCancel returns without writing
 * anything.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NDRGameSettingControl : MonoBehaviour
{
    private const float DefaultVolume = 1f;

    /// <summary>
    /// Three quality buttons indexed 0 to 2; the selected one gets highlightMaterial and the others
    /// have their material cleared.
    /// </summary>
    public Image[] _imgBtnGrpahicQuality;
    public Image[] _imgBtnVibration;                // 0:on, 1:off

    private int graphicQualityValue;
    private int vibrationOnOffValue;                // 0(on), 1(off)
    private float effectSoundVolumeValue;           // 0~1 (0~100%)

    public TextMeshProUGUI tmTxtEffectSoundVolume;
    public Material highlightMaterial;
    private StringBuilder _sb;
    private int vibeOption;
    

    // Start is called before the first frame update
    void Start()
    {
        _sb = new StringBuilder(string.Empty);

        // Quality defaults to 1 when nothing is saved, and it is pushed to game data at once so
        // the session uses the stored value.
        graphicQualityValue = PlayerPrefs.GetInt("RGameGraphicQulity", 1);
        NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY = graphicQualityValue;

        // Values outside 0 to 2 hit the empty default and leave every button as it is. Example: a
        // stored 2 gives buttons 0 and 1 no material and button 2 the highlight.
        switch (graphicQualityValue)
        {
            case 0:
                _imgBtnGrpahicQuality[graphicQualityValue].material     = highlightMaterial;
                _imgBtnGrpahicQuality[graphicQualityValue + 1].material = null;
                _imgBtnGrpahicQuality[graphicQualityValue + 2].material = null;
                break;
            case 1:
                _imgBtnGrpahicQuality[graphicQualityValue - 1].material = null;
                _imgBtnGrpahicQuality[graphicQualityValue].material     = highlightMaterial;
                _imgBtnGrpahicQuality[graphicQualityValue + 1].material = null;
                break;
            case 2:
                _imgBtnGrpahicQuality[graphicQualityValue - 2].material = null;
                _imgBtnGrpahicQuality[graphicQualityValue - 1].material = null;
                _imgBtnGrpahicQuality[graphicQualityValue].material     = highlightMaterial;
                break;
            default:

                break;
        }

        // Vibration defaults to 0, which is on.
        vibrationOnOffValue = PlayerPrefs.GetInt("RGameVibeOnOff", 0);

        if (vibrationOnOffValue == 0)
        {
            _imgBtnVibration[0].material = highlightMaterial;
            _imgBtnVibration[1].material = null;
        }
        else
        {
            _imgBtnVibration[0].material = null;
            _imgBtnVibration[1].material = highlightMaterial;
        }
        
        // Volume defaults to full (1, shown as 100%), and this label truncates, so 0.75 shows
        // "75%". The effect audio source, when present, takes the loaded volume here.
        effectSoundVolumeValue = PlayerPrefs.GetFloat("RGameSoundVolume", DefaultVolume);
        _sb.Remove(0, _sb.Length);
        _sb.Append(((int)(effectSoundVolumeValue * 100f)).ToString());
        _sb.Append("%");
        tmTxtEffectSoundVolume.text = _sb.ToString();
        if (NDRGameScript.Instance._audioSourceEffect != null)
        {
            NDRGameScript.Instance._audioSourceEffect.volume = effectSoundVolumeValue;
        }
    }

    /// <summary>
    /// Moves the volume by one 0.1 step and refreshes the label, rounded to the nearest ten
    /// percent. Raising stops once the value reaches 1, and lowering stops once it falls below 0.1.
    /// Example: 0.7 raised gives 0.8 and "80%".
    /// </summary>
    public void optionEffectSound(bool isPlus)
    {
        if (isPlus)
        {
            if (effectSoundVolumeValue < 1f)
            {
                effectSoundVolumeValue += 0.1f;
            }
            
            _sb.Remove(0, _sb.Length);
            _sb.Append((((int)Mathf.Round(effectSoundVolumeValue * 10) * 10)).ToString());
            _sb.Append("%");
            tmTxtEffectSoundVolume.text = _sb.ToString();
        }
        else
        {
            if (effectSoundVolumeValue >= 0.1f)
            {
                effectSoundVolumeValue -= 0.1f;
            }
            
            _sb.Remove(0, _sb.Length);
            _sb.Append((((int)Mathf.Round(effectSoundVolumeValue * 10) * 10)).ToString());
            _sb.Append("%");
            tmTxtEffectSoundVolume.text = _sb.ToString();
        }
    }

    /// <summary>
    /// Highlights the chosen quality button. The key is stored even when it is outside 0 to 2, and
    /// then no highlight changes.
    /// </summary>
    public void optionGraphicQuality(int key)
    {
        if (key == 0)
        {
            _imgBtnGrpahicQuality[key].material     = highlightMaterial;
            _imgBtnGrpahicQuality[key + 1].material = null;
            _imgBtnGrpahicQuality[key + 2].material = null;
        }
        else if (key == 1)
        {
            _imgBtnGrpahicQuality[key - 1].material = null;
            _imgBtnGrpahicQuality[key].material     = highlightMaterial;
            _imgBtnGrpahicQuality[key + 1].material = null;
        }
        else if (key == 2)
        {
            _imgBtnGrpahicQuality[key - 2].material = null;
            _imgBtnGrpahicQuality[key - 1].material = null;
            _imgBtnGrpahicQuality[key].material     = highlightMaterial;
        }
        graphicQualityValue = key;
    }

    /// <summary>
    /// true selects on (0) and false selects off (1), matching the order of _imgBtnVibration.
    /// </summary>
    public void optionVibeOnOff(bool onOffFlag)
    {
        if (onOffFlag)
        {
            _imgBtnVibration[0].material = highlightMaterial;
            _imgBtnVibration[1].material = null;
            vibrationOnOffValue = 0;
        }
        else
        {
            _imgBtnVibration[0].material = null;
            _imgBtnVibration[1].material = highlightMaterial;
            vibrationOnOffValue = 1;
        }
    }

    public void optionCancel()
    {
        NDRGameScript.Instance._gamePausePanel.SetActive(true);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Volume is written to PlayerPrefs first and then read back into the sound data, so game data
    /// holds exactly the saved value.
    /// </summary>
    public void optionOk()
    {
        PlayerPrefs.SetInt("RGameGraphicQulity", graphicQualityValue);
        NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY = graphicQualityValue;

        PlayerPrefs.SetInt("RGameVibeOnOff", vibrationOnOffValue);
        
        PlayerPrefs.SetFloat("RGameSoundVolume", effectSoundVolumeValue);
        NDRGameDataManager.Instance.R_SOUND_DATA.EFFECT_SOUND_VOLUME = PlayerPrefs.GetFloat("RGameSoundVolume", DefaultVolume);

        NDRGameScript.Instance._gamePausePanel.SetActive(true);

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the referenced Image and text components, not their GameObjects, and clears the
    /// references.
    /// </summary>
    private void OnDestroy()
    {
        _sb = null;

        for (int i = 0; i < _imgBtnGrpahicQuality.Length; i++)
        {
            Destroy(_imgBtnGrpahicQuality[i]);
            _imgBtnGrpahicQuality[i] = null;
        }

        for (int i = 0; i < _imgBtnVibration.Length; i++)
        {
            Destroy(_imgBtnVibration[i]);
            _imgBtnVibration[i] = null;
        }

        DestroyImmediate(tmTxtEffectSoundVolume);
        tmTxtEffectSoundVolume       = null;
    }
}
