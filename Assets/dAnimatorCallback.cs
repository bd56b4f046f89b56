using System;
using UnityEngine;

// 애니메이터 상태에 들어갈 때 Callback 을 부른다.
public class dAnimatorCallback : StateMachineBehaviour
{
	public event Action<AnimatorStateInfo> Callback;

	/// <summary>
	/// Subscribers get the state info each time this state is entered, including re-entries.
	/// </summary>
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (Callback != null)
			Callback(stateInfo);
	}
}
