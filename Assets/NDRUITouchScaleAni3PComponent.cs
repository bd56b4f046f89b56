/*
 * Animates the scale of _obj in three timed phases after a judgement. A judgement matching
 * effectType, or any judgement when effectType is the combo effect number, resets the object to
 * the scale it had at Start and restarts the sequence. After DelayTime, each phase interpolates an
 * x/y offset from its StartVec to its EndVec over its SmoothFactor seconds, optionally reshapes it
 * with cosScale, sinScale or tanScale, and adds it to the initial scale. When phase 3 ends, the
 * object returns to its initial scale until the next trigger, and the shaping helpers share
 * curScaleVector and prvScaleVector.
 */
using UnityEngine;

public class NDRUITouchScaleAni3PComponent : MonoBehaviour
{
    /// <summary>
    /// Chooses the extra shaping for each phase; NONE, or any value not listed, keeps the plain
    /// linear interpolation.
    /// </summary>
    public enum NDRAniAccelType {
        G_UI_ANI_NONE       = 0,
        G_UI_ANI_SIN_SCALE  = 1,
        G_UI_ANI_COS_SCALE  = 2,
        G_UI_ANI_TAN_SCALE  = 3,
    }

    public int effectType;

    public GameObject _obj;

    /// <summary>
    /// Scale recorded at Start; every phase adds its offset to it, and every reset returns to it.
    /// </summary>
    private Vector3 initScaleVector;
    /// <summary>
    /// Current x/y offset, recomputed by Lerp on each phase step and possibly reshaped. Its z stays
    /// 0 because Start fills it from a Vector2, so the depth scale is always the initial one.
    /// </summary>
    private Vector3 curScaleVector;
    /// <summary>
    /// Last shaped offset accepted by a helper. It is never reset, so it carries over between
    /// phases and triggers and feeds the direction guard.
    /// </summary>
    private Vector3 prvScaleVector;

    public Vector3 INIT_SCALE_VECTOR
    {
        get
        {
            return initScaleVector;
        }
    }

    /// <summary>
    /// Offset without the initial scale added; PRV_SCALE_VECTOR likewise exposes the last shaped
    /// offset.
    /// </summary>
    public Vector3 CUR_SCALE_VECTOR
    {
        get
        {
            return curScaleVector;
        }
    }

    public Vector3 PRV_SCALE_VECTOR
    {
        get
        {
            return prvScaleVector;
        }
    }

    private bool isDelay;
    /// <summary>
    /// Seconds to wait after a trigger before phase 1 starts. At startup aniStartTime is 0, so the
    /// first wait ends once Time.time reaches DelayTime.
    /// </summary>
    public float DelayTime;

    private bool FlagP1;
    private bool FlagP2;
    private bool FlagP3;
    /// <summary>
    /// Offsets added to the initial scale. Start also sets the object's scale directly to
    /// StartVecP1, with z 0, and it stays there until phase 1 or a trigger sets it.
    /// </summary>
    public Vector2 StartVecP1;
    public Vector2 EndVecP1;
    public Vector2 StartVecP2;
    public Vector2 EndVecP2;
    public Vector2 StartVecP3;
    public Vector2 EndVecP3;
    /// <summary>
    /// Phase lengths in seconds; a phase ends on the first step where elapsed time divided by its
    /// factor reaches 1.
    /// </summary>
    public float SmoothFactorP1;
    public float SmoothFactorP2;
    public float SmoothFactorP3;
    float aniStartTime;

    /// <summary>
    /// Angles are in degrees and are converted with Deg2Rad inside the helpers; the cur fields hold
    /// the last angle each helper used.
    /// </summary>
    public float       CosAngle;
    public float       curCosAnlge;
    public float   TanAngle;
    public float   curTanAnlge;
    public float       SinAngle;
    public float   curSinAnlge;

    public NDRAniAccelType AniATypePhase1;
    public NDRAniAccelType AniATypePhase2;
    public NDRAniAccelType AniATypePhase3;

    void Start()
    {
        initScaleVector = _obj.transform.localScale;
        _obj.transform.localScale = StartVecP1;
        curScaleVector = _obj.transform.localScale;
        isDelay = true;
    }

