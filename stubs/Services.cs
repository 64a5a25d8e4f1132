// Stand-ins for outside services that are not rebuilt here: Google Mobile Ads and Unity Ads (a video that
// loads as a test's own call sets; AdMob's ends rewarded, Unity Ads' as a test sets: finished by default),
// Unity IAP (the store answers every purchase unpaid; only a test's own call approves one), Unity Analytics
// (records and prints each event), NativeShare (the share sheet: prints what it was given) and Battlehub's
// Dispatcher (runs on the main thread at the next frame what any thread hands it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
    public class Reward : EventArgs { }
    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";
        public class Builder
        {
            /// <summary>
            /// The device id is ignored.
            /// </summary>
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }
    public class RewardBasedVideoAd
    {
        /// <summary>Set by a test's own call: whether the network has a video.</summary>
        public static bool hasVideo;
        public static RewardBasedVideoAd Instance { get; private set; }
        internal static void Reset() { hasVideo = true; Instance = new RewardBasedVideoAd(); }
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public bool IsLoaded() => loaded;
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = hasVideo;
            // The loaded or failed event is raised at once inside this call, whereas the real SDK
            // raises it later, after the network answers.
            if (loaded) { if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); }
            else if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
        }
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[stand-in] AdMob video shown");
            // Only the reward event is raised; no opening or closing events occur here.
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }
    public static class Advertisement
    {
        /// <summary>Set by a test's own call: whether a video is ready, and how it ends.</summary>
        public static bool ready;
        public static ShowResult result;
        internal static void Reset() { ready = true; result = ShowResult.Finished; isInitialized = false; }
        public static bool isInitialized { get; private set; }
        public static bool isSupported => true;
        public static bool testMode => true;
        public static void Initialize(string gameId) => isInitialized = true;
        public static bool IsReady(string placementId) => isInitialized && ready;
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[stand-in] Unity Ads video shown: " + result);
            // Placement and readiness are not checked here, and the callback runs at once with the
            // result a test set.
            if (options.resultCallback != null) options.resultCallback(result);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }
    public class ProductDefinition { public string id, storeSpecificId; }
    public class Product { public ProductDefinition definition; public bool availableToPurchase = true; }
    public class ProductCollection
    {
        internal List<Product> list = new List<Product>();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }
    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.list.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
            return this;
        }
    }
    public static class UnityPurchasing
    {
        /// <summary>Only a test's own call sets this: the store then approves the next purchase.</summary>
        public static bool approveNextPurchaseForTest;
        internal static void Reset() => approveNextPurchaseForTest = false;
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            // The listener hears of initialization synchronously inside this call, rather than
            // later as in Unity IAP.
            listener.OnInitialized(store, store);
        }
        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }
            public void InitiatePurchase(Product product)
            {
                if (!approveNextPurchaseForTest) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                approveNextPurchaseForTest = false;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// Always reports failure, and nothing is restored.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(false);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }
    public static class Analytics
    {
        /// <summary>Every custom event sent, as "NAME {key=value, ...}".</summary>
        public static List<string> events = new List<string>();
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string e = customEventName + " {" + (eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value))) + "}";
            events.Add(e);
            Console.WriteLine("[Analytics] " + e);
            return AnalyticsResult.Ok;
        }
    }
}

public static class NativeShare
{
    public static List<string> shared = new List<string>();
    /// <summary>
    /// Only the file path is recorded and printed; the body, url, subject and chooser text are
    /// ignored, and no sheet appears.
    /// </summary>
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        shared.Add(filePath);
        Console.WriteLine("[Share] " + mimeType + " " + filePath);
    }
}

namespace Battlehub.Dispatcher
{
    public class Dispatcher
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        public static Dispatcher Current { get; } = new Dispatcher();
        public void BeginInvoke(Action action) => queue.Enqueue(action);
        internal static void Pump() { Action a; while (queue.TryDequeue(out a)) a(); }
    }
}
