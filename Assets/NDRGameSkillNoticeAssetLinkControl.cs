/*
 * Gives the six ready and active skill notice arrays to NDRGameScript at start, then hides the
 * first three objects of each. NDRGameScript gets references to these same array objects. So the
 * slots nulled on destroy read as null through its fields as well, and not just through this
 * component's fields.
 */
using UnityEngine;

public class NDRGameSkillNoticeAssetLinkControl : MonoBehaviour {
	

	public GameObject[] _ReadyNoticeSkill_1;
	public GameObject[] _ReadyNoticeSkill_2;
	public GameObject[] _ReadyNoticeSkill_3;
	public GameObject[] _ActiveNoticeSkill_1;
	public GameObject[] _ActiveNoticeSkill_2;
	public GameObject[] _ActiveNoticeSkill_3;


	// Use this for initialization
	void Start () {

		NDRGameScript.Instance._ReadyNoticeSkill_1 = _ReadyNoticeSkill_1;
		
		NDRGameScript.Instance._ReadyNoticeSkill_2 = _ReadyNoticeSkill_2;
		
		NDRGameScript.Instance._ReadyNoticeSkill_3 = _ReadyNoticeSkill_3;
		
		NDRGameScript.Instance._ActiveNoticeSkill_1 = _ActiveNoticeSkill_1;
		
		NDRGameScript.Instance._ActiveNoticeSkill_2 = _ActiveNoticeSkill_2;
		
		NDRGameScript.Instance._ActiveNoticeSkill_3 = _ActiveNoticeSkill_3;


		// Indices 0 to 2 are fixed, so each of the six arrays needs at least three assigned
		// elements, or Start stops at the first bad index and leaves the rest shown.
		for(int i = 0; i < 3; i++){

			_ReadyNoticeSkill_1[i].SetActive (false);
			_ReadyNoticeSkill_2[i].SetActive (false);
			_ReadyNoticeSkill_3[i].SetActive (false);
			
			_ActiveNoticeSkill_1[i].SetActive (false);
			_ActiveNoticeSkill_2[i].SetActive (false);
			_ActiveNoticeSkill_3[i].SetActive (false);
		}

	}

	void OnDestroy()
	{
		// These are the arrays NDRGameScript also holds, so clearing slots here empties them for
		// it too, while setting the fields to null afterwards only drops this component's
		// references.
		for(int i = 0; i < 3; i++){
			
			_ReadyNoticeSkill_1[i] = null;
			_ReadyNoticeSkill_2[i] = null;
			_ReadyNoticeSkill_3[i] = null;
			
			_ActiveNoticeSkill_1[i] = null;
			_ActiveNoticeSkill_2[i] = null;
			_ActiveNoticeSkill_3[i] = null;
		}


		_ReadyNoticeSkill_1 = null;
		_ReadyNoticeSkill_2 = null;
		_ReadyNoticeSkill_3 = null;
		 
		_ActiveNoticeSkill_1 = null;
		_ActiveNoticeSkill_2 = null;
		_ActiveNoticeSkill_3 = null;

	}


}
