/*
 * Sets up the three on-stage characters for a rhythm-game scene and keeps their positions, lights
 * and facial expressions in step with shared game state. Start hands the animators and camera
 * targets to NDRGameScript, picks animator controllers by gender and dresses the characters
 * through setCharacterclothes. FixedUpdate then polls the data managers each physics tick. It
 * switches spotlights when the quality setting changes, and during play it places the characters
 * according to IS_ANY_SKILL_ACTIVE, which NDRGameSkillOrNormalControl writes. It reacts to new
 * miss or perfect counts with timed expressions, and once the music ends it moves everyone to
 * fixed end poses.
 */
using UnityEngine;

public class NDRGameSkillOrNormalCharacterOnOffContorl : MonoBehaviour {
	public Light CharacterLight ;
	public GameObject[] cameraTarget ;
	
	/// <summary>
	/// anim is shared by reference with NDRGameScript.chaAnim in Start, so the controller
	/// assignments made there land on these same Animator components.
	/// </summary>
	public NDDoll			_mainChaNDDoll ;			public NDDoll			_friendChaNDDoll ;			public NDDollNPC		_sionChaNDNPC ;			public Animator[]	anim ;			// 0 -> main cha,	1 -> sion main,		2 -> friends 
	public Transform[]		_tranChar ;					public GameObject		_subChaGroup ;
	
	/// <summary>
	/// Fixed end-of-song layout filled in Start, indexed like _tranChar: index 0 stands at z=2
	/// facing forward, index 1 at x=-2 turned to yaw 330, and index 2 at x=2 turned to yaw 30, so
	/// the two side characters are angled 30 degrees inward.
	/// </summary>
	private Vector3[] vecGameEndCharPos ;				private Vector3[] vecGameEndCharRot ;					
	/// <summary>
	/// vecGameSkillActiveSubPos holds a single entry that _tranChar[1] and _tranChar[2] both use
	/// while a skill is active.
	/// </summary>
	private Vector3[] vecGameSkillActiveSubPos ;		public Vector3[]	initPos ;								// 0 -> main,	1 -> sub,	2 -> sion 
	
	public string strDefaultEmotionName ;														// 기본 표정 null 혹은 false 
	public string[] strPositiveEmotionName ;
	public string[] strNegativeEmotionName ;
	public string strSionDefaultEmotionName ;													// 시온의 표정에 대한 스트링 	
	private string strFriendDefaultEmotionName ;
	/// <summary>
	/// Gates the perfect reaction: it is cleared when a perfect face starts and set again by a
	/// timer after the full faceChangeTimeInterval, so a new perfect is shown at most once per
	/// interval.
	/// </summary>
	private bool faceEmotionChangeFlag = true ;
	/// <summary>
	/// Makes the result-screen expression run once, even though the end branch of FixedUpdate
	/// repeats every tick.
	/// </summary>
	private bool resultFaceChange ;
	private float faceChangeTimeInterval = 2.0f ;												
	
	public GameObject[] spotLight ;                         									// Q1 뺀거 전체 스팟라이트 
	/// <summary>
	/// Starts at -1 in Start so the first FixedUpdate always sees a change and applies the
	/// spotlight state for the current quality.
	/// </summary>
	private int prvQuality ;
	private int curQuality ;
	private bool isRehearsal ;
	
	/// <summary>
	/// Last seen counters; a reaction fires only when the live counter differs from these, so each
	/// new miss or perfect is handled once. Both start at 0, which matches the `!= 0` checks in
	/// FixedUpdate.
	/// </summary>
	private int prevPerfectCnt ;
	private int prevMissCnt ;
	
