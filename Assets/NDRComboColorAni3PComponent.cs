/*
 * Drives a three-phase colour fade on one target, chosen in the order TextMeshPro text, then
 * TextMeshProUGUI text, then material. FixedUpdate watches MSJudgeManager.Instance and restarts
 * the sequence whenever its judge flag is set for this effectType. A restart resets the target
 * colour, waits DelayTime, then runs phases 1, 2 and 3 in turn. Each phase lerps objColor between
 * that phase's 0–255 start and end values and pushes it through setColor. After phase 3 the colour
 * is reset again and the linked objects are switched off.
 */
using UnityEngine;
using TMPro;

public class NDRComboColorAni3PComponent : MonoBehaviour
{
	/// <summary>
	/// Compared with MSJudgeManager.Instance.curJudgeEffectIdx; the value 3 also reacts to every
	/// judge trigger, whatever the current index is.
	/// </summary>
	public int effectType = 0;
	public GameObject _obj;
	public Material _mat;
	public TextMeshPro _tmText;
	public TextMeshProUGUI _tmUGUI_Text;
	public Vector4 initObjColor;
	public Vector4 objColor;
	/// <summary>
	/// Each channel is on a 0–255 scale; FixedUpdate divides by 255 before lerping, so 255 becomes
	/// 1.0.
	/// </summary>
	public Vector4 P1_ObjColorStartRGB255;
	public Vector4 P1_ObjColorEndRGB255;
	public Vector4 P2_ObjColorStartRGB255;
	public Vector4 P2_ObjColorEndRGB255;
	public Vector4 P3_ObjColorStartRGB255;
	public Vector4 P3_ObjColorEndRGB255;
	
	/// <summary>
	/// While true, FixedUpdate does nothing but wait until DelayTime seconds have passed since
	/// aniStartTime.
	/// </summary>
	bool isDelay;
	public float DelayTime;
	
	public bool Flag_P1;
	public bool Flag_P2;
	public bool Flag_P3;
	
	public float SmoothFactor_P1;
	public float SmoothFactor_P2;
	public float SmoothFactor_P3;
	
	public float aniStartTime;
	/// <summary>
	/// When set, Start copies the target's starting RGB into every phase's start and end values.
	/// </summary>
	public bool isInitCurrentColor;
	
	void Start ()
	{
		ActivateObj ();
		
		Flag_P1 = false;
		Flag_P2 = false;
		Flag_P3 = false;
		initVector = new Vector4 (255, 255, 255, 255);
		initObjColor = new Vector4 (255, 255, 255, 255);
		initColor ();
		isDelay = true;
		
		// Only x, y and z are copied and w is left alone, so every phase keeps its own alpha fade
		// while RGB stays fixed.
		if (isInitCurrentColor) {
			P1_ObjColorStartRGB255.x = initObjColor.x;
			P1_ObjColorStartRGB255.y = initObjColor.y;
			P1_ObjColorStartRGB255.z = initObjColor.z;
			P1_ObjColorEndRGB255.x = initObjColor.x;
			P1_ObjColorEndRGB255.y = initObjColor.y;
			P1_ObjColorEndRGB255.z = initObjColor.z;
			P2_ObjColorStartRGB255.x = initObjColor.x;
			P2_ObjColorStartRGB255.y = initObjColor.y;
			P2_ObjColorStartRGB255.z = initObjColor.z;
			P2_ObjColorEndRGB255.x = initObjColor.x;
			P2_ObjColorEndRGB255.y = initObjColor.y;
			P2_ObjColorEndRGB255.z = initObjColor.z;
			P3_ObjColorStartRGB255.x = initObjColor.x;
			P3_ObjColorStartRGB255.y = initObjColor.y;
			P3_ObjColorStartRGB255.z = initObjColor.z;
			P3_ObjColorEndRGB255.x = initObjColor.x;	
			P3_ObjColorEndRGB255.y = initObjColor.y;
			P3_ObjColorEndRGB255.z = initObjColor.z;
		}
	}
	
	Vector4 initVector;
	/// <summary>
	/// Checks the targets in the same priority order as setColor, and only the first non-null one
	/// is touched; with a material, the 255 vector is used instead of the current colour.
	/// </summary>
	void initColor ()
	{
		if (_tmText != null) {
			initObjColor = 255 * _tmText.color;
			initObjColor.w = 0.0f;
			_tmText.color = initObjColor;
		} else if (_tmUGUI_Text != null) {
			initObjColor = 255 * _tmUGUI_Text.color;
			initObjColor.w = 0.0f;
			_tmUGUI_Text.color = initObjColor;
		} else if (_mat != null) {
			initObjColor = initVector;
			_mat.color = initObjColor;
		}
		
		
	}
	
	/// <summary>
	/// Writes objColor to exactly one target: the TextMeshPro text if present, otherwise the UGUI
	/// text, otherwise the material.
	/// </summary>
	void setColor ()
	{
		if (_tmText != null) {
			_tmText.color = objColor;
		} else if (_tmUGUI_Text != null)
		{
			_tmUGUI_Text.color = objColor;
		}else if (_mat != null) {
			_mat.color = objColor;
		}
	}
	
