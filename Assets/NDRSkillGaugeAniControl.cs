/*
 * Drives the three skill buttons of the HUD from NDRGameSkillData. Start picks equipped or
 * unequipped icons and tints by whether each skill has a non-zero SKILL_TIME, and passes the
 * particle and animator arrays to NDRGameScript. Each FixedUpdate first asks the skill data to
 * refresh its statuses for the current sound time, then sets gauge fills, wait overlays, sprites,
 * highlights and button availability from the refreshed values. The three public handlers forward
 * a skill type to activeSkill. All per-skill arrays are indexed 0 to 2 and must hold at least
 * three entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class NDRSkillGaugeAniControl : MonoBehaviour {
	public Animator[] 			_skillGaugeGetAnim ;
	public Sprite[] 			_skillActive ;
	
	public Sprite 				_skillDeActive ;			// skill active가 끝나면 회색 상태와 active 상태의 버튼을 분리 
	
	public Sprite[]				_equippedSkillIcon ;
	public Sprite[]				_unequippedSkillIcon ;
	
	public Image[] 				_skillIcon ;
	public Button[] 			_skillButton ;
	public Image[] 				_skillGauge ;
	public Image[] 				_skillWaitTime ;
	public Image[] 				_skillAciveHighlight ;
	public Color[] 				_skillGaugeColor ;
	public GameObject[]			_directionParticle ;
	
	/// <summary>
	/// Colors are set in Start: activeColor is opaque white, unEquipColor is white at 0.3 alpha for
	/// icons, unEquipBtnColor is white at 0.7 alpha for buttons, and waitColor is dark grey for the
	/// wait overlay.
	/// </summary>
	private Vector4				activeColor ;
	private Vector4				waitColor ;
	private Vector4				unEquipColor ;
	private Vector4				unEquipBtnColor ;
	
	// Use this for initialization
	void Start () {
		activeColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f) ;
		unEquipColor = new Vector4(1.0f, 1.0f, 1.0f, 0.3f) ;
		unEquipBtnColor = new Vector4(1.0f, 1.0f, 1.0f, 0.7f) ;
		waitColor = new Vector4(0.2f, 0.2f, 0.2f, 1.0f) ;
		NDRGameScript.Instance._directionParticle = _directionParticle ;
		NDRGameScript.Instance.skillGaugeGetAnim = _skillGaugeGetAnim ;
		for(int i = 0 ; i < 3 ; i++) {
			// A skill counts as equipped exactly when its SKILL_TIME is non-zero.
			if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_TIME[i] != 0.0f) {
				_skillIcon[i].sprite = _equippedSkillIcon[i] ;
				_skillIcon[i].color = activeColor ;
				_skillButton[i].image.color = activeColor ;
			}
			else {
				_skillIcon[i].sprite = _unequippedSkillIcon[i] ;
				_skillIcon[i].color = unEquipColor ;
				_skillButton[i].image.color = unEquipBtnColor ;
			}
		}
	}
	
	void FixedUpdate () {
		// 현재 게임 시간 
		float currentTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME ;
		// 스킬 상태 받아오기 
		NDRGameSkillDataManager.Instance.R_SKILL_DATA.checkEachSkillStatus(currentTime) ;
		
		int skillActivateCount = 0 ;
		for(int i = 0 ; i < 3 ; i++) {
			// 게이지 조절 
			_skillGauge[i].fillAmount = NDRGameSkillDataManager.Instance.R_SKILL_DATA.eachSkillGaugeRatio((NDRGameSkillData.R_SKILL_TYPE)(i+1)) ;
			
			// The inner loop updates every wait overlay once for each i, and every overlay gets
			// the same getWaitSkillTimePercent value; only the tint differs by active state. The
			// sprite and gauge-alpha step inside it uses the outer index i.
			for(int j = 0 ; j < 3 ;j++) {
				if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[j]) {
					_skillWaitTime[j].color = activeColor ;
					_skillWaitTime[j].fillAmount = NDRGameSkillDataManager.Instance.R_SKILL_DATA.getWaitSkillTimePercent(currentTime) ;
				} else {
					_skillWaitTime[j].color = waitColor ;
					_skillWaitTime[j].fillAmount = NDRGameSkillDataManager.Instance.R_SKILL_DATA.getWaitSkillTimePercent(currentTime) ;
				}
				
				// 유지시간 약간 남아 있을때, 스킬 active 해제되어 button 이미지와 gauge 이미지 분리 
				if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[i] == NDRGameSkillData.R_SKILL_STATUS.RSS_STOP) {
					_skillButton[i].image.sprite = _skillDeActive ;
					// In the stopped state, gauge opacity follows the remaining ratio: ratio 0
					// gives alpha 0.5, 0.4 gives 0.7, and 1 gives 1.0.
					float alpha = 0.5f + 0.5f * NDRGameSkillDataManager.Instance.R_SKILL_DATA.eachSkillGaugeRatio((NDRGameSkillData.R_SKILL_TYPE)(i+1)) ;

					// Only the alpha of the stored color is changed; the array element is updated
					// in place and then copied to the gauge.
					_skillGaugeColor[i].a = alpha ;
					_skillGauge[i].color = _skillGaugeColor[i] ;
				} else {
					_skillButton[i].image.sprite = _skillActive[i] ;
					_skillGaugeColor[i].a = 1.0f ;
					_skillGauge[i].color = _skillGaugeColor[i] ;
				}
			}
			// Counts active skills so that all three buttons can be switched together after the
			// loop.
			if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[i]) {
				++skillActivateCount ;
				_skillAciveHighlight[i].gameObject.SetActive(true) ;
			} else {
				_skillAciveHighlight[i].gameObject.SetActive(false) ;
			}
		}
		
		//skill button의 interactio 경우는 skill active & wait time에 대한 활성화를 위해 for 루프 밖으로 정의 
		if(skillActivateCount == 0)	{		// skill이 하나도 활성화되지 않았을때,
			_skillButton[0].enabled = true ;
			_skillButton[1].enabled = true ;
			_skillButton[2].enabled = true ; 
		}	else {						// skill 하나라도 활성화 되면,
			_skillButton[0].enabled = false ;
			_skillButton[1].enabled = false ;
			_skillButton[2].enabled = false ; 
		}
	}
	
	public void onActiveStaminaSkill() {
		NDRGameSkillDataManager.Instance.R_SKILL_DATA.activeSkill(NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA) ;
	}
	
	public void onActiveSupportSkill() {
		NDRGameSkillDataManager.Instance.R_SKILL_DATA.activeSkill(NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE) ;
	}
	
	public void onActivePerformanceSkill() {
		NDRGameSkillDataManager.Instance.R_SKILL_DATA.activeSkill(NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE) ;
	}
	
	public void OnDestroy() {
		_skillDeActive = null ;
		// Each of the three slots loses its sprite references and has its UI components and
		// particle object destroyed, then the arrays are dropped.
		for(int i = 0 ; i < 3 ; i++) {
			DestroyImmediate(_skillGaugeGetAnim[i]) ;
			_skillGaugeGetAnim[i] = null ;
			if(_skillActive[i] != null) {	// Null값 발생함 
				_skillActive[i] = null ;
			}
			_skillIcon[i].sprite = null ;
			DestroyImmediate(_skillIcon[i]) ;		// Null값 발생함 
			_skillIcon[i] = null ;
			DestroyImmediate(_skillButton[i]) ;		
			_skillButton[i] = null ;
			_skillGauge[i].sprite = null ;							
			DestroyImmediate(_skillGauge[i]) ;		
			_skillGauge[i] = null ;
			_skillWaitTime[i].sprite = null ;
			DestroyImmediate(_skillWaitTime[i]) ;	
			_skillWaitTime[i] = null ;
			_skillAciveHighlight[i].sprite = null ;
			DestroyImmediate(_skillAciveHighlight[i]) ;	
			_skillAciveHighlight[i] = null ;
			DestroyImmediate(_directionParticle[i]) ;	
		}
		_skillActive = null ;
		_skillIcon = null ;
		_skillButton = null ;
		_skillGauge = null ;
		_skillWaitTime = null ;
		_skillAciveHighlight = null ;
		_skillGaugeColor = null ;
		_directionParticle = null ;
		
	}
}