	// Use this for initialization
	void Start () {
		prvQuality = -1 ;		
		curQuality = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY ;
		isRehearsal = NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL ;
		// In rehearsal the spotlights go off here, and FixedUpdate skips its quality handling, so
		// they stay off for the whole scene.
		if(isRehearsal) {
			spotLight[0].SetActive(false) ;		
			spotLight[1].SetActive(false) ;		
			spotLight[2].SetActive(false) ;		
			CharacterLight.intensity = 1.0f ;		
			CharacterLight.color = new Vector4(1.0f, 0.96f, 0.84f, 1.0f) ;		
		}
		else {		
			CharacterLight.intensity = 1.2f ;		
			CharacterLight.color = new Vector4(1.0f, 0.96f, 0.84f, 1.0f) ;		
		}
		
		// From here on chaAnim and anim refer to the same array, so chaAnim[0..2] below are this
		// component's animators.
		NDRGameScript.Instance.chaAnim = anim ;
		NDRGameScript.Instance.cameraTarget = cameraTarget ;
		NDRGameScript.Instance.characterCameraGroup.SetActive(true) ;
		
		// Set gender of Main character.
		NDUnit unit = NDGameManager.Instance.SelectUnit ;
		// With no selected unit the main character is treated as male, so mainChaAnimAsset[0] is
		// used.
		if(unit != null) {
			if(unit.IsFemale) {
				NDRGameDataManager.Instance.R_GAME_DATA.MAIN_CHARACTOR_IS_MAN = false ;
			}
			else {
				NDRGameDataManager.Instance.R_GAME_DATA.MAIN_CHARACTOR_IS_MAN = true ;
			}
		}
		else {
			NDRGameDataManager.Instance.R_GAME_DATA.MAIN_CHARACTOR_IS_MAN = true ;
		}
		if(NDRGameDataManager.Instance.R_GAME_DATA.MAIN_CHARACTOR_IS_MAN) {
			NDRGameScript.Instance.chaAnim[0].runtimeAnimatorController = NDRGameScript.Instance.mainChaAnimAsset[0] ;
		}
		else {
			NDRGameScript.Instance.chaAnim[0].runtimeAnimatorController = NDRGameScript.Instance.mainChaAnimAsset[1] ;
		}
		
		// Set gender of friends character.
		NDFriend _friend = NDGameManager.Instance.SelectFriend ;
		if(_friend != null) {
			if(_friend.IsFemale) {
				NDRGameDataManager.Instance.R_GAME_DATA.FRIENDS_CHARACTOR_IS_MAN = false ;
			}
			else {
				NDRGameDataManager.Instance.R_GAME_DATA.FRIENDS_CHARACTOR_IS_MAN = true ;
			}
		}
		else {
			NDRGameDataManager.Instance.R_GAME_DATA.FRIENDS_CHARACTOR_IS_MAN = true ;
		}
		
		// The friend's gender picks the controllers for both chaAnim[1] and chaAnim[2]; with no
		// selected friend both use their index 0 assets.
		if(NDRGameDataManager.Instance.R_GAME_DATA.FRIENDS_CHARACTOR_IS_MAN) {
			NDRGameScript.Instance.chaAnim[1].runtimeAnimatorController = NDRGameScript.Instance.sionChaAnimAsset[0] ;
			NDRGameScript.Instance.chaAnim[2].runtimeAnimatorController = NDRGameScript.Instance.frChaAnimAsset[0] ;
		}
		else {
			NDRGameScript.Instance.chaAnim[1].runtimeAnimatorController = NDRGameScript.Instance.sionChaAnimAsset[1] ;
			NDRGameScript.Instance.chaAnim[2].runtimeAnimatorController = NDRGameScript.Instance.frChaAnimAsset[1] ;
		}
		
		vecGameEndCharPos = new Vector3[3] ;
		vecGameEndCharPos[0] = new Vector3(0.0f, 0.0f, 2.0f) ;
		vecGameEndCharPos[1] = new Vector3(-2.0f, 0.0f, 0.0f) ;
		vecGameEndCharPos[2] = new Vector3(2.0f, 0.0f, 0.0f) ;
		vecGameEndCharRot = new Vector3[3] ;
		vecGameEndCharRot[0] = new Vector3(0.0f, 0.0f, 0.0f) ;
		vecGameEndCharRot[1] = new Vector3(0.0f, 330.0f, 0.0f) ;
		vecGameEndCharRot[2] = new Vector3(0.0f, 30.0f, 0.0f) ;
		
		resultFaceChange = false ;
		
		// skill active 되었을때 세 캐릭터의 위치 
		vecGameSkillActiveSubPos = new Vector3[1] ;
		// Both sub characters are sent to this one fixed point while a skill is active; see
		// FixedUpdate.
		vecGameSkillActiveSubPos[0] = new Vector3(1000.0f, 10000.0f, 10000.0f) ;
		
		// 캐릭터 의상 세팅 
		setCharacterclothes() ;
		
	}
	
