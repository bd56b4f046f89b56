/*
 * Wraps the Tapjoy SDK in a lazily created singleton. Init subscribes to the SDK's static events,
 * and the connection handlers create or null five named placements. Each public call checks the
 * connection flag first and only logs while Tapjoy is not connected. Rewarded ads take two steps
 * that share callback fields: SetADPlacesMent disables UI input and requests content, and the
 * request handlers re-enable input and report whether content is available. RunADPlace then shows
 * the content, and the video handlers report completion or error. The class also tracks events and
 * purchases, posts an ad type to the game server, and completes Tapjoy purchase requests through
 * the shop.
 */
using System;
using UnityEngine;
using TapjoyUnity;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json.Linq;

public class NDTapjoyManager
{
	public static readonly string TAPJOY_DATE = "pref_tapjoy";
	private static NDTapjoyManager _instance;
	public static NDTapjoyManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new NDTapjoyManager();

			return _instance;
		}
	}

	/// <summary>
	/// Created in HandleConnectSuccess and nulled in HandleConnectFailure; the request methods skip
	/// a placement while it is null.
	/// </summary>
	private TJPlacement _MainPlaceMent;
	private TJPlacement _ShopPlaceMent;
	private TJPlacement _AppLaunch;
    private TJPlacement _ADGachaPlace;
    private TJPlacement _ADSongPlace;
	/// <summary>
	/// Set only by the connection handlers. It stays false until HandleConnectSuccess runs, so any
	/// earlier call only logs.
	/// </summary>
	private bool _isConnectSuccess;

    /// <summary>
    /// Each field holds one pending callback, which the handlers invoke once and then clear. A
    /// second call made before the first answer replaces the earlier callback, and that one is
    /// never invoked.
    /// </summary>
    private System.Action<bool> _actionSetAD;       //설치 액션
    private System.Action<bool> _actionRunAD;       //완료 액션

	/// <summary>
	/// Lets SendUserInfo send the user id and level only once; Init resets it to false.
	/// </summary>
	public bool IsSendUserId { get; set; }
    private bool _isGachaTapJoy;
    public bool IsGachaTapJoy
    {
        get { return _isGachaTapJoy; }
        set { _isGachaTapJoy = value; }
    }

    /// <summary>
    /// Subscribes with +=, so calling Init again adds each handler a second time, and every event
    /// then runs it once per call.
    /// </summary>
    public void Init()
	{
        IsSendUserId = false;
		
		Tapjoy.OnConnectSuccess += this.HandleConnectSuccess;
		Tapjoy.OnConnectFailure += this.HandleConnectFailure;

		TJPlacement.OnRequestSuccess += this.HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += this.HandlePlacementRequestFailure;
		TJPlacement.OnContentShow += this.HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += this.HandlePlacementContentDismiss;
		
		TJPlacement.OnPurchaseRequest += this.HandleOnPurchaseRequest;

		Tapjoy.OnVideoStart += HandleVideoStart;
		Tapjoy.OnVideoError += HandleVideoError;
		Tapjoy.OnVideoComplete += HandleVideoComplete;
	}

	/// <summary>
	/// TJC - 유저 정보 보내기.
	/// </summary>
	public void SendUserInfo() {
		if (_isConnectSuccess == false) {
			dLog.Debug("TapJoy not Connect");
			return;
		}

        if (IsSendUserId == false)
        {
            // Reads the main user from NDAccountManager. The flag set afterwards keeps this from
            // being sent again until Init resets it.
            NDAccount account = NDAccountManager.Instance.MainUser;
            Tapjoy.SetUserID(account.UserId);
            Tapjoy.SetUserLevel(account.Level);

            IsSendUserId = true;
        }
	}

    /// <summary>
    /// 유저의 친구 수를 보냄 - 게임 시작 , 홈 진입, 서버에서 받아오는 시점 
    /// </summary>
    public void SendUserFriendCount(int count)
    {
        if (_isConnectSuccess == false)
        {
            dLog.Debug("TapJoy not Connect");
            return;
        }
        Tapjoy.SetUserFriendCount(count);
    }
    
    /// <summary>
    /// TJC - 앱 구동 플레이스멘트.
    /// </summary>
	public void AppLaunchPlaceMent() {
		if (_isConnectSuccess == false) {
			dLog.Debug("TapJoy not Connect");
			return;
		}

		dLog.Debug( "AppLaunchPlaceMent");
		if (_AppLaunch != null)
			_AppLaunch.RequestContent();
	}

	public void MainPlaceMent()
	{
		if (_isConnectSuccess == false) {
			dLog.Debug("TapJoy not Connect");
			return;
		}

		dLog.Debug( "TapJoy MainPlaceMent");
		if (_MainPlaceMent != null)
			_MainPlaceMent.RequestContent();
	}

	public void ShopPlaceMent()
	{
		if (_isConnectSuccess == false) {
			dLog.Debug("TapJoy not Connect");
			return;
		}

		dLog.Debug( "TapJoy ShopPlaceMent");
		if (_ShopPlaceMent != null)
			_ShopPlaceMent.RequestContent();
	}

    //무료충전소의 광고보기를 관리하는 함수
    //isGacha : 가차인지 아닌지 판단 true : 가차, false : 충전소
    public void SetADPlacesMent(System.Action<bool> action, bool isGacha)
    {
        if (_isConnectSuccess == false)
        {
            dLog.Debug("TapJoy not Connect");
            // Unlike the other calls, this one tells the callback false right away when not
            // connected, so the caller can carry on.
            action(false);
            return;
        }

        dLog.Debug("TapJoy ADPlaceMent");

        // Input stays off until HandlePlacementRequestSuccess or HandlePlacementRequestFailure
        // turns it back on.
        NDUIManager.Instance.UIEventSystem.enabled = false;

        // Stored before the request so that the request handlers can answer it with content
        // availability.
        _actionSetAD = action;
        if (isGacha)
        {
            if (_ADGachaPlace != null)
            {
                _ADGachaPlace.RequestContent();
            }
        }
        else
        {
            if (_ADSongPlace != null)
            {
                _ADSongPlace.RequestContent();
            }
        }
    }

    //실행
    public void RunADPlace(System.Action<bool> action, bool isGacha)
    {
        if (_isConnectSuccess == false)
        {
            dLog.Debug("TapJoy not Connect");
            // When not connected, the callback is not invoked at all.
            return;
        }
        
        // Answered by HandleVideoComplete with true or by HandleVideoError with false.
        _actionRunAD = action;
        if (isGacha)
        {
            if (_ADGachaPlace != null)
            {
                _ADGachaPlace.ShowContent();
            }
        }
        else
        {
            if (_ADSongPlace != null)
            {
                _ADSongPlace.ShowContent();
            }
        }
    }

	/// <summary>
	/// Sends the event.
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="eventName">Event name.</param>
	/// <param name="value1">Value1.</param>
	/// <param name="parameter1">Parameter1.</param>
	/// <param name="parameter2">Parameter2.</param>
	public void SendEvent(string category, string eventName, string value1, string parameter1, string parameter2 = null, int value1Count = 1) {
		if (_isConnectSuccess == false) {
			dLog.Debug("TapJoy not Connect");
			return;
		}

        // The SDK takes the two parameters before the value, while this method takes the value
        // first.
        Tapjoy.TrackEvent (category, eventName, parameter1, parameter2, value1, value1Count);
	}
    /// <summary>
    /// TJC - 이벤트 보내기.
    /// </summary>
    /// <param name="category">Category.</param>
    /// <param name="eventName">Event name.</param>
    public void SendEvent(NDTapjoy.Category category, NDTapjoy.EventName eventName)
    {
		SendEvent (category, eventName, NDTapjoy.Value.NONE, NDTapjoy.Parameter.NONE, NDTapjoy.Parameter.NONE);
	}
	public void SendEvent(NDTapjoy.Category category, NDTapjoy.EventName eventName, 
		NDTapjoy.Value value1, NDTapjoy.Parameter parameter1 = NDTapjoy.Parameter.NONE, 
		NDTapjoy.Parameter parameter2 = NDTapjoy.Parameter.NONE, int value1Count = 1) {
		string strCategory = NDTapjoy.GetCategory(category);
		string strEvent = NDTapjoy.GetEventName(eventName);
		string strParameter1 = NDTapjoy.GetParameter(parameter1);
		string strParameter2 = NDTapjoy.GetParameter(parameter2);
		string strValue1 = NDTapjoy.GetValue(value1);

        // Checked before the connection state, so an unmapped category or event name is dropped
        // with its own log. Null parameters or an empty value are passed through unchanged.
        if (strCategory.Length == 0 || strEvent.Length == 0) {
            dLog.Debug("TapJoy by shake Event: strCategory, strEvent is null");
            return;
        }
        
		if (_isConnectSuccess == false) {
			dLog.Debug("TapJoy not Connect");
			return;
		}

        Tapjoy.TrackEvent(strCategory, strEvent, strParameter1, strParameter2, strValue1, value1Count);
    }
    
    public void SendPurchase(BillingProduct product, BillingTransaction trs)
    {
        if (_isConnectSuccess == false)
        {
            dLog.Debug("TapJoy not Connect");
            return;
        }
        
        // Sends the Purchase category with "P4 (Purchase Successful)" before recording the store
        // purchase itself.
        this.SendEvent(NDTapjoy.Category.Purchase, NDTapjoy.EventName.P4);
        // 구글 토큰등은 현재 마켓에 따라 결정되어있지 않다.
        Tapjoy.TrackPurchaseInGooglePlayStore(product.ToString(), null, null, null);
    }
    
    // 좋아요 기능 서버 전송.
    public void SendServer(bool isGacha, dHttpPost.ResponseHandler handler) {
		// The body carries only the type, "gacha" or "freeplay", posted to "tapjoy"; the handler
		// receives the status and data unchanged.
		JObject json = new JObject();
		if (isGacha)
			json["type"] = "gacha";
		else
			json["type"] = "freeplay";

        NDHttpPost.Post( "tapjoy" , json , (int status, JObject data) =>
        {
            handler(status, data);
        });
    }

    public void HandleConnectSuccess()
	{
		dLog.Debug("TapJoy by shake : Handle Connect Success");
		_isConnectSuccess = true;

		// These names must match the ones checked in the placement handlers. "FP Gacha" and "Song
		// Select" take the ad callback path instead of being shown right away.
		_AppLaunch = TJPlacement.CreatePlacement("App Launch");
		_MainPlaceMent = TJPlacement.CreatePlacement( "Main Screen" );
		_ShopPlaceMent = TJPlacement.CreatePlacement( "Shop Screen" );
        _ADGachaPlace = TJPlacement.CreatePlacement( "FP Gacha" );
        _ADSongPlace = TJPlacement.CreatePlacement("Song Select");
    }

	public void HandleConnectFailure()
	{
		dLog.Debug("TapJoy by shake : Handle Connect Failure");
		_isConnectSuccess = false;

		_AppLaunch = null;
		_MainPlaceMent = null;
		_ShopPlaceMent = null;
        _ADGachaPlace = null;
        _ADSongPlace = null;
    }

	public void HandlePlacementRequestSuccess(TJPlacement placement)
	{
        NDUIManager.Instance.UIEventSystem.enabled = true;
        
        // For the two ad placements, availability goes to the caller of SetADPlacesMent, which
        // later decides whether to call RunADPlace. Content is not shown here.
        if (placement.GetName().CompareTo("FP Gacha") == 0 || placement.GetName().CompareTo("Song Select") == 0)
        {
            if (placement.IsContentAvailable())
            {
                dLog.Debug("TapJoy by shake : Content available for " + placement.GetName());
            }
            else
            {
                dLog.Debug("TapJoy by shake : No content available for " + placement.GetName());
            }
            if (_actionSetAD != null)
            {
                _actionSetAD(placement.IsContentAvailable());
                _actionSetAD = null;
            }
            return;
        }
        
		// The other placements (App Launch, Main Screen and Shop Screen) are shown as soon as
		// content is available.
		if (placement.IsContentAvailable())
		{
			dLog.Debug("TapJoy by shake : Content available for " + placement.GetName());
			placement.ShowContent();
		}
		else
		{
			dLog.Debug("TapJoy by shake : No content available for " + placement.GetName());
		}
	}
	
	public void HandlePlacementRequestFailure(TJPlacement placement, string error)
	{
        NDUIManager.Instance.UIEventSystem.enabled = true;
        dLog.Debug("TapJoy by shake : HandlePlacementRequestFailure");
        dLog.Debug("TapJoy by shake : Request for " + placement.GetName() + " has failed because: " + error);

        // Only the ad placements report a failure back, as false; failures of other placements are
        // only logged.
        if (placement.GetName().CompareTo("FP Gacha") == 0 || placement.GetName().CompareTo("Song Select") == 0)
        {
            if (_actionSetAD != null)
            {
                _actionSetAD(false);
                _actionSetAD = null;
            }
            return;
        }
	}

	public void HandlePlacementContentShow(TJPlacement placement)
	{
		dLog.Debug("TapJoy by shake : HandlePlacementContentShow");
	}

	public void HandlePlacementContentDismiss(TJPlacement placement)
	{
		dLog.Debug("TapJoy by shake : HandlePlacementContentDismiss");
	}
	
	public void HandleVideoStart()
	{
		dLog.Debug("TapJoy by shake : HandleVideoStarted");
	}
	
	public void HandleVideoError(string status)
	{
		dLog.Debug("TapJoy by shake : HandleVideoError, status: " + status);
        if ( _actionRunAD != null)
        {
            _actionRunAD(false);
            _actionRunAD = null;
        }
	}

	public void HandleVideoComplete()
	{
		dLog.Debug("TapJoy by shake : HandleVideoComplete");
        if (_actionRunAD != null)
        {
            _actionRunAD(true);
            _actionRunAD = null;
        }
    }
    
    // 상품 구매가 끝남
	void HandleOnPurchaseRequest (TJPlacement placement, TJActionRequest request, string productId) {
        dLog.Debug("TapJoy by shake : HandleOnPurchaseRequest");

        // The Tapjoy request is marked Completed only after the player closes the success dialog,
        // or Cancelled if the purchase fails.
        NDShopManager.Instance.BuyProduct(productId, (bool isSuccess) =>
        {
            if (isSuccess)
            {
                NDShopCash cash = null;
                foreach (NDShopCash v in NDShopManager.Instance.GetCash)
                {
                    if (v.PackageId == productId)
                    {
                        cash = v;
                        break;
                    }
                }

                // Falls back to "GEM" when no cash entry has a PackageId equal to productId.
                string cashTitle = "GEM";
                if (cash != null)
                {
                    cashTitle = cash.Title;
                }

                NDDefaultDialog.Create(cashTitle + "\n購入に成功しました。", true, (dlg, isOk) =>
                {
                    // The main top view's cash animation runs half a second later, while the
                    // dialog is removed and the request completed right away.
                    dTimer.Timer(0.5f, false, (int repeatCount, dTimer runTimer) =>
                    {
                        NDMainTopView v = NDUIManager.Instance.FindView<NDMainTopView>("NDMainTopView");
                        v.AniBuyCash();
                    });
                    dlg.RemoveView();
                    request.Completed();
                });
            }
            else
            {
                request.Cancelled();
            }
        });
	}
}
