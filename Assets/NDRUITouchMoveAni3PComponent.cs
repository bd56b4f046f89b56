/*
 * Moves the _obj transform through three timed phases in FixedUpdate, started by the judge flag on
 * MSJudgeManager.Instance. A trigger snaps the object to StartVecP1 plus the position captured in
 * Start and arms phase 1 behind a delay. After DelayTime seconds, each phase lerps from its start
 * vector to its end vector over its SmoothFactor seconds, and cosMove, sinMove or tanMove can then
 * reshape the result. Those helpers rewrite curMoveVector in place and share prvMoveVector as a
 * per-axis guard. After phase 3 the object is parked at removeScreenVector until the next trigger.
 */
using UnityEngine;

// <summary>
// UGUI OBJECT MOVE ANIMATION COMPONENT.
// SYSTEM WILL AUTOMATICALLY RESPONSE.
// PLUG THIS SCRIPT TO YOUR OBJECT.
// </summary>
public class NDRUITouchMoveAni3PComponent : MonoBehaviour
{
	/// <summary>
	/// Compared with MSJudgeManager.Instance.curJudgeEffectIdx; the value 3 makes this component
	/// start on every judge trigger, whatever the index.
	/// </summary>
	public int effectType = 0;
	//アニメーション終了時に画面外に表示するのはいかがなものか。
	private Vector3 removeScreenVector;
	/// <summary>
	/// Transform that gets animated; OnDestroy also destroys this object.
	/// </summary>
	public GameObject _obj;
	/// <summary>
	/// Base local position captured in Start; each phase vector is an offset added to it.
	/// </summary>
	private Vector3 initMoveVector;
	private Vector3 curMoveVector;
	/// <summary>
	/// Last eased value per axis, kept across frames and phases and never reset here; the helpers
	/// only ease an axis while it keeps moving the same way as this value.
	/// </summary>
	private Vector3 prvMoveVector;

	private bool isDelay;
	/// <summary>
	/// Seconds to wait, measured with Time.time, between a trigger and the start of phase 1.
	/// </summary>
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


	/// <summary>
	/// Phase lengths in seconds, used as divisors for progress. With zero, progress becomes
	/// infinite after the first step, Lerp clamps to the end vector and the phase ends at once.
	/// </summary>
	public float SmoothFactorP1;
	public float SmoothFactorP2;
	public float SmoothFactorP3;
	private float aniStartTime;

	/// <summary>
	/// G_UI_ANI_COS_MOVE : cos sector count
	/// G_UI_ANI_TAN_MOVE : arbitrary angle
	/// G_UI_ANI_SIN_MOVE : sin sector count
	/// </summary>
	public enum NDRAniAccelType
	{
		/// <summary>
		/// Leaves the plain Lerp result untouched, because no easing branch in FixedUpdate matches
		/// it.
		/// </summary>
		G_UI_ANI_NONE = 0,
		G_UI_ANI_SIN_MOVE,
		G_UI_ANI_COS_MOVE,
		G_UI_ANI_TAN_MOVE,
	}

	/// <summary>
	/// Angles in degrees reached when progress is 1. The cur fields are rewritten on every helper
	/// call.
	/// </summary>
	public float CosAngle;
	public float curCosAnlge;
	public float TanAngle;
	public float curTanAnlge;
	public float SinAngle;
	public float curSinAnlge;
	public NDRAniAccelType AniATypePhase1;
	public NDRAniAccelType AniATypePhase2;
	public NDRAniAccelType AniATypePhase3;


	public Vector3 INIT_MOVE_VECTOR {
		get { return initMoveVector; }
	}

	public Vector3 CUR_MOVE_VECTOR {
		get { return curMoveVector; }
	}