	/**
	 * 캐릭터의 의상을 세팅 
	 */
	private void setCharacterclothes() {
		// 메인 캐릭터 구하기
		NDUnit _unit = NDGameManager.Instance.SelectUnit ;
		
		// 메인 캐릭터의 의상 착용 
		if(_unit != null){
			// Each of the five parts follows the same rule: wear the costume if the unit has one,
			// otherwise strip that slot's doll piece so nothing left over from an earlier setup
			// stays visible.
			NDCostume _head = _unit.GetPart(NDInventoryManager.PART.HEAD, true) ;
			if(_head != null) {
				_mainChaNDDoll.ChangeCloth(_head) ;
			} else{
				_mainChaNDDoll.StripCloth(typeof(NDDollHead)) ;
			}
			
			NDCostume _top = _unit.GetPart(NDInventoryManager.PART.TOP, true) ;
			if(_top != null) {
				_mainChaNDDoll.ChangeCloth(_top) ;
			} else{
				_mainChaNDDoll.StripCloth(typeof(NDDollBody)) ;
			}
			
			NDCostume bottom = _unit.GetPart(NDInventoryManager.PART.BOTTOM, true) ;
			if(bottom != null) {
				_mainChaNDDoll.ChangeCloth(bottom) ;
			} else{
				_mainChaNDDoll.StripCloth(typeof(NDDollLegs)) ;
			}
			
			NDCostume shoes = _unit.GetPart(NDInventoryManager.PART.SHOES, true) ;
			if(shoes != null) {
				_mainChaNDDoll.ChangeCloth(shoes) ;
			} else{
				_mainChaNDDoll.StripCloth(typeof(NDDollFeet)) ;
			}
			
			NDCostume glove = _unit.GetPart(NDInventoryManager.PART.GLOVE, true) ;
			if(glove != null) {
				_mainChaNDDoll.ChangeCloth(glove) ;
			} else{
				_mainChaNDDoll.StripCloth(typeof(NDDollHands)) ;
			}
			
			// 메인 캐릭터의 표정 세팅 
			if(_unit.Face != null){
				strDefaultEmotionName = _unit.Face.FaceModel ;	
			} else{
				// With no face data the literal face_eyespack_001_f is used. If there is no
				// selected unit at all, strDefaultEmotionName keeps its inspector value.
				strDefaultEmotionName = "face_eyespack_001_f" ;
			}
			_mainChaNDDoll.Emotion(strDefaultEmotionName) ;
		}		
		
		// 친구 캐릭터의 의상 착용 
		NDUnit _friendUnit = null ;
		// The friend's revert face starts as the main character's, so without a selected friend
		// the timers in FixedUpdate reset the friend doll to the main character's default face.
		strFriendDefaultEmotionName = strDefaultEmotionName ;
		
		if(NDGameManager.Instance.SelectFriend != null) {
			_friendUnit = NDGameManager.Instance.SelectFriend.MainUnit ;
		}

		if(_friendUnit != null){
			NDCostume _head = _friendUnit.GetPart(NDInventoryManager.PART.HEAD, true) ;
			if(_head != null) {
				_friendChaNDDoll.ChangeCloth(_head) ;
			} else{
				_friendChaNDDoll.StripCloth(typeof(NDDollHead)) ;
			}
			
			NDCostume _top = _friendUnit.GetPart(NDInventoryManager.PART.TOP, true) ;
			if(_top != null) {
				_friendChaNDDoll.ChangeCloth(_top) ;
			} else{
				_friendChaNDDoll.StripCloth(typeof(NDDollBody)) ;
			}
			
			NDCostume bottom = _friendUnit.GetPart(NDInventoryManager.PART.BOTTOM, true) ;
			if(bottom != null) {
				_friendChaNDDoll.ChangeCloth(bottom) ;
			} else{
				_friendChaNDDoll.StripCloth(typeof(NDDollLegs)) ;
			}
			
			NDCostume shoes = _friendUnit.GetPart(NDInventoryManager.PART.SHOES, true) ;
			if(shoes != null) {
				_friendChaNDDoll.ChangeCloth(shoes) ;
			} else{
				_friendChaNDDoll.StripCloth(typeof(NDDollFeet)) ;
			}
			
			NDCostume glove = _friendUnit.GetPart(NDInventoryManager.PART.GLOVE, true) ;
			if(glove != null) {
				_friendChaNDDoll.ChangeCloth(glove) ;
			} else{
				_friendChaNDDoll.StripCloth(typeof(NDDollHands)) ;
			}
			
			if(_friendUnit.Face != null){
				strFriendDefaultEmotionName = _friendUnit.Face.FaceModel ;
			} else{
				strFriendDefaultEmotionName = "face_eyespack_001_f" ;
			}
			_friendChaNDDoll.Emotion(strFriendDefaultEmotionName) ;	
		}
		
		// Only the NPC's expression is set; it has no costume data here.
		if(_sionChaNDNPC != null) {
			_sionChaNDNPC.Emotion(_sionChaNDNPC.DefaultEmotion) ;
		}
	}
	
