/*
 * On entering the state machine and on every state exit, this writes a random integer from 1 up to
 * MaxAnim - 1 into the Trigger parameter; MaxAnim 4 picks 1, 2 or 3.
 */
using UnityEngine;

public class NDGameStateMachine : StateMachineBehaviour
{
    public int MaxAnim = 0;
    public string Trigger;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        animator.SetInteger(Trigger, Random.Range(1, MaxAnim));
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(Trigger, Random.Range(1, MaxAnim));
    }
}
