/*
 * Tweens this GameObject to a local position through iTween, with the given duration, delay and
 * easing, and can name a completion method to call on another object.
 */
using UnityEngine;
using System.Collections;

public class dMoveTo : MonoBehaviour {

	public void MoveTo(float time, float delay, Vector3 TargetPos, iTween.EaseType easeType, string callFuncName, GameObject targetObj)
	{

		if (this != null) {
			Hashtable moveToHash = new Hashtable();
			
			moveToHash.Add ("time", time);
			moveToHash.Add ("position", TargetPos);
			moveToHash.Add ("easetype", easeType);
			moveToHash.Add ("delay", delay);
			moveToHash.Add ("islocal", true);
			
			// Without a target object no completion callback is registered, even if a name is
			// given.
			if (targetObj != null) {
				moveToHash.Add ("oncomplete", callFuncName);
				moveToHash.Add ("oncompletetarget", targetObj);
			}
			
			iTween.MoveTo (gameObject, moveToHash);
		}
	}
}
