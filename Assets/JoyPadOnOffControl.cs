/*
 * Sets the joypad, skill effect and two group objects from shared state each physics step. After
 * the result is called, only joyPadGroup is hidden, and while the sound status is 0 the pad and
 * both groups are hidden. Otherwise the pad is shown and quality decides the rest: at 0 the skill
 * effect and both groups are off, and at nonzero quality both groups are on.
 */
using UnityEngine;
using static MSSound;

public class NDRJoyPadOnOffControl : MonoBehaviour
{
    public GameObject joyPadGroup;
    public GameObject skillActiveEffect;
    public GameObject group1;
    public GameObject group2;

    /// <summary>
    /// Every object is null-checked in this method, so any of the four may be left unassigned.
    /// </summary>
    private void FixedUpdate()
    {

        // Once the result is called, the skill effect and groups are left in whatever state they
        // had.
        if (NDRGameScript.Instance.isResultCall)
        {
            if(joyPadGroup != null)
            {
                joyPadGroup.SetActive(false);
            }
        }
        else
        {
            if ((int)NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == 0)
            {
                if (joyPadGroup != null)
                {
                    joyPadGroup.SetActive(false);
                }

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
                int qulity = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY;
                if (qulity != 0)//옥타고나 하이일때
                {
                    if (joyPadGroup != null)
                    {
                        joyPadGroup.SetActive(true);
                    }

                    if (skillActiveEffect != null)
                    {
                        // Only quality 1 or 2 turns the skill effect on; any other nonzero value
                        // leaves its state unchanged.
                        if (qulity == 1)
                        {
                            skillActiveEffect.SetActive(true);
                        }
                        else if (qulity == 2)
                        {
                            skillActiveEffect.SetActive(true);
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
                else//옥타고나 헤비가 아닐때
                {
                    if (joyPadGroup != null)
                    {
                        joyPadGroup.SetActive(true);
                    }

                    if (skillActiveEffect != null)
                    {
                        skillActiveEffect.SetActive(false);
                    }

                    if (group1 != null)
                    {
                        group1.SetActive(false);
                    }

                    if (group2 != null)
                    {
                        group2.SetActive(false);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Destroys the pad with deferred Destroy and the other three objects immediately, clearing
    /// each field.
    /// </summary>
    private void OnDestory()
    {
        UnityEngine.Object.Destroy(joyPadGroup);
        joyPadGroup = null;

        UnityEngine.Object.DestroyImmediate(skillActiveEffect);
        skillActiveEffect = null;

        UnityEngine.Object.DestroyImmediate(group1);
        group1 = null;

        UnityEngine.Object.DestroyImmediate(group2);
        group2 = null;
    }

}
