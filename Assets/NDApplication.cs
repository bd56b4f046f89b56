/*
 * Holds app-wide state for the game client as a lazily created singleton. It keeps the API base
 * URL and code, menu on/off flags and web URLs from the server's ui info, and the current layer,
 * world state and stage. Construction and every restart run loadConstInfo, which loads the saved
 * equipment and costume JSON, records whether either file was missing, and starts the shop and
 * other managers. RefreshData must run before the menu and URL getters return server values. A
 * changed push token is sent to the server once and remembered in player prefs.
 */
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

class NDApplication : dApplication, IDataManager
{
    string _url;
    string _code;    

    public static readonly string PRACTICEMODE_1 = "help/practicemode1";
    public static readonly string PRACTICEMODE_2 = "help/practicemode2";
    public static readonly string STYLE = "help/style";
    public static readonly string STYLE_SETTING = "help/stylesetting";
    public static readonly string STYLISH = "help/stylish";
    public static readonly string RESTYPE = "help/restyle";
    public static readonly string COSTUME_LIST = "help/costumelist";
    public static readonly string MATERIAL_LIST = "help/materiallist";

    public static NDApplication Instance
    {
        get
        {
            // _instance is created here on first access; the cast works only when the stored
            // instance is an NDApplication.
            if (_instance == null)
            {
                _instance = new NDApplication();
            }

            return (NDApplication)_instance;
        }
    }

    public string URL
    {
        get { return _url; }
    }

    public string Code
    {
        get { return _code; }
    }
    bool _menuNotice;
    bool _menuRanking;
    bool _menuGift;
    bool _menuDailyQuest;
    bool _menuAchievement;
    bool _menuFriend;
    bool _menuSetting;
    bool _menuAccount;
    bool _menuCoupon;
    bool _menuCS;
    bool _menuHelp;
    bool _menuWiki;
    bool _menuInfo;
    bool _menuPHistory;

    /// <summary>
    /// Set by loadConstInfo and cleared by the first RequireAssetDownload call.
    /// </summary>
    bool _doRequireAssetDownload = false;

    string _urlWeb;

    string _urlNotice;
    string _urlCS;
    string _urlTwitter;
    string _urlArtist;
    string _urlAppStore;

    public bool MenuNotice
    {
        get { return _menuNotice; }
    }

    public bool MenuGift
    {
        get { return _menuGift; }
    }

    public bool MenuDailyQuest
    {
        get { return _menuDailyQuest; }
    }

    public bool MenuAchievement
    {
        get { return _menuAchievement; }
    }

    public bool MenuRanking
    {
        get { return _menuRanking; }
    }

    public bool MenuFriend
    {
        get { return _menuFriend; }
    }

    public bool MenuSetting
    {
        get { return _menuSetting; }
    }

    public bool MenuAccount
    {
        get { return _menuAccount; }
    }

    public bool MenuCoupon
    {
        get { return _menuCoupon; }
    }

    public bool MenuCS
    {
        get { return _menuCS; }
    }

    public bool MenuWiki
    {
        get { return _menuWiki; }
    }

    public bool MenuInfo
    {
        get { return _menuInfo; }
    }

    public bool MenuHelp
    {
        get { return _menuHelp; }
    }

    public bool MenuPHistory
    {
        get { return _menuPHistory; }
    }

    public string UrlWeb
    {
        get { return _urlWeb; }
    }

    public string UrlNotice
    {
        get { return _urlNotice; }
    }

    public string UrlCS
    {
        get { return _urlCS; }
    }

    public string UrlTwitter
    {
        get { return _urlTwitter; }
    }

    public string UrlArtist
    {
        get { return _urlArtist; }
    }

    public string UrlAppStore
    {
        get { return _urlAppStore; }
    }

    public NDUIManager.Layer CurrentLayer { get; set; }

    public NDWorldManager.State WorldState { get; set; }

    public Tuple<int, int, int> CurrentStage { get; set; }

    protected NDApplication()
    {
        // --------------------
        // URL情報
        // --------------------
        // API検証環境
        _url = Environment.GetEnvironmentVariable("ND_API_URL") ?? "http://api.game-server.example/";
        // MSコード
        _code = "WGK";
        // --------------------
        // App情報
        // --------------------
        _version = NPBinding.Utility.GetBundleVersion();

        UnityEngine.CrashLog.CrashReporting.Init("YOUR-CRASH-REPORTING-APP-ID", _version, _url);
        // loadConstInfo runs inside the constructor, so the first access to Instance already reads
        // the saved files and starts the managers.
        loadConstInfo();
    }

