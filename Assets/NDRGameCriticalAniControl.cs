/*
 * Shows at most one of three critical-effect objects on each physics step, chosen by which skill
 * is active together with its matching critical flag. The checks run in order: skill 0 with
 * stamina critical, then skill 1 with defence critical, then skill 2 with performance critical.
 * The first pair that holds wins and later pairs are ignored. When none holds, all three are
 * hidden.
 */
using UnityEngine;

public class NDRGameSkillCriticalAniControl : MonoBehaviour
{
    /// <summary>
    /// Needs at least three entries; entry n is the effect for skill n.
    /// </summary>
    public GameObject[]         skillCriticalEffect;

	// Use this for initialization
	void Start ()
    {
    }
	
    void FixedUpdate()
    {
        // For example, with skills 0 and 1 both active and both the stamina and defence flags set,
        // only effect 0 is shown.
        if ((NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[0] == true)
                &&
            (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_STAMINA_CRITICAL == true)) // 스테미나 게이지
        {
            if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[0] == true)
            {
                skillCriticalEffect[0].SetActive(true);
                skillCriticalEffect[1].SetActive(false);
                skillCriticalEffect[2].SetActive(false);
            }
        }
        else if ((NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[1] == true)
                &&
            (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_DEFENCE_CRITICAL == true))
        {
            if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[1] == true)
            {
                skillCriticalEffect[0].SetActive(false);
                skillCriticalEffect[1].SetActive(true);
                skillCriticalEffect[2].SetActive(false);
            }
        }
        else if ((NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[2] == true)
                &&
            (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_PERFORMANCE_CRITICAL == true))
        {
            if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[2] == true)
            {
                skillCriticalEffect[0].SetActive(false);
                skillCriticalEffect[1].SetActive(false);
                skillCriticalEffect[2].SetActive(true);
            }
        }
        else
        {
            skillCriticalEffect[0].SetActive(false);
            skillCriticalEffect[1].SetActive(false);
            skillCriticalEffect[2].SetActive(false);
        }
    }

    /// <summary>
    /// Destroys each effect object together with this component.
    /// </summary>
    void OnDestroy()
    {
        for (int curtIdx = 0; curtIdx < skillCriticalEffect.Length; curtIdx++)
        {
            DestroyImmediate(skillCriticalEffect[curtIdx]);
            skillCriticalEffect[curtIdx] = null;
        }
    }
}