	void FixedUpdate ()
	{
		// This branch runs on every fixed step while the judge flag stays set, so the sequence
		// keeps restarting from phase 1 until the flag clears.
		if ((MSJudgeManager.Instance.isJudgeAniFlag && effectType == MSJudgeManager.Instance.curJudgeEffectIdx)
		    ||(MSJudgeManager.Instance.isJudgeAniFlag && effectType == 3)) {
			Flag_P1 = true;
			Flag_P2 = false;
			Flag_P3 = false;
			isDelay = true;
			aniStartTime = Time.time;
			initColor ();
			ActivateObj ();
		} else if (isDelay) {
			// Once the delay ends, aniStartTime is moved to now, so phase 1 measures its time from
			// the end of the delay.
			float timeInterval = (Time.time - aniStartTime);
			if (timeInterval >= DelayTime) {
				isDelay = false;
				aniStartTime = Time.time;
			}
		} else {
			if (Flag_P1) {
				isDelay = false;
				// Elapsed seconds divided by the phase length. For example, with SmoothFactor_P1 =
				// 0.5, 0.25 s gives t = 0.5, and a channel going from 0 to 255 gives 0.5.
				// Mathf.Lerp clamps t to 0–1.
				float aniDuration = (Time.time - aniStartTime) / (SmoothFactor_P1);
				
				objColor.x = Mathf.Lerp ((float)(P1_ObjColorStartRGB255.x / 255.0f), (float)(P1_ObjColorEndRGB255.x / 255.0f), aniDuration);
				objColor.y = Mathf.Lerp ((float)(P1_ObjColorStartRGB255.y / 255.0f), (float)(P1_ObjColorEndRGB255.y / 255.0f), aniDuration);
				objColor.z = Mathf.Lerp ((float)(P1_ObjColorStartRGB255.z / 255.0f), (float)(P1_ObjColorEndRGB255.z / 255.0f), aniDuration);
				objColor.w = Mathf.Lerp ((float)(P1_ObjColorStartRGB255.w / 255.0f), (float)(P1_ObjColorEndRGB255.w / 255.0f), aniDuration);
				
				
				setColor ();
				
				// Reaching t = 1 hands over to the next phase and restarts its clock. With a zero
				// SmoothFactor and any elapsed time above zero, t is infinite, so the end colour
				// shows and the phase ends on the same step.
				if (aniDuration >= 1.0f) {
					Flag_P1 = false;
					Flag_P2 = true;
					Flag_P3 = false;
					aniStartTime = Time.time;
				}
			} else if (Flag_P2) {
				isDelay = false;
				float aniDuration = (Time.time - aniStartTime) / (SmoothFactor_P2);
				
				objColor.x = Mathf.Lerp ((float)(P2_ObjColorStartRGB255.x / 255.0f), (float)(P2_ObjColorEndRGB255.x / 255.0f), aniDuration);
				objColor.y = Mathf.Lerp ((float)(P2_ObjColorStartRGB255.y / 255.0f), (float)(P2_ObjColorEndRGB255.y / 255.0f), aniDuration);
				objColor.z = Mathf.Lerp ((float)(P2_ObjColorStartRGB255.z / 255.0f), (float)(P2_ObjColorEndRGB255.z / 255.0f), aniDuration);
				objColor.w = Mathf.Lerp ((float)(P2_ObjColorStartRGB255.w / 255.0f), (float)(P2_ObjColorEndRGB255.w / 255.0f), aniDuration);
				
				setColor ();
				
				if (aniDuration >= 1.0f) {
					Flag_P1 = false;
					Flag_P2 = false;
					Flag_P3 = true;
					aniStartTime = Time.time;
				}
			} else if (Flag_P3) {
				isDelay = false;
				float aniDuration = (Time.time - aniStartTime) / (SmoothFactor_P3);
				
				objColor.x = Mathf.Lerp ((float)(P3_ObjColorStartRGB255.x / 255.0f), (float)(P3_ObjColorEndRGB255.x / 255.0f), aniDuration);
				objColor.y = Mathf.Lerp ((float)(P3_ObjColorStartRGB255.y / 255.0f), (float)(P3_ObjColorEndRGB255.y / 255.0f), aniDuration);
				objColor.z = Mathf.Lerp ((float)(P3_ObjColorStartRGB255.z / 255.0f), (float)(P3_ObjColorEndRGB255.z / 255.0f), aniDuration);
				objColor.w = Mathf.Lerp ((float)(P3_ObjColorStartRGB255.w / 255.0f), (float)(P3_ObjColorEndRGB255.w / 255.0f), aniDuration);
				
				
				setColor ();
				
				if (aniDuration >= 1.0f) {
					
					Flag_P1 = false;
					Flag_P2 = false;
					Flag_P3 = false;
					aniStartTime = Time.time;
				}
			} else {
				// This is reached after phase 3 with no flags set; it re-runs initColor and hides
				// the objects on every step until the next judge trigger.
				isDelay = false;
				initColor ();
				DeactivateObj ();
			}
		}
		
	}
	
	/// <summary>
	/// Only the TextMeshPro text's GameObject and _obj are toggled; the UGUI text and the material
	/// stay as they are.
	/// </summary>
	void ActivateObj ()
	{
		if (_tmText != null) {
			_tmText.gameObject.SetActive (true);
		}
		if (_obj != null) {
			_obj.SetActive (true);
		}
	}
	
	void DeactivateObj ()
	{
		if (_tmText != null) {
			_tmText.gameObject.SetActive (false);
		}
		if (_obj != null) {
			_obj.SetActive (false);
		}
	}
	
	void OnDestroy ()
	{

		_mat = null;
		_tmText = null;
		_tmUGUI_Text = null;
		_obj = null;
		Destroy (_obj);
	}
}