	public Vector3 PRV_MOVE_VECTOR {
		get { return prvMoveVector; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start ()
	{
		// Far negative z is used as the parked position once all phases have run.
		removeScreenVector = new Vector3 (0.0f, 0.0f, -10000.0f);

		//本体の座標を初期位置に固定
		initMoveVector = _obj.transform.localPosition;

		//移動座標を設定
		_obj.transform.localPosition = StartVecP1;
		//移動座標確定
		curMoveVector = _obj.transform.localPosition;
		// aniStartTime is still zero, so the first wait is counted from time zero. With no flag
		// armed, the object is parked once that wait ends.
		isDelay = true;
	}

	void FixedUpdate ()
	{
		// While the flag stays set, every fixed step puts the object back at the start of phase 1,
		// so motion only begins once the flag clears.
		if ((MSJudgeManager.Instance.isJudgeAniFlag && effectType == MSJudgeManager.Instance.curJudgeEffectIdx) || (MSJudgeManager.Instance.isJudgeAniFlag && effectType == 3)) {
						
			//移動座標を設定
			_obj.transform.localPosition = (Vector3)StartVecP1 + initMoveVector;

			FlagP1 = true;
			FlagP2 = false;
			FlagP3 = false;
			isDelay = true;
			aniStartTime = Time.time;
		} else {
			if (isDelay == true) {
				// Seconds since the trigger. Resetting aniStartTime when the wait ends makes phase
				// 1 time from zero.
				float val_passed = Time.time - aniStartTime;
				if (val_passed >= DelayTime) {
					isDelay = false;
					aniStartTime = Time.time;
				}
			} else {
				if (FlagP1 == true) {
					// Normalised progress. For example, 0.3 s into a 0.6 s phase gives 0.5, and
					// the Lerp lands halfway. Values above 1 are clamped by Lerp.
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP1;
					curMoveVector.x = Mathf.Lerp (StartVecP1.x, EndVecP1.x, aniDuration);
					curMoveVector.y = Mathf.Lerp (StartVecP1.y, EndVecP1.y, aniDuration);

					// Easing works on the fresh Lerp value in curMoveVector, before the base
					// offset is added.
					if (AniATypePhase1 == NDRAniAccelType.G_UI_ANI_COS_MOVE) {
						cosMove (aniDuration, StartVecP1, EndVecP1);
					} else if (AniATypePhase1 == NDRAniAccelType.G_UI_ANI_TAN_MOVE) {
						tanMove (aniDuration, StartVecP1, EndVecP1);
					} else if (AniATypePhase1 == NDRAniAccelType.G_UI_ANI_SIN_MOVE) {
						sinMove (aniDuration, StartVecP1, EndVecP1);
					}

					//移動座標を設定
					_obj.transform.localPosition = curMoveVector + initMoveVector;

					// Going to the next phase restarts the clock. The overshoot past 1 on this
					// step is dropped.
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = true;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				} else if (FlagP2 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP2;
					curMoveVector.x = Mathf.Lerp (StartVecP2.x, EndVecP2.x, aniDuration);
					curMoveVector.y = Mathf.Lerp (StartVecP2.y, EndVecP2.y, aniDuration);
						
					if (AniATypePhase2 == NDRAniAccelType.G_UI_ANI_COS_MOVE) {
						cosMove (aniDuration, StartVecP2, EndVecP2);
					} else if (AniATypePhase2 == NDRAniAccelType.G_UI_ANI_TAN_MOVE) {
						tanMove (aniDuration, StartVecP2, EndVecP2);
					} else if (AniATypePhase2 == NDRAniAccelType.G_UI_ANI_SIN_MOVE) {
						sinMove (aniDuration, StartVecP2, EndVecP2);
					}

					//移動座標を設定
					_obj.transform.localPosition = curMoveVector + initMoveVector;

					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = true;
						aniStartTime = Time.time;
					}
				} else if (FlagP3 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP3;
					curMoveVector.x = Mathf.Lerp (StartVecP3.x, EndVecP3.x, aniDuration);
					curMoveVector.y = Mathf.Lerp (StartVecP3.y, EndVecP3.y, aniDuration);

					if (AniATypePhase3 == NDRAniAccelType.G_UI_ANI_COS_MOVE) {
						cosMove (aniDuration, StartVecP3, EndVecP3);
					} else if (AniATypePhase3 == NDRAniAccelType.G_UI_ANI_TAN_MOVE) {
						tanMove (aniDuration, StartVecP3, EndVecP3);
					} else if (AniATypePhase3 == NDRAniAccelType.G_UI_ANI_SIN_MOVE) {
						sinMove (aniDuration, StartVecP3, EndVecP3);
					}

					//移動座標を設定
					_obj.transform.localPosition = curMoveVector + initMoveVector;

					// With all flags cleared, the final else parks the object on the next step.
					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = false;
					}
				} else {
					// isDelay is set again but aniStartTime is old, so the next step usually
					// clears it at once and lands back here.
					isDelay = true;
					//アニメーション終了時は画面の隅に移動する
					_obj.transform.localPosition = removeScreenVector;
				}
			}
		}
	}

