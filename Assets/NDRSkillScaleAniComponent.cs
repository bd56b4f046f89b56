/*
 * Animates the local scale of a group of objects in three timed phases, triggered by flags that a
 * shared skill controller holds separately for each skill type. FixedUpdate picks one of three
 * modes from curRoofAniType. Each mode reads the right trigger flag, then waits DelayTime and
 * steps phases 1→2→3. setScale lerps every object's scale offset from a phase's start vector to
 * its end vector and can reshape it with a cosine, tangent or sine factor. The result is added to
 * a base of one and written to localScale. The roof mode also requires a matching live skill
 * status, and it re-arms its own trigger when a run ends, which makes it repeat.
 */
using UnityEngine;

public class NDRSkillScaleAniComponent : MonoBehaviour
{
	/// <summary>
	/// Chooses the shaping applied on top of the plain lerp in each phase; G_UI_ANI_NONE leaves the
	/// lerp unchanged.
	/// </summary>
	public enum NDRAniAccelType
	{
		G_UI_ANI_NONE = 0, 
		G_UI_ANI_SIN_SCALE, 
		G_UI_ANI_COS_SCALE, 
		G_UI_ANI_TAN_SCALE
	}
	
	/// <summary>
	/// Chooses which FixedUpdate mode runs: OnOffType, OnRoofType or OnSkillGaugeGainAni.
	/// </summary>
	public enum NDRSKillAniRootType
	{
		NDR_SKILL_ANI_TYPE_ON_OFF = 0, 
		NDR_SKILL_ANI_TYPE_ROOF, 
		NDR_SKILL_ANI_GAIN_GAUGE
	}
	
	/// <summary>
	/// Chooses between the ready and active flag arrays. OnOffType and OnRoofType treat any value
	/// other than SKILL_READY as active, and only SKILL_ETC lets the gauge mode run.
	/// </summary>
	public enum NDRSkillAniType
	{
		SKILL_READY = 0, 
		SKILL_ACTIVE, 
		SKILL_ETC
	}
	
	public NDRSkillAniType curObjAniType = NDRSkillAniType.SKILL_READY;
	public NDRGameSkillData.R_SKILL_TYPE curSkillType = NDRGameSkillData.R_SKILL_TYPE.RST_NONE;
	public NDRSKillAniRootType curRoofAniType = NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ON_OFF;
	
	public GameObject[] _obj;
	/// <summary>
	/// Parallel arrays with one entry per _obj element. initScale resets the first two; the
	/// per-axis previous values in prvScaleVector are never reset, so they carry over from one run
	/// to the next.
	/// </summary>
	Vector3[] initScaleVector;
	Vector3[] curScaleVector;
	Vector3[] prvScaleVector;
	
	bool Flag_init;
	bool isDelay;
	public float DelayTime;
	bool FlagP1;
	bool FlagP2;
	bool FlagP3;
	
	/// <summary>
	/// Scale offsets added to the base of one. For example, a start of (0,0) gives localScale 1,
	/// and an end of (0.5,0.5) gives 1.5 on x and y.
	/// </summary>
	public Vector2 StartVecP1;
	public Vector2 EndVecP1;
	public Vector2 StartVecP2;
	public Vector2 EndVecP2;
	public Vector2 StartVecP3;
	public Vector2 EndVecP3;
	
	public float SmoothFactorP1;
	public float SmoothFactorP2;
	public float SmoothFactorP3;
	
	float aniStartTime;
	
	public float CosAngle;
	public float curCosAnlge;
	
	public float TanAngle;
	public float curTanAnlge;
	
	public float SinAngle;
	public float curSinAnlge;
	
	public NDRAniAccelType AniATypePhase1;
	public NDRAniAccelType AniATypePhase2;
	public NDRAniAccelType AniATypePhase3;
	
	void Start ()
	{
		// Start needs _obj to be assigned, because all three arrays are sized from its length.
		initScaleVector = new Vector3[_obj.Length];
		curScaleVector = new Vector3[_obj.Length];
		prvScaleVector = new Vector3[_obj.Length];
		initScale ();
		
		Flag_init = false;
		FlagP1 = false;
		FlagP2 = false;
		FlagP3 = false;
		isDelay = true;
	}
	
	/// <summary>
	/// Resets only the arrays; the objects' transforms keep their last scale until setScale writes
	/// again.
	/// </summary>
	void initScale ()
	{
		for (int i = 0; i < _obj.Length; i++) {
			initScaleVector [i] = Vector3.one;
			curScaleVector [i] = Vector3.one;
		}
	}
	
