/*
 * Sets pad and warning visibility from shared game state each physics step. After the result is
 * called, only joyPadGroup is hidden. While the sound status is 0, both groups are hidden.
 * Otherwise both groups are shown, and the life warning appears when life is at or below 30% of
 * maximum and is hidden above that.
 */
using UnityEngine;

public class NDRJoyPadBackOnOffControl : MonoBehaviour
{
    public GameObject joyPadGroup;
    public GameObject group1;
    public GameObject group2;
    public GameObject objlifeWarning;
    

    private void FixedUpdate()
    {
        if (NDRGameScript.Instance.isResultCall)
        {
            if(joyPadGroup != null)
            {
                joyPadGroup.SetActive(false);
            }
        }
        else
        {
            // The status is compared by its integer value; every status other than 0 takes the
            // showing branch.
            if ((int)NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == 0)
            {
                if (group1 != null)
                {
                    group1.SetActive(false);
                }

                if (group2 != null)
                {
                    group2.SetActive(false);
                }

            }
            else
            {
                float cur_life = NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_LIFE;
                float max_life = NDRGameDataManager.Instance.R_GAME_DATA.R_CHARACTER_MAX_LIFE;
                // Example: with a maximum life of 200 the threshold is 60, so the warning shows at
                // life 60 and below.
                float life_dangerVal = max_life * 0.3f;

                if(cur_life <= life_dangerVal)
                {
                    // The activeSelf checks skip SetActive when the warning is already in the
                    // wanted state.
                    if(objlifeWarning != null && objlifeWarning.activeSelf == false)
                    {
                        objlifeWarning.SetActive(true);
                    }
                }
                else
                {
                    if (objlifeWarning != null && objlifeWarning.activeSelf == true)
                    {
                        objlifeWarning.SetActive(false);
                    }

                }

                if (group1 != null)
                {
                    group1.SetActive(true);
                }

                if (group2 != null)
                {
                    group2.SetActive(true);
                }
            }        
        }
    }

    /// <summary>
    /// Uses deferred Destroy for the warning and pad group and DestroyImmediate for the two groups,
    /// clearing each field.
    /// </summary>
    private void OnDestroy()
    {
        if(objlifeWarning != null)
        {
            UnityEngine.Object.Destroy(objlifeWarning);
            objlifeWarning = null;
        }

        if(joyPadGroup != null)
        {
            UnityEngine.Object.Destroy(joyPadGroup);
            joyPadGroup = null;
        }

        if (group1 != null)
        {
            UnityEngine.Object.DestroyImmediate(group1);
            group1 = null;
        }

        if (group2 != null)
        {
            UnityEngine.Object.DestroyImmediate(group2);
            group2 = null;
        }
    }
}