	/// <summary>
	/// Scales each lerped axis by the cosine of CosAngle times progress. For example, with CosAngle
	/// 60 and progress 0.5 the angle is 30°, so a lerped x of 50 becomes about 43.3, provided 43.3
	/// lies between start and end.
	/// </summary>
	private void cosMove (float aniDuration, Vector3 moveStart, Vector3 moveEnd)
	{
		//最大角度以上はいかないように調整
		curCosAnlge = CosAngle * aniDuration;
		float cosAngleValue = curCosAnlge * Mathf.Deg2Rad;

		//角度がマイナスになったときはマイナス値を入れないように調整
		//同時に角度が90°を超えたときも直進しないように制御
		if (Mathf.Cos (cosAngleValue) >= 0 && curCosAnlge < 90) {
			// The candidate is range-checked before it replaces the lerped value, so the eased
			// position never leaves the segment.
			float checkX = curMoveVector.x * Mathf.Cos (cosAngleValue);
			float checkY = curMoveVector.y * Mathf.Cos (cosAngleValue);

			//対象位置の範囲内に入っているかチェック
			//移動距離が移動開始時の位置よりも大きくないかチェック
			if (moveStart.x < moveEnd.x) {
				if (moveStart.x <= checkX && checkX <= moveEnd.x && prvMoveVector.x <= curMoveVector.x) {
					curMoveVector.x *= Mathf.Cos (cosAngleValue);
					prvMoveVector.x = curMoveVector.x;
				}
			} else {
				if (moveEnd.x <= checkX && checkX <= moveStart.x && prvMoveVector.x >= curMoveVector.x) {
					curMoveVector.x *= Mathf.Cos (cosAngleValue);
					prvMoveVector.x = curMoveVector.x;
				}
			}

			if (moveStart.y < moveEnd.y) {
				if (moveStart.y <= checkY && checkY <= moveEnd.y && prvMoveVector.y <= curMoveVector.y) {
					curMoveVector.y *= Mathf.Cos (cosAngleValue);
					prvMoveVector.y = curMoveVector.y;
				}
			} else {
				if (moveEnd.y <= checkY && checkY <= moveStart.y && prvMoveVector.y >= curMoveVector.y) {
					curMoveVector.y *= Mathf.Cos (cosAngleValue);
					prvMoveVector.y = curMoveVector.y;
				}
			}
		}
	}

