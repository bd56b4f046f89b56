/*
 * Moves a set of GameObjects through up to three timed offset phases, driven every FixedUpdate by
 * flags held on the NDRSkillFlagControlComponent singleton. Start records each object's local
 * position as a base. Every later placement is that base plus an offset, which setMove lerps from
 * a phase's start vector to its end vector over SmoothFactorPn seconds and can reshape with a sin,
 * cos or tan factor. curRoofAniType picks which of three drivers reads the flags: on/off and
 * gauge-gain modes restart when their flag is set, while roof mode also needs the skill status in
 * NDRGameSkillDataManager to match and raises the shared flag itself when its phases end. The
 * phase flags, isDelay and aniStartTime form a state machine that each driver steps in this order:
 * restart, delay, phase 1, phase 2, phase 3, park.
 */
using UnityEngine;

public class NDRSkillMoveAniComponent : MonoBehaviour {
	/// <summary>
	/// Picks the extra shaping setMove applies after the lerp; NONE keeps the plain linear path.
	/// </summary>
	public enum NDRAniAccelType{
		G_UI_ANI_NONE=0,
		G_UI_ANI_SIN_MOVE,
		G_UI_ANI_COS_MOVE,
		G_UI_ANI_TAN_MOVE
	}
	public enum NDRSKillAniRootType
	{
		NDR_SKILL_ANI_TYPE_ON_OFF=0,//각각 개별 연산
		NDR_SKILL_ANI_TYPE_ROOF,    //같은 기술 타입 끼리 연산 
		NDR_SKILL_ANI_GAIN_GAUGE
	}

	/// <summary>
	/// In gauge-gain mode only SKILL_ETC animates; in the other modes SKILL_READY reads the ready
	/// flag arrays and every other value reads the active ones.
	/// </summary>
	public enum NDRSkillAniType{
		SKILL_READY=0,
		SKILL_ACTIVE,
		SKILL_ETC,
	}
	public NDRSkillAniType curObjAniType;
	public NDRGameSkillData.R_SKILL_TYPE curSkillType;
	public NDRSKillAniRootType curRoofAniType;

	public GameObject[] _obj;
	/// <summary>
	/// Local positions captured in Start; each placement adds the offset to these rather than to
	/// the live position.
	/// </summary>
	private Vector3[] initMoveVector;
	/// <summary>
	/// Current offset per object; z stays 0 because initMove copies a Vector2 and later steps write
	/// only x and y.
	/// </summary>
	private Vector3[] curMoveVector;
	/// <summary>
	/// Last offset kept by a sin, cos or tan step, per axis; it starts at zero, and shaping applies
	/// only while the lerped offset has not fallen behind it in the direction of travel.
	/// </summary>
	private Vector3[] prvMoveVector;
	/// <summary>
	/// Copy of this object's restart flag, re-read from the singleton every tick.
	/// </summary>
	private bool Flag_init;
	/// <summary>
	/// True while waiting DelayTime seconds before phase 1; it is also set while parked after phase
	/// 3.
	/// </summary>
	private bool isDelay;
	public float DelayTime;
	private bool FlagP1;
	private bool FlagP2;
	private bool FlagP3;
	public Vector2 StartVecP1;
	public Vector2 EndVecP1;
	public Vector2 StartVecP2;
	public Vector2 EndVecP2;
	public Vector2 StartVecP3;
	public Vector2 EndVecP3;
	public float SmoothFactorP1;
	public float SmoothFactorP2;
	public float SmoothFactorP3;
	/// <summary>
	/// Time.time when the current delay or phase began; each transition resets it so every phase
	/// measures from zero.
	/// </summary>
	private float aniStartTime;
	public float CosAngle;
	/// <summary>
	/// Last angles in degrees written by the shaping methods on each step.
	/// </summary>
	public float curCosAnlge;
	public float TanAngle;
	public float curTanAnlge;
	public float SinAngle;
	public float curSinAnlge;
	public NDRAniAccelType AniATypePhase1;
	public NDRAniAccelType AniATypePhase2;
	public NDRAniAccelType AniATypePhase3;
	private bool roof_Init;

