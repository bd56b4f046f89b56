/*
 * Wraps iTween local-position tweens and a frame-driven fill gauge for a UI object, and relays
 * animation-event steps to AniCallBack. Every MoveTo overload goes through moveTo. Only the
 * overload that takes a callback sends completion back through moveFinished, which reports step 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// iTween 이동 / 게이지 애니메이션, Animation·Animator 이벤트(step)를 AniCallBack 으로 전달
public class dAnimation : MonoBehaviour
{
	public delegate void didAniCallBack(int step);
	public didAniCallBack AniCallBack { get; set; }

	/// <summary>
	/// Holds one callback at a time; a later MoveTo with a callback replaces it.
	/// </summary>
	didAniCallBack _moveCallBack;

	// 애니메이션 클립의 이벤트가 호출한다.
	public void OnAniEvent(int step)
	{
		if (AniCallBack != null)
			AniCallBack(step);
	}

	public void MoveTo(float time, Vector3 pos, iTween.EaseType ease)
	{
		moveTo(time, pos, ease, null, null, 0f, null);
	}

	public void MoveTo(float time, Vector3 pos, iTween.EaseType ease, string oncomplete, GameObject target)
	{
		moveTo(time, pos, ease, oncomplete, target, 0f, null);
	}

	public void MoveTo(float time, Vector3 pos, iTween.EaseType ease, string oncomplete, GameObject target, float delay)
	{
		moveTo(time, pos, ease, oncomplete, target, delay, null);
	}

	public void MoveTo(float time, Vector3 pos, iTween.EaseType ease, string oncomplete, GameObject target, float delay, object param)
	{
		moveTo(time, pos, ease, oncomplete, target, delay, param);
	}

	public void MoveTo(float time, Vector3 pos, iTween.LoopType loop, iTween.EaseType ease, string oncomplete, GameObject target)
	{
		moveTo(time, pos, ease, oncomplete, target, 0f, null);
	}

	public void MoveTo(float time, Vector3 pos, iTween.LoopType loop, iTween.EaseType ease, float delay, didAniCallBack callback)
	{
		_moveCallBack = callback;
		moveTo(time, pos, ease, "moveFinished", gameObject, delay, null);
	}

	void moveFinished()
	{
		if (_moveCallBack != null)
			_moveCallBack(0);
	}

	void moveTo(float time, Vector3 pos, iTween.EaseType ease, string oncomplete, GameObject target, float delay, object param)
	{
		// Because islocal is set, pos is a position relative to the parent.
		Hashtable args = iTween.Hash("position", pos, "time", time, "delay", delay, "easetype", ease, "islocal", true);
		// Completion keys are added only when a method name is given, so a param passed without
		// one is dropped.
		if (!string.IsNullOrEmpty(oncomplete))
		{
			args["oncomplete"] = oncomplete;
			args["oncompletetarget"] = target;
			if (param != null)
				args["oncompleteparams"] = param;
		}
		iTween.MoveTo(gameObject, args);
	}

	// 이 오브젝트의 Image.fillAmount 를 time 동안 value 로 (곡선은 직선)
	public void ProgressTo(float time, float value, iTween.EaseType ease)
	{
		StartCoroutine(progressTo(GetComponent<Image>(), time, value));
	}

	IEnumerator progressTo(Image image, float time, float value)
	{
		// Starts from the current fill, so a gauge at 0.2 heading to 1.0 over 2 seconds reads 0.6
		// after one second.
		float from = image.fillAmount;
		// With a time of zero or less the loop never runs and the fill jumps straight to value;
		// the final assignment also lands exactly on value after the last frame.
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			image.fillAmount = Mathf.Lerp(from, value, t / time);
			yield return null;
		}
		image.fillAmount = value;
	}
}
