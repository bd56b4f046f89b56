using System;
using UnityEngine;

// 앱 정보 베이스 (버전, 기기 ID, 푸시 등록)
public class dApplication
{
	protected const string PREF_NOTIFICATION = "pref_notification";
	const string PREF_DEVICEUID = "pref_deviceuid";

	protected static dApplication _instance;
	protected static string _version;

	public static string Version
	{
		get { return _version; }
	}

	// 앱 설치마다 한 번 만들어 저장하는 기기 ID
	public static string DeviceUID
	{
		get
		{
			// A missing value reads as empty, so a new GUID is made and stored. It stays the same
			// until the prefs are cleared.
			string uid = PlayerPrefs.GetString(PREF_DEVICEUID, string.Empty);
			if (uid == string.Empty)
			{
				uid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(PREF_DEVICEUID, uid);
			}
			return uid;
		}
	}

	// 이 기기에는 푸시 서비스가 없으므로 등록은 토큰 없이 실패로 끝난다.
	protected void RegistPushNotification()
	{
		// This always reports failure with a null token and an error text, so overrides must
		// handle a null token.
		onTokenReceived(null, "push notification service not available");
	}

	protected virtual void onTokenReceived(string deviceToken, string error)
	{
	}
}
