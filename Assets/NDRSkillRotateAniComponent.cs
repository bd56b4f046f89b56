/*
 * Rotates a set of UI objects through a three-phase euler-angle animation, driven by shared
 * per-skill flags in NDRSkillFlagControlComponent.Instance. Each FixedUpdate picks one mode from
 * curRoofAniType, and every mode runs the same state machine. While the skill's init flag is true,
 * the objects are held at StartVecP1 and the timer restarts. Once it is false, the objects wait
 * DelayTime, then run phases P1, P2 and P3 in order, each lerping from its start vector to its end
 * vector, with optional sin, cos or tan shaping. The loop mode also checks the skill status in
 * NDRGameSkillDataManager and raises its own init flag to repeat. Start must run before
 * FixedUpdate because it sizes the per-object arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class NDRSkillRotateAniComponent : MonoBehaviour
{
	// 스킬 OnOff에 따라서 애니메이션 표시
	public enum NDRSkillAniType
	{
		SKILL_READY,
		SKILL_ACTIVE,
		SKILL_ETC,		// 궁극기 게이지 충전 애니메이션
	}

	// 궁극기 게이지 충전 애니메이션
	public enum NDRSKillAniRootType
	{
		NDR_SKILL_ANI_TYPE_ON_OFF,	// 온오프에 따른 스킬 에니메이션 처리
		NDR_SKILL_ANI_TYPE_ROOF,	// 무지개류의 스킬에 대한 반복타입 처리
		NDR_SKILL_ANI_GAIN_GAUGE	// 스킬 게이지 충전에 대한 특수성을 갖는 처리
	}
	
	public NDRSkillAniType curObjAniType; 
	/// <summary>
	/// Picks flag index 0, 1 or 2 for RST_STAMINA, RST_DEFENCE or RST_PERFORMANCE. Any other value
	/// leaves Flag_init as it was. OnRoofType also treats the enum value minus one as the status
	/// index.
	/// </summary>
	public NDRGameSkillData.R_SKILL_TYPE curSkillType;
	/// <summary>
	/// NDR_SKILL_ANI_GAIN_GAUGE selects OnSkillGaugeGainAni.
	/// </summary>
	public NDRSKillAniRootType curRoofAniType;			// * 0 : NDR_SKILL_ANI_TYPE_ON_OFF, 1 : NDR_SKILL_ANI_TYPE_ROOF
	
	/// <summary>
	/// The same phase vectors drive every object. OnDestroy destroys each of these objects together
	/// with this component.
	/// </summary>
	public GameObject[] _obj;

	/// <summary>
	/// Captured per object only on the first initRotate call. setRotate adds it to the computed
	/// offset every frame.
	/// </summary>
	private Vector3[] initRotateVector;	//Rect 초기 Rotation
	/// <summary>
	/// Per-object offset, rebuilt each frame by the lerp and then possibly reshaped by sinRotate,
	/// cosRotate or tanRotate.
	/// </summary>
	private Vector3[] curRotateVector; //현재로테이트 값

	/// <summary>
	/// Last value accepted per axis by the shaping functions. It starts at zero and initRotate
	/// never resets it, so it carries over between cycles and phases.
	/// </summary>
	private Vector3[] prvRotateVector;

	private bool isInitRotateSaved;	//초기 Rotation 저장 여부

	/// <summary>
	/// Copied each frame from the controller's flag arrays. While true, the current mode holds the
	/// objects at the start pose.
	/// </summary>
	private bool Flag_init;	

	
	/// <summary>
	/// True while waiting DelayTime, measured from aniStartTime, before phases run. It is also set
	/// again after all three phases end.
	/// </summary>
	private bool isDelay;	//딜레이 플래그
	public float DelayTime;	//딜레이 시간

	//FlagP1      : StartVecP1  ->   EndVecP1
	//FlagP2      : StartVecP2  ->   EndVecP2
	//FlagP3      : StartVecP3  ->   EndVecP3

	bool FlagP1;
	bool FlagP2;
	bool FlagP3;

	public Vector3 StartVecP1; //로테이트 시작
	public Vector3 EndVecP1;  //로테이트 끝

	public Vector3 StartVecP2; //로테이트 시작
	public Vector3 EndVecP2; //로테이트 끝

	public Vector3 StartVecP3; //로테이트 시작
	public Vector3 EndVecP3; //로테이트 끝

	/// <summary>
	/// Phase length in seconds. For example, with SmoothFactorP1 = 0.5, 0.25 s after the phase
	/// starts gives aniDuration 0.5.
	/// </summary>
	public float SmoothFactorP1;	//스무스
	public float SmoothFactorP2;	//스무스
	public float SmoothFactorP3;	//스무스

	/// <summary>
	/// Reset at every phase transition, so each phase measures its elapsed time from zero.
	/// </summary>
	float aniStartTime;	//애니메이션 시작시간

	/// <summary>
	/// Peak angle in degrees, scaled by aniDuration in cosRotate. CosAngle 60 at aniDuration 0.5
	/// gives 30.
	/// </summary>
	public float CosAngle;		//코사인 각도
	public float curCosAnlge; //현재 코사인 로테이션 각도
	public float TanAngle; //Tan 각도
	public float curTanAnlge;  //현재 Tan 로테이션 각도
	public float SinAngle; //sin 각도        
	public float curSinAnlge; //sin 로테이션 각도

	/// <summary>
	/// Per-phase shaping applied after the lerp. G_UI_ANI_NONE keeps the plain lerp.
	/// </summary>
	public enum NDRAniAccelType
	{ 
		G_UI_ANI_NONE = 0,
		G_UI_ANI_SIN_ROTATE,
		G_UI_ANI_COS_ROTATE, 
		G_UI_ANI_TAN_ROTATE,

	}

	public NDRAniAccelType AniATypePhase1;
	public NDRAniAccelType AniATypePhase2;
	public NDRAniAccelType AniATypePhase3;

	/// <summary>
	/// The arrays must be allocated before initRotate writes into them. Until an init flag is
	/// raised, every phase flag stays false, so the modes only alternate between waiting and
	/// resetting.
	/// </summary>
	void Start () 
	{
		initRotateVector = new Vector3[_obj.Length];
		curRotateVector = new Vector3[_obj.Length];
		prvRotateVector = new Vector3[_obj.Length];

		initRotate ();

		Flag_init = false;

		FlagP1 = false;
		FlagP2 = false;
		FlagP3 = false;

		isDelay = true;
	}
	
	/// <summary>
	/// Sets each object's absolute euler angles to StartVecP1, unlike setRotate, which adds the
	/// saved initial rotation.
	/// </summary>
	void initRotate()
	{
		for (int i = 0; i < _obj.Length; i++)
		{
			if (!isInitRotateSaved)
				initRotateVector [i] = _obj[i].transform.eulerAngles;
			_obj [i].transform.eulerAngles = StartVecP1;
			curRotateVector [i] = _obj[i].transform.eulerAngles;
		}
		isInitRotateSaved = true;
	}

	//회전
	void setRotate(float aniDuration, Vector3 StartVecP1, Vector3 EndVecP1)
	{
		// Checks P3 first, then P2, otherwise P1. Callers only invoke this while one phase flag is
		// set.
		NDRAniAccelType accelType = FlagP3 ? AniATypePhase3 : (FlagP2 ? AniATypePhase2 : AniATypePhase1);
		for (int i = 0; i < _obj.Length; i++)
		{
			// Mathf.Lerp clamps t to the range 0 to 1, so an aniDuration slightly over 1 on the
			// last frame lands exactly on the end value. For example, from 0 to 90 at 0.5 gives
			// 45.
			curRotateVector[i].x = Mathf.Lerp (StartVecP1.x, EndVecP1.x, aniDuration);
			curRotateVector[i].y = Mathf.Lerp (StartVecP1.y, EndVecP1.y, aniDuration);
			curRotateVector[i].z = Mathf.Lerp (StartVecP1.z, EndVecP1.z, aniDuration);

			if(accelType == NDRAniAccelType.G_UI_ANI_COS_ROTATE)
			{
				cosRotate (aniDuration, StartVecP1, EndVecP1, i);
			}
			else if (accelType == NDRAniAccelType.G_UI_ANI_TAN_ROTATE)
			{
				tanRotate (aniDuration, StartVecP1, EndVecP1, i);
			}
			else if (accelType == NDRAniAccelType.G_UI_ANI_SIN_ROTATE)
			{
				sinRotate (aniDuration, StartVecP1, EndVecP1, i);
			}
			
			// Final angle equals the phase offset plus the rotation captured on the first
			// initRotate.
			_obj [i].transform.eulerAngles = curRotateVector [i] + initRotateVector[i];
		}
	}

    void FixedUpdate()
    {
		if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ON_OFF)
		{
			OnOffType();
		}
		else if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ROOF)
		{	
			OnRoofType();
		}
		else if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_GAIN_GAUGE)	// 궁극기 게이지 충전 애니메이션
		{
			OnSkillGaugeGainAni();
		}
    }

	// 궁극기 게이지 충전 애니메이션
	void OnSkillGaugeGainAni()
	{
		// Only SKILL_ETC objects run the gauge animation. Others do nothing in this mode.
		if (curObjAniType != NDRSkillRotateAniComponent.NDRSkillAniType.SKILL_ETC)
			return;
			

		if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
		{
			Flag_init = NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[0];
		}
		else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
		{
			Flag_init = NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[1];
		}
		else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
		{
			Flag_init = NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[2];
		}

		// The flag is only read here, not cleared. As long as the controller keeps it true, the
		// objects stay at StartVecP1 and the delay timer keeps restarting. Playback begins on the
		// first frame it is false.
		if (Flag_init)
		{
			initRotate();
			FlagP1 = true;
			FlagP2 = false;
			FlagP3 = false;

			isDelay = true;
			aniStartTime = Time.time;
		}
		else
		{
			if (isDelay)
			{
				float aniPastTime = Time.time - aniStartTime;
				if (aniPastTime >= DelayTime)
				{
					isDelay = false;
					aniStartTime = Time.time;
				}
			}
			else
			{
				if (FlagP1)
				{
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP1;
				
					setRotate(aniDuration ,StartVecP1 ,EndVecP1);
					// A phase ends at aniDuration of 1 or more. Resetting aniStartTime lets the
					// next phase count from zero.
					if (aniDuration >= 1)
					{
						FlagP1 = false;
						FlagP2 = true;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				}
				else
				{
					if (FlagP2)
					{
						float aniDuration = (Time.time - aniStartTime) / SmoothFactorP2;
				
						setRotate(aniDuration ,StartVecP2 ,EndVecP2);
					
						if (aniDuration >= 1)
						{
							FlagP1 = false;
							FlagP2 = false;
							FlagP3 = true;
							aniStartTime = Time.time;
						}
					}
					else
					{
						if (FlagP3)
						{
							float aniDuration = (Time.time - aniStartTime) / SmoothFactorP3;
							setRotate(aniDuration ,StartVecP3,EndVecP3);
						
							// With all flags false, the next frame takes the reset branch below.
							if (aniDuration >= 1)
							{
								FlagP1 = false;
								FlagP2 = false;
								FlagP3 = false;
							}
						}
						else
						{
							// aniStartTime is not reset here, so the next delay check measures
							// from the start of P3. After that, the component cycles between
							// waiting and resetting until the controller raises
							// skillGaugeGainInitFlag again. Each raise therefore plays the three
							// phases once.
							isDelay = true;
        					initRotate ();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same state machine as the gauge mode. SKILL_READY reads readyInitFlag, and every other type,
	/// including SKILL_ETC, reads activeInitFlag.
	/// </summary>
	void OnOffType()
	{
		if (curObjAniType == NDRSkillAniType.SKILL_READY)
		{
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.readyInitFlag [0];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.readyInitFlag [1];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.readyInitFlag [2];
			}
		}
		else
		{
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.activeInitFlag [0];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.activeInitFlag [1];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.activeInitFlag [2];
			}
		}

		// The controller's flag is only read here, so holding it true keeps the objects pinned at
		// the start pose.
		if (Flag_init)
		{
			initRotate();
			FlagP1 = true;
			FlagP2 = false;
			FlagP3 = false;

			isDelay = true;
			aniStartTime = Time.time;
		}
		else
		{
			if (isDelay)
			{
				float aniPastTime = Time.time - aniStartTime;
				if (aniPastTime >= DelayTime)
				{
					isDelay = false;
					aniStartTime = Time.time;
				}
			}
			else
			{
				if (FlagP1)
				{
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP1;
				
					setRotate(aniDuration ,StartVecP1 ,EndVecP1);
					if (aniDuration >= 1)
					{
						FlagP1 = false;
						FlagP2 = true;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				}
				else
				{
					if (FlagP2)
					{
						float aniDuration = (Time.time - aniStartTime) / SmoothFactorP2;
				
						setRotate(aniDuration ,StartVecP2 ,EndVecP2);
					
						if (aniDuration >= 1)
						{
							FlagP1 = false;
							FlagP2 = false;
							FlagP3 = true;
							aniStartTime = Time.time;
						}
					}
					else
					{
						if (FlagP3)
						{
							float aniDuration = (Time.time - aniStartTime) / SmoothFactorP3;
							setRotate(aniDuration ,StartVecP3,EndVecP3);
						
							if (aniDuration >= 1)
							{
								FlagP1 = false;
								FlagP2 = false;
								FlagP3 = false;
							}
						}
						else
						{
							isDelay = true;
        					initRotate ();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Repeating variant: it plays only while the skill's live status matches this object's READY
	/// or ACTIVE role, and it restarts itself after each cycle.
	/// </summary>
	void OnRoofType()
	{
		//현재 완성된 콤보 게이지를 가지고 오는 것이다. 0 ~ 2
		int index = (int) curSkillType - 1;

		// Skill types whose enum value is below one have no status slot and do nothing.
		if (index < 0)
			return;

		NDRGameSkillData.R_SKILL_STATUS stateCheck = NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;

		if (curObjAniType == NDRSkillAniType.SKILL_READY)
		{
			stateCheck = NDRGameSkillData.R_SKILL_STATUS.RSS_READY;
		}
		else
		{
			stateCheck = NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE;
		}

		if (curObjAniType == NDRSkillAniType.SKILL_READY)
		{
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.readyRoofInitFlag [0];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.readyRoofInitFlag [1];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.readyRoofInitFlag [2];
			}
		}
		else
		{
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.activeRoofInitFlag [0];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.activeRoofInitFlag [1];
			}
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
			{
				Flag_init = NDRSkillFlagControlComponent.Instance.activeRoofInitFlag [2];
			}
		}

		// * 현재 선택된 콤보 게이지 타입에 따라   Ready / Active 상태를 체크해서 애니메이션 표현한다.
		if (stateCheck != NDRGameSkillData.R_SKILL_STATUS.RSS_STOP)
		{	
			// When the status does not match, the else branch snaps the objects back to StartVecP1
			// on every frame.
			if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[index] == stateCheck)
			{
				if (Flag_init)
				{
					initRotate();
					FlagP1 = true;
					FlagP2 = false;
					FlagP3 = false;

					isDelay = true;
					aniStartTime = Time.time;
				}
				else
				{
					if (isDelay)
					{
						float aniPastTime = Time.time - aniStartTime;
						if (aniPastTime >= DelayTime)
						{
							isDelay = false;
							aniStartTime = Time.time;
						}
					}
					else
					{
						if (FlagP1)
						{
							float aniDuration = (Time.time - aniStartTime) / SmoothFactorP1;
				
							setRotate(aniDuration ,StartVecP1 ,EndVecP1);
							if (aniDuration >= 1)
							{
								FlagP1 = false;
								FlagP2 = true;
								FlagP3 = false;
								aniStartTime = Time.time;
							}
						}
						else
						{
							if (FlagP2)
							{
								float aniDuration = (Time.time - aniStartTime) / SmoothFactorP2;
				
								setRotate(aniDuration ,StartVecP2 ,EndVecP2);
					
								if (aniDuration >= 1)
								{
									FlagP1 = false;
									FlagP2 = false;
									FlagP3 = true;
									aniStartTime = Time.time;
								}
							}
							else
							{
								if (FlagP3)
								{
									float aniDuration = (Time.time - aniStartTime) / SmoothFactorP3;
									setRotate(aniDuration ,StartVecP3,EndVecP3);
						
									if (aniDuration >= 1)
									{
										FlagP1 = false;
										FlagP2 = false;
										FlagP3 = false;
									}
								}
								else
								{
									// - First READY ANI
									if (isDelay == false)
									{
										// Reached on the first frame after P3 ends, while isDelay
										// is still false. Raising this object's roof init flag
										// makes the next frame restart the cycle at 419. This
										// class only sets the flag and never clears it.
										if (curObjAniType == NDRSkillAniType.SKILL_READY)
										{
											if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
											{
												NDRSkillFlagControlComponent.Instance.readyRoofInitFlag [0] = true;
											}
											else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
											{
												NDRSkillFlagControlComponent.Instance.readyRoofInitFlag [1] = true;
											}
											else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
											{
												NDRSkillFlagControlComponent.Instance.readyRoofInitFlag [2] = true;
											}
										}
										else
										{
											if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
											{
												NDRSkillFlagControlComponent.Instance.activeRoofInitFlag [0] = true;
											}
											else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
											{
												NDRSkillFlagControlComponent.Instance.activeRoofInitFlag [1] = true;
											}
											else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
											{
												NDRSkillFlagControlComponent.Instance.activeRoofInitFlag [2] = true;
											}
										}
									}
									// Prevents the flag write above from repeating on later frames
									// of the same cycle.
									isDelay = true;
								}
							}
						}
					}
				}
			}
			else 
			{
				initRotate();
			}
		}
		else
		{
			initRotate();
		}
	}

	/// <summary>
	/// Works only while the angle is under 90 degrees and its cosine is non-negative. Each axis is
	/// scaled by the cosine only if the result stays inside the phase's start-to-end range and the
	/// lerped value has not fallen behind prvRotateVector in the direction of travel. Example:
	/// CosAngle 60 at aniDuration 0.5 gives 30 degrees, cos 0.866, so a lerped x of 45 on a 0-to-90
	/// range becomes about 38.97.
	/// </summary>
	void cosRotate(float aniDuration, Vector3 rotateStart, Vector3 rotateEnd, int idx)
	{
		curCosAnlge = CosAngle * aniDuration; //각도 계산
		float temp = curCosAnlge * Mathf.Deg2Rad; //라디안각으로 변환

		if ((Mathf.Cos(temp) >= 0) && (curCosAnlge < 90.0f))
		{
			float _tempX = curRotateVector [idx].x * Mathf.Cos (temp);
			float _tempY = curRotateVector [idx].y * Mathf.Cos (temp);
			float _tempZ = curRotateVector [idx].z * Mathf.Cos (temp);

			// Equal start and end values take the decreasing branch, which accepts only a result
			// equal to that value.
			if (rotateStart.x < rotateEnd.x)
			{
				if ((rotateStart.x <= _tempX && _tempX <= rotateEnd.x) && (prvRotateVector [idx].x <= curRotateVector [idx].x))
				{
					curRotateVector [idx].x *= Mathf.Cos (temp);
					prvRotateVector [idx].x = curRotateVector [idx].x;
				}
			}
			else
			{
				if ((rotateEnd.x <= _tempX && _tempX <= rotateStart.x) && (prvRotateVector [idx].x >= curRotateVector [idx].x))
				{
					curRotateVector [idx].x *= Mathf.Cos (temp);
					prvRotateVector [idx].x = curRotateVector [idx].x;
				}
			}

			if (rotateStart.y < rotateEnd.y)
			{
				if ((rotateStart.y <= _tempY && _tempY <= rotateEnd.y) && (prvRotateVector [idx].y <= curRotateVector [idx].y))
				{
					curRotateVector [idx].y *= Mathf.Cos (temp);
					prvRotateVector [idx].y = curRotateVector [idx].y;
				}
			}
			else
			{
				if ((rotateEnd.y <= _tempY && _tempY <= rotateStart.y) && (prvRotateVector [idx].y >= curRotateVector [idx].y))
				{
					curRotateVector [idx].y *= Mathf.Cos (temp);
					prvRotateVector [idx].y = curRotateVector [idx].y;
				}
			}

			if (rotateStart.z < rotateEnd.z)
			{
				if ((rotateStart.z <= _tempZ && _tempZ <= rotateEnd.z) && (prvRotateVector [idx].z <= curRotateVector [idx].z))
				{
					curRotateVector [idx].z *= Mathf.Cos (temp);
					prvRotateVector [idx].z = curRotateVector [idx].z;
				}
			}
			else
			{
				if ((rotateEnd.z <= _tempZ && _tempZ <= rotateStart.z) && (prvRotateVector [idx].z >= curRotateVector [idx].z))
				{
					curRotateVector [idx].z *= Mathf.Cos (temp);
					prvRotateVector [idx].z = curRotateVector [idx].z;
				}
			}
		}
	}

	/// <summary>
	/// Skipped when the sine is exactly zero, such as at aniDuration 0. Example: SinAngle 90 at
	/// aniDuration 0.5 gives 45 degrees, sin 0.707, so a lerped 45 becomes about 31.8 if it stays
	/// in range and has not fallen behind prvRotateVector.
	/// </summary>
	void sinRotate(float aniDuration, Vector3 rotateStart, Vector3 rotateEnd, int idx)
	{
		curSinAnlge = SinAngle * aniDuration;
		float temp = curSinAnlge * Mathf.Deg2Rad;	//라디안각으로 변환

		if (Mathf.Sin (temp) != 0)
		{
			float _tempX = curRotateVector [idx].x * Mathf.Sin (temp);
			float _tempY = curRotateVector [idx].y * Mathf.Sin (temp);
			float _tempZ = curRotateVector [idx].z * Mathf.Sin (temp);

			if (rotateStart.x < rotateEnd.x)
			{
				if ((rotateStart.x <= _tempX && _tempX <= rotateEnd.x) && (prvRotateVector [idx].x <= curRotateVector [idx].x))
				{
					curRotateVector [idx].x = _tempX;
					prvRotateVector [idx].x = _tempX;
				}
			}
			else
			{
				if ((rotateEnd.x <= _tempX && _tempX <= rotateStart.x) && (prvRotateVector [idx].x >= curRotateVector [idx].x))
				{
					curRotateVector [idx].x = _tempX;
					prvRotateVector [idx].x = _tempX;
				}
			}

			if (rotateStart.y < rotateEnd.y)
			{
				if ((rotateStart.y <= _tempY && _tempY <= rotateEnd.y) && (prvRotateVector [idx].y <= curRotateVector [idx].y))
				{
					curRotateVector [idx].y = _tempY;
					prvRotateVector [idx].y = _tempY;
				}
			}
			else
			{
				if ((rotateEnd.y <= _tempY && _tempY <= rotateStart.y) && (prvRotateVector [idx].y >= curRotateVector [idx].y))
				{
					curRotateVector [idx].y = _tempY;
					prvRotateVector [idx].y = _tempY;
				}
			}

			if (rotateStart.z < rotateEnd.z)
			{
				if ((rotateStart.z <= _tempZ && _tempZ <= rotateEnd.z) && (prvRotateVector [idx].z <= curRotateVector [idx].z))
				{
					curRotateVector [idx].z = _tempZ;
					prvRotateVector [idx].z = _tempZ;
				}
			}
			else
			{
				if ((rotateEnd.z <= _tempZ && _tempZ <= rotateStart.z) && (prvRotateVector [idx].z >= curRotateVector [idx].z))
				{
					curRotateVector [idx].z = _tempZ;
					prvRotateVector [idx].z = _tempZ;
				}
			}
		}
	}

	/// <summary>
	/// Runs only for TanAngle strictly between 0 and 90. For aniDuration up to 0.5, the angle is
	/// TanAngle times (1 − aniDuration), falling to half. After 0.5 it is TanAngle times
	/// aniDuration, rising back. With TanAngle 45, 0.25 and 0.75 both give 33.75, and 0.5 gives
	/// 22.5.
	/// </summary>
	void tanRotate(float aniDuration, Vector3 rotateStart, Vector3 rotateEnd, int idx)
	{
		if ((0.0f < TanAngle) && (TanAngle < 90.0f))
		{
			float orgTanAngle = TanAngle;

			if (aniDuration > 0.5f)
			{
				curTanAnlge = TanAngle * aniDuration; //각도 계산
			}
			else
			{
				curTanAnlge = orgTanAngle - (TanAngle * aniDuration); //각도 계산	
			}

			float temp = curTanAnlge * Mathf.Deg2Rad;	//라디안각으로 변환

			// Tangents above 1 enlarge the value, and the range checks below reject any result
			// outside start to end.
			float _tempX = curRotateVector [idx].x * Mathf.Tan (temp);
			float _tempY = curRotateVector [idx].y * Mathf.Tan (temp);
			float _tempZ = curRotateVector [idx].z * Mathf.Tan (temp);

			if (rotateStart.x < rotateEnd.x)
			{
				if ((rotateStart.x <= _tempX && _tempX <= rotateEnd.x) && (prvRotateVector [idx].x <= curRotateVector [idx].x))
				{
					curRotateVector [idx].x = _tempX;
					prvRotateVector [idx].x = _tempX;
				}
			}
			else
			{
				if ((rotateEnd.x <= _tempX && _tempX <= rotateStart.x) && (prvRotateVector [idx].x >= curRotateVector [idx].x))
				{
					curRotateVector [idx].x = _tempX;
					prvRotateVector [idx].x = _tempX;
				}
			}

			if (rotateStart.y < rotateEnd.y)
			{
				if ((rotateStart.y <= _tempY && _tempY <= rotateEnd.y) && (prvRotateVector [idx].y <= curRotateVector [idx].y))
				{
					curRotateVector [idx].y = _tempY;
					prvRotateVector [idx].y = _tempY;
				}
			}
			else
			{
				if ((rotateEnd.y <= _tempY && _tempY <= rotateStart.y) && (prvRotateVector [idx].y >= curRotateVector [idx].y))
				{
					curRotateVector [idx].y = _tempY;
					prvRotateVector [idx].y = _tempY;
				}
			}

			if (rotateStart.z < rotateEnd.z)
			{
				if ((rotateStart.z <= _tempZ && _tempZ <= rotateEnd.z) && (prvRotateVector [idx].z <= curRotateVector [idx].z))
				{
					curRotateVector [idx].z = _tempZ;
					prvRotateVector [idx].z = _tempZ;
				}
			}
			else
			{
				if ((rotateEnd.z <= _tempZ && _tempZ <= rotateStart.z) && (prvRotateVector [idx].z >= curRotateVector [idx].z))
				{
					curRotateVector [idx].z = _tempZ;
					prvRotateVector [idx].z = _tempZ;
				}
			}
		}
    }

    /// <summary>
    /// DestroyImmediate removes each listed object at once rather than at the end of the frame.
    /// Clearing the references stops this component from touching them afterwards.
    /// </summary>
    void OnDestroy()
    {
        if( _obj != null)
        {
            for( int i =0; i < _obj.Length; i++ )
            {
                Object.DestroyImmediate( _obj[i] );
                _obj[i] = null;
            }

            _obj = null;
        }
    }
}
