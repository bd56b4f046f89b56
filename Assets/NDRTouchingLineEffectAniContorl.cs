/*
 * Flashes a set of line objects on touch. A touch shows them and restarts timing; their x scale
 * then widens from 0 to 1.2 and shrinks back to 0, each over smoothFactor seconds. After that, the
 * lines get their initial scale back and are hidden. Only the x component changes, while y and z
 * stay at 12.3 and 1.
 */
using UnityEngine;

public class NDRTouchingLineEffectAniContorl : MonoBehaviour
{
    public GameObject[] _Line;

    public Vector3 initScaleVector;
    public Vector3 variableScaleVector;

    public bool increaseFlag;
    public bool decreaseFlag;

    public float smoothFactor;
    public float aniStartTime;
    
    void Start()
    {
        DeactivateLine();

        // Assigned here, so any inspector values for these public fields are overwritten at start.
        initScaleVector     = new Vector3(0.5f, 12.3f, 1.0f);
        variableScaleVector = new Vector3(0.5f, 12.3f, 1.0f);

        increaseFlag        = false;
        decreaseFlag        = false;

        smoothFactor        = 0.1f;
        aniStartTime        = 0.0f;
    }
    
    void FixedUpdate()
    {
        // While the touch flag stays set, the timer restarts every step and the scale is not
        // updated; growth starts on the first step without the flag.
        if(NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN)
        {
            ActivateLine();

            increaseFlag = true;
            aniStartTime = Time.time;
        }
        else
        {
            if(increaseFlag)
            {
                float aniDuration = (Time.time - aniStartTime) / smoothFactor;
                // Mathf.Lerp clamps its factor to 0..1. With smoothFactor 0.1, 0.05 s after the
                // touch gives 0.6; from 0.1 s on the value is exactly 1.2, which switches to the
                // shrink.
                variableScaleVector.x = Mathf.Lerp(0.0f, 1.2f, aniDuration);
                for(int i = 0; i < _Line.Length; ++i) {
                    _Line[i].transform.localScale = variableScaleVector;
                }

                if(variableScaleVector.x >= 1.2f)
                {
                    increaseFlag    = false;
                    decreaseFlag    = true;
                    aniStartTime    = Time.time;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else if(decreaseFlag)
            {
                float aniDuration = (Time.time - aniStartTime) / smoothFactor;
                variableScaleVector.x = Mathf.Lerp(1.2f, 0.0f, aniDuration);
                for(int i = 0; i < _Line.Length; ++i) {
                    _Line[i].transform.localScale = variableScaleVector;
                }

                // Lerp returns exactly 0 once its factor reaches 1, so the shrink ends
                // smoothFactor seconds after it began.
                if(variableScaleVector.x <= 0.0f)
                {
                    decreaseFlag  = false;
                }
                else
                {
                    // Do Nothing. -> fliter
                }
            }
            else
            {
                for(int i = 0; i < _Line.Length; ++i) {
                    _Line[i].transform.localScale = initScaleVector;
                }
                DeactivateLine();
            }
        }
    }

    private void ActivateLine()
    {
        for(int i = 0; i < _Line.Length; ++i)
        {
            _Line[i].SetActive(true);
        }
    }

    private void DeactivateLine()
    {
        for(int i = 0; i < _Line.Length; ++i)
        {
            _Line[i].SetActive(false);
        }
    }

    void OnDestroy()
    {
        for(int i = 0; i < _Line.Length; ++i)
        {
            GameObject.DestroyImmediate(_Line[i]);
            _Line[i] = null;
        }
    }
}
