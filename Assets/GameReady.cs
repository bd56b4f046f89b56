/*
 * On start, sets the shared sound status to READY, then switches it to PLAY from a dTimer
 * callback. The timer is set for 3 seconds once the tutorial is cleared and 1 second otherwise.
 */
using UnityEngine;
using static MSSound;

public class NDRGameReady : MonoBehaviour
{
	void Start()
    {        
        if(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = SoundStatus.READY;
            StartCoroutine(dTimer.Start(3.0f, false, delegate (int repeatCount, dTimer runTimer)
            {
                NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = SoundStatus.PLAY;
            }));            
        }
        else
        {
            NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = SoundStatus.READY;
            StartCoroutine(dTimer.Start(1.0f, false, delegate (int repeatCount, dTimer runTimer)
            {
                NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = SoundStatus.PLAY;
            }));
        }

    }
  
}
