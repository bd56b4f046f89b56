/*
 * Holds short-lived per-skill trigger flags shared by the skill animation components. There are
 * five flag families: ready, ready roof, active, active roof and gauge gain. Each family has three
 * slots, which NDRSkillColorAniComponent indexes as stamina, defence and performance. Consumers or
 * other code set a flag to true. Each FixedUpdate, this component counts how long the flag has
 * been raised and clears it after a fixed number of steps. Instance either finds the scene object
 * or builds one with arrays of length 3.
 */
using UnityEngine;

/// <summary>
/// ------------------------------------------------------------------------
/// 기능 : 
///     - 각 객체의 행동을 제어하는 플래그 ( 인터렉션 등 )
/// 
///    기본적인 FixedUpdate 원리
///    초기 상태를 알려주는 bool 변수가 있다.
///    각각의 변수는 monobehavior를 상속하고있는 컴포넌트 내에서 호출을 시작한다.
///    상태를 알려주는 bool이 TURE로 변경될 경우 각 컴포넌트는 한번 값을 읽어 어떤일을 그 애니메이션을 수행 할 지 결정한다.
///
/// ------------------------------------------------------------------------
/// </summary>

public class NDRSkillFlagControlComponent : MonoBehaviour
{
    #region Public variable -----------------
    /// <summary>
    /// Each bool array is paired with the int array after it. The counter tracks how many fixed
    /// steps its flag has stayed raised.
    /// </summary>
    public bool[] readyInitFlag;
    public int[] readyCnt;
    public bool[] readyRoofInitFlag;
    public int[] readyRoofCnt;
    
    public bool[] activeInitFlag;
    public int[] activeCnt;
    public bool[] activeRoofInitFlag;
    public int[] activeRoofCnt;

    public bool[] skillGaugeGainInitFlag;
    public int[] skillGaugeGainCnt;
    #endregion

    #region Private variable ----------------
    static NDRSkillFlagControlComponent instance = null;
    #endregion

    #region Proprty  ------------------
    public static NDRSkillFlagControlComponent Instance
    {
        get
        {
            if (instance == null)
            {
                // Reuses a component already in the scene. Its arrays then come from the inspector
                // and need at least three entries, or Start and FixedUpdate index past their end.
                instance = FindObjectOfType(typeof(NDRSkillFlagControlComponent)) as NDRSkillFlagControlComponent;
                if (instance == null)
                {
                    // Only this fallback path allocates the arrays, with three slots each.
                    GameObject obj = new GameObject();
                    instance = obj.AddComponent<NDRSkillFlagControlComponent>();
                    instance.name = "NDR_SKILL_FLAG_CONTROL";
                    instance.readyInitFlag = new bool[3];
                    instance.readyCnt = new int[3];
                    instance.readyRoofInitFlag = new bool[3];
                    instance.readyRoofCnt = new int[3];
                    instance.activeInitFlag = new bool[3];
                    instance.activeCnt = new int[3];
                    instance.activeRoofInitFlag = new bool[3];
                    instance.activeRoofCnt = new int[3];
                    instance.skillGaugeGainInitFlag = new bool[3];
                    instance.skillGaugeGainCnt = new int[3];
                }
            }
            return instance;
        }
    }
    #endregion

    #region unity function ;
    void Start()
    {
        // Every counter starts at 0, so the first raise of a flag lasts one step less than later
        // raises.
        for (int j = 0; j < 3; j++)
        {
            readyCnt[j] = 0;
            activeCnt[j] = 0;
            activeRoofCnt[j] = 0;
            readyRoofCnt[j] = 0;
            skillGaugeGainCnt[j] = 0;
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < 3; i++)
        {
            if (readyInitFlag[i])
            {
                readyCnt[i]++;
                // Trace: after Start the counter goes 1, 2, 3 and the flag clears on the third
                // step. Later raises start from -1, go 0, 1, 2, 3, and last four steps.
                if (readyCnt[i] > 2)
                {
                    readyCnt[i] = -1;
                    readyInitFlag[i] = false;
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            if (activeInitFlag[i])
            {
                activeCnt[i]++;
                // Active flags use a limit of 3, so the first raise lasts four steps and later
                // raises last five.
                if (activeCnt[i] > 3)
                {
                    activeCnt[i] = -1;
                    activeInitFlag[i] = false;
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            if (readyRoofInitFlag[i])
            {
                readyRoofCnt[i]++;
                if (readyRoofCnt[i] > 2)
                {
                    readyRoofCnt[i] = -1;
                    readyRoofInitFlag[i] = false;
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            if (activeRoofInitFlag[i])
            {
                activeRoofCnt[i]++;
                if (activeRoofCnt[i] > 3)
                {
                    activeRoofCnt[i] = -1;
                    activeRoofInitFlag[i] = false;
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            if (skillGaugeGainInitFlag[i])
            {
                skillGaugeGainCnt[i]++;
                // Gauge-gain flags have the longest window: six steps for the first raise and
                // seven for later ones.
                if (skillGaugeGainCnt[i] > 5)
                {
                    skillGaugeGainCnt[i] = -1;
                    skillGaugeGainInitFlag[i] = false;
                }
            }
        }
    }
    #endregion
}
