/*
 * Gives its direction effect array to NDRGameScript at start; the destroy loop nulls the slots of
 * that same shared array.
 */
using UnityEngine;

public class NDRGameNoteDirectionAniControl : MonoBehaviour {

	public GameObject[] _directionEffect;

	// Use this for initialization
	void Start () {

		NDRGameScript.Instance._directionEffect = _directionEffect;
	
	}

	void OnDestroy()
	{
		if (_directionEffect != null) {

			for(var i = 0; i < _directionEffect.Length;i++){

				_directionEffect[i] = null;

			}
			
			_directionEffect = null;


		}
	}


}
