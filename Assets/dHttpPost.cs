/*
 * Runs each HTTP request on its own temporary component. Get and Post add a new dHttpPost to the
 * main camera's GameObject, store the callback and start a WWW request. Post sends the JSON,
 * compacted, as a single form field named "data". A coroutine waits for the request, then calls
 * the JSON handler or the raw data handler with status 1 on success and 0 on any failure. It then
 * disposes the WWW and removes the component, so concurrent requests keep separate callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json.Linq;

public class dHttpPost : MonoBehaviour
{
	public delegate void ResponseHandler(int status, JObject json);
	public delegate void ResponseDataHandler(int status, WWW www);
	public delegate void ResponseHandler<T>(int status, JObject json, T value);
	public delegate void ResponseHandler<T, V>(int status, JObject json, T value, V value2);
	
	protected ResponseHandler _handler = null;
	protected ResponseDataHandler _dataHandler = null;
	protected static string _asset_cdn_url;
	
	public static string ASSET_CDN { get { return _asset_cdn_url; } }
	
	protected dHttpPost()
	{
	}
	
	public static void Get(string url, ResponseDataHandler callback)
	{
		// Camera.main is null when no camera is tagged MainCamera, so this line then throws before
		// any request starts.
		dHttpPost post = Camera.main.gameObject.AddComponent<dHttpPost>();
		post._dataHandler = callback;
		post.SendGet(url);
	}

	public static void Post(string url, JObject json, ResponseHandler callback)
	{
		dHttpPost post = Camera.main.gameObject.AddComponent<dHttpPost>();
		post._handler = callback;
		post.Send(url, json);
	}
	
	protected virtual WWW SendGet(string url)
	{
		dLog.Debug ("dHttpPost SendGet (" + url + ")");
		
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
		return www;
	}

	protected virtual WWW Send(string url, JObject json)
	{
		if (json == null)
			json = new JObject();

		dLog.Debug ("dHttpPost Send (" + url + "): \n" + json);
		
		WWWForm form = new WWWForm();
		form.AddField("data", json.ToString(Newtonsoft.Json.Formatting.None));
		
		WWW www = new WWW(url, form);
		StartCoroutine(WaitForRequest(www));
		return www;
	}

	protected virtual IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		
		// The JSON handler takes precedence when both are set. With neither set, the request still
		// finishes and is cleaned up.
		if (_handler != null) {
			
			if (www == null || false == www.isDone || www.error != null) {
				_handler(0, null);
				
			} else {
				JObject json = null;
				// A body that is not valid JSON is reported as a failure with status 0, the same
				// as a network error.
				try { json = JObject.Parse(www.text); } catch (Newtonsoft.Json.JsonReaderException) { json = null; }
				
				// null check
				if (json == null) {
					_handler(0, null);
					
				} else {
					_handler(1, json);
					
				}
			}
			
		} else if (_dataHandler != null) {
			if (www == null || false == www.isDone || www.error != null) {
				_dataHandler(0, null);
				
			} else {
				_dataHandler(1, www);
			}
		}
		
		www.Dispose();
		Destroy(this);
	}
}
