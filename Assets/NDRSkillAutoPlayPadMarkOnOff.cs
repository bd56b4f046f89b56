/*
 * Shows the auto-play mark while the first skill slot is active and fires a single warning
 * animation when that skill is close to ending. Only index 0 is checked by both loops, so other
 * skill slots never affect the mark.
 */
using UnityEngine;

public class NDRSkillAutoPlayPadMarkOnOff : MonoBehaviour {
	public GameObject 			_objAutoPlayMark ;
	public Animator 			_autoTimeWarning ;
	
	/// <summary>
	/// Keeps the warning to one trigger per activation; it is cleared whenever the skill is
	/// inactive, so the next activation can warn again.
	/// </summary>
	private bool flag ;
	
	// Use this for initialization
	void Start () {
		for(int index = 0 ; index < 1 ; index++) {
			if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[index]) {
				_objAutoPlayMark.SetActive(true) ;
			} else {
				_objAutoPlayMark.SetActive(false) ;
			}
			
		}
	}

	void FixedUpdate () {
		for(int index = 0 ; index < 1 ; index++) {
			if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[index]) {
				_objAutoPlayMark.SetActive(true) ;
				
				// active 시점 + skill duration
				NDRGameSkillData rSkillData = NDRGameSkillDataManager.Instance.R_SKILL_DATA ;
				float currentTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME ;
				// The skill's end time is its activation stamp plus its duration. CUR_TIME is
				// compared against it in the same units.
				float skillActiveEndTimeMs = rSkillData.SKILL_ACTIVE_TIME_STAMP[index] + rSkillData.SKILL_TIME[index] ;
				// 수식 앞으로 땡김. 2014-09-22 
				if(currentTime + 3.5f >= skillActiveEndTimeMs && !flag) {
					flag = true ;
					//animation 3.5초 전에 시작 
					_autoTimeWarning.SetTrigger("auto_time_alert") ;
				}
			} else {
				flag = false ;
				_objAutoPlayMark.SetActive(false) ;
			}
		}
	}
	
	void OnDestroy () {
		// Destroys the mark object and the Animator component, then clears both references.
		DestroyImmediate( _objAutoPlayMark) ;
		_objAutoPlayMark = null ;
		DestroyImmediate( _autoTimeWarning) ;
		_autoTimeWarning = null ;
	}
}
