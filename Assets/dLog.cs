/*
 * Static logging helpers. Debug, Warning and Error write to the Unity console only in debug
 * builds. DebugAsync queues messages that Trace prints one per call. Analyze queues error records,
 * and ReportAnalysis posts them to the server as one base64-encoded JSON report and then discards
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using Newtonsoft.Json.Linq;
public sealed class dLog
{
	private static int MAX_LENGTH = 14000;
    
	private static Queue<Pair<object, object>> _logQueue = new Queue<Pair<object, object>>();
	private static Queue<Pair<object, object>> _logAnalyze = new Queue<Pair<object, object>>();
	
	public static void Debug(object message)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			string str = message.ToString();
			int startIndex = 0;
			int length = str.Length;
			
			// Splits long text into 14000-character pieces. For example, 30000 characters log as
			// 14000, 14000 and a final 2000, and text of exactly 14000 characters logs once,
			// through the line after the loop.
			while (startIndex + MAX_LENGTH < length)
			{
				UnityEngine.Debug.Log(str.Substring(startIndex, MAX_LENGTH));
				startIndex += MAX_LENGTH;
			}
			UnityEngine.Debug.Log(str.Substring(startIndex, length - startIndex));
		}
	}
	
	public static void DebugAsync(object message)
	{
		_logQueue.Enqueue(new Pair<object, object>(message, "__StackTrace__"));
	}
	
	public static void Trace()
	{
		// Prints at most one queued message per call. The queue is drained even in non-debug
		// builds, where Debug prints nothing.
		if (_logQueue.Count > 0)
		{
			Pair<object, object> pair = _logQueue.Dequeue();
			Debug("<color=lime>" + pair.First + "</color>" + "\n" + pair.Second);
		}
	}

	
	public static void Warning(object message)
	{		
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.LogWarning(message);
	}
	
	public static void Error(object message)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.LogError(message);	
	}
	
	public static void Analyze(object message, System.Exception exception)
	{
		Pair<object, object> pair = new Pair<object, object>();
		pair.First = message != null ? message.ToString() : string.Empty;
		
		// Without an exception the second value stays null and is sent as a JSON null.
		if (exception != null)
			pair.Second = exception.ToString() + "\n" + StackTraceUtility.ExtractStringFromException(exception);
		
		_logAnalyze.Enqueue(pair);
	}

	
	public static void ReportAnalysis()
	{
		if (_logAnalyze.Count > 0)
		{
			JObject root = new JObject();
			root["deviceos"] = dUtils.Platform;
			root["devicename"] = SystemInfo.deviceModel;
			root["deviceuid"] = SystemInfo.deviceUniqueIdentifier;
			root["deviceuid2"] = dApplication.DeviceUID;
			root["mscode"] = NDApplication.Instance.Code;
			root["userid"] = NDAccountManager.Instance.MainUser.UserId;
			root["isDebug"] = UnityEngine.Debug.isDebugBuild;

			JArray array = new JArray();
			foreach (Pair<object, object> log in _logAnalyze)
			{
				JObject entry = new JObject();
				entry["msg"] = (string)log.First;
				entry["exp"] = (string)log.Second;
				array.Add(entry);
			}
			root["error"] = array;
			
			string strBase64 = dUtils.Base64Encode(root.ToString(Newtonsoft.Json.Formatting.Indented));
			// The checksum is the MD5 of the base64 text followed by NDHttpPost.md5_hash_key, and
			// it is sent next to the data.
			string chkSum = dUtils.Md5(strBase64 + NDHttpPost.md5_hash_key);
			
			WWWForm form = new WWWForm();
			form.AddField("data", strBase64);
			form.AddField("chkSum", chkSum);
			
			string url = NDApplication.Instance.URL + "errorreport";

			WWW www = new WWW(url, form);
		}

		// Queued errors are cleared right after the request is created, whatever its later
		// outcome.
		_logAnalyze.Clear();
	}
}
