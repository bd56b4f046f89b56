/*
 * Shows the character's left and right hand and tail effect objects according to graphics quality
 * and active skill. Start applies the current quality, and each physics step re-applies only when
 * R_GAME_QUALITY differs from the last applied value. At nonzero quality, one left and right pair
 * at the same index is switched on, chosen by the first true flag among the first three
 * IS_SKILL_ACTIVE entries. At quality 0, or with none of those flags set, all six objects are off.
 */
using UnityEngine;
using static MSSound;

public class NDRGameMainCharacterContorl : MonoBehaviour
{
    public GameObject[] handTailEffect_Left;
    public GameObject[] handTailEffect_Right;

    /// <summary>
    /// Last applied quality; because only this is compared, a change in skill flags alone does not
    /// re-run the selection.
    /// </summary>
    private int prvQ;
    private int curQ;
    // Use this for initialization
    void Start()
    {
        prvQ = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY;
        curQ = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY;
        setHandTailOnOff(curQ);
    }

    private void FixedUpdate()
    {
        curQ = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY;
        if(prvQ != curQ)
        {
            setHandTailOnOff(curQ);
        }

    }

    /// <summary>
    /// Each array must hold at least three objects, with index 0, 1 and 2 matching skill flags 0, 1
    /// and 2. Earlier flags win: if flags 0 and 2 are both set, only index 0 is shown.
    /// </summary>
    private void setHandTailOnOff(int qulity)
    {
        prvQ = curQ;
        if (qulity != 0)//옥타고나 하이일때
        {
            //left
            if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[0])//TAIL
            {
                handTailEffect_Left[0].SetActive(true);
                handTailEffect_Left[1].SetActive(false);
                handTailEffect_Left[2].SetActive(false);


                handTailEffect_Right[0].SetActive(true);
                handTailEffect_Right[1].SetActive(false);
                handTailEffect_Right[2].SetActive(false);
            }
            else if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[1])//HAND
            {
                handTailEffect_Left[0].SetActive(false);
                handTailEffect_Left[1].SetActive(true);
                handTailEffect_Left[2].SetActive(false);

                handTailEffect_Right[0].SetActive(false);
                handTailEffect_Right[1].SetActive(true);
                handTailEffect_Right[2].SetActive(false);
            }
            else if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[2])//TAIL + HAND
            {
                handTailEffect_Left[0].SetActive(false);
                handTailEffect_Left[1].SetActive(false);
                handTailEffect_Left[2].SetActive(true);

                handTailEffect_Right[0].SetActive(false);
                handTailEffect_Right[1].SetActive(false);
                handTailEffect_Right[2].SetActive(true);
            }
            else
            {
                //left
                handTailEffect_Left[0].SetActive(false);
                handTailEffect_Left[1].SetActive(false);
                handTailEffect_Left[2].SetActive(false);

                handTailEffect_Right[0].SetActive(false);
                handTailEffect_Right[1].SetActive(false);
                handTailEffect_Right[2].SetActive(false);
            }
        }
        else//옥타고나 헤비가 아닐때
        {
            //left
            handTailEffect_Left[0].SetActive(false);
            handTailEffect_Left[1].SetActive(false);
            handTailEffect_Left[2].SetActive(false);

            handTailEffect_Right[0].SetActive(false);
            handTailEffect_Right[1].SetActive(false);
            handTailEffect_Right[2].SetActive(false);
        }
    }

    /// <summary>
    /// Destroys every effect object immediately and clears its slot.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < handTailEffect_Left.Length; i++)
        {
            UnityEngine.Object.DestroyImmediate(handTailEffect_Left[i]);
            handTailEffect_Left[i] = null;
        }

        for (int i = 0; i < handTailEffect_Right.Length; i++)
        {
            UnityEngine.Object.DestroyImmediate(handTailEffect_Right[i]);
            handTailEffect_Right[i] = null;
        }
    }

   

}
