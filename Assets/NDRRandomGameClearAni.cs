/*
 * On state machine entry, each of NDRGameScript's first three character animators gets its own
 * random concertSuccess value of 1 or 2, because the integer Random.Range excludes its maximum.
 */
using UnityEngine;

public class NDRRandomGameClearAni : StateMachineBehaviour
{
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		int targetRandom = Random.Range(1, 3);
		NDRGameScript.Instance.chaAnim[0].SetInteger("concertSuccess", targetRandom);
		
		targetRandom = Random.Range(1, 3);
		NDRGameScript.Instance.chaAnim[1].SetInteger("concertSuccess", targetRandom);
		
		targetRandom = Random.Range(1, 3);
		NDRGameScript.Instance.chaAnim[2].SetInteger("concertSuccess", targetRandom);
	}
}