    void FixedUpdate()
    {
        // judge touch -> scale effect restart init.
        if( (MSJudgeManager.Instance.isJudgeAniFlag && effectType == MSJudgeManager.Instance.curJudgeEffectIdx) ||
            (MSJudgeManager.Instance.isJudgeAniFlag && effectType == (int) MSJudgeManager.NDRTouchGradeEffectNumber.NDR_COMBO) )
        {
            // Resets to the initial scale and arms the delay; the phase flags restart at phase 1
            // even in the middle of a sequence.
            _obj.transform.localScale = initScaleVector;
            FlagP1 = true;
            FlagP2 = false;
            FlagP3 = false;
            isDelay = true;
            aniStartTime = Time.time;
        }
        else
        {
            if( isDelay )
            {
                // Time since the trigger; the scale is left unchanged while waiting.
                float timeIntervalTemp = Time.time - aniStartTime;
                if( timeIntervalTemp >= DelayTime )
                {
                    isDelay = false;
                    aniStartTime = Time.time;
                }
                else
                {
                    // Do Nothing. -> delay.
                }
            }
            else if( FlagP1 )
            {
                // Example: StartVecP1 (0,0), EndVecP1 (0.4,0.4), SmoothFactorP1 0.2 and initial
                // scale (1,1,1). At 0.1 s the factor is 0.5 and the offset (0.2,0.2), so with no
                // shaping the scale is (1.2,1.2,1).
                float aniDuration = (Time.time - aniStartTime) / SmoothFactorP1;
                // Lerp clamps the factor, but the helpers receive the unclamped aniDuration, which
                // can exceed 1 on a phase's last step.
                curScaleVector.x = Mathf.Lerp(StartVecP1.x, EndVecP1.x, aniDuration);
                curScaleVector.y = Mathf.Lerp(StartVecP1.y, EndVecP1.y, aniDuration);

                if( AniATypePhase1 == NDRAniAccelType.G_UI_ANI_COS_SCALE )
                {
                    cosScale(aniDuration, StartVecP1, EndVecP1);
                }
                else if( AniATypePhase1 == NDRAniAccelType.G_UI_ANI_TAN_SCALE )
                {
                    tanScale(aniDuration, StartVecP1, EndVecP1);
                }
                else if( AniATypePhase1 == NDRAniAccelType.G_UI_ANI_SIN_SCALE )
                {
                    sinScale(aniDuration, StartVecP1, EndVecP1);
                }

                // Shaping affects only this step's value; the next step recomputes curScaleVector
                // from Lerp, so nothing accumulates within a phase.
                _obj.transform.localScale = curScaleVector + initScaleVector;

                // Ends phase 1 and times phase 2 from now; phases 2 and 3 follow the same pattern.
                if( aniDuration >= 1.0f )
                {
                    FlagP1 = false;
                    FlagP2 = true;
                    FlagP3 = false;
                    aniStartTime = Time.time;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else if( FlagP2 )
            {
                float aniDuration = (Time.time - aniStartTime) / SmoothFactorP2;
                curScaleVector.x = Mathf.Lerp(StartVecP2.x, EndVecP2.x, aniDuration);
                curScaleVector.y = Mathf.Lerp(StartVecP2.y, EndVecP2.y, aniDuration);

                if( AniATypePhase2 == NDRAniAccelType.G_UI_ANI_COS_SCALE )
                {
                    cosScale(aniDuration, StartVecP2, EndVecP2);
                }
                else if( AniATypePhase2 == NDRAniAccelType.G_UI_ANI_TAN_SCALE )
                {
                    tanScale(aniDuration, StartVecP2, EndVecP2);
                }
                else if( AniATypePhase2 == NDRAniAccelType.G_UI_ANI_SIN_SCALE )
                {
                    sinScale(aniDuration, StartVecP2, EndVecP2);
                }

                _obj.transform.localScale = curScaleVector + initScaleVector;

                if( aniDuration >= 1.0f )
                {
                    FlagP1 = false;
                    FlagP2 = false;
                    FlagP3 = true;
                    aniStartTime = Time.time;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else if( FlagP3 )
            {
                float aniDuration = (Time.time - aniStartTime) / SmoothFactorP3;
                curScaleVector.x = Mathf.Lerp(StartVecP3.x, EndVecP3.x, aniDuration);
                curScaleVector.y = Mathf.Lerp(StartVecP3.y, EndVecP3.y, aniDuration);

                if( AniATypePhase3 == NDRAniAccelType.G_UI_ANI_COS_SCALE )
                {
                    cosScale(aniDuration, StartVecP3, EndVecP3);
                }
                else if( AniATypePhase3 == NDRAniAccelType.G_UI_ANI_TAN_SCALE )
                {
                    tanScale(aniDuration, StartVecP3, EndVecP3);
                }
                else if( AniATypePhase3 == NDRAniAccelType.G_UI_ANI_SIN_SCALE )
                {
                    sinScale(aniDuration, StartVecP3, EndVecP3);
                }

                _obj.transform.localScale = curScaleVector + initScaleVector;

                if( aniDuration >= 1.0f )
                {
                    FlagP1 = false;
                    FlagP2 = false;
                    FlagP3 = false;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else
            {
                // Do Nothing. -> Finish.
                isDelay = true;
                // After the last phase, this branch and the delay branch alternate, and both keep
                // the initial scale until the next trigger.
                _obj.transform.localScale = initScaleVector;
            }
        }
    }

    /// <summary>
    /// Multiplies the x and y offsets by the cosine of CosAngle times the phase factor, but only
    /// while that angle stays below 90 degrees and each product lies between the phase's start and
    /// end values. Example: CosAngle 60 at factor 0.5 gives 30 degrees and a cosine of about 0.866.
    /// An offset of 0.2 then becomes about 0.173, provided start 0 and end 0.4 bracket it and the
    /// guard holds.
    /// </summary>
    void cosScale(float aniDuration, Vector3 moveStart, Vector3 moveEnd)
    {
        curCosAnlge = CosAngle * aniDuration;
        float rad = curCosAnlge * Mathf.Deg2Rad;

        if( (Mathf.Cos(rad) >= 0.0f) && (curCosAnlge < 90.0f) )
        {
            float temp_x = curScaleVector.x * Mathf.Cos(rad);
            float temp_y = curScaleVector.y * Mathf.Cos(rad);

            if( moveStart.x < moveEnd.x )
            {
                // Direction guard: for a growing range, the shaped value is accepted only while
                // the last accepted value is not above the current Lerp value. Shrinking ranges
                // use the mirrored check.
                if( (moveStart.x <= temp_x) && (temp_x <= moveEnd.x) && (prvScaleVector.x <= curScaleVector.x) )
                {
                    curScaleVector.x *= Mathf.Cos(rad);
                    prvScaleVector.x = curScaleVector.x;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            else
            {
                if( (moveEnd.x <= temp_x) && (temp_x <= moveStart.x) && (prvScaleVector.x >= curScaleVector.x) )
                {
                    curScaleVector.x *= Mathf.Cos(rad);
                    prvScaleVector.x = curScaleVector.x;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }

            if( moveStart.y < moveEnd.y )
            {
                if( (moveStart.y <= temp_y) && (temp_y <= moveEnd.y) && (prvScaleVector.y <= curScaleVector.y) )
                {
                    curScaleVector.y *= Mathf.Cos(rad);
                    prvScaleVector.y = curScaleVector.y;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            else
            {
                if( (moveEnd.y <= temp_y) && (temp_y <= moveStart.y) && (prvScaleVector.y >= curScaleVector.y) )
                {
                    curScaleVector.y *= Mathf.Cos(rad);
                    prvScaleVector.y = curScaleVector.y;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
        }
        else
        {
            // Do Nothing. -> error Angle.
        }

        return;
    }

    /// <summary>
    /// Same scheme using the sine of SinAngle times the factor; a sine of exactly 0, as at factor
    /// 0, skips shaping. Example: SinAngle 90 at factor 0.5 gives 45 degrees and a sine of about
    /// 0.707, turning 0.2 into about 0.141. There is no 90 degree limit here, so past 180 degrees
    /// the sine turns negative and the range check decides.
    /// </summary>
    void sinScale(float aniDuration, Vector3 moveStart, Vector3 moveEnd)
    {
        curSinAnlge = SinAngle * aniDuration;
        float rad = curSinAnlge * Mathf.Deg2Rad;

        if(Mathf.Sin(rad) != 0.0f)
        {
            float temp_x = curScaleVector.x * Mathf.Sin(rad);
            float temp_y = curScaleVector.y * Mathf.Sin(rad);
            
            if( moveStart.x < moveEnd.x )
            {
                if( (moveStart.x <= temp_x) && (temp_x <= moveEnd.x) && (prvScaleVector.x <= curScaleVector.x) )
                {
                    curScaleVector.x = temp_x;
                    prvScaleVector.x = temp_x;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            else
            {
                if( (moveEnd.x <= temp_x) && (temp_x <= moveStart.x) && (prvScaleVector.x >= curScaleVector.x) )
                {
                    curScaleVector.x = temp_x;
                    prvScaleVector.x = temp_x;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            
            if( moveStart.y < moveEnd.y )
            {
                if( (moveStart.y <= temp_y) && (temp_y <= moveEnd.y) && (prvScaleVector.y <= curScaleVector.y) )
                {
                    curScaleVector.y = temp_y;
                    prvScaleVector.y = temp_y;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            else
            {
                if( (moveEnd.y <= temp_y) && (temp_y <= moveStart.y) && (prvScaleVector.y >= curScaleVector.y) )
                {
                    curScaleVector.y = temp_y;
                    prvScaleVector.y = temp_y;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
        }
        else
        {
            // Do Nothing. -> error Angle.
        }
        
        return;
    }

    /// <summary>
    /// Works only when TanAngle is strictly between 0 and 90. Up to factor 0.5 the angle is
    /// TanAngle times one minus the factor, and above it TanAngle times the factor, so the angle
    /// falls from TanAngle to half of it and climbs back. Example: TanAngle 60 at factor 0.25 or
    /// 0.75 gives 45 degrees and a tangent of 1, leaving the offset unchanged.
    /// </summary>
    void tanScale(float aniDuration, Vector3 moveStart, Vector3 moveEnd)
    {
        if( (0 < TanAngle) && (TanAngle < 90) )
        {
            float newTanAngle = TanAngle;

            if( aniDuration > 0.5f )
            {
                curTanAnlge = TanAngle * aniDuration;
            }
            else
            {
                curTanAnlge = newTanAngle - TanAngle * aniDuration;
            }

            float radTan = curTanAnlge * Mathf.Deg2Rad;
            float temp_x = curScaleVector.x * Mathf.Tan(radTan);
            float temp_y = curScaleVector.y * Mathf.Tan(radTan);

            if( moveStart.x < moveEnd.x )
            {
                if( (moveStart.x <= temp_x) && (temp_x <= moveEnd.x) && (prvScaleVector.x <= curScaleVector.x) )
                {
                    curScaleVector.x *= Mathf.Tan(radTan);
                    prvScaleVector.x = curScaleVector.x;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            else
            {
                if( (moveEnd.x <= temp_x) && (temp_x <= moveStart.x) && (prvScaleVector.x >= curScaleVector.x) )
                {
                    curScaleVector.x *= Mathf.Tan(radTan);
                    prvScaleVector.x = curScaleVector.x;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }

            if( moveStart.y < moveEnd.y )
            {
                if( (moveStart.y <= temp_y) && (temp_y <= moveEnd.y) && (prvScaleVector.y <= curScaleVector.y) )
                {
                    curScaleVector.y *= Mathf.Tan(radTan);
                    prvScaleVector.y = curScaleVector.y;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
            else
            {
                if( (moveEnd.y <= temp_y) && (temp_y <= moveStart.y) && (prvScaleVector.y >= curScaleVector.y) )
                {
                    curScaleVector.y *= Mathf.Tan(radTan);
                    prvScaleVector.y = curScaleVector.y;
                }
                else
                {
                    // Do Nothing. -> error scale.
                }
            }
        }
        else
        {
            // Do Nothing. -> error Angle.
        }

        return;
    }

    /// <summary>
    /// Destroys the whole target object, not just a component, at the end of the frame, and only if
    /// it is still assigned.
    /// </summary>
    void OnDestroy()
    {
        if(null != _obj)
        {
            Destroy(_obj);
            _obj = null;
        }
        else
        {
            // Do Nothing. -> _obj NullState.
        }
    }
}