	// Use this for initialization
	void Start () {
		initMoveVector=new Vector3[_obj.Length];
		curMoveVector=new Vector3[_obj.Length];
		prvMoveVector=new Vector3[_obj.Length];
		for(int i=0;i<_obj.Length;i++){
			// Captured before initMove shifts the objects, otherwise the start offset would be
			// baked into the base.
			initMoveVector[i]=_obj[i].transform.localPosition;
		}
		initMove ();
		Flag_init=false;
		FlagP1=false;
		FlagP2=false;
		FlagP3=false;
		isDelay=true;
	}
	/// <summary>
	/// Parks every object at base plus StartVecP1 and sets its offset to match, so phase 1 lerps
	/// from where the object visibly sits.
	/// </summary>
	private void initMove(){
		for(int i=0;i<_obj.Length;i++){
			_obj[i].transform.localPosition=(Vector3)StartVecP1+initMoveVector[i];
			curMoveVector[i]=StartVecP1;
		}
	}
	/// <summary>
	/// Places every object for one tick of the active phase; the parameters shadow the P1 fields,
	/// so the vectors passed in are used. Mathf.Lerp clamps t to 0..1, so the tick where
	/// aniDuration passes 1 lands exactly on the end vector before shaping. Example: start (0,0),
	/// end (100,0) and aniDuration 0.25 give offset (25,0).
	/// </summary>
	private void setMove(float aniDuration,Vector2 StartVecP1,Vector2 EndVecP1){
		// Phase 3 wins over 2 and 2 over 1, matching the flag the driver is stepping.
		NDRAniAccelType accelType=FlagP3?AniATypePhase3:(FlagP2?AniATypePhase2:AniATypePhase1);
		for(int i=0;i<_obj.Length;i++){
			curMoveVector[i].x=Mathf.Lerp(StartVecP1.x,EndVecP1.x,aniDuration);
			curMoveVector[i].y=Mathf.Lerp(StartVecP1.y,EndVecP1.y,aniDuration);
			
			if(accelType==NDRAniAccelType.G_UI_ANI_COS_MOVE){
				cosMove(aniDuration,StartVecP1,EndVecP1,i);
			}else if(accelType==NDRAniAccelType.G_UI_ANI_TAN_MOVE){
				tanMove(aniDuration,StartVecP1,EndVecP1,i);
			}else if(accelType==NDRAniAccelType.G_UI_ANI_SIN_MOVE){
				sinMove(aniDuration,StartVecP1,EndVecP1,i);
			}
			
			_obj[i].transform.localPosition=curMoveVector[i]+initMoveVector[i];

		}

	}
	/// <summary>
	/// Time.time read inside FixedUpdate advances by the fixed timestep between calls.
	/// </summary>
	void FixedUpdate () {
		if(curRoofAniType== NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ON_OFF){		//on/off 에니
			OnOnOffAni();
		}else if(curRoofAniType==NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ROOF){
			OnRoofAni();
		}else if(curRoofAniType==NDRSKillAniRootType.NDR_SKILL_ANI_GAIN_GAUGE){
			OnSkillGaugeGainAni();
		}
		
	}
	/// <summary>
	/// Flag index 0, 1 and 2 maps stamina, defence and performance; any other skill type keeps the
	/// previous Flag_init.
	/// </summary>
	private void OnSkillGaugeGainAni(){
		if(curObjAniType==NDRSkillAniType.SKILL_ETC){
			if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
				Flag_init=NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[0];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[1];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[2];
			}
			// Checked first on each tick, so a flag left true resets the objects every tick; the
			// delay and phases run only once it reads false.
			if(Flag_init){
				//초기활성화 되는 상태
				initMove ();
				FlagP1=true;
				FlagP2=false;
				FlagP3=false;
				isDelay=true;
				aniStartTime=Time.time;
			}else if(isDelay){
				//딜레이타임만큼 정지해 있는다.
				float curTime=Time.time-aniStartTime;
				if(curTime>=DelayTime){
					isDelay=false;
					aniStartTime=Time.time;

					
				}
			}else if(FlagP1){
				// Fraction of phase 1 elapsed: 0.3 s into a SmoothFactorP1 of 1.2 gives 0.25.
				// Reaching 1 hands over to phase 2 with a fresh start time.
				float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP1));
				setMove (aniDuration,StartVecP1,EndVecP1);
				if(aniDuration>=1.0f){
					/*NEXT PHASE*/
					FlagP1=false;
					FlagP2=true;
					FlagP3=false;
					aniStartTime=Time.time;
				}
			}else if(FlagP2){
				float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP2));
				setMove (aniDuration,StartVecP2,EndVecP2);
				if(aniDuration>=1.0f){
					/*NEXT PHASE*/
					FlagP1=false;
					FlagP2=false;
					FlagP3=true;
					aniStartTime=Time.time;
				}
			}else if(FlagP3){
				float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP3));
				setMove(aniDuration,StartVecP3,EndVecP3);
				
				if(aniDuration>=1.0f){
					/*NEXT PHASE*/
					FlagP1=false;
					FlagP2=false;
					FlagP3=false;
				}
			}else{
				// No phase flag is set, so the objects park at the start offset; only a raised
				// flag starts phase 1 again.
				isDelay=true;
				initMove ();
			}
		}
	}

	/// <summary>
	/// Runs the same state machine as the gauge-gain driver, reading readyInitFlag for SKILL_READY
	/// and activeInitFlag otherwise.
	/// </summary>
	private void OnOnOffAni(){
		
		if(curObjAniType==NDRSkillAniType.SKILL_READY){
			if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
				Flag_init=NDRSkillFlagControlComponent.Instance.readyInitFlag[0];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.readyInitFlag[1];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.readyInitFlag[2];
			}
		}else{
			if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
				Flag_init=NDRSkillFlagControlComponent.Instance.activeInitFlag[0];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.activeInitFlag[1];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.activeInitFlag[2];
			}
		}
		
		if(Flag_init){
			//초기활성화 되는 상태
			initMove ();
			FlagP1=true;
			FlagP2=false;
			FlagP3=false;
			isDelay=true;
			aniStartTime=Time.time;
		}else if(isDelay){
			//딜레이타임만큼 정지해 있는다.
			float curTime=Time.time-aniStartTime;
			if(curTime>=DelayTime){
				isDelay=false;
				aniStartTime=Time.time;
				
			}
		}else if(FlagP1){
			float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP1));
			setMove (aniDuration,StartVecP1,EndVecP1);
			if(aniDuration>=1.0f){
				/*NEXT PHASE*/
				FlagP1=false;
				FlagP2=true;
				FlagP3=false;
				aniStartTime=Time.time;
			}
		}else if(FlagP2){
			float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP2));
			setMove (aniDuration,StartVecP2,EndVecP2);
			if(aniDuration>=1.0f){
				/*NEXT PHASE*/
				FlagP1=false;
				FlagP2=false;
				FlagP3=true;
				aniStartTime=Time.time;
			}
		}else if(FlagP3){
			float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP3));
			setMove(aniDuration,StartVecP3,EndVecP3);
			
			if(aniDuration>=1.0f){
				/*NEXT PHASE*/
				FlagP1=false;
				FlagP2=false;
				FlagP3=false;
			}
		}else{
			isDelay=true;
			initMove ();
		}
		
	}
	/// <summary>
	/// Roof driver. Every object with the same skill type and ready or active kind reads one shared
	/// flag element, so when one finishes and raises it, all of them see a restart on the next
	/// tick.
	/// </summary>
	private void OnRoofAni(){
		// Skill types whose value is below 1 are skipped; the rest index EACH_SKILL_STATUS from 0,
		// so the value minus 1 is the slot.
		int skillNum=(int)curSkillType-1;

		if(skillNum<0){
			return;
		}

		NDRGameSkillData.R_SKILL_STATUS skillStatus=NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;

		if(curObjAniType==NDRSkillAniType.SKILL_READY){
			skillStatus=NDRGameSkillData.R_SKILL_STATUS.RSS_READY;
		}else{
			skillStatus=NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE;
		}

		if(curObjAniType==NDRSkillAniType.SKILL_READY){
			if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
				Flag_init=NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[0];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[1];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[2];

			}
		}else{
			if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
				Flag_init=NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[0];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[1];
			}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
				Flag_init=NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[2];
				
			}
		}

		// Animates only while the manager's status for this skill equals the status this object
		// shows; otherwise initMove parks it every tick.
		if((skillStatus!=NDRGameSkillData.R_SKILL_STATUS.RSS_STOP)&&NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[skillNum]==skillStatus){
			//각 상태에 맞게 애니메이션 프래그 수행->만약 현재 상태와 애니메이션의 상태가 다르면 애니메이션 종료
		
			if(Flag_init){
				//초기활성화 되는 상태
				initMove ();
				FlagP1=true;
				FlagP2=false;
				FlagP3=false;
				isDelay=true;
				aniStartTime=Time.time;
			}else if(roof_Init==true){
				initMove ();
				FlagP1=true;
				FlagP2=false;
				FlagP3=false;
				isDelay=true;
				aniStartTime=Time.time;
				roof_Init=false;
			}else if(isDelay){
				//딜레이타임만큼 정지해 있는다.
				float curTime=Time.time-aniStartTime;
				if(curTime>=DelayTime){
					isDelay=false;
					aniStartTime=Time.time;
					
				}
			}else if(FlagP1){
				float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP1));
				setMove (aniDuration,StartVecP1,EndVecP1);
				if(aniDuration>=1.0f){
					/*NEXT PHASE*/
					FlagP1=false;
					FlagP2=true;
					FlagP3=false;
					aniStartTime=Time.time;
				}
			}else if(FlagP2){
				float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP2));
				setMove (aniDuration,StartVecP2,EndVecP2);
				if(aniDuration>=1.0f){
					/*NEXT PHASE*/
					FlagP1=false;
					FlagP2=false;
					FlagP3=true;
					aniStartTime=Time.time;
				}
			}else if(FlagP3){
				float aniDuration=((Time.time-aniStartTime)/(SmoothFactorP3));
				setMove(aniDuration,StartVecP3,EndVecP3);
				
				if(aniDuration>=1.0f){
					/*NEXT PHASE*/
					FlagP1=false;
					FlagP2=false;
					FlagP3=false;
				}
			}else{
				//fixedUpdate에서 계속 startTime 갱신해주니까 이렇게 한번만 타도록 로직수정함.

				if(isDelay==false){//한번만 수행

					// Raises the shared restart flag for this skill and kind; the next tick reads
					// it back as Flag_init and starts phase 1 again.
					if(curObjAniType==NDRSkillAniType.SKILL_READY){
						if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
							NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[0]=true;
						}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
							NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[1]=true;
						}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
							NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[2]=true;
							
						}
					}else{
						if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA){
							NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[0]=true;
						}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE){
							NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[1]=true;
						}else if(curSkillType==NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE){
							NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[2]=true;
							
						}
					}
				}
				// Stops later parked ticks from raising the flag again.
				isDelay=true;
			}
		}else{
			// Status mismatch: hold at the start offset and leave the phase flags as they are.
			initMove ();
		}
	}

	/// <summary>
	/// Scales the lerped offset by the cosine of CosAngle times the phase fraction, in degrees. The
	/// result is kept only while it stays between the phase's start and end on that axis. Example:
	/// CosAngle 60 at fraction 0.5 is 30 degrees, cos about 0.866, so a lerped x of 50 on a 0 to
	/// 100 path becomes about 43.3.
	/// </summary>
	private void cosMove(float aniDuration,Vector3 moveStart,Vector3 moveEnd,int idx)
	{
		curCosAnlge=CosAngle*(aniDuration);
		float tmpCurAngle=curCosAnlge*(Mathf.Deg2Rad);
		// From 90 degrees on, the cosine would shrink the offset to zero or flip its sign, so
		// shaping stops and the plain lerp stands.
		if(Mathf.Cos (tmpCurAngle)>=0 && curCosAnlge<90)
		{
			
			float tmpMoveX=curMoveVector[idx].x*Mathf.Cos(tmpCurAngle);
			float tmpMoveY=curMoveVector[idx].y*Mathf.Cos(tmpCurAngle);
			
			if(moveStart.x<moveEnd.x){
				if(moveStart.x <= tmpMoveX && tmpMoveX <= moveEnd.x && prvMoveVector[idx].x <= curMoveVector[idx].x)
				{
					curMoveVector[idx].x *= Mathf.Cos(tmpCurAngle);
					prvMoveVector[idx].x=curMoveVector[idx].x;
				}
				
			}else{
				// Decreasing axis: the same test with the bounds and the prv comparison swapped.
				if(moveEnd.x <= tmpMoveX && tmpMoveX <= moveStart.x && prvMoveVector[idx].x >= curMoveVector[idx].x)
				{
					curMoveVector[idx].x *= Mathf.Cos(tmpCurAngle);
					prvMoveVector[idx].x=curMoveVector[idx].x;
				}
			}
			
			
			if(moveStart.y<moveEnd.y){
				if(moveStart.y <= tmpMoveY && tmpMoveY <= moveEnd.y && prvMoveVector[idx].y <= curMoveVector[idx].y)
				{
					curMoveVector[idx].y *= Mathf.Cos(tmpCurAngle);
					prvMoveVector[idx].y=curMoveVector[idx].y;
				}
			}else{
				if(moveEnd.y <= tmpMoveY && tmpMoveY <= moveStart.y && prvMoveVector[idx].y >= curMoveVector[idx].y)
				{
					curMoveVector[idx].y *= Mathf.Cos(tmpCurAngle);
					prvMoveVector[idx].y=curMoveVector[idx].y;
				}
			}
		}
		
		
	}
	/// <summary>
	/// Works like cosMove but uses the sine and assigns the candidate directly. Example: SinAngle
	/// 90 at fraction 0.5 is 45 degrees, sin about 0.707, so a lerped y of 50 on a 0 to 100 path
	/// becomes about 35.4.
	/// </summary>
	private void sinMove(float aniDuration,Vector3 moveStart,Vector3 moveEnd,int idx)
	{
		curSinAnlge=(SinAngle)*(aniDuration);
		float tmpCurAngle=curSinAnlge*(Mathf.Deg2Rad);
		
		// A zero sine, as at fraction 0, would collapse the offset to 0, so that tick keeps the
		// plain lerp.
		if(Mathf.Sin (tmpCurAngle)!=0)
		{
			
			float tmpMoveX=curMoveVector[idx].x*Mathf.Sin(tmpCurAngle);
			float tmpMoveY=curMoveVector[idx].y*Mathf.Sin(tmpCurAngle);
			
			
			if(moveStart.x<moveEnd.x){
				if(moveStart.x <= tmpMoveX && tmpMoveX <= moveEnd.x && prvMoveVector[idx].x <= curMoveVector[idx].x)
				{
					curMoveVector[idx].x=tmpMoveX;
					prvMoveVector[idx].x=tmpMoveX;
						
				}
				
			}else{
				if(moveEnd.x <= tmpMoveX && tmpMoveX <= moveStart.x && prvMoveVector[idx].x >= curMoveVector[idx].x)
				{
					curMoveVector[idx].x=tmpMoveX;
					prvMoveVector[idx].x=tmpMoveX;
				}
			}
			
			
			if(moveStart.y<moveEnd.y){
				if(moveStart.y <= tmpMoveY && tmpMoveY <= moveEnd.y && prvMoveVector[idx].y <= curMoveVector[idx].y)
				{
					curMoveVector[idx].y=tmpMoveY;
					prvMoveVector[idx].y=tmpMoveY;
				}
			}else{
				if(moveEnd.y <= tmpMoveY && tmpMoveY <= moveStart.y && prvMoveVector[idx].y >= curMoveVector[idx].y)
				{
					curMoveVector[idx].y=tmpMoveY;
					prvMoveVector[idx].y=tmpMoveY;
				}
			} 
			
		}
	}
	/// <summary>
	/// Runs only for TanAngle strictly between 0 and 90, so the start and end angles give a
	/// positive, finite tangent. The angle falls from TanAngle to half of it over the first half of
	/// the phase, then climbs back. With TanAngle 60 it is 60 degrees at 0, 30 at 0.5 and 60 at 1,
	/// giving factors of about 1.73, 0.58 and 1.73.
	/// </summary>
	private void tanMove(float aniDuration,Vector3 moveStart,Vector3 moveEnd,int idx)
	{
		if(0.0f<TanAngle && TanAngle<90.0f)
		{
			float TanMaxAngle=(TanAngle);
			
			if(aniDuration>0.5f){
				curTanAnlge=TanAngle*(aniDuration);	
			}else{
				curTanAnlge=TanMaxAngle-TanAngle*aniDuration;
			}
			float tmpCurAngle=curTanAnlge*(Mathf.Deg2Rad);
			
			float tmpMoveX=curMoveVector[idx].x*Mathf.Tan(tmpCurAngle);
			float tmpMoveY=curMoveVector[idx].y*Mathf.Tan(tmpCurAngle);
			
			// Factors above 1 push the offset past the lerp; the range test rejects any step that
			// would overshoot the phase's end.
			if(moveStart.x<moveEnd.x){
				if(moveStart.x <= tmpMoveX && tmpMoveX <= moveEnd.x && prvMoveVector[idx].x <= curMoveVector[idx].x)
				{
					curMoveVector[idx].x *= Mathf.Tan(tmpCurAngle);
					prvMoveVector[idx].x=curMoveVector[idx].x;
				}
				
			}else{
				if(moveEnd.x <= tmpMoveX && tmpMoveX <= moveStart.x && prvMoveVector[idx].x >= curMoveVector[idx].x)
				{
					curMoveVector[idx].x *= Mathf.Tan(tmpCurAngle);
					prvMoveVector[idx].x=curMoveVector[idx].x;
				}
			}
			
			
			if(moveStart.y<moveEnd.y){
				if(moveStart.y <= tmpMoveY && tmpMoveY <= moveEnd.y && prvMoveVector[idx].y <= curMoveVector[idx].y)
				{
					curMoveVector[idx].y *= Mathf.Tan(tmpCurAngle);
					prvMoveVector[idx].y=curMoveVector[idx].y;
				}
			}else{
				if(moveEnd.y <= tmpMoveY && tmpMoveY <= moveStart.y && prvMoveVector[idx].y >= curMoveVector[idx].y)
				{
					curMoveVector[idx].y *= Mathf.Tan(tmpCurAngle);
					prvMoveVector[idx].y=curMoveVector[idx].y;
				}
			}
		}
		
		
	}
	/// <summary>
	/// Destroys every animated object together with this component and nulls the references; Unity
	/// carries out Destroy at the end of the frame.
	/// </summary>
	void OnDestroy() {
		if (_obj != null) {
			for(int i=0;i<_obj.Length;i++){
				if(_obj[i]!=null){
					Destroy(_obj[i]);
					_obj[i]=null;
				}
			}
			_obj=null;
		}
    }
}
