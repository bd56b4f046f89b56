/*
 * Drives the tutorial manager from the sound clock each physics tick, but only while the tutorial
 * is not cleared and the sound is playing. While the sound is paused neither call runs, and the
 * dialog clicks move the tutorial on.
 */
using UnityEngine;

public class TutoNDRGameScript : MonoBehaviour
{
    private NDRSoundData soundData;
    private NDRGameTutorialManager tutoManager;

    private bool isSoundPause;
    private bool aPlayFlag;

    // Start is called before the first frame update
    void Start()
    {
        isSoundPause = false;
        aPlayFlag = false;
    }

    void FixedUpdate()
    {
        float aTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;

        if (!NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY)
            {
                int tutoStep = NDRGameTutorialManager.Instance.TUTO_STEP;
                // A step still in text mode goes to OnPauseTime, which may pause. Otherwise
                // setTutoStep tracks the time and grades the step.
                if (NDRGameTutorialManager.Instance.IS_TUTO_TEXT_MODE[tutoStep])
                {
                    NDRGameTutorialManager.Instance.OnPauseTime(aTime);
                }
                else
                {
                    NDRGameTutorialManager.Instance.setTutoStep(aTime);
                    NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = MSSound.SoundStatus.PLAY;
                }
            }
        }
    }

    private void OnDestroy()
    {
        soundData = null;
        tutoManager = null;
    }

}
