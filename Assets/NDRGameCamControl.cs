/*
 * Switches the per-skill cameras for a male or a female main character. Start hides every camera
 * up to SKILL_COUNT. On each physics step, camera i of the current character's set is shown only
 * while skill i is active, and camera i of the other set is hidden. When no skill is active, both
 * sets are hidden. Both arrays are indexed by skill number and need at least SKILL_COUNT entries.
 */
using UnityEngine;

public class NDRGameSkillCamControl : MonoBehaviour
{
    /// <summary>
    /// Holds one camera per skill index, used when MAIN_CHARACTOR_IS_MAN is true; skillCamera_Woman
    /// is used otherwise.
    /// </summary>
    public Camera[]      skillCamera_Man;
    public Camera[]      skillCamera_Woman;

    void Start()
    {
        NDRGameSkillData    __SKILL                 =   NDRGameSkillDataManager.Instance.R_SKILL_DATA;

        for (int i = 0; i < __SKILL.SKILL_COUNT; i++)
        {
            skillCamera_Man[i].gameObject.SetActive(false);
            skillCamera_Woman[i].gameObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        NDRGameSkillData    __SKILL                 =   NDRGameSkillDataManager.Instance.R_SKILL_DATA;
        
        // IS_ANY_SKILL_ACTIVE gates the whole update; when it is false, the else branch hides both
        // sets whatever the per-skill flags say.
        if (__SKILL.IS_ANY_SKILL_ACTIVE == true)
        {
            NDRGameData     __GAME_DATA             =   NDRGameDataManager.Instance.R_GAME_DATA;
            
            if (__GAME_DATA.MAIN_CHARACTOR_IS_MAN)
            {
                for (int i = 0; i < __SKILL.SKILL_COUNT; i++)
                {
                    if (__SKILL.IS_SKILL_ACTIVE[i])
                    {
                        skillCamera_Man[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        skillCamera_Man[i].gameObject.SetActive(false);
                    }

                    // Within this branch the other character's camera for the same skill is
                    // hidden, so only the current character's set can show a skill camera.
                    skillCamera_Woman[i].gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < __SKILL.SKILL_COUNT; i++)
                {
                    if (__SKILL.IS_SKILL_ACTIVE[i])
                    {
                        skillCamera_Woman[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        skillCamera_Woman[i].gameObject.SetActive(false);
                    }

                    skillCamera_Man[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < __SKILL.SKILL_COUNT; i++)
            {
                skillCamera_Man[i].gameObject.SetActive(false);
                skillCamera_Woman[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroys the Camera components held in both arrays and clears the references; the arrays
    /// themselves stay allocated.
    /// </summary>
    void OnDestroy()
    {
        for (int camIdx = 0; camIdx < skillCamera_Man.Length; camIdx++)
        {
            DestroyImmediate(skillCamera_Man[camIdx]);
            skillCamera_Man[camIdx] = null;
        }

        for (int camIdx = 0; camIdx < skillCamera_Woman.Length; camIdx++)
        {
            DestroyImmediate(skillCamera_Woman[camIdx]);
            skillCamera_Woman[camIdx] = null;
        }
    }
}
