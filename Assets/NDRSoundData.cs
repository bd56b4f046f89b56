/*
 * Holds playback state for one song: a one-slot clip array, current and pause times, sound status,
 * length and effect volume. init allocates the clip array only when it is absent, and resets the
 * times, the status to READY and the volume to 1. release clears the clip and resets the times and
 * status, but keeps the volume and length.
 */
using UnityEngine;

public class NDRSoundData {
    public float    _effectSoundVolume;

    public float            EFFECT_SOUND_VOLUME         { get { return _effectSoundVolume; } set { _effectSoundVolume = value; } }

    AudioClip[]     _songClip;
    public AudioClip[] SELECT_SONG_CLIP { get { return _songClip; } set { _songClip = value; } }

    float           _curTime;          // 재생시간
    public float     CUR_TIME           { get { return _curTime; } set { _curTime = value; } }

    float _pauseTime;
    public  float PAUSE_TIME           { get { return _pauseTime; } set { _pauseTime = value; } }

    MSSound.SoundStatus _curSoundStatus;           // 현재 곡 상태
    public MSSound.SoundStatus CUR_SOUND_STATUS   { get { return _curSoundStatus; } set { _curSoundStatus = value; } }

    float _musicLength;
    public float MUSIC_LENGTH { get { return _musicLength; } set { _musicLength = value; } }

    public NDRSoundData()
    {
        init();
    }

    ~NDRSoundData()
    {
        // Runs release when the garbage collector reclaims the object, so the clip reference is
        // dropped even without an explicit call.
        release();
    }

    public void init()
    {
        if (_songClip == null)
        {
            _songClip = new AudioClip[1];
        }

        _curTime            = 0;
        _pauseTime          = 0;
        _curSoundStatus     = MSSound.SoundStatus.READY;

        _effectSoundVolume  = 1.0f;
    }


    /// <summary>
    /// 게임씬 이동 전 정리 작업
    /// </summary>
    public void release()
    {
        if (_songClip != null)
        {
            _songClip[0] = null;
            _songClip = null;
        }

        _curTime = 0;
        _pauseTime = 0;
        _curSoundStatus = MSSound.SoundStatus.READY;
    }
}
