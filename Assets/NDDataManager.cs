/*
 * Generic singleton base for data-manager MonoBehaviours. Instance finds the single scene object
 * of type T, or creates a new GameObject named after the type. OnEnable prunes duplicates, and
 * OnDestroy clears the static reference so the next Instance access searches again.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public abstract class NDDataManager<T> : MonoBehaviour, IDataManager where T : MonoBehaviour
{
	private static T _instance = null;

	protected JObject _data = null;

	protected JObject _cache = null;

	protected bool _isLock = false;

	public bool AlreadyMakeInstance = false;


	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				T[] objs = GameObject.FindObjectsOfType(typeof(T)) as T[];
				// With more than one object of T present, none is picked and the current value,
				// null at this point, is returned.
				if (objs.Length > 1)
				{
					dLog.Error("[DataManager] Singleton is must only one. Check this side.");
					return _instance;
				}

				_instance = (objs.Length == 1) ? objs[0] : null;

				if (_instance == null)
				{
					_instance = new GameObject().AddComponent<T>();
					_instance.gameObject.name = _instance.GetType().Name;
				}
			}

			return _instance;
		}
	}

	public static bool Enabled
	{
		get { return _instance != null; }
	}

	protected virtual void OnEnable()
	{
		T[] objs = GameObject.FindObjectsOfType<T>();

		if (objs.Length > 1)
		{
			foreach (var o in objs)
			{
				var obj = (o as NDDataManager<T>);
				// Only objects flagged AlreadyMakeInstance survive; among several flagged ones the
				// last in the found order becomes the instance.
				if (!obj.AlreadyMakeInstance)
					GameObject.Destroy(obj.gameObject);
				else
					_instance = o;
			}
		}
	}

	protected virtual void OnDestroy()
	{
		_instance = null;
	}

	public virtual bool SetValue(JObject json)
	{
		return true;
	}

	public abstract void RefreshData(JObject json);
}
