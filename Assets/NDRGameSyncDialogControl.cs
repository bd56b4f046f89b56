/*
 * Adjusts the user note timing offset, shown as a percentage. The value lives in syncValue between
 * -1 and 1. Every change is pushed straight to the note loader's NoteUserSync so it applies at
 * once. Only onSyncConfirm saves it to PlayerPrefs before returning to the pause panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NDRGameSyncDialogControl : MonoBehaviour
{
    public TextMeshProUGUI tmTxtSync;
    
    private System.Text.StringBuilder _sb;
    private float syncValue;        // -1~1(-100~100%)

    // Start is called before the first frame update
    void Start()
    {
        syncValue = PlayerPrefs.GetFloat("RGameUserNoteSync", 0f);   // percent the PlayerPrefs value read and make init syncValue
        NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync = syncValue;

        _sb = new System.Text.StringBuilder(string.Empty);
        _sb.Remove(0, _sb.Length);
        // Shown as a rounded whole percent, so 0.25 displays "25" and -0.07 displays "-7".
        _sb.Append(((int)Mathf.Round(syncValue * 100f)).ToString());
        tmTxtSync.text = _sb.ToString();
    }

    /// <summary>
    /// Drops unconfirmed steps by reloading the last saved value, default 0, and applying it again.
    /// </summary>
    public void onSyncReset()
    {
        syncValue = PlayerPrefs.GetFloat("RGameUserNoteSync", 0f);   // percent the PlayerPrefs value read and make init syncValue
        NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync = syncValue;

        _sb.Remove(0, _sb.Length);
        _sb.Append(((int)Mathf.Round(syncValue * 100f)).ToString());
        tmTxtSync.text = _sb.ToString();
    }

    /// <summary>
    /// Each press moves the value by 0.01, one percent. Presses past the bound are ignored, so the
    /// value stops within one step of 1 or -1.
    /// </summary>
    public void onSyncPlus()
    {
        if (syncValue < 1f)
        {
            syncValue += 0.01f;
            NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync = syncValue;
            _sb.Remove(0, _sb.Length);
            _sb.Append(((int)Mathf.Round(syncValue * 100f)).ToString());
            tmTxtSync.text = _sb.ToString();
        }
    }

    public void onSyncMinus()
    {
        if (syncValue > -1f)
        {
            syncValue -= 0.01f;
            NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync = syncValue;
            _sb.Remove(0, _sb.Length);
            _sb.Append(((int)Mathf.Round(syncValue * 100f)).ToString());
            tmTxtSync.text = _sb.ToString();
        }
    }

    public void onSyncConfirm()
    {
        PlayerPrefs.SetFloat("RGameUserNoteSync", syncValue);

        this.gameObject.SetActive(false);

        NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync = syncValue;

        NDRGameScript.Instance._gamePausePanel.SetActive(true);
    }

    private void OnDestroy()
    {
        _sb = null;

        DestroyImmediate(tmTxtSync);
        tmTxtSync       = null;
    }
}
