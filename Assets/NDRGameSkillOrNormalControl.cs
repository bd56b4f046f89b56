/*
 * Chooses which camera group and which camera are active from the sound status, the pause,
 * settings and result panels, and the per-skill status list. It also publishes whether any skill
 * is active through IS_ANY_SKILL_ACTIVE, which the character controller reads to move the side
 * characters. Start sets the pre-play layout, and FixedUpdate re-applies the full on/off pattern
 * every physics tick. Because of that, the layout always follows the current state rather than
 * only its transitions.
 */
using UnityEngine;

public class NDRGameSkillOrNormalControl : MonoBehaviour {
	public GameObject[] 		_camGroup ;
	public Camera[] 			_cam ;
	
	/// <summary>
	/// Per-skill flags: 1 means not active and 0 means active. checkTAndFVal is their product, so
	/// it is 0 as soon as any skill is active. The array has three slots, so SKILL_COUNT must not
	/// exceed 3.
	/// </summary>
	private int[] checkTAndF ;
	private int checkTAndFVal ;	
	
	// Use this for initialization
	void Start () {
		checkTAndF = new int[3] ;
		for(int i = 0 ; i < 3 ; i ++) {
			checkTAndF[i] = 1 ;
		}	
		checkTAndFVal = 1 ;
			
		if(!NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL) {
			_camGroup[0].SetActive(true) ;
			_camGroup[1].SetActive(false) ;
			_camGroup[2].SetActive(false) ;
			_camGroup[3].SetActive(false) ;
		} else {
			// In rehearsal every camera group starts off until FixedUpdate picks one.
			for(int i = 0 ; i < _camGroup.Length ; i++) {
				_camGroup[i].SetActive(false) ;
			}
		}
	}
	
	void FixedUpdate () {
		// While the sound is stopped, normal play shows group 0 with camera 0, and rehearsal shows
		// group 1 with no extra camera.
		if(NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.STOP) {
			if(!NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL) {
				
				_camGroup[0].SetActive(true) ;
				_camGroup[1].SetActive(false) ;
				_camGroup[2].SetActive(false) ;
				_camGroup[3].SetActive(false) ;
				
				_cam[0].gameObject.SetActive(true) ;
				_cam[1].gameObject.SetActive(false) ;
				_cam[2].gameObject.SetActive(false) ;
			} else {
				
				_camGroup[0].SetActive(false) ;
				_camGroup[1].SetActive(true) ;
				_camGroup[2].SetActive(false) ;
				_camGroup[3].SetActive(false) ;
				
				_cam[0].gameObject.SetActive(false) ;
				_cam[1].gameObject.SetActive(false) ;
				_cam[2].gameObject.SetActive(false) ;
			}
		} else {		
			if(!NDRGameScript.Instance._gameResultPanel.activeSelf) {
				// Reset to 1 each tick before multiplying. For example, statuses idle, active,
				// idle give 1*1*0*1 = 0, which counts as a skill being active.
				checkTAndFVal = 1 ;
				for(int index = 0 ; index < NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_COUNT ; index++) {
					//if status equal NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE
					if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[index] == NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE) {
						checkTAndF[index] = 0 ;
						checkTAndFVal *= checkTAndF[index] ;
					} else {
						checkTAndF[index] = 1 ;
						checkTAndFVal *= checkTAndF[index] ;
					}
				}
				
				// IS_ANY_SKILL_ACTIVE is written only inside this branch, so while the pause or
				// settings panel is open it keeps the value from the last unpaused tick.
				if( !NDRGameScript.Instance._gamePausePanel.activeSelf &&  !NDRGameScript.Instance._gameSettingPanel.activeSelf) {
					
						// Any active skill selects group 2 with camera 1; no active skill selects
						// group 1 with no camera from _cam enabled.
						if(checkTAndFVal == 0) {
							NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_ANY_SKILL_ACTIVE = true ;
						
							_camGroup[0].SetActive(false) ;
							_camGroup[1].SetActive(false) ;
							_camGroup[2].SetActive(true) ;
							_camGroup[3].SetActive(false) ;
							
							_cam[0].gameObject.SetActive(false) ;
							_cam[1].gameObject.SetActive(true) ;
							_cam[2].gameObject.SetActive(false) ;
						} else if(checkTAndFVal == 1) {
							NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_ANY_SKILL_ACTIVE = false ;
							
							_camGroup[0].SetActive(false) ;
							_camGroup[1].SetActive(true) ;
							_camGroup[2].SetActive(false) ;
							_camGroup[3].SetActive(false) ;
							
							_cam[0].gameObject.SetActive(false) ;
							_cam[1].gameObject.SetActive(false) ;
							_cam[2].gameObject.SetActive(false) ;
						}
					} else {
						// With pause or settings open, every group and camera is switched off.
						_camGroup[0].SetActive(false) ;
						_camGroup[1].SetActive(false) ;
						_camGroup[2].SetActive(false) ;
						_camGroup[3].SetActive(false) ;
						
						_cam[0].gameObject.SetActive(false) ;
						_cam[1].gameObject.SetActive(false) ;
						_cam[2].gameObject.SetActive(false) ;
					}
			} else {
				// Once the result panel is visible, group 3 and camera 2 are shown, whatever the
				// skill state.
				_camGroup[0].SetActive(false) ;
				_camGroup[1].SetActive(false) ;
				_camGroup[2].SetActive(false) ;
				_camGroup[3].SetActive(true) ;
				
				_cam[0].gameObject.SetActive(false) ;
				_cam[1].gameObject.SetActive(false) ;
				_cam[2].gameObject.SetActive(true) ;
			}
		}
	}
	
	void OnDestory () {
		for(int i = 0 ; i < _camGroup.Length ; i++) {
			// Each camera group and camera is destroyed and its slot cleared before the array
			// reference itself is dropped.
			DestroyImmediate(_camGroup[i]) ;
			_camGroup[i] = null ;
		}
		_camGroup = null ;
		
		for(int i = 0 ; i < _cam.Length ; i++) {
			DestroyImmediate(_cam[i]) ;
			_cam[i] = null ;
		}
		_cam = null ;
	}
}
