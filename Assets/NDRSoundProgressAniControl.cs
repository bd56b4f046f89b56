/*
 * Polls the song time every 0.1 seconds while enabled and fills a gauge with elapsed time over
 * total length. It also publishes the remaining fraction to the judge data check manager. A length
 * of zero or less gives progress 0.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class NDRSoundProgressAniControl : MonoBehaviour
{
    public Image        _soundProgressGauge;

    public float        progress;

    public float        curTime;
    public float        soundLength;

    public bool         isStop;

    void Start()
    {   
        curTime             =   NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
        soundLength         =   NDRGameDataManager.Instance.R_SOUND_DATA.MUSIC_LENGTH;
        progress            =   0;

        _soundProgressGauge.fillAmount      =   progress;
    }

    IEnumerator CheckSongProgress()
    {
        while (isStop == false)
        {
            yield return new WaitForSeconds(0.1f);
            SongProgress();
        }
    }

    void SongProgress()
    {
        curTime             =   NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
        soundLength         =   NDRGameDataManager.Instance.R_SOUND_DATA.MUSIC_LENGTH;

        if (soundLength > 0)
        {
            progress        =   curTime / soundLength;
        }
        else
        {
            progress        =   0;
        }

        // The remaining rate is clamped at 0 once the time passes the length. For example, 130 of
        // 120 seconds gives progress 1.083 and a rate of 0, while the gauge receives the unclamped
        // progress.
        float remainMusicRate       =   1f - progress;
        if (remainMusicRate >= 0)
        {
            NDRJudgeDataCheckManager.Instance.REMAIN_MUSIC_RATE     =   remainMusicRate;
        }
        else
        {
            NDRJudgeDataCheckManager.Instance.REMAIN_MUSIC_RATE     =   0f;
        }

        _soundProgressGauge.fillAmount      =   progress;
    }

    void OnEnable()
    {
        // Enabling clears isStop so the loop can run again after a disable.
        isStop                          =   false;
        StartCoroutine("CheckSongProgress");
    }
    
    void OnDisable()
    {
        isStop                          =   true;
        StopCoroutine("CheckSongProgress");
    }

    void OnDestroy()
    {
        isStop                          =   true;
        StopCoroutine("CheckSongProgress");

        DestroyImmediate(_soundProgressGauge);
        _soundProgressGauge = null;
    }
}
