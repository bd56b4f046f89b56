/*
 * Runs a callback after a delay, once or repeatedly, as a coroutine. Stop sets a flag that is
 * checked after each wait. Timer runs it on a lazily created runner object that survives scene
 * loads.
 */
using System.Collections;
using UnityEngine;

// 지연 / 반복 타이머. StartCoroutine(dTimer.Start(...)) 또는 호스트 없이 dTimer.Timer(...)
public class dTimer
{
	public delegate void Callback(int repeatCount, dTimer timer);

	static MonoBehaviour _runner;

	float _delay;
	bool _repeat;
	Callback _callback;
	bool _stop;

	public dTimer(float delay, bool repeat, Callback callback)
	{
		_delay = delay;
		_repeat = repeat;
		_callback = callback;
	}

	public IEnumerator Start()
	{
		int count = 0;
		do
		{
			yield return new WaitForSeconds(_delay);
			// A stop during the wait skips the pending callback.
			if (_stop)
				yield break;
			// The count is 1 on the first call and grows by one with each repeat.
			_callback(++count, this);
		} while (_repeat && !_stop);
	}

	public void Stop()
	{
		_stop = true;
	}

	public static IEnumerator Start(float delay, bool repeat, Callback callback)
	{
		return new dTimer(delay, repeat, callback).Start();
	}

	public static void Timer(float delay, bool repeat, Callback callback)
	{
		Runner.StartCoroutine(Start(delay, repeat, callback));
	}

	// 씬이 바뀌어도 남는 코루틴 실행용 오브젝트
	internal static MonoBehaviour Runner
	{
		get
		{
			// Unity's null check is also true for a destroyed runner, so a lost runner is
			// recreated.
			if (_runner == null)
			{
				GameObject go = new GameObject("dTimer");
				Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<TimerRunner>();
			}
			return _runner;
		}
	}

	class TimerRunner : MonoBehaviour
	{
	}
}
