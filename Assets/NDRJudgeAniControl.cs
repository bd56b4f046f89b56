/*
 * Shows the judge text for the current judge result on one of two note-side effects. On each
 * physics step, the texts update only when the judge manager's animation flag is set and its
 * current effect index equals EffectType. In that case the text whose index equals the judge type
 * is shown and the rest are hidden, while JT_NONE hides all of them. When the flag is off or the
 * index belongs to the other side, the texts keep their previous state.
 */
using UnityEngine;

using TMPro;

public class NDRJudgeAniControl : MonoBehaviour
{
    public int              EffectType;         // 0    :   InNote, 1    :   OutNote

    public GameObject[]     JudgeTextGroup;     // 판정 텍스트는 3개이다 Excellent, Normal, Miss
    public TextMeshPro[]    JudgeTMProText;     // 판정 텍스트는 3개이다 Excellent, Normal, Miss

    bool                    judgeInputFlag;

    void FixedUpdate()
    {
        judgeInputFlag                  =   MSJudgeManager.Instance.isJudgeAniFlag;

        // 판정 텍스트 보이기 활성화
        if (judgeInputFlag == true && EffectType == MSJudgeManager.Instance.curJudgeEffectIdx)
        {
            for (int effectIdx = 0; effectIdx < JudgeTextGroup.Length; effectIdx++)
            { // 텍스트 리스트를 돌면서
                if (MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_NONE)
                {
                    // The judge type's enum value is used directly as an index into
                    // JudgeTextGroup, so the text order must follow the enum order.
                    if (effectIdx == (int)MSJudgeManager.Instance.CUR_JUDGE_TYPE)
                        JudgeTextGroup[effectIdx].SetActive(true);
                    else
                        JudgeTextGroup[effectIdx].SetActive(false);
                }
                else
                {
                    // 텍스트 리스트를 모두 안보이게 비활성화 시킴
                    JudgeTextGroup[effectIdx].SetActive(false);
                }
            }
        }
    }

    void OnDestroy()
    {
        for (int effectIdx = 0; effectIdx < JudgeTextGroup.Length; effectIdx++)
        {
            DestroyImmediate(JudgeTextGroup[effectIdx]);
            JudgeTextGroup[effectIdx] = null;
        }
        JudgeTextGroup = null;

        for (int numIdx = 0; numIdx < JudgeTMProText.Length; numIdx++)
        {
            DestroyImmediate(JudgeTMProText[numIdx]);
            JudgeTMProText[numIdx] = null;
        }
        JudgeTMProText = null;
    }
}
