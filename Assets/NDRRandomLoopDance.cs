/*
 * Attaches to an animator state but does nothing when that state exits.
 */
using UnityEngine;

public class NDRRandomLoopDance : StateMachineBehaviour
{
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
