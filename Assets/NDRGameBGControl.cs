/*
 * Mirrors each skill's status onto a matching background object on each physics step: entry i of
 * _skillBG is shown only while skill i is RSS_ACTIVE, and is hidden otherwise. The backgrounds are
 * destroyed along with this component.
 */
using UnityEngine;

public class NDRGameSkillBGControl : MonoBehaviour
{
    public GameObject[]     _skillBG;

    void FixedUpdate()
    {
        NDRGameSkillData    __SKILL                 =   NDRGameSkillDataManager.Instance.R_SKILL_DATA;        
        
        // _skillBG needs at least SKILL_COUNT entries, because the loop indexes it by skill
        // number.
        for (int i = 0; i < __SKILL.SKILL_COUNT; i++)
        {
            if (__SKILL.EACH_SKILL_STATUS[i] == NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE)
            {
                _skillBG[i].SetActive(true);
            }
            else
            {
                _skillBG[i].SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        for (int bgIdx = 0; bgIdx < _skillBG.Length; bgIdx++)
        {
            DestroyImmediate(_skillBG[bgIdx]);
            _skillBG[bgIdx] = null;
        }
    }
}
