/*
 * Plays the song on an AudioSource and drives it each frame from the shared sound status in
 * NDRGameDataManager. Start picks the clip and records its length, and Update then plays, pauses
 * or winds down the source according to CUR_SOUND_STATUS. While playing, a smoothed playback time
 * is written to CUR_TIME and copied into PAUSE_TIME, which is where a later play seeks to. Setting
 * referenceTime to -1 restarts the smoothing on each seek, pause and resume, including in the
 * static helpers.
 */
using UnityEngine;

public class MSSound : MonoBehaviour {
    private AudioSource src;
    private float lastTime;
    
    public string songName = string.Empty;
    public string curSongName = string.Empty;

    private float inputTime;

    public AudioClip[ ] testSrc; //tmp

    public enum SoundStatus {
        READY,
        PLAY,
        PAUSE,
        STOP,
        END
    }

    /// <summary>
    /// Real-time milliseconds when src.time last changed; -1 means smoothing hasn't started.
    /// </summary>
    private long referenceTime = -1;
    private long referenceInputTime = -1;

    void Start() {
        referenceTime = -1;
        if( src == null ) {
            src = gameObject.AddComponent< AudioSource >( );
        }

        if( src != null ) {

            // With no selected song, a bundled clip is chosen by the tutorial flag; with no clip
            // at all, MUSIC_LENGTH is 0.
            if( NDRGameDataManager.Instance.R_SOUND_DATA.SELECT_SONG_CLIP[ 0 ] != null ) {
                src.clip = NDRGameDataManager.Instance.R_SOUND_DATA.SELECT_SONG_CLIP[ 0 ] ;
                src.time = 0;

                NDRGameDataManager.Instance.R_SOUND_DATA.MUSIC_LENGTH = src.clip.length;
            }
            else {
                testSrc = new AudioClip[1];
                // tutorial sound
                if (true == NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
                    testSrc[0] = Resources.Load("NRDGameRes/NoteAndMp3/MP3/Lil' Infinity short") as AudioClip;
                else
                    testSrc[0] = Resources.Load("NRDGameRes/NoteAndMp3/MP3/tutobit") as AudioClip;

                if (testSrc[ 0 ] != null) {
                    src.clip = testSrc[ 0 ];
                    src.time = 0;
                    NDRGameDataManager.Instance.R_SOUND_DATA.MUSIC_LENGTH = src.clip.length;
                }
                else {
                    NDRGameDataManager.Instance.R_SOUND_DATA.MUSIC_LENGTH = 0f;
                }
            }
        }
    }

    /// <summary>
    /// 사운드 파일의 싱크를 수동으로 설정
    /// </summary>
    /// <param name="pTime"> 강제 설정할 Time 값</param>
    public void setForceSyncTime(float pTime)
    {
        referenceTime = -1;
        // Seeks only within [0, clip length); otherwise nothing plays.
        if (src.clip != null && pTime >= 0f && pTime < src.clip.length) {
            src.time = pTime;
            src.Play();
        }
    }

    void Update() {
        normalPlay();
    }

    private void normalPlay() {
        if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == SoundStatus.PLAY) {
            if (src != null) {
                if (!src.isPlaying) {
                    srcPlay();
                }
                else {
                    srcPlayElse();
                }
            }

            // Keeps PAUSE_TIME equal to the published time, so the next srcPlay resumes from it.
            NDRGameDataManager.Instance.R_SOUND_DATA.PAUSE_TIME = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
        }
        else if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == SoundStatus.PAUSE) {
            srcPause();
        }
        else if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == SoundStatus.END) {
            // Plays on muted until within 50 ms of the clip end, then pauses; CUR_TIME isn't
            // updated in this state.
            if (src.clip != null) {
                src.volume = 0;

                if (src.time >= src.clip.length - 0.05f ) {
                    src.Pause();
                }
                else {
                    if (src != null && !src.isPlaying) {
                        src.Play();
                    }
                }
            }
        }
    }

    private void srcPause() {
        if (src.clip != null) {
            if (src.isPlaying) {
                referenceTime = -1;
                 
                NDRGameDataManager.Instance.R_SOUND_DATA.PAUSE_TIME = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
                // Pauses whichever MSSound the scene search finds first, which is this source when
                // only one exists.
                PauseImmediately();
                src.Pause();
            }
            else {
                referenceTime = -1;
            }
        }
    }

    private void srcPlay() {
        referenceTime = -1;
        if (src.clip != null) {
            // Seeks to the saved position only when it lies inside the clip; otherwise playback
            // continues from src.time.
            float tmpTime = NDRGameDataManager.Instance.R_SOUND_DATA.PAUSE_TIME;

            if (tmpTime >= 0 && tmpTime < src.clip.length) {
                src.time = NDRGameDataManager.Instance.R_SOUND_DATA.PAUSE_TIME;
            }

            src.Play();
        }
    }

    /// <summary>
    /// src.time advances in coarse steps, so the published time follows the real-time clock and is
    /// pulled toward the audio position by at most 2 ms per frame.
    /// </summary>
    private void srcPlayElse() {
        float curTime = src.time;
        long now = (long)(Time.realtimeSinceStartup * 1000f);

        if (referenceTime < 0) 
        {
            // Smoothing starts on the first frame the clip position is above 0; until then
            // CUR_TIME is the raw position.
            if (curTime > 0)
            {
                referenceTime = now;
                referenceInputTime = now;
                lastTime = curTime;
                inputTime = curTime;
            }
            inputTime = curTime;
        }
        else
        {
            if (curTime != lastTime) {
                referenceTime = now;
                lastTime = curTime;
            }
            // virtualTime extrapolates the audio position from its last change, and timeCurrDiff
            // advances the published time by real elapsed time. For example, with 10.000 s
            // published at 5000 ms and the audio jumping to 10.040 s at 5016 ms, virtualTime is
            // 10.040 and timeCurrDiff is 10.016, so inputTime becomes 10.018.
            float virtualTime = lastTime + (now - referenceTime) / 1000f;
            float timeCurrDiff = inputTime + (now - referenceInputTime) / 1000f;
            float timeDiff = virtualTime - timeCurrDiff; 

            if(timeDiff > -0.002f && timeDiff < 0.002f) 
            {
                inputTime = virtualTime;
            } 
            else if(timeDiff < 0) 
            {
                inputTime = timeCurrDiff - 0.002f; 
            } 
            else 
            {
                inputTime = timeCurrDiff + 0.002f;
            }

            referenceInputTime = now;
        }

        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME = inputTime;
	}

    void OnDestroy() {
        if (src != null) {
            src.Stop();
            src.clip = null;

            // Removes the AudioSource component that Start added.
            GameObject.Destroy( src );

            src = null;
        }

        if (testSrc != null) {
            if (testSrc.Length > 0 && testSrc[0] != null) {
                testSrc[0] = null;
            }
            testSrc = null;
        }
    }

    public static void PauseImmediately() {
        MSSound instant = GameObject.FindObjectOfType(typeof(MSSound)) as MSSound;
        if (instant != null) {
            instant.referenceTime = -1;
            if (instant.src != null) {
                instant.src.Pause();
            }
        }
    }

    /// <summary>
    /// Acts on the first MSSound found in the scene and restarts smoothing before playing.
    /// </summary>
    public static void ResumeImmediately() {
        MSSound instant = GameObject.FindObjectOfType(typeof(MSSound)) as MSSound;
        if (instant != null) {
            instant.referenceTime = -1;
            instant.src.Play();
        }
    }
}
