/*
 * On state machine entry, draws one random skillFinalMotion value from 0 to 2 and gives that same
 * value to all three character animators. Entering a single state does nothing.
 */
using UnityEngine;

public class NDRRandomSkillFinalDance : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		int targetRandom = Random.Range(0, 3);

		NDRGameScript.Instance.chaAnim[0].SetInteger("skillFinalMotion", targetRandom);

		NDRGameScript.Instance.chaAnim[1].SetInteger("skillFinalMotion", targetRandom);

		NDRGameScript.Instance.chaAnim[2].SetInteger("skillFinalMotion", targetRandom);
	}
}