	/// <summary>
	/// The parameters shadow the phase-1 fields of the same names, so whichever phase's vectors are
	/// passed in are the ones used.
	/// </summary>
	void setScale (float aniDuration, Vector2 StartVecP1, Vector2 EndVecP1)
	{
		// The shaping type follows the active phase flag, with phase 3 taking precedence over
		// phase 2, and phase 2 over phase 1.
		NDRAniAccelType accelType = FlagP3 ? AniATypePhase3 : (FlagP2 ? AniATypePhase2 : AniATypePhase1);
		for (int i = 0; i < _obj.Length; i++) {
			curScaleVector [i].x = Mathf.Lerp (StartVecP1.x, EndVecP1.x, aniDuration);
			curScaleVector [i].y = Mathf.Lerp (StartVecP1.y, EndVecP1.y, aniDuration);

			if (accelType == NDRAniAccelType.G_UI_ANI_COS_SCALE) {
				cosScale (aniDuration, StartVecP1, EndVecP1, i);
			} else if (accelType == NDRAniAccelType.G_UI_ANI_TAN_SCALE) {
				tanScale (aniDuration, StartVecP1, EndVecP1, i);
			} else if (accelType == NDRAniAccelType.G_UI_ANI_SIN_SCALE) {
				sinScale (aniDuration, StartVecP1, EndVecP1, i);
			}
			
			// z is never lerped and stays 1 from initScale, so localScale.z ends up as 1 + 1 = 2.
			_obj [i].transform.localScale = curScaleVector [i] + initScaleVector [i];
		}
	}
	
