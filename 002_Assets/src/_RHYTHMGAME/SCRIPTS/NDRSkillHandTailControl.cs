using UnityEngine;

public class NDRSkillHandTailControl : MonoBehaviour {
	private Transform handTrans ;
	
	// Use this for initialization
	void Start () {
		handTrans = this.gameObject.GetComponentInParent<Transform>() ;
		this.gameObject.transform.localPosition = handTrans.transform.localPosition  ;
	}
	
	void OnDestroy() {
		Destroy(handTrans) ;
		handTrans = null ;	
	}
}
