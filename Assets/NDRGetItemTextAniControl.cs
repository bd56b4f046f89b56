/*
 * Hands the coin and gift pickup text animators to NDRGameScript at start and destroys those
 * Animator components when this object is destroyed.
 */
using UnityEngine;

public class NDRGetItemTextAniControl : MonoBehaviour {
	public Animator 			_giftGetTextAni ;
	public Animator 			_coinGetTextAni ;
	
	// Use this for initialization
	void Start () {
		NDRGameScript.Instance.coinTextAnim = _coinGetTextAni ;
		NDRGameScript.Instance.giftTextAnim = _giftGetTextAni ;
	}
	
	void OnDestroy () {
		DestroyImmediate(_giftGetTextAni) ;
		_giftGetTextAni = null ;
		DestroyImmediate( _coinGetTextAni ) ;
		_coinGetTextAni = null ;
	}
}