	void FixedUpdate() {
		// Quality is polled every tick, but the lights are touched only when the value changes.
		// Quality 0 turns all three spotlights off and any other value turns them on.
		if(!isRehearsal) {
			curQuality = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY ;
			if(prvQuality != curQuality) {			
				prvQuality = curQuality ;
				if(curQuality == 0) {
					spotLight[0].SetActive(false) ;		
					spotLight[1].SetActive(false) ;		
					spotLight[2].SetActive(false) ;
				}
				else {
					spotLight[0].SetActive(true) ;
					spotLight[1].SetActive(true) ;		
					spotLight[2].SetActive(true) ;		
				}		
			}
		}
		
		// The play branch runs while the result panel exists and is hidden. A null panel falls
		// through to the end-of-song branch, which acts only once the sound status is END.
		if( (NDRGameScript.Instance._gameResultPanel != null) && !NDRGameScript.Instance._gameResultPanel.activeSelf) {
			// 플레이 중일때 세 캐릭터 시온, 본인, 친구
			// skill 적용중이면 서브 세명 다 위치 이동 
			// 시온 위치 고정 
			if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_ANY_SKILL_ACTIVE) {		// skill이 active이면 
				// Positions are rewritten every tick. Index 0 always stays at initPos[0], and
				// indices 1 and 2 switch between their own initPos entries and the shared skill
				// position.
				_tranChar[0].localPosition = initPos[0] ;
				_tranChar[1].localPosition = vecGameSkillActiveSubPos[0] ;
				_tranChar[2].localPosition = vecGameSkillActiveSubPos[0] ;
			}
			else {			// skill active 아닐때 3명 모두 initPosition 으로 
				_tranChar[0].localPosition = initPos[0] ;
				_tranChar[1].localPosition = initPos[1] ;
				_tranChar[2].localPosition = initPos[2] ;
			}
			
			// 표정 변화 
			if(NDRGameDataManager.Instance.R_GAME_DATA.MISS_CNT != 0 && prevMissCnt != NDRGameDataManager.Instance.R_GAME_DATA.MISS_CNT) {	// miss 했을때 캐릭터 표정 아웃 
				prevMissCnt = NDRGameDataManager.Instance.R_GAME_DATA.MISS_CNT ;
				
				// The main doll gets index r and the other two get (r+1) mod 3, so the main face
				// always differs from the others. For example, r=2 gives the main doll
				// strNegativeEmotionName[2] and the friend and NPC index 0. The array needs at
				// least three entries.
				int randomNumber = Random.Range(0, 3) ;
				_mainChaNDDoll.Emotion(strNegativeEmotionName[randomNumber]) ;
				randomNumber++ ;
				if(randomNumber >= 3) {
					randomNumber = 0 ;
				}
				_friendChaNDDoll.Emotion(strNegativeEmotionName[randomNumber]) ;
				_sionChaNDNPC.Emotion(strNegativeEmotionName[randomNumber]) ;
				// faceChangeTimeInterval/2초 후에 원래 표정으로 돌아 옴 
				StartCoroutine(dTimer.Start(faceChangeTimeInterval/2, false, delegate(int repeatCount3, dTimer runTimer3) {
					_mainChaNDDoll.Emotion(strDefaultEmotionName) ;
					_friendChaNDDoll.Emotion(strFriendDefaultEmotionName) ;	
					_sionChaNDNPC.Emotion(_sionChaNDNPC.DefaultEmotion) ;	
				} ) ) ;
			}
			else if(NDRGameDataManager.Instance.R_GAME_DATA.PERFECT_CNT != 0 && faceEmotionChangeFlag) {		// perfect를 획득 했을때 캐릭터가 좋아한다 
				if(prevPerfectCnt != NDRGameDataManager.Instance.R_GAME_DATA.PERFECT_CNT) {
					prevPerfectCnt = NDRGameDataManager.Instance.R_GAME_DATA.PERFECT_CNT ;
					faceEmotionChangeFlag = false ;
					
					// Same offset pattern as for misses, but over two entries: r=1 gives the main
					// doll index 1 and the other two index 0.
					int randomNumber = Random.Range(0, 2) ;
					_mainChaNDDoll.Emotion(strPositiveEmotionName[randomNumber]) ;
					randomNumber++ ;
					if(randomNumber >= 2) {
						randomNumber = 0 ;
					}
					_friendChaNDDoll.Emotion(strPositiveEmotionName[randomNumber]) ;
					_sionChaNDNPC.Emotion(strPositiveEmotionName[randomNumber]) ;
					// faceChangeTimeInterval/2초 후에 원래 표정으로 돌아 옴 
					StartCoroutine(dTimer.Start(faceChangeTimeInterval/2, false, delegate(int repeatCount3, dTimer runTimer3) {
						_mainChaNDDoll.Emotion(strDefaultEmotionName) ;
						_friendChaNDDoll.Emotion(strFriendDefaultEmotionName) ;	
						_sionChaNDNPC.Emotion(_sionChaNDNPC.DefaultEmotion) ;	
						
						
					} ) ) ;
					// The timeline for a perfect at time t is: happy faces at t, default faces at
					// t+1.0, and the next perfect allowed from t+2.0 with the default interval.
					StartCoroutine(dTimer.Start(faceChangeTimeInterval, false, delegate(int repeatCount3, dTimer runTimer3) {
						faceEmotionChangeFlag = true ;
					} ) ) ;
				}
			}else{
				// 이벤트 없으면 그냥 평소 표정 
				// _mainChaNDDoll.Emotion 이게 한번하고 계속하면 종종 튕겨서 뺏어요 
			}	
		} else {
			// 플레이 끝났을때, 제자리로 돌아 왔다가 결과화면에 맞춰서 씬 끝 
			if(NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.END) {
				// Only when the music has ended are characters snapped to the end poses, and this
				// repeats every tick. Rotations use world eulerAngles, while positions are local.
				_tranChar[0].localPosition = vecGameEndCharPos[0] ;
				_tranChar[1].localPosition = vecGameEndCharPos[1] ;
				_tranChar[2].localPosition = vecGameEndCharPos[2] ;
				
				_tranChar[0].eulerAngles = vecGameEndCharRot[0] ;
				_tranChar[1].eulerAngles = vecGameEndCharRot[1] ;
				_tranChar[2].eulerAngles = vecGameEndCharRot[2] ;
				
				// The result face is chosen once, from IS_ACCOMPLISHMENT, using the same
				// index-offset scheme as during play, and is not reverted by a timer.
				if(!resultFaceChange) {
					resultFaceChange = true ;
					if(_mainChaNDDoll != null) {
						if(NDRGameDataManager.Instance.R_GAME_DATA.IS_ACCOMPLISHMENT) {
							int randomNumber = Random.Range(0, 2) ;
							_mainChaNDDoll.Emotion(strPositiveEmotionName[randomNumber]) ;
							randomNumber++ ;
							if(randomNumber >= 2) {
								randomNumber = 0 ;
							}
							_friendChaNDDoll.Emotion(strPositiveEmotionName[randomNumber]) ;
							_sionChaNDNPC.Emotion(strPositiveEmotionName[randomNumber]) ;
						}
						else {
							int randomNumber = Random.Range(0, 3) ;
							_mainChaNDDoll.Emotion(strNegativeEmotionName[randomNumber]) ;
							randomNumber++ ;
							if(randomNumber >= 3) {
								randomNumber = 0 ;
							}
							_friendChaNDDoll.Emotion(strNegativeEmotionName[randomNumber]) ;
							_sionChaNDNPC.Emotion(strNegativeEmotionName[randomNumber]) ;
						}
					}
				}
			}
		}
		
		
	}
	
	// 씬 종료됐을때 표정을 원래대로 세팅 
	void OnDisable() {
		// strDefaultEmotionName is the unit's face model when a unit was selected in
		// setCharacterclothes, otherwise the inspector value.
		_mainChaNDDoll.Emotion(strDefaultEmotionName) ;	
	}
	
	void OnDestory () {
		_mainChaNDDoll.Emotion(strDefaultEmotionName) ;
		// Each slot is destroyed and then set to null so the arrays keep no references to
		// destroyed objects.
		for(int i=0 ; i < cameraTarget.Length ; i++) {
			DestroyImmediate(cameraTarget[i]) ;
			cameraTarget[i] = null ;
		}
		cameraTarget = null ;

		for(int i=0 ; i < anim.Length ; i++) {
			DestroyImmediate(anim[i]) ;
			anim[i] = null ;
		}
		
		for(int i = 0 ; i < _tranChar.Length ; i++ ) {
			DestroyImmediate(_tranChar[i]) ;
			_tranChar[i] = null ;
		}
		DestroyImmediate(_subChaGroup) ;
		_subChaGroup = null ;
		DestroyImmediate(_mainChaNDDoll) ;		
		_mainChaNDDoll = null	;	
		DestroyImmediate(_friendChaNDDoll) ;		
		_friendChaNDDoll = null	;	
		DestroyImmediate(_sionChaNDNPC) ;		
		_sionChaNDNPC = null ;	
	}
}
