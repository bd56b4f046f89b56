using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class dUtils
{
	static readonly System.DateTime _epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// 서버 JSON 의 OS 키
	public static string Platform
	{
#if UNITY_IPHONE
		get { return "ios"; }
#else
		get { return "android"; }
#endif
	}

	public static string GetOS()
	{
		return Platform;
	}

	public static string GetLanguage()
	{
		return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
	}

	public static string Base64Encode(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public static string Base64Decode(string base64)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
	}

	public static string Md5(string text)
	{
		using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
	}

	public static string GetWritablePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	// "1.2.3" -> 1002003 (비교용 정수)
	public static int VersionIntToString(string version)
	{
		string[] parts = version.Split('.');
		int value = 0;
		for (int i = 0; i < 3; i++)
			value = value * 1000 + (i < parts.Length ? int.Parse(parts[i]) : 0);
		return value;
	}

	public static long TimeStamp(System.DateTime time)
	{
		return (long)(time.ToUniversalTime() - _epoch).TotalSeconds;
	}

	public static System.DateTime DateTime(long timeStamp)
	{
		return _epoch.AddSeconds(timeStamp);
	}

	public static string getComma(long number)
	{
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static string getComma(ulong number)
	{
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}

	// 웹뷰 여백: 캔버스 좌표(left, top, right, bottom)를 화면 픽셀로
	public static Vector4 ConvertDisplaySize(Canvas canvas, int left, int top, int right, int bottom)
	{
		Rect rect = canvas.GetComponent<RectTransform>().rect;
		float sx = Screen.width / rect.width;
		float sy = Screen.height / rect.height;
		return new Vector4(left * sx, top * sy, right * sx, bottom * sy);
	}

	public static RenderTexture GetScreenShot(bool blur, params Camera[] cameras)
	{
		RenderTexture tex = new RenderTexture(Screen.width, Screen.height, 24);
		tex.Create();
		foreach (Camera cam in cameras)
		{
			dBlur effect = blur ? cam.gameObject.AddComponent<dBlur>() : null;
			cam.targetTexture = tex;
			cam.Render();
			cam.targetTexture = null;
			if (effect != null)
				UnityEngine.Object.DestroyImmediate(effect);
		}
		return tex;
	}

	public static Sprite GetSpriteFindInTexture(string resPath, string spriteName)
	{
		foreach (Sprite sprite in Resources.LoadAll<Sprite>(resPath))
		{
			if (sprite.name == spriteName)
				return sprite;
		}
		return null;
	}
}
