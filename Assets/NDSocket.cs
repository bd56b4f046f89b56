using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

#if UNITY_IPHONE
using VoxelBusters.NativePlugins;
#elif UNITY_ANDROID
using VoxelBusters.NativePlugins;
#endif


/// <summary>
/// リアルタイム通信のメインオブジェクトクラス
/// </summary>
public class NDSocketBehaviour : MonoBehaviour
{
	private static GameObject singletonGameobject = null;

	void Awake()
	{
		if (gameObject == null)
			return;

		if (singletonGameobject == null)
		{
			singletonGameobject = gameObject;
			DontDestroyOnLoad(singletonGameobject);
			_serverList = null;

			#if UNITY_IPHONE || UNITY_ANDROID
			if (NPBinding.NetworkConnectivity)
				NPBinding.NetworkConnectivity.Initialise();
			#endif
		}
		else if(singletonGameobject != gameObject)
			Destroy(gameObject);
	}

	void OnEnable()
	{
		#if UNITY_IPHONE || UNITY_ANDROID
		NetworkConnectivity.NetworkConnectivityChangedEvent += NetworkConnectivityChangedEvent;
		#endif
	}

	void OnDisable()
	{
		#if UNITY_IPHONE || UNITY_ANDROID
		NetworkConnectivity.NetworkConnectivityChangedEvent -= NetworkConnectivityChangedEvent;
		#endif
	}

	public void OnApplicationPause(bool pause)
	{
		if (!pause)
			NDSocketManager.Instance.Connect();
		else
		{
			NDSocketManager.Instance.Disconnect();
			dLog.ReportAnalysis();
		}
	}

	/// <summary>
	/// ネットワーク開通イベント 
	/// </summary>
	/// <param name="_isConnected">If set to <c>true</c> is connected.</param>
	private void NetworkConnectivityChangedEvent(bool _isConnected)
	{
		dLog.Debug("[NDSocket] Reachability : " + _isConnected);
		if (_isConnected)
			NDSocketManager.Instance.Connect();
		else
			NDSocketManager.Instance.Disconnect();
	}

	void Update()
	{
		if (_serverList == null && !string.IsNullOrEmpty(NDAccountManager.Instance.MainUser.UserId) && _retryCount < 5)
		{
			_retryCount++;
			_serverList = new List<Pair<string,string>>();

			JObject request = new JObject();
			request["background"] = true;

			NDHttpPost.Post("getserverlist", request, delegate (int status, JObject json) 
			{
				if (status == 1)
				{
					foreach (JToken obj in json["serverlist"])
						_serverList.Add(new Pair<string, string>(obj["host"].Value<string>(), obj["port"].Value<string>()));

					NDSocketManager.Instance.ServerList = _serverList;
					NDSocketManager.Instance.Connect();
				}
				else
					_serverList = null;
			});
		}

		NDSocketManager.Instance.Update();
	}
	private static List<Pair<string,string>> _serverList = null;

	private int _retryCount = 0;
}
