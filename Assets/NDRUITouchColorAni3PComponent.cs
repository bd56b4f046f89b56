/*
 * Fades a set of UI Images through three timed colour phases whenever MSJudgeManager.Instance
 * raises isJudgeAniFlag for this effectType, or for any index when effectType is 3. FixedUpdate
 * works as a small state machine: a trigger tick restarts phase one at once, and each phase lerps
 * every image between two 0–255 colours. After phase three the images get alpha zero and are
 * deactivated. Start has to run first because it allocates the colour buffers that initColor and
 * setColor index in step with _objImg.
 */
using UnityEngine;

// <summary>
// UGUI OBJECT COLOR ANIMATION COMPONENT.
// SYSTEM WILL AUTOMATICALLY RESPONSE.
// PLUG THIS SCRIPT TO YOUR OBJECT.
// </summary>
using UnityEngine.UI;

public class NDRUITouchColorAni3PComponent : MonoBehaviour
{
	public int effectType = 0;
	public Image[] _objImg;
	private Vector4[] initObjColor;
	private Vector4[] objColor;

	public Vector4 P1_ObjColorStartRGB255;
	public Vector4 P1_ObjColorEndRGB255;
	public Vector4 P2_ObjColorStartRGB255;
	public Vector4 P2_bjColorEndRGB255;
	public Vector4 P3_ObjColorStartRGB255;
	public Vector4 P3_bjColorEndRGB255;

	private bool isDelay;
	public float DelayTime;
	private bool Flag_P1;
	private bool Flag_P2;
	private bool Flag_P3;

	public float SmoothFactor_P1;
	public float SmoothFactor_P2;
	public float SmoothFactor_P3;
	private float aniStartTime;


	/// <summary>
	/// 初期化
	/// </summary>
	void Start ()
	{
		ActivateObj ();

		Flag_P1 = false;
		Flag_P2 = false;
		Flag_P3 = false;
		isDelay = true;
		initObjColor = new Vector4[_objImg.Length];
		objColor = new Vector4[_objImg.Length];
	}

	void initColor ()
	{
		for (int i = 0; i < _objImg.Length; i++) {
			initObjColor [i] = _objImg [i].color;
			// Only alpha is zeroed and RGB keeps the last shown colour, so the next play starts
			// invisible.
			initObjColor [i].w = 0;
			_objImg [i].color = initObjColor [i];
		}
	}

	void setColor (float aniDuration, Vector4 startColor, Vector4 endColor)
	{
		for (int i = 0; i < _objImg.Length; i++) {
			// Inspector values are 0–255 and are divided into Unity's 0–1 range. Mathf.Lerp clamps
			// t, so an aniDuration above 1 yields the end colour: start 255, end 0 and aniDuration
			// 0.5 give 0.5.
			objColor [i].x = Mathf.Lerp (startColor.x / 255.0f, endColor.x / 255.0f, aniDuration);
			objColor [i].y = Mathf.Lerp (startColor.y / 255.0f, endColor.y / 255.0f, aniDuration);
			objColor [i].z = Mathf.Lerp (startColor.z / 255.0f, endColor.z / 255.0f, aniDuration);
			objColor [i].w = Mathf.Lerp (startColor.w / 255.0f, endColor.w / 255.0f, aniDuration);

			_objImg [i].color = objColor [i];
		}
	}

	void FixedUpdate ()
	{
		// While the flag stays set, this branch runs every tick and keeps restarting phase one;
		// the phases advance only after the flag clears.
		if ((MSJudgeManager.Instance.isJudgeAniFlag && effectType == MSJudgeManager.Instance.curJudgeEffectIdx) || (MSJudgeManager.Instance.isJudgeAniFlag && effectType == 3)) {
			Flag_P1 = true;
			Flag_P2 = false;
			Flag_P3 = false;
			// The trigger clears isDelay, so this component does not wait DelayTime before phase
			// one.
			isDelay = false;
			aniStartTime = Time.time;
			initColor ();
			ActivateObj ();
		} else {
			if (isDelay == true) {
				float val_passed = Time.time - aniStartTime;
				if (val_passed >= DelayTime) {
					isDelay = false;
					aniStartTime = Time.time;
				}
			} else {
				if (Flag_P1 == true) {
					// Elapsed seconds divided by SmoothFactor_P1: with a factor of 0.5, 0.25 s
					// after the start gives 0.5, half way.
					float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P1;

					setColor (aniDuration, P1_ObjColorStartRGB255, P1_ObjColorEndRGB255);

					if (aniDuration >= 1.0f) {
						Flag_P1 = false;
						Flag_P2 = true;
						Flag_P3 = false;
						aniStartTime = Time.time;
					}
				} else if (Flag_P2 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P2;

					setColor (aniDuration, P2_ObjColorStartRGB255, P2_bjColorEndRGB255);

					if (aniDuration >= 1.0f) {
						Flag_P1 = false;
						Flag_P2 = false;
						Flag_P3 = true;
						aniStartTime = Time.time;
					}
				} else if (Flag_P3 == true) {
					float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P3;						

					setColor (aniDuration, P3_ObjColorStartRGB255, P3_bjColorEndRGB255);

					if (aniDuration >= 1.0f) {
						Flag_P1 = false;
						Flag_P2 = false;
						Flag_P3 = false;
						aniStartTime = Time.time;
					}
				} else {
					// aniStartTime is not reset here, so the delay check passes on the next tick
					// and this branch runs again; idle images stay hidden until the next trigger.
					initColor ();
					DeactivateObj ();
					isDelay = true;
				}
			}
		}
	}

	void ActivateObj ()
	{
		for (int i = 0; i < _objImg.Length; i++) {
			_objImg [i].gameObject.SetActive (true);
		}
	}

	void DeactivateObj ()
	{
		for (int i = 0; i < _objImg.Length; i++) {
			_objImg [i].gameObject.SetActive (false);
		}
	}

	void OnDestroy ()
	{
		for (int i = 0; i < _objImg.Length; i++) {
			// Destroys the Image components, not their GameObjects, and clears each slot.
			UnityEngine.Object.Destroy (_objImg [i]);
			_objImg [i] = null;
		}
	}

}