	/// <summary>
	/// Replaces an axis with the lerped value times the sine. For example, with SinAngle 90 and
	/// progress 0.5 the angle is 45°, so 50 becomes about 35.4. An exact zero sine, as at progress
	/// 0, skips easing.
	/// </summary>
	private void sinMove (float aniDuration, Vector3 moveStart, Vector3 moveEnd)
	{
		//最大角度以上はいかないように調整
		curSinAnlge = SinAngle * aniDuration;
		float sinAngleValue = curSinAnlge * Mathf.Deg2Rad;

		//異常値の時は何もさせないで処理を抜ける
		if (Mathf.Sin (sinAngleValue) != 0) {
			float checkX = curMoveVector.x * Mathf.Sin (sinAngleValue);
			float checkY = curMoveVector.y * Mathf.Sin (sinAngleValue);

			//対象位置の範囲内に入っているかチェック
			//移動距離が移動開始時の位置よりも大きくないかチェック
			if (moveStart.x < moveEnd.x) {
				if (moveStart.x <= checkX && checkX <= moveEnd.x && prvMoveVector.x <= curMoveVector.x) {
					curMoveVector.x = checkX;
					prvMoveVector.x = checkX;
				}
			} else {
				if (moveEnd.x <= checkX && checkX <= moveStart.x && prvMoveVector.x >= curMoveVector.x) {
					curMoveVector.x = checkX;
					prvMoveVector.x = checkX;
				}
			}

			if (moveStart.y < moveEnd.y) {
				if (moveStart.y <= checkY && checkY <= moveEnd.y && prvMoveVector.y <= curMoveVector.y) {
					curMoveVector.y = checkY;
					prvMoveVector.y = checkY;
				}
			} else {
				if (moveEnd.y <= checkY && checkY <= moveStart.y && prvMoveVector.y >= curMoveVector.y) {
					curMoveVector.y = checkY;
					prvMoveVector.y = checkY;
				}
			}
		}
	}

	/// <summary>
	/// Works only for TanAngle strictly between 0 and 90. The angle falls from TanAngle to half of
	/// it up to progress 0.5, then climbs back. For example, with TanAngle 60, progress 0.25 and
	/// 0.75 both give 45°, where tan is 1 and the position is left as lerped.
	/// </summary>
	private void tanMove (float aniDuration, Vector3 moveStart, Vector3 moveEnd)
	{
		//最大角度以上はいかないように調整
		if (0 < TanAngle && TanAngle < 90) {
			float tanAngle = TanAngle;
			if (aniDuration > 0.5f) {
				curTanAnlge = TanAngle * aniDuration;
			} else {
				curTanAnlge = tanAngle - TanAngle * aniDuration;
			}
			float tanAngleValue = curTanAnlge * Mathf.Deg2Rad;

			float checkX = curMoveVector.x * Mathf.Tan (tanAngleValue);
			float checkY = curMoveVector.y * Mathf.Tan (tanAngleValue);

			//対象位置の範囲内に入っているかチェック
			//移動距離が移動開始時の位置よりも大きくないかチェック
			if (moveStart.x < moveEnd.x) {
				if (moveStart.x <= checkX && checkX <= moveEnd.x && prvMoveVector.x <= curMoveVector.x) {
					curMoveVector.x *= Mathf.Tan (tanAngleValue);
					prvMoveVector.x = curMoveVector.x;
				}
			} else {
				if (moveEnd.x <= checkX && checkX <= moveStart.x && prvMoveVector.x >= curMoveVector.x) {
					curMoveVector.x *= Mathf.Tan (tanAngleValue);
					prvMoveVector.x = curMoveVector.x;
				}
			}

			if (moveStart.y < moveEnd.y) {
				if (moveStart.y <= checkY && checkY <= moveEnd.y && prvMoveVector.y <= curMoveVector.y) {
					curMoveVector.y *= Mathf.Tan (tanAngleValue);
					prvMoveVector.y = curMoveVector.y;
				}
			} else {
				if (moveEnd.y <= checkY && checkY <= moveStart.y && prvMoveVector.y >= curMoveVector.y) {
					curMoveVector.y *= Mathf.Tan (tanAngleValue);
					prvMoveVector.y = curMoveVector.y;
				}
			}
		}
	}

	void OnDestroy ()
	{
		// Destroys the animated object along with this component; clearing the field stops a
		// second Destroy call on it.
		if (_obj != null) {
			UnityEngine.Object.Destroy (_obj);
			_obj = null;
		}
	}

}
