/*
 * Controls a legacy particle emitter that reacts to judgements from MSJudgeManager. While the
 * judge animation flag is set, it restarts its timers and shows or hides the emitter according to
 * curTouchParticleAniType. Once the flag clears, it waits DelayTime, emits one burst, and then
 * runs three timed phases whose lengths are the SmoothFactor fields. The phases change no visuals;
 * they only decide when the emitter object is hidden again.
 */
using UnityEngine;

public class NDRTouchParticleAniControl2 : MonoBehaviour
{
    /// <summary>
    /// NONE is -1 and the others count up from 0, so NORMAL is 0, PERFECT is 1 and DIRECTION is 2.
    /// NONE, or any value outside these three, hides the emitter on a judgement.
    /// </summary>
    public enum TouchParticleAniType {
        NDR_PARTICLE_NONE = -1,
        NDR_PARTICLE_NORMAL,
        NDR_PARTICLE_PERFECT,
        NDR_PARTICLE_DIRECTION
    }

    public TouchParticleAniType curTouchParticleAniType;
    
    public UnityEngine.EllipsoidParticleEmitter _particleEmitter;
    public int touchEffectIdx;
    
    /// <summary>
    /// True from a judgement until DelayTime has passed and Emit has been called; while it is true,
    /// the phase flags are not stepped.
    /// </summary>
    private bool isDelay;
    public float DelayTime;
    
    public bool Flag_P1;
    public bool Flag_P2;
    public bool Flag_P3;
    /// <summary>
    /// Phase lengths in seconds. A phase ends when elapsed time divided by its factor reaches 1;
    /// for example, 0.25 s over a factor of 0.2 gives 1.25.
    /// </summary>
    public float SmoothFactor_P1;
    public float SmoothFactor_P2;
    public float SmoothFactor_P3;
    public float aniStartTime;
    
    private void Start()
    {
    }

    private void FixedUpdate()
    {
        // judge touch -> scale effect restart init.
        if (MSJudgeManager.Instance.isJudgeAniFlag)
        {
            Flag_P1    = true;
            aniStartTime = Time.time;
            isDelay     = true;

            // NORMAL always shows on a judgement, PERFECT shows only for a Perfect judgement, and
            // DIRECTION shows only when game data reports a direction note touch.
            if (curTouchParticleAniType == TouchParticleAniType.NDR_PARTICLE_NORMAL)
            {
                ActivateObj();
            }
            else if (curTouchParticleAniType == TouchParticleAniType.NDR_PARTICLE_PERFECT)
            {
                if( MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_PERFECT )
                {
                    ActivateObj();
                }
                else
                {
                    DeactivateObj();
                }
            }
            else if (curTouchParticleAniType == TouchParticleAniType.NDR_PARTICLE_DIRECTION)
            {
                if (NDRGameDataManager.Instance.R_GAME_DATA.IS_DIRECTION_NOTE_TOUCH)
                {
                    ActivateObj();
                }
                else
                {
                    DeactivateObj();
                }
            }
            else
            {
                DeactivateObj();
            }
        }
        else
        {
            if (isDelay)
            {
                // Measured from the aniStartTime set on the judgement frame. It is reset on
                // emission so that phase 1 is timed from the burst.
                float timeIntervalTemp = Time.time - aniStartTime;
                if (timeIntervalTemp >= DelayTime)
                {
                    isDelay = false;
                    aniStartTime = Time.time;
                    _particleEmitter.Emit();
                }
                else
                {
                    // Do Nothing. -> delay.
                }
            }
            else if (Flag_P1)
            {
                isDelay = false;
                // A zero factor gives infinity once any time has passed, which ends the phase at
                // once; with no time passed, 0/0 is NaN and the phase waits.
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P1;
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = true;
                    Flag_P3 = false;
                    aniStartTime = Time.time;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else if (Flag_P2)
            {
                isDelay = false;
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P2;
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = false;
                    Flag_P3 = true;
                    aniStartTime = Time.time;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else if (Flag_P3)
            {
                isDelay = false;
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P3;
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = false;
                    Flag_P3 = false;
                    aniStartTime = Time.time;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else
            {
                // After phase 3 the emitter is hidden on every step until the next judgement. With
                // DelayTime 0.1 and each factor 0.2, that happens about 0.7 s after the judgement,
                // rounded up to fixed steps.
                DeactivateObj();
            }
        }
    }

    private void ActivateObj()
    {
        _particleEmitter.gameObject.SetActive(true);
    }

    private void DeactivateObj()
    {
        _particleEmitter.gameObject.SetActive(false);
    }
    
    void OnDestory()
    {
        GameObject.DestroyImmediate(_particleEmitter);
        _particleEmitter = null;
    }
}
