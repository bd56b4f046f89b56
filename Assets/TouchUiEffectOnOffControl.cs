/*
 * Switches touch effect objects on and off from the judge manager's state on each fixed step. When
 * the judge animation flag is set and EffectType matches the current effect index, Basic is shown,
 * and either TouchEff slot 0 or slots 1 and 2 are chosen by the judgement. In that same case,
 * Speical follows the special note flag. Independently, a Miss hides everything, and any other
 * judgement shows Basic again once the score is non-zero.
 */
using UnityEngine;

public class TouchUiEffectOnOffControl : MonoBehaviour
{
    public int EffectType;
    /// <summary>
    /// Needs at least three entries, since slots 0, 1 and 2 are indexed directly.
    /// </summary>
    public GameObject[] TouchEff;
    public GameObject Basic;
    public GameObject Speical;

    private bool judgeInputFlag;

    void Start()
    {
    }

    void FixedUpdate()
    {
        judgeInputFlag = MSJudgeManager.Instance.isJudgeAniFlag;

        if (judgeInputFlag)
        {
            if ((EffectType == MSJudgeManager.Instance.curJudgeEffectIdx))
            {
                Basic.SetActive(true);

                // Perfect shows only slot 0, and other non-Miss judgements show slots 1 and 2. A
                // Miss changes nothing here and is handled below.
                if (MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_PERFECT)
                {
                    TouchEff[0].SetActive(true);
                    TouchEff[1].SetActive(false);
                    TouchEff[2].SetActive(false);
                }
                else if (MSJudgeManager.Instance.CUR_JUDGE_TYPE != MSJudgeManager.JudgeType.JT_MISS)
                {
                    TouchEff[0].SetActive(false);
                    TouchEff[1].SetActive(true);
                    TouchEff[2].SetActive(true);
                }

                if (NDRGameDataManager.Instance.R_GAME_DATA.IS_SPECIAL_NOTE_TOUCH)
                {
                    Speical.SetActive(true);
                }
                else
                {
                    Speical.SetActive(false);
                }
            }
            else
            {
                // Do Nothing. -> about effectType diferrence.
            }
        }
        else
        {
            // Do Nothing. -> about judge about no touch time.
        }

        if (MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_MISS)
        {
            Basic.SetActive(false);

            for (int i = 0; i < TouchEff.Length; ++i)
            {
                TouchEff[i].SetActive(false);
                // Speical is hidden inside the loop, so with an empty TouchEff array a Miss leaves
                // it as it was.
                Speical.SetActive(false);
            }
        }
        else
        {
            if (NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE != 0)
            {
                Basic.SetActive(true);
            }
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < TouchEff.Length; ++i)
        {
            GameObject.DestroyImmediate(TouchEff[i]);
            TouchEff[i] = null;
        }

        GameObject.DestroyImmediate(Basic);
        Basic = null;

        GameObject.DestroyImmediate(Speical);
        Speical = null;
    }
}
