/*
 * Sends signed JSON POST requests to the game server and verifies and decodes each reply. It then
 * routes known sections of the reply into the application, account, game and inventory managers
 * before calling the caller's handler. Post creates a throwaway GameObject holding one instance,
 * and Send adds device and user fields, signs the payload and starts WaitForRequest.
 * WaitForRequest waits for the response and runs parseWWW, then either shows connectionFailDialog
 * or applies the data, running WaitForDownload first when skill or costume data is out of date.
 * The static _connectCount and _connectView are shared by all instances, so the connect view
 * appears on the first foreground request and goes away only when the count returns to zero.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class NDHttpPost : dHttpPost
{
	/// <summary>
	/// Appended to the Base64 payload before hashing, both for the outgoing chkSum and for checking
	/// the reply's chkSum, so it must match the server's value.
	/// </summary>
	static public readonly string md5_hash_key = "YOUR_CHECKSUM_KEY";

	/// <summary>
	/// Status description put into the synthetic reply that parseWWW builds for HTTP 500 errors.
	/// </summary>
	static readonly string CODE_ERROR_SERVER = "C500";

	/// <summary>
	/// Shared by all instances: the connect view currently shown, and the number of foreground
	/// requests still waiting.
	/// </summary>
	static Transform _connectView = null;

	static int _connectCount = 0;
    /// <summary>
    /// When false, the connect view stays in place even after the count drops to zero.
    /// </summary>
    public static bool _isConnectRemove = true;
    /// <summary>
    /// Cleared by connectionFailDialog and set back by the dialog callbacks; the coroutines poll it
    /// to wait for the user.
    /// </summary>
    bool _dialogOk = true;

	JObject _isLock = null;
	/// <summary>
	/// Background requests neither show the connect view nor change _connectCount.
	/// </summary>
	bool _isBackground = false;

	/// <summary>
	/// Only the last path segment is kept, because Post prepends NDApplication.Instance.URL again
	/// on retry.
	/// </summary>
	string _retry_url;
	/// <summary>
	/// Copy of the caller's JSON taken before the device fields are added, so a retry resends the
	/// original payload.
	/// </summary>
	JObject _retry_json;

	/// <summary>
	/// Each call makes its own GameObject, so concurrent requests have separate coroutines and
	/// state; url is relative to NDApplication.Instance.URL.
	/// </summary>
	static public void Post(string url, JObject json, ResponseHandler callback)
	{
		NDHttpPost http_post = new GameObject().AddComponent<NDHttpPost>();
		http_post.name = "NDHttpPost : " + url;
		http_post._handler = callback;
		http_post.Send(NDApplication.Instance.URL + url, json);
	}

	override protected WWW Send(string url, JObject json)
	{
		_retry_json = null;
		_retry_url = url.Split('/').Last();
		if (json == null)
		{
			json = new JObject();
		}
		else
		{
			_retry_json = new JObject(json);
		}

		// Added after the copy, so they are rebuilt on every retry and overwrite any caller keys
		// with the same names.
		json["deviceos"] = dUtils.Platform;
		json["devicename"] = SystemInfo.deviceModel;
		json["deviceuid"] = SystemInfo.deviceUniqueIdentifier;
		json["deviceuid2"] = dApplication.DeviceUID;
		json["mscode"] = NDApplication.Instance.Code;
		json["userid"] = NDAccountManager.Instance.MainUser.UserId;
		json["ver"] = dApplication.Version;

		JToken value;

		// "lock" and "background" are client-side flags; removing them here keeps them out of the
		// signed payload.
		if (json.TryGetValue("lock",out value) == true)
		{
			_isLock = value.Value<JObject>();
			json.Remove("lock");
		}
		else
		{
			_isLock = null;
		}

		if (json.TryGetValue("background",out value) == true)
		{
			_isBackground = value.Value<bool>();
			json.Remove("background");
		}
		else
		{
			_isBackground = false;
		}

		// The payload is Base64 of the indented JSON, and chkSum is MD5 of that Base64 text plus
		// the key; parseWWW checks the reply the same way.
		string encodedText = dUtils.Base64Encode(json.ToString(Formatting.Indented));
		string md5_hash = dUtils.Md5(encodedText + NDHttpPost.md5_hash_key);

		dLog.Debug("NDHttpPost Send (" + url + "): \n"
		+ json.ToString()
		+ "\n\n"
		+ url + "?data=" + encodedText + "&chkSum=" + md5_hash + "\n");

		WWWForm form = new WWWForm();
		form.AddField("data", encodedText);
		form.AddField("chkSum", md5_hash);

		// The full URL is logged in 1000-character slices; for a 2500-character URL the slices
		// start at 0, 1000 and 2000, and the last is cut to 500.
		string __url = url + "?data=" + encodedText + "&chkSum=" + md5_hash;
		int indexOfText = 0;
        int debugLogLength = 1000;
		for(int indexOfLog = 0; indexOfLog < __url.Length; indexOfLog += debugLogLength)
		{
            if(__url.Length < indexOfText + debugLogLength)
			{
                debugLogLength = __url.Length - indexOfText;
			}
            dLog.Debug(__url.Substring(indexOfLog, debugLogLength));
            indexOfText = indexOfText + debugLogLength;
		}

		// The data travels as form fields; the query-string URL above is only built for logging.
		WWW www = new WWW(url, form);
		StartCoroutine(WaitForRequest(www));

		return www;
	}

	/// <summary>
	/// Starts a fresh request through Post with copies of the saved url and payload and the same
	/// handler, rather than resending this instance's request.
	/// </summary>
	private void retryConnect()
	{
		string url = string.Copy(_retry_url);
		JObject json = _retry_json != null ? new JObject(_retry_json) : null;
		NDHttpPost.Post(url, json, _handler);
	}
		
	/// <summary>
	/// Returns null on a transport, parameter, checksum or status-key failure. On an error
	/// containing "500" it returns a synthetic reply with status 100, so callers take the restart
	/// path. On success the "data" string is replaced by its decoded JSON object, so callers can
	/// read json["data"][prefix_url]["status"].
	/// </summary>
	protected JObject parseWWW(WWW www, string prefix_url)
	{
		if (www == null || www.isDone == false)
		{
            dLog.Warning("WWW Connection Error");
            return null;
		}
		else if (string.IsNullOrEmpty(www.error) == false)
		{
			if (www.error.Contains("500") == true)
			{
				dLog.Warning("WWW PHP Error");
			
				JObject json = new JObject
				{
					{ 
						"data", new JObject 
						{
							{prefix_url, new JObject{ 
								{ "status_desc", CODE_ERROR_SERVER }, 
								{ "status", 100 }}
							}
						}
					}
				};

				return json;
			}
			else
			{
				dLog.Warning("WWW Connection Error\n" + www.error);

				return null;
			}
		}

		dLog.Debug("WWW text : \n" + www.text);

		JObject parse_json = null;

		try
		{
			parse_json = JObject.Parse(www.text);
			if(parse_json == null)
			{
				dLog.Warning("WWW Parse Error : \n" + www.text);

				return null;
			}

			dLog.Debug("WWW json : \n" + parse_json.ToString());

			JToken value;
			if (parse_json.TryGetValue("data", out value) == false)
			{
				dLog.Warning("WWW Parameter Error : \n" + www.text);

				return null;
			}

			// Double quotes are stripped from the data string before it is hashed and decoded.
			string data = value.Value<string>().Replace("\"", string.Empty);
			string chkSum = dUtils.Md5(data + NDHttpPost.md5_hash_key);

			if(parse_json["chkSum"].ToObject<string>().Equals(chkSum) == false)
			{
				dLog.Warning("WWW ChkSum Error : " 
				+ "www[" + parse_json["chkSum"].ToObject<string>() + "], "
				+ "client[" + chkSum + "]");
				return null;
			}

            // The decoded object replaces the Base64 string in place inside parse_json.
            JObject dataObj = JObject.Parse( dUtils.Base64Decode(data) );
            parse_json.Property("data").Value = dataObj;

            // The reply must hold an entry named after the last URL segment, because that entry
            // carries the status that WaitForRequest reads.
            if (prefix_url == null || dataObj.TryGetValue(prefix_url, out value) == false)
            {
                dLog.Warning("WWW Status Error(" + prefix_url + ") :\n" + parse_json.ToString());
                return null;
            }
		}
		catch(System.Exception e)
		{
			// The exception is handed to dLog.Analyze and parse_json is returned as it stands,
			// which may be null or may still hold "data" as a string.
			dLog.Analyze(www.text, e);
		}

		return parse_json;
	}


	override protected IEnumerator WaitForRequest(WWW www)
	{
		_dialogOk = true;
		EventSystem touchEvent = null;
		// Only the first foreground request builds the view and disables the EventSystem, which
		// blocks input until the view is removed.
		if(_isBackground == false && _connectCount == 0)
		{
			Transform parentView = null;
			touchEvent = FindObjectOfType<EventSystem>();
			// With dUI enabled the existing NDConnectView is reused under the current canvas;
			// otherwise the prefab is instantiated under the object tagged MainCanvas.
			if(dUI.IsEnabled)
			{
				_connectView = NDUIManager.Instance.FindView<NDConnectView>("NDConnectView").transform;
				parentView = NDUIManager.Instance.CurrentCanvas.transform;
			}
			else
			{
				_connectView = Instantiate(Resources.Load<GameObject>("Prefab/View/NDConnectView")).transform;
				GameObject parent = GameObject.FindGameObjectWithTag("MainCanvas");
				if(parent == null)
				{
					dLog.Error("Please Setting MainCanvas in Scene");
				}

				parentView = parent.transform;
			}

			if( (_connectView != null) && (parentView != null) )
			{

				touchEvent.enabled = false;
				_connectView.SetParent(parentView, false);
				_connectView.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
		}

		if(_isBackground == false)
		{
			// The increment comes after the view check, so the first request still sees zero.
			_connectCount++;
		}

		yield return www;

		if(_isBackground == false)
		{
			_connectCount--;
		}


		// With dUI enabled the view is parked back under Contents instead of being destroyed.
		if ((_connectView != null) && (_connectCount == 0) && _isConnectRemove)
		{
			// Only the request that created the view stored touchEvent, so a later request
			// finishing last looks it up here.
			if(touchEvent == null)
			{
				touchEvent = FindObjectOfType<EventSystem>();
			}

			if(dUI.IsEnabled)
			{
                _connectView.transform.SetParent(NDUIManager.Instance.Contents.transform, false);
			}
			else
			{
				Destroy(_connectView.gameObject);
			}

			_connectView = null;
			touchEvent.enabled = true;
		}

		string url = www.url;
		string prefix_url = url.Split('/').Last();
		JObject json = parseWWW(www,prefix_url);
		www.Dispose();
		www = null;

		dLog.Debug("NDHttpPost Received (" + url + ") : \n" + (json != null ? json.ToString() : string.Empty));
		JToken value;

		// Statuses 1, 80 and -100 count as success; anything else, or a null reply, goes to the
		// failure dialog. For example, status 3 shows the dialog, and after it is dismissed the
		// handler still receives 3.
		if (json == null 
		|| (json["data"][prefix_url]["status"].Value<int>() != 1 
		&& json["data"][prefix_url]["status"].Value<int>() != 80 
		&& json["data"][prefix_url]["status"].Value<int>() != -100 ) )
		{
			connectionFailDialog(json, prefix_url);
			while (!_dialogOk)
			{
				yield return null;
			}

			if (_handler != null)
			{
				_handler(
						json["data"][prefix_url]["status"].Value<int>(),
						json["data"].Value<JObject>()
				);
			}
		}
		else
		{
			// If the client version is below the server's version for this platform, an update
			// dialog opens the store URL and the object is destroyed without calling the handler.
			if(json["data"].Value<JObject>().TryGetValue("getgameinfo", out value))
			{
				int server = dUtils.VersionIntToString(value["version"]["os"][dUtils.Platform].Value<string>());
				int client = dUtils.VersionIntToString(dApplication.Version);

				if(client < server)
				{
					JToken gameInfo = value;
					NDDefaultDialog.Create("NEW VERSION UPDATE : " + value["version"]["os"][dUtils.Platform].Value<string>(), 
					                       true, 
					                       (NDDefaultDialog dlg, bool isOk)=>{
						Application.OpenURL(gameInfo["app_url"]["os"][dUtils.Platform].Value<string>());
					});

					Destroy(gameObject);
					yield break;
				}
				else
				{
					NDApplication.Instance.RefreshData(value.Value<JObject>());
					dHttpPost._asset_cdn_url = value["asset_cdn"].Value<string>();
				}
			}

			if(json["data"].Value<JObject>().TryGetValue("login",out value)
			|| json["data"].Value<JObject>().TryGetValue("signup",out value))
			{
				NDAccountManager.Instance.RefreshData(json["data"].Value<JObject>());
			}

			// startgame and retryConcert replies are passed to the game manager only when an
			// "info" key is also present.
			if (json["data"].Value<JObject>().TryGetValue("startgame",out value)
			&& json["data"].Value<JObject>().TryGetValue("info",out value))
			{
				NDGameManager.Instance.SetValue(json["data"].Value<JObject>());
			}

			if (json["data"].Value<JObject>().TryGetValue("retryConcert",out value)
			&& json["data"].Value<JObject>().TryGetValue("info",out value))
			{
				NDGameManager.Instance.SetValue(json["data"].Value<JObject>());
			}

            if (json["data"].Value<JObject>().TryGetValue("serverTS", out value))
            {
                NDAccountManager.Instance.ServerTime = value.Value<long>();
            }

            if (json["data"].Value<JObject>().TryGetValue("init",out value))
            {
                // Stage and finish values come from the "background" object inside "init".
                NDApplication.Instance.CurrentStage.First = value["background"]["stage"].Value<int>();
                NDApplication.Instance.CurrentStage.Second = value["background"]["finish"].Value<int>();

                JObject clientVersion = value["resource_version"][dUtils.Platform].Value<JObject>();
                bool requireDataDownload = NDApplication.Instance.RequireAssetDownload();

                JArray downList = new JArray();

                int server = clientVersion["skill"].Value<int>();
                // The PlayerPrefs default of -1 makes a type that was never downloaded compare
                // below any non-negative server version; for example, server skill 3 and stored 2
                // queue a skill download.
                int client = PlayerPrefs.GetInt(NDInventoryManager.VERSION_SKILL, -1);

                if (client < server || requireDataDownload == true)
                {
                    JObject down = new JObject();
                    down["prefix"] = NDInventoryManager.PREFIX_SKILL;
                    down["type"] = NDInventoryManager.VERSION_SKILL;
                    down["version"] = server;
                    downList.Add(down);
                }

                server = clientVersion["costume"].Value<int>();
                client = PlayerPrefs.GetInt(NDInventoryManager.VERSION_COSTUME, -1);

                if (client < server || requireDataDownload == true)
                {
                    JObject down = new JObject();
                    down["prefix"] = NDInventoryManager.PREFIX_COSTUME;
                    down["type"] = NDInventoryManager.VERSION_COSTUME;
                    down["version"] = server;
                    downList.Add(down);
                }

                if (downList.HasValues)
                {
                    // The downloads finish before the account data is applied below.
                    yield return StartCoroutine(WaitForDownload(downList));
                }


                NDAccountManager.Instance.SetValue(json["data"].Value<JObject>());

                if (json["data"].Value<JObject>().TryGetValue("gameresult", out value))
                {
                    // The two first-clear flags are copied into the clearLog object before it is
                    // stored on the game manager.
                    bool NClear = value.Value<JObject>()["normalFirstClear"].Value<bool>();
                    bool SClear = value.Value<JObject>()["sFirstClear"].Value<bool>();

                    JObject clearLog = new JObject();
                    clearLog = value.Value<JObject>()["clearLog"].Value<JObject>();
                    clearLog["normalFirstClear"] = NClear;
                    clearLog["sFirstClear"] = SClear;
                    NDGameManager.Instance.JsonClearLog = clearLog;
                }
            }

			// Any of these three keys hands the whole data object to the inventory manager.
			if(json["data"].Value<JObject>().TryGetValue("getinventory",out value)
			|| json["data"].Value<JObject>().TryGetValue("costumeList",out value)
			|| json["data"].Value<JObject>().TryGetValue("getgachainfo",out value))
            {
                NDInventoryManager.Instance.SetValue(json["data"].Value<JObject>());
            }

			dLog.Debug("status : " + json["data"][prefix_url]["status"].Value<int>());

			if(_handler != null)
			{
				_handler(
						json["data"][prefix_url]["status"].Value<int>(),
						json["data"].Value<JObject>()
				);
			}
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// For each queued entry, posts a minimal signed payload to URL plus prefix until parseWWW
	/// returns a non-null reply. It writes that reply to prefix.json in the writable path, stores
	/// its version in PlayerPrefs under the entry's type, and refreshes the inventory manager.
	/// </summary>
	IEnumerator WaitForDownload(JArray down_list)
	{
		dLog.Debug("NDHttpPost Download Start : \n" + down_list);

		_dialogOk = true;

		foreach (var token in ((IList<JToken>)down_list))
		{
            JObject src = null;
            do
            {
                JObject param = new JObject();
                param["mscode"] = NDApplication.Instance.Code;
                param["deviceuid"] = SystemInfo.deviceUniqueIdentifier;
                param["userid"] = NDAccountManager.Instance.MainUser.UserId;

                string encodedText = dUtils.Base64Encode(param.ToString(Formatting.Indented));
                string md5_hash = dUtils.Md5(encodedText + NDHttpPost.md5_hash_key);

                WWWForm form = new WWWForm();
                form.AddField("data", encodedText);
                form.AddField("chkSum", md5_hash);

                string prefix = token["prefix"].Value<string>();

                dLog.Debug("WaitForDownload Send (" + NDApplication.Instance.URL + prefix + "): \n"
                + param
                + "\n\n"
                + NDApplication.Instance.URL + prefix + "?data=" + encodedText + "&chkSum=" + md5_hash + "\n");

                WWW www = new WWW(NDApplication.Instance.URL + prefix, form);

                yield return www;

                src = parseWWW(www, prefix);

                dLog.Debug("WaitForDownload Received (" + NDApplication.Instance.URL + prefix + ") : \n" + (src != null ? src.ToString() : string.Empty));

                // Passing null as json means the dialog's button reposts the original request
                // through retryConnect instead of setting _dialogOk.
                if (src == null || src["data"][prefix]["status"].Value<int>() == 100)
                {
                    this.connectionFailDialog(null, prefix);
                    while (!_dialogOk)
                    {
                        yield return null;
                    }
                }

                www.Dispose();
            } while (src == null);

			string _json_path = dUtils.GetWritablePath(token["prefix"].Value<string>() + ".json");
			string type = token["type"].Value<string>();
			using (StreamWriter file = File.CreateText(_json_path))
			{
				using (JsonTextWriter writer = new JsonTextWriter(file))
				{
					src.WriteTo(writer);
					// The version is saved inside the writer block, after the reply has been
					// written to the file.
					PlayerPrefs.SetInt(type,token["version"].Value<int>());
				}
			}

			NDInventoryManager.Instance.RefreshData(src.Value<JObject>());

			yield return null;
		}
	}

	/// <summary>
	/// Reads status and status_desc from the reply only when they exist with the expected types;
	/// otherwise status stays -1 and the default message is used.
	/// </summary>
	void connectionFailDialog(JObject json, string prefix_url)
	{
		_dialogOk = false;
		bool isRetry = false;
		JToken value;
		int status = -1;
		string status_desc = "通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。";
		if (json != null)
		{
			if (json.TryGetValue("data", out value)
				&& value.Value<JObject>().TryGetValue(prefix_url, out value)
				&& value.Value<JObject>().TryGetValue("status", out value)
				&& value.Type == JTokenType.Integer)
			{
				status = value.Value<int>();
			}

			if (json.TryGetValue("data", out value)
				&& value.Value<JObject>().TryGetValue(prefix_url, out value)
				&& value.Value<JObject>().TryGetValue("status_desc", out value)
				&& value.Type == JTokenType.String)
			{
                status_desc = value.Value<string>();
			}
		}

        // Status 100 asks the application to restart and shows no dialog here, so _dialogOk stays
        // false.
        if (status == 100)
        {
            NDApplication.Instance.RequestRestartApplication(status_desc);
            return;
        }

      
		// The dialog comes from dUI, from a dialog under MainCanvas, or from a native alert,
		// depending on which is available.
		if (dUI.IsEnabled)
		{
			NDDefaultDialog.Create(status_desc
				, (NDDefaultDialog dlg, bool isOk) =>
				{
					dlg.RemoveView();
					// With no reply a fresh request is posted; otherwise the waiting coroutine is
					// released to pass the status on.
					if (json == null)
					{
						retryConnect();
						isRetry = true;
					}
					else
					{
						_dialogOk = true;
					}
				});
		}
		else
		{
			GameObject canvasObj = GameObject.FindGameObjectWithTag("MainCanvas");

			if (canvasObj != null)
			{
				GameObject dialog = NDDefaultDialog.Create(canvasObj.GetComponent<RectTransform>(),
					status_desc,
					(NDDefaultDialog dlg, bool isOk) =>
					{
						Destroy(dlg.gameObject);
						if (json == null)
						{
                            isRetry = true;
                            retryConnect();
						}
						else
						{
							_dialogOk = true;
						}
					});

				// The dialog gets its own Canvas with sorting order 1000 on the UI layer, plus a
				// raycaster, so it draws above the scene and receives clicks.
				dialog.layer = LayerMask.NameToLayer("UI");
				var canvasComponent = dialog.AddComponent<Canvas>();
				canvasComponent.overrideSorting = true;
				canvasComponent.sortingLayerName = "UI";
				canvasComponent.sortingOrder = 1000;

				dialog.AddComponent<UnityEngine.UI.GraphicRaycaster>();
			}
			else
			{
				NPBinding.UI.ShowAlertDialogWithSingleButton(string.Empty,
															 status_desc,
															 "OK",
															 (string btn) =>
					{
						if (json == null)
						{
							retryConnect();
						}
						else
						{
							_dialogOk = true;
						}
					});
			}
		}

		// isRetry is set only inside the callbacks, which run when the user presses the button.
		if (isRetry == true)
		{
			Destroy(gameObject);
		}
 
	}
}
