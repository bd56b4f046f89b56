// Stand-in for the Tapjoy SDK (TapjoyUnity, an ad and event-tracking service): it never connects, so no event is ever
// raised and the game skips its calls, as it does until OnConnectSuccess.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action OnVideoStart;
        public static event Action<string> OnVideoError;
        public static event Action OnVideoComplete;

        public static void SetUserID(string userId) { }
        public static void SetUserLevel(int level) { }
        public static void SetUserFriendCount(int friendCount) { }
        public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1) { }
        public static void TrackPurchaseInGooglePlayStore(string skuDetails, string purchaseData, string dataSignature, string campaignId) { }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;

        private readonly string _name;
        private TJPlacement(string name) { _name = name; }

        public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }
        public string GetName() { return _name; }
        /// <summary>
        /// Requests nothing, so OnRequestSuccess and OnRequestFailure never fire, unlike the Tapjoy
        /// SDK.
        /// </summary>
        public void RequestContent() { }
        /// <summary>
        /// Always false here, while the SDK reports true once requested content has loaded.
        /// </summary>
        public bool IsContentAvailable() { return false; }
        public void ShowContent() { }
    }

    public class TJActionRequest
    {
        public void Completed() { }
        public void Cancelled() { }
    }
}
