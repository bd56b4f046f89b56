/*
 * Moves this object to its parent's position at start, or leaves it in place when it has no
 * parent.
 */
using UnityEngine;

public class NDRSkillHandTailControl : MonoBehaviour {
	private Transform handTrans ;
	
	// Use this for initialization
	void Start () {
		handTrans = this.gameObject.transform.parent != null ? this.gameObject.transform.parent : this.gameObject.transform ;
		this.gameObject.transform.position = handTrans.position ;
	}
	
	void OnDestroy() {
		Destroy(handTrans) ;
		handTrans = null ;	
	}
}
