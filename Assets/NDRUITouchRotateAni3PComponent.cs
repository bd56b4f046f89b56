/*
 * Rotates one GameObject through three timed phases of Euler angles when MSJudgeManager.Instance
 * raises isJudgeAniFlag for this effectType, or for any index when effectType is 3. After each
 * trigger FixedUpdate waits DelayTime, then lerps curRotateVector per phase and writes it as world
 * eulerAngles. Once all phases end, it keeps writing back the local scale captured at the last
 * trigger. Rotation is not restored, so the object keeps the end angles of phase three.
 */
using UnityEngine;

// <summary>
// UGUI OBJECT ROTATION ANIMATION COMPONENT.
// SYSTEM WILL AUTOMATICALLY RESPONSE.
// PLUG THIS SCRIPT TO YOUR OBJECT.
// </summary>
public class NDRUITouchRotateAni3PComponent : MonoBehaviour
{
	public int effectType = 0;
	public GameObject _obj;
	/// <summary>
	/// Holds the local scale, not a rotation, captured in Start and again on each trigger.
	/// </summary>
	public Vector3 initRotateVector;
	public Vector3 curRotateVector;

	private bool isDelay;
	public float DelayTime;
	private bool FlagP1;
	private bool FlagP2;
	private bool FlagP3;

	public Vector3 StartVecP1;
	public Vector3 EndVecP1;

	public Vector3 StartVecP2;
	public Vector3 EndVecP2;

	public Vector3 StartVecP3;
	public Vector3 EndVecP3;


	public float SmoothFactorP1;
	public float SmoothFactorP2;
	public float SmoothFactorP3;
	private float aniStartTime;


	// Use this for initialization
	void Start ()
	{
		FlagP1 = false;
		FlagP2 = false;
		FlagP3 = false;
		initRotateVector = _obj.transform.localScale;
	}

	void FixedUpdate ()
	{
		if ((MSJudgeManager.Instance.isJudgeAniFlag && effectType == MSJudgeManager.Instance.curJudgeEffectIdx) || (MSJudgeManager.Instance.isJudgeAniFlag && effectType == 3)) {
			FlagP1 = true;
			FlagP2 = false;
			FlagP3 = false;
			isDelay = true;
			aniStartTime = Time.time;
			initRotateVector = _obj.transform.localScale;
		} else {
			// isDelay starts false, so before the first trigger control goes straight to the
			// scale-restore branch.
			if (isDelay == true) {
				float val_passed = Time.time - aniStartTime;
				if (val_passed >= DelayTime) {
					isDelay = false;
					aniStartTime = Time.time;
				}
			} else {
				if (FlagP1 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP1;
					// Mathf.Lerp works on raw degrees, so 0 to 350 passes 175 half way rather than
					// turning through -10.
					curRotateVector.x = Mathf.Lerp (StartVecP1.x, EndVecP1.x, aniDuration);
					curRotateVector.y = Mathf.Lerp (StartVecP1.y, EndVecP1.y, aniDuration);
					curRotateVector.z = Mathf.Lerp (StartVecP1.z, EndVecP1.z, aniDuration);

					// Sets world-space rotation, so the angles are not relative to a rotated
					// parent.
					_obj.transform.eulerAngles = curRotateVector;

					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = true;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				} else if (FlagP2 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP2;
					curRotateVector.x = Mathf.Lerp (StartVecP2.x, EndVecP2.x, aniDuration);
					curRotateVector.y = Mathf.Lerp (StartVecP2.y, EndVecP2.y, aniDuration);
					curRotateVector.z = Mathf.Lerp (StartVecP2.z, EndVecP2.z, aniDuration);

					_obj.transform.eulerAngles = curRotateVector;

					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = true;
						aniStartTime = Time.time;
					}
				} else if (FlagP3 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactorP3;
					curRotateVector.x = Mathf.Lerp (StartVecP3.x, EndVecP3.x, aniDuration);
					curRotateVector.y = Mathf.Lerp (StartVecP3.y, EndVecP3.y, aniDuration);
					curRotateVector.z = Mathf.Lerp (StartVecP3.z, EndVecP3.z, aniDuration);

					_obj.transform.eulerAngles = curRotateVector;

					if (aniDuration >= 1.0f) {
						FlagP1 = false;
						FlagP2 = false;
						FlagP3 = false;
						aniStartTime = Time.time;
					}
				} else {
					// Runs on every idle tick and touches only the scale; the rotation stays where
					// the last phase left it.
					_obj.transform.localScale = initRotateVector;
				}
			}
		}
	}

	void OnDestroy ()
	{
		if (_obj != null) {
			UnityEngine.Object.Destroy (_obj);
			_obj = null;
		}
	}

}
