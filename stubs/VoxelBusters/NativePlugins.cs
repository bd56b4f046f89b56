// Stand-in for VoxelBusters Native Plugins (the platform SDK: app store billing, game services, sharing, native alerts,
// bundle version, network state). Answers come on a later frame, as the device's would. The store answers a purchase
// as not paid; only a test's own call (Billing.PayNextPurchase, internal, visible to ND.Tests only) makes the next one paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using VoxelBusters.NativePlugins;

[assembly: InternalsVisibleTo("ND.Tests")]

public static class NPBinding
{
    public static readonly Billing Billing = new Billing();
    public static readonly GameServices GameServices = new GameServices();
    public static readonly Sharing Sharing = new Sharing();
    public static readonly UI UI = new UI();
    public static readonly Utility Utility = new Utility();
    private static NetworkConnectivity _network;

    public static NetworkConnectivity NetworkConnectivity
    {
        get
        {
            if (_network == null) _network = new GameObject("NPBinding").AddComponent<NetworkConnectivity>();
            return _network;
        }
    }

    internal static void Later(Action answer)
    {
        UniRx.MainThreadDispatcher.StartCoroutine(NextFrame(answer));
    }

    private static IEnumerator NextFrame(Action answer)
    {
        yield return null;
        answer();
    }
}

public static class NPSettings
{
    public static readonly BillingSettings Billing = new BillingSettings();
}

namespace VoxelBusters.NativePlugins
{
    public class BillingSettings
    {
        public BillingProduct[] Products { get; set; }
    }

    public class PlatformID
    {
        internal bool IsAndroid;
        internal string Value;
        public static PlatformID Android(string id) { return new PlatformID { IsAndroid = true, Value = id }; }
        public static PlatformID IOS(string id) { return new PlatformID { Value = id }; }
    }

    public class BillingProduct
    {
        public string ProductIdentifier { get; private set; } // the store's id of the product on this platform (Android)
        public string LocalizedPrice { get; internal set; }   // the store's price, from its own price list
        public string CurrencyCode { get; private set; }

        /// <summary>
        /// The plugin keeps the name, the consumable flag and each platform's id. Here only the
        /// Android id is kept, or null when none is given, and a null id gets no price later.
        /// </summary>
        public static BillingProduct Create(string name, bool isConsumable, params PlatformID[] platformIDs)
        {
            return new BillingProduct { ProductIdentifier = Array.Find(platformIDs, p => p.IsAndroid)?.Value };
        }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; internal set; }
        public string Error { get; internal set; }
        public string RawPurchaseData { get; internal set; }
        public string TransactionReceipt { get; internal set; }
    }

    public class Billing
    {
        public static event Action<BillingProduct[], string> DidFinishProductsRequestEvent;
        public static event Action<BillingTransaction[], string> DidReceiveTransactionInfoEvent;
        private static bool _payNext;
        private static int _orders;
        private readonly HashSet<string> _paid = new HashSet<string>();
        private static readonly Dictionary<string, string> _prices = new Dictionary<string, string> { ["jp.nd.gem100"] = "¥120", ["jp.nd.gem500"] = "¥600" };   // the store's price list

        // Tests only: the next BuyProduct is paid.
        internal static void PayNextPurchase() { _payNext = true; }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            foreach (BillingProduct p in products) p.LocalizedPrice = _prices.TryGetValue(p.ProductIdentifier ?? "", out string price) ? price : null;
            NPBinding.Later(() => DidFinishProductsRequestEvent?.Invoke(Array.FindAll(products, p => p.LocalizedPrice != null), null));   // the products it has a price for
        }

        /// <summary>
        /// Empty here, so no earlier purchase is ever reported again, where the plugin reports
        /// restored ones through DidReceiveTransactionInfoEvent.
        /// </summary>
        public void RestoreCompletedTransactions() { }

        public bool IsProductPurchased(string productIdentifier) { return _paid.Contains(productIdentifier); }

        public void BuyProduct(string productIdentifier)
        {
            BillingTransaction t = new BillingTransaction { ProductIdentifier = productIdentifier };
            if (_payNext)
            {
                _payNext = false;
                _paid.Add(productIdentifier);
                t.RawPurchaseData = "{\"orderId\":\"" + ++_orders + "\",\"productId\":\"" + productIdentifier + "\",\"purchaseState\":0}";
                t.TransactionReceipt = string.Empty;
            }
            else t.Error = "The purchase was not paid.";
            NPBinding.Later(() => DidReceiveTransactionInfoEvent?.Invoke(new[] { t }, null));
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get { return false; } }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            NPBinding.Later(() => onCompletion?.Invoke(false, "Game services are not available."));
        }
    }

    public class GameServices
    {
        public readonly LocalUser LocalUser = new LocalUser();

        public void ReportProgressWithGlobalID(string globalID, double progress, Action<bool, string> onCompletion)
        {
            NPBinding.Later(() => onCompletion?.Invoke(false, "The local user is not signed in."));
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            NPBinding.Later(() => onCompletion?.Invoke(false, "The local user is not signed in."));
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            NPBinding.Later(() => onCompletion?.Invoke("The local user is not signed in."));
        }
    }

    public enum eShareResult { CLOSED }
    public interface IShareView { }

    public class SocialShareComposerBase : IShareView
    {
        public string Text { get; set; }
        public string URL { get; set; }
    }

    public class TwitterShareComposer : SocialShareComposerBase { }
    public class FBShareComposer : SocialShareComposerBase { }

    public class MailShareComposer : IShareView
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHTMLBody { get; set; }
    }

    public class Sharing
    {
        /// <summary>
        /// These are fixed false here, whatever services the device offers.
        /// </summary>
        public bool IsTwitterShareServiceAvailable() { return false; }
        public bool IsFBShareServiceAvailable() { return false; }
        public bool IsMailServiceAvailable() { return false; }

        public void ShowView(IShareView view, Action<eShareResult> onCompletion)
        {
            NPBinding.Later(() => onCompletion?.Invoke(eShareResult.CLOSED));
        }
    }

    public class UI
    {
        // No one is there to press the button: the alert is a log line and its completion never comes.
        public void ShowAlertDialogWithSingleButton(string title, string message, string button, Action<string> onCompletion)
        {
            Debug.Log("[Alert] " + title + " " + message + " [" + button + "]");
        }
    }

    public class Utility
    {
        internal const string BundleVersion = "1.0.0";
        /// <summary>
        /// This is a fixed value, not the app's own bundle version.
        /// </summary>
        public string GetBundleVersion() { return BundleVersion; }
    }

    public class NetworkConnectivity : MonoBehaviour
    {
        public static event Action<bool> NetworkConnectivityChangedEvent;
        /// <summary>
        /// Empty here: no check starts, so NetworkConnectivityChangedEvent is never raised.
        /// </summary>
        public void Initialise() { }
    }
}