	/// <summary>
	/// Exactly one mode runs per fixed step, and it is chosen by curRoofAniType.
	/// </summary>
	void FixedUpdate ()
	{
		if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ON_OFF) {
			OnOffType ();
		} else if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ROOF) {
			OnRoofType ();
		} else if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_GAIN_GAUGE) {
			OnSkillGaugeGainAni ();
		}
	}
	
	void OnSkillGaugeGainAni ()
	{
		if (curObjAniType == NDRSkillAniType.SKILL_ETC) {
			// Skill types map to index 0, 1 and 2 of the controller's flag array; any other type
			// leaves Flag_init at its previous value.
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
				Flag_init = (NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag) [0];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag) [1];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag) [2];
			
			// A set trigger restarts at phase 1 and begins the delay; while the controller keeps
			// the flag true, this restart repeats on every step.
			if (Flag_init) {
				initScale ();
				FlagP1 = true;
				FlagP2 = false;
				FlagP3 = false;
				isDelay = true;
				aniStartTime = Time.time;
			} else if (isDelay) {
				float timeInterval = (Time.time - aniStartTime);
				if (timeInterval >= DelayTime) {
					isDelay = false;
					aniStartTime = Time.time;
				}
			} else {
				if (FlagP1) {
					// Same timing as the other modes: elapsed seconds divided by the phase length,
					// so SmoothFactorP1 = 2 gives t = 0.25 after 0.5 s.
					float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP1);
					setScale (aniDuration, StartVecP1, EndVecP1);
					
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = true;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				} else if (FlagP2) {
					float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP2);
					
					setScale (aniDuration, StartVecP2, EndVecP2);
					
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = true;
						aniStartTime = Time.time;
					}
				} else if (FlagP3) {
					float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP3);
					setScale (aniDuration, StartVecP3, EndVecP3);
					
					// Phase 3 ends without resetting aniStartTime, so the next delay check
					// measures from the start of phase 3.
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = false;
					}
				} else {
					// With no phase active, this step and the delay branch take turns; the scale
					// arrays are reset but the transforms are not rewritten.
					isDelay = true;
					initScale ();
				}
			}
		}
	}
	
	void OnOffType ()
	{
		// Picks the ready or active flag array, then the slot for the skill type; unlisted skill
		// types keep the last Flag_init.
		if (curObjAniType == NDRSkillAniType.SKILL_READY) {
			
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
				Flag_init = (NDRSkillFlagControlComponent.Instance.readyInitFlag) [0];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.readyInitFlag) [1];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.readyInitFlag) [2];
			
		} else {
			// Every value other than SKILL_READY, SKILL_ETC included, reads the active flags here.
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
				Flag_init = (NDRSkillFlagControlComponent.Instance.activeInitFlag) [0];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.activeInitFlag) [1];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.activeInitFlag) [2];
		}
		
		if (Flag_init) {
			initScale ();
			FlagP1 = true;
			FlagP2 = false;
			FlagP3 = false;
			isDelay = true;
			aniStartTime = Time.time;
		} else if (isDelay) {
			float timeInterval = (Time.time - aniStartTime);
			if (timeInterval >= DelayTime) {
				isDelay = false;
				aniStartTime = Time.time;
			}
		} else {
			if (FlagP1) {
				float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP1);
				setScale (aniDuration, StartVecP1, EndVecP1);
				
				if (aniDuration >= 1.0f) {
					FlagP1 = false;
					FlagP2 = true;
					FlagP3 = false;
					aniStartTime = Time.time;
				}
			} else if (FlagP2) {
				float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP2);
				
				setScale (aniDuration, StartVecP2, EndVecP2);
				
				if (aniDuration >= 1.0f) {
					FlagP1 = false;
					FlagP2 = false;
					FlagP3 = true;
					aniStartTime = Time.time;
				}
			} else if (FlagP3) {
				float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP3);
				setScale (aniDuration, StartVecP3, EndVecP3);
				
				if (aniDuration >= 1.0f) {
					FlagP1 = false;
					FlagP2 = false;
					FlagP3 = false;
				}
			} else {
				isDelay = true;
				initScale ();
			}
		}
	}
	
	void OnRoofType ()
	{
		// Turns the skill type into an index into EACH_SKILL_STATUS; any type whose value is below
		// 1 returns at once.
		int idx = (int)curSkillType - 1;
		if (idx < 0)
			return;
		
		// The branches below always set READY or ACTIVE, so the STOP check further down only
		// guards against this default.
		NDRGameSkillData.R_SKILL_STATUS calculateSkillStatus = NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;
		if (curObjAniType == NDRSkillAniType.SKILL_READY) {
			calculateSkillStatus = NDRGameSkillData.R_SKILL_STATUS.RSS_READY;
		} else {
			calculateSkillStatus = NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE;
		}
		
		
		
		if (curObjAniType == NDRSkillAniType.SKILL_READY) {
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
				Flag_init = (NDRSkillFlagControlComponent.Instance.readyRoofInitFlag) [0];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.readyRoofInitFlag) [1];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.readyRoofInitFlag) [2];
		} else {
			if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
				Flag_init = (NDRSkillFlagControlComponent.Instance.activeRoofInitFlag) [0];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.activeRoofInitFlag) [1];
			else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
				Flag_init = (NDRSkillFlagControlComponent.Instance.activeRoofInitFlag) [2];
		}
		
		
		
		
		// The animation advances only while the manager reports the matching status for this
		// skill; otherwise the arrays are reset on every step.
		if (calculateSkillStatus != NDRGameSkillData.R_SKILL_STATUS.RSS_STOP && NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS [idx] == calculateSkillStatus) {
			if (Flag_init) {
				initScale ();
				FlagP1 = true;
				FlagP2 = false;
				FlagP3 = false;
				isDelay = true;
				aniStartTime = Time.time;
			} else if (isDelay) {
				float timeInterval = (Time.time - aniStartTime);
				if (timeInterval >= DelayTime) {
					isDelay = false;
					aniStartTime = Time.time;
				}
			} else {
				if (FlagP1) {
					float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP1);
					setScale (aniDuration, StartVecP1, EndVecP1);
					
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = true;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				} else if (FlagP2) {
					float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP2);
					
					setScale (aniDuration, StartVecP2, EndVecP2);
					
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = true;
						aniStartTime = Time.time;
					}
				} else if (FlagP3) {
					float aniDuration = (Time.time - aniStartTime) / (SmoothFactorP3);
					setScale (aniDuration, StartVecP3, EndVecP3);
					
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = false;
					}
				} else {
					// When a run finishes, the roof flag for this skill is set back to true, so
					// the next step restarts phase 1 and the animation loops for as long as the
					// status matches.
					if (!isDelay) {
						if (curObjAniType == NDRSkillAniType.SKILL_READY) {
							if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
								(NDRSkillFlagControlComponent.Instance.readyRoofInitFlag) [0] = true;
							else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
								(NDRSkillFlagControlComponent.Instance.readyRoofInitFlag) [1] = true;
							else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
								(NDRSkillFlagControlComponent.Instance.readyRoofInitFlag) [2] = true;
						} else {
							if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
								(NDRSkillFlagControlComponent.Instance.activeRoofInitFlag) [0] = true;
							else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
								(NDRSkillFlagControlComponent.Instance.activeRoofInitFlag) [1] = true;
							else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
								(NDRSkillFlagControlComponent.Instance.activeRoofInitFlag) [2] = true;
						}
					}
					// Marks the delay so that the restart triggered by the re-armed flag begins
					// with a wait.
					isDelay = true;
				}
			}
		} else {
			// The status does not match: only the arrays are reset, so the objects keep their last
			// written scale.
			initScale ();
		}
	}
	
	/// <summary>
	/// The start and end vectors arrive as Vector2 and convert implicitly with z = 0; only x and y
	/// are reshaped.
	/// </summary>
	void cosScale (float aniDuration, Vector3 moveStart, Vector3 moveEnd, int idx)
	{
		// The angle grows linearly with t; for example, CosAngle = 60 at t = 0.5 gives 30°, and
		// cos is about 0.866.
		curCosAnlge = CosAngle * aniDuration;
		float radCosAngle = (curCosAnlge) * Mathf.Deg2Rad;
		
		// Shaping applies only in the first quadrant, below 90°; past that point the plain lerp
		// value is kept.
		if (Mathf.Cos (radCosAngle) >= 0 && curCosAnlge < 90) {
			float cosScaleValueMoveVec_X = curScaleVector [idx].x * Mathf.Cos (radCosAngle);
			float cosScaleValueMoveVec_Y = curScaleVector [idx].y * Mathf.Cos (radCosAngle);
			
			if (moveStart.x < moveEnd.x) {
				// The scaled value is applied only if it stays between start and end, and the
				// lerped value has not gone back past the last applied one. For example, a lerped
				// x of 0.5 times 0.866 gives 0.433, which lies within 0–1 and is accepted.
				if (moveStart.x <= cosScaleValueMoveVec_X && cosScaleValueMoveVec_X <= moveEnd.x
				    && prvScaleVector [idx].x <= curScaleVector [idx].x) {
					
					curScaleVector [idx].x *= Mathf.Cos (radCosAngle);
					prvScaleVector [idx].x = curScaleVector [idx].x; 
				}
			} else {
				if (moveEnd.x <= cosScaleValueMoveVec_X && cosScaleValueMoveVec_X <= moveStart.x
				    && prvScaleVector [idx].x >= curScaleVector [idx].x) {
					
					curScaleVector [idx].x *= Mathf.Cos (radCosAngle);
					prvScaleVector [idx].x = curScaleVector [idx].x;
				}
			}
			
			if (moveStart.y < moveEnd.y) {
				if (moveStart.y <= cosScaleValueMoveVec_Y && cosScaleValueMoveVec_Y <= moveEnd.y
				    && prvScaleVector [idx].y <= curScaleVector [idx].y) {
					
					curScaleVector [idx].y *= Mathf.Cos (radCosAngle);
					prvScaleVector [idx].y = curScaleVector [idx].y;
				}
			} else {
				if (moveEnd.y <= cosScaleValueMoveVec_Y && cosScaleValueMoveVec_Y <= moveStart.y
				    && prvScaleVector [idx].y >= curScaleVector [idx].y) {
					
					curScaleVector [idx].y *= Mathf.Cos (radCosAngle);
					prvScaleVector [idx].y = curScaleVector [idx].y;
				}
			}
			
		}
	}
	/// <summary>
	/// Works like cosScale but uses sine, and replaces the value directly with the scaled candidate
	/// instead of multiplying in place.
	/// </summary>
	void sinScale (float aniDuration, Vector3 moveStart, Vector3 moveEnd, int idx)
	{
		
		curSinAnlge = SinAngle * aniDuration;
		float radSinAngle = (curSinAnlge) * Mathf.Deg2Rad;
		
		// Angles where the sine is zero, such as t = 0, are skipped so the lerp value is not
		// collapsed to zero.
		if (Mathf.Sin (radSinAngle) != 0) {
			float sinScaleValueMoveVec_X = curScaleVector [idx].x * Mathf.Sin (radSinAngle);
			float sinScaleValueMoveVec_Y = curScaleVector [idx].y * Mathf.Sin (radSinAngle);
			
			if (moveStart.x < moveEnd.x) {
				if (moveStart.x <= sinScaleValueMoveVec_X && sinScaleValueMoveVec_X <= moveEnd.x
				    && prvScaleVector [idx].x <= curScaleVector [idx].x) {
					
					// With SinAngle = 90 at t = 1 the sine is 1, so the value stays as the lerp
					// produced it.
					curScaleVector [idx].x = sinScaleValueMoveVec_X;
					prvScaleVector [idx].x = sinScaleValueMoveVec_X; 
				}
			} else {
				if (moveEnd.x <= sinScaleValueMoveVec_X && sinScaleValueMoveVec_X <= moveStart.x
				    && prvScaleVector [idx].x >= curScaleVector [idx].x) {
					
					curScaleVector [idx].x = sinScaleValueMoveVec_X;
					prvScaleVector [idx].x = sinScaleValueMoveVec_X; 
				}
			}
			
			if (moveStart.y < moveEnd.y) {
				if (moveStart.y <= sinScaleValueMoveVec_Y && sinScaleValueMoveVec_Y <= moveEnd.y
				    && prvScaleVector [idx].y <= curScaleVector [idx].y) {
					
					curScaleVector [idx].y = sinScaleValueMoveVec_Y;
					prvScaleVector [idx].y = sinScaleValueMoveVec_Y;
				}
			} else {
				if (moveEnd.y <= sinScaleValueMoveVec_Y && sinScaleValueMoveVec_Y <= moveStart.y
				    && prvScaleVector [idx].y >= curScaleVector [idx].y) {
					
					curScaleVector [idx].y = sinScaleValueMoveVec_Y;
					prvScaleVector [idx].y = sinScaleValueMoveVec_Y;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Shaping runs only when TanAngle lies strictly between 0 and 90 degrees; outside that range
	/// the lerp value passes through unchanged.
	/// </summary>
	void tanScale (float aniDuration, Vector3 moveStart, Vector3 moveEnd, int idx)
	{
		if ((0 < TanAngle && TanAngle < 90)) {
			float startTanAngle = TanAngle;
			
			// The angle dips and then rises. For example, with TanAngle = 45, t = 0 gives 45°, t =
			// 0.5 gives 22.5°, and t = 0.75 or 1 gives 33.75° or 45°.
			if (aniDuration > 0.5f) {
				curTanAnlge = TanAngle * aniDuration;
			} else {
				curTanAnlge = startTanAngle - TanAngle * aniDuration;
			}
			
			float radTanAngle = (curTanAnlge) * Mathf.Deg2Rad;
		
			
			
			
			// tan(22.5°) is about 0.414, so at the midpoint the candidate is about 41% of the
			// lerped value, and it is then checked against the same range rule as the cosine case.
			float tanScaleValueMoveVec_X = curScaleVector [idx].x * Mathf.Tan (radTanAngle);
			float tanScaleValueMoveVec_Y = curScaleVector [idx].y * Mathf.Tan (radTanAngle);
			
			if (moveStart.x < moveEnd.x) {
				if (moveStart.x <= tanScaleValueMoveVec_X && tanScaleValueMoveVec_X <= moveEnd.x
				    && prvScaleVector [idx].x <= curScaleVector [idx].x) {
					
					curScaleVector [idx].x *= Mathf.Tan (radTanAngle);
					prvScaleVector [idx].x = curScaleVector [idx].x; 
				}
			} else {
				if (moveEnd.x <= tanScaleValueMoveVec_X && tanScaleValueMoveVec_X <= moveStart.x
				    && prvScaleVector [idx].x >= curScaleVector [idx].x) {
					
					curScaleVector [idx].x *= Mathf.Tan (radTanAngle);
					prvScaleVector [idx].x = curScaleVector [idx].x; 
				}
			}
			
			if (moveStart.y < moveEnd.y) {
				if (moveStart.y <= tanScaleValueMoveVec_Y && tanScaleValueMoveVec_Y <= moveEnd.y
				    && prvScaleVector [idx].y <= curScaleVector [idx].y) {
					
					curScaleVector [idx].y *= Mathf.Tan (radTanAngle);
					prvScaleVector [idx].y = curScaleVector [idx].y; 
				}
				
			} else {
				if (moveEnd.y <= tanScaleValueMoveVec_Y && tanScaleValueMoveVec_Y <= moveStart.y
				    && prvScaleVector [idx].y >= curScaleVector [idx].y) {
					
					curScaleVector [idx].y *= Mathf.Tan (radTanAngle);
					prvScaleVector [idx].y = curScaleVector [idx].y; 
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys every object in _obj, then clears both the entries and the array reference.
	/// </summary>
	void OnDestroy ()
	{
		
		if (_obj != null) {
			for (int i = 0; i < _obj.Length; i++) {
				Destroy (_obj [i]);
				_obj [i] = null;
				
			}
			_obj = null;
		}
	}
}