    /// <summary>
    /// ゲーム起動時のみ読み込む情報
    /// </summary>
    public void loadConstInfo()
    {
        // It resets navigation state as well, which is why every restart path calls this method.
        WorldState = NDWorldManager.State.LOGO;
        CurrentStage = new Tuple<int, int, int>();

        // --------------------
        // 装備とコスチューム
        // --------------------
        bool inventoryFirst = true;
        bool costumeFirst = true;

        // Both saved files go through NDInventoryManager.RefreshData; a file that exists but does
        // not hold a JSON object makes the cast throw.
        string path = dUtils.GetWritablePath(NDInventoryManager.PREFIX_SKILL + ".json");

        // 装備情報
        if (File.Exists(path))
        {
            using (StreamReader sr = File.OpenText(path))
            {
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    dLog.Debug("file read path : " + path);
                    JObject json = (JObject)JToken.ReadFrom(reader);

                    NDInventoryManager.Instance.RefreshData(json);
                    inventoryFirst = false;
                }
            }
        }

        path = dUtils.GetWritablePath(NDInventoryManager.PREFIX_COSTUME + ".json");
        // コスチューム情報
        if (File.Exists(path))
        {
            using (StreamReader sr = File.OpenText(path))
            {
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    dLog.Debug("file read path : " + path);
                    JObject json = (JObject)JToken.ReadFrom(reader);

                    NDInventoryManager.Instance.RefreshData(json);
                    costumeFirst = false;
                }
            }
        }

        // 何か見つからなかった場合はダウンロードを必要としている状態にする
        _doRequireAssetDownload = inventoryFirst || costumeFirst;

        // なりふり構ってられないので、ここにショップの商品情報を取得する処理を入れる
        NDShopManager.Instance.RefreshData(null);

        NDCamManager.Instance.Init();
        NDTapjoyManager.Instance.Init();

        // Sign-in is attempted only when the saved preference is 1, and its result is only logged.
        if (PlayerPrefs.GetInt("pref_gameservice_login", 0) == 1)
        {
            // ゲームサービス
            NPBinding.GameServices.LocalUser.Authenticate((success, error) =>
            {
                if (success)
                {
                    dLog.Debug("[GameServices] Sign-in Successfully.");
                }
                else
                {
                    dLog.Debug("[GameServices] Sign-in Failed with error.\n" + error);
                }
            });
        }
    }

    /// <summary>
    /// Read-once flag: the first call after loadConstInfo returns true when either saved file was
    /// missing. Every later call returns false until loadConstInfo runs again.
    /// </summary>
    public bool RequireAssetDownload()
    {
        bool flag = _doRequireAssetDownload;
        _doRequireAssetDownload = false;
        return flag;
    }

    /// <summary>
    /// 起動開始
    /// </summary>
    public void RequestRestartApplication (string message = "エラーが発生しました。\n初期画面に戻ります。")
    {
        // Three ways to show the message, chosen by what is available. Each one ends with the same
        // reset: clear the view stack, reload startup data, set the LOGO state and load scene 0.
        if (dUI.IsEnabled)
        {
            NDDefaultDialog.Create(message, (dlg, isOk) =>
            {
                dlg.RemoveView();

                dView.ViewStack.Clear();
                loadConstInfo();
                WorldState = NDWorldManager.State.LOGO;

                dSceneManager.LoadScene(0, LoadSceneMode.Single);
            });
        }
        else
        {
            GameObject go2 = GameObject.FindGameObjectWithTag("MainCanvas");
            if (go2 != null)
            {
                GameObject go = NDDefaultDialog.Create(go2.GetComponent<RectTransform>(), message, ( dlg, isOk) =>
                {
                    GameObject.Destroy(dlg.gameObject);
                    dView.ViewStack.Clear();
                    loadConstInfo();
                    WorldState = NDWorldManager.State.LOGO;
                    dSceneManager.LoadScene(0, LoadSceneMode.Single);
                });

                go.layer = LayerMask.NameToLayer("UI");

                // The dialog gets its own Canvas with sorting order 1000 so it draws above the
                // rest of the UI, and a GraphicRaycaster so its button receives clicks.
                var can  = go.AddComponent<Canvas>();
                can.overrideSorting = true;
                can.sortingLayerName = "UI";
                can.sortingOrder = 1000;

                go.AddComponent<GraphicRaycaster>();
            }
            else
            {
                // With no MainCanvas in the scene, a native alert with one button is shown
                // instead.
                NPBinding.UI.ShowAlertDialogWithSingleButton(string.Empty, message, "OK", ( btn ) =>
                {
                    dView.ViewStack.Clear();
                    loadConstInfo();
                    WorldState = NDWorldManager.State.LOGO;
                    dSceneManager.LoadScene(0, LoadSceneMode.Single);
                });
            }
        }
    }

    public void RefreshData(JObject json)
    {
        // Every key read here is required. A missing one yields a null token and the chained
        // lookup throws, so fields already assigned keep their new values and later ones keep
        // their old values.
        JObject jsonMenu = json["uiinfo"]["menu"].Value<JObject>();

        _menuNotice = jsonMenu["notice"]["on"].Value<bool>();
        _menuRanking = jsonMenu["ranking"].Value<bool>();
        _menuGift = jsonMenu["gift"].Value<bool>();
        _menuDailyQuest = jsonMenu["daily_quest"].Value<bool>();
        _menuAchievement = jsonMenu["achievement"].Value<bool>();
        _menuFriend = jsonMenu["friend"].Value<bool>();
        _menuSetting = jsonMenu["setting"].Value<bool>();
        _menuAccount = jsonMenu["account"].Value<bool>();
        // Both versions are turned into integers and compared. The coupon menu stays hidden when
        // the app version is at or below the offver value, so equal versions also hide it.
        int appVersion = dUtils.VersionIntToString(dApplication._version);
        int menuCoupon = dUtils.VersionIntToString(jsonMenu["coupon"]["offver"].Value<string>());
        if (appVersion <= menuCoupon)
        {
            _menuCoupon = false;
        }
        else
        {
            _menuCoupon = jsonMenu["coupon"]["on"].Value<bool>();
        }

        _urlNotice = jsonMenu["notice"]["url"].Value<string>();
        _urlNotice = string.Format("{0}?mscode={1}&lang={2}", _urlNotice, _code, dUtils.GetLanguage());

        _menuCS = jsonMenu["cs"]["on"].Value<bool>();
        _urlCS = jsonMenu["cs"]["url"].Value<string>();
        // The device name is Base64 encoded before it goes into the query, and jailbreak is always
        // sent as false.
        _urlCS = string.Format("{0}?mscode={1}&lang={2}&version={3}&os={4}&devicename={5}&jailbreak=false", _urlCS, _code, dUtils.GetLanguage(), dApplication._version, dUtils.GetOS(), dUtils.Base64Encode(UnityEngine.SystemInfo.deviceName));

        // Webは暗号データのみなので、直書きでいける
        _urlWeb = "http://web.game-server.example/";

        _urlTwitter = "http://twitter.com/sampleartist";
        _urlArtist = "http://artist-site.example/";
        // The store link always uses the android entry, whatever the platform.
        _urlAppStore = json["app_url"]["os"]["android"].Value<string>();

        // ヘルプ系
        _menuHelp = jsonMenu["help"]["help"]["on"].Value<bool>();
        _menuWiki = jsonMenu["help"]["wiki"]["on"].Value<bool>();
        _menuInfo = jsonMenu["info"]["on"].Value<bool>();
        _menuPHistory = jsonMenu["purchase_history"].Value<bool>();

        // プッシュ
        if (!Debug.isDebugBuild)
        {
            // Registration happens only in non-debug builds, and only when every read above
            // succeeded.
            RegistPushNotification();
        }
    }

    /// <summary>
    /// Appends each property as &amp;key=value, so sUrl should already contain a query part. For
    /// example, a?x=1 with {p: 2} gives a?x=1&amp;p=2. A null json returns sUrl unchanged.
    /// </summary>
    public string GetUrlAddJson(string sUrl, JObject json)
    {
        string tmpUrl = sUrl;

        if (json != null)
        {
            foreach (var item in json)
            {
                tmpUrl = tmpUrl + "&" + item.Key + "=" + item.Value.Value<string>();
            }
        }

        dLog.Debug(tmpUrl);

        return tmpUrl;
    }

    /// <summary>
    /// Always reports success without reading json.
    /// </summary>
    public bool SetValue(JObject json)
    {
        return true;
    }

    // ----------------------------------------

    // プッシュ通知の送信先ID用のデータを送信する(トークン受け取り用)
    protected override void onTokenReceived(string _deviceToken, string _error)
    {
        string deviceToken = _deviceToken;

        // A token equal to the saved one skips the request, so each token is sent only when it
        // changes.
        string oldDeviceToken = PlayerPrefs.GetString(PREF_NOTIFICATION, null);

        if (oldDeviceToken != deviceToken)
        {
            JObject json = new JObject();

            json["pushkey"] = deviceToken;
            json["deviceos"] = dUtils.Platform;
            json["deviceuid"] = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            json["devicename"] = UnityEngine.SystemInfo.deviceModel;
            json["deviceuid2"] = dApplication.DeviceUID;

            json["mscode"] = _code;
            json["userid"] = NDAccountManager.Instance.MainUser.UserId;

            // The payload is the JSON encoded as Base64, and chkSum is the MD5 of that payload
            // followed by NDHttpPost.md5_hash_key.
            string data = dUtils.Base64Encode(json.ToString());
            string sign = dUtils.Md5(data + NDHttpPost.md5_hash_key);

            WWWForm form = new WWWForm();
            form.AddField("data", data);
            form.AddField("chkSum", sign);

            // Creating the WWW object starts the POST; nothing here waits for or reads its result.
            WWW www = new WWW(Instance.URL + "push", form);

            // Saving the token here means a later call with the same token will not send it again.
            PlayerPrefs.SetString(PREF_NOTIFICATION, deviceToken);
        }

        // The base handler runs for every token, changed or not.
        base.onTokenReceived(_deviceToken, _error);
    }

    void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error)
    {
        dLog.Debug("DeviceToken = " + _deviceToken);
    }
}
