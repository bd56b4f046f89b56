using UnityEngine;
using UnityEngine.EventSystems;

// UI 매니저 싱글톤 베이스. 씬에 UI 매니저가 있을 때만 IsEnabled.
public class dUI : MonoBehaviour
{
	protected static dUI _instance;

	// 모든 뷰 인스턴스를 담아두는 풀
	public GameObject Contents;
	public EventSystem UIEventSystem;

	public static dUI Instance
	{
		get
		{
			// Cached after the first find; a destroyed manager compares equal to null, so it is
			// searched for again.
			if (_instance == null)
				_instance = FindObjectOfType<dUI>();
			return _instance;
		}
	}

	public static bool IsEnabled
	{
		get { return Instance != null; }
	}
}
