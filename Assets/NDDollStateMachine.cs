/*
 * Forwards Animator state enter and exit callbacks to C# events, dropping the layer index. Each
 * event fires only when it has subscribers.
 */
using System;
using UnityEngine;

/// <summary>
/// ドールのAnimatorのステート開始・終了をNDDollに知らせる
/// </summary>
public class NDDollStateMachine : StateMachineBehaviour
{
    /// <summary>
    /// Subscribers get the animator and state info for transitions on every layer.
    /// </summary>
    public event Action<Animator, AnimatorStateInfo> OnAnimStateEnter;
    public event Action<Animator, AnimatorStateInfo> OnAnimStateExit;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimStateEnter != null) OnAnimStateEnter(animator, stateInfo);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimStateExit != null) OnAnimStateExit(animator, stateInfo);
    }
}
