/*
 * Builds the pause menu and routes its buttons to the game script. Start picks which buttons show
 * from the tutorial-clear flag. The other handlers either swap the pause panel for the settings or
 * sync panel, or hand exit, resume and battery test to NDRGameScript.
 */
using TMPro;
using UnityEngine;

public class NDRGamePauseDialogControl : MonoBehaviour
{
    public Transform[] _transPauseDialogButton;

    // Start is called before the first frame update
    void Start()
    {
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            for (int i = 0; i < _transPauseDialogButton.Length; i++)
            {
                _transPauseDialogButton[i].gameObject.SetActive(true);
            }
        }
        else
        {
            // Before the tutorial is cleared, only the last button in the array stays visible,
            // moved to its parent's local origin so it stands alone; every earlier button is
            // hidden.
            Vector2 vec1 = new Vector2(0f, 0f);
            for (int i = 0; i < _transPauseDialogButton.Length; i++)
            {
                if (i == _transPauseDialogButton.Length - 1)
                {
                    _transPauseDialogButton[i].gameObject.SetActive(true);
                    _transPauseDialogButton[i].localPosition = vec1;
                }
                else
                    _transPauseDialogButton[i].gameObject.SetActive(false);
            }
        }
    }

    public void EnterSettingDialog()
    {
        NDRGameScript.Instance._gamePausePanel.SetActive(false);
        NDRGameScript.Instance._gameSettingPanel.SetActive(true);
    }

    public void EnterSyncDialog()
    {
        NDRGameScript.Instance._gamePausePanel.SetActive(false);
        NDRGameScript.Instance._gameSyncPanel.SetActive(true);
    }

    public void ExitGame()
    {
        NDRGameScript.Instance.ExitOption();
    }

    public void ResumGame()
    {
        NDRGameScript.Instance.ResumOption();
    }

    public void batteryTest()
    {
        NDRGameScript.Instance.BatteryTest();
    }
}
