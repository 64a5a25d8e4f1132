/*
 * Connects the game to Unity IAP. It registers the coin packs as consumables and each real-money
 * skin found in ScrollRectSnap_CS as a non-consumable, then routes each completed purchase by its
 * ID prefix to add coins or unlock a character. The store controller and extension provider are
 * static, so one initialization serves all instances, and IsInitialized stays false until
 * OnInitialized stores both. Buy calls made before that only log a failure. IDs built by this
 * class are lower-cased on Android both when registered and when bought.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private ScrollRectSnap_CS scroll;

    public List<string> characterKey;

    public static readonly string WorldPrefix = "non_consumable_world_";
    public static readonly string SkinPrefix = "non_consumable_skin_";
    public static readonly string CoinPrefix = "consumable_coin_";
    /// <summary>
    /// Maps each pack suffix to its coin amount. Lookups are done in upper case, so "1000A" also
    /// matches an Android ID ending in "1000a".
    /// </summary>
    public static readonly Dictionary<string, int> coinPacks = new Dictionary<string, int>()
    {
        {"0250", 250 },
        {"0500", 500 },
        {"1000A", 1000 }
    };
    static Action<bool> ct;

    private void LoadCharacterKey()
    {
        // Only buttons flagged isBuyMoney become store products, each named SkinPrefix plus its
        // keyStore.
        var chars = scroll.bttn;
        characterKey = new List<string>();
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].isBuyMoney)
            {
                characterKey.Add(SkinPrefix + chars[i].keyStore);
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        scroll = FindObjectOfType<ScrollRectSnap_CS>();
        LoadCharacterKey();

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        // The product list is fixed by this builder when Initialize is called.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in coinPacks.Keys)
        {
            builder.AddProduct(CoinPack(item), ProductType.Consumable);
        }

        for (int i = 0; i < characterKey.Count; i++)
        {
            string s = Application.platform == RuntimePlatform.Android ? characterKey[i].ToLower() : characterKey[i];
            builder.AddProduct(s, ProductType.NonConsumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private string Character(string charName)
    {
        // For example, Character("Cat") gives "non_consumable_skin_cat" on Android and
        // "non_consumable_skin_Cat" elsewhere.
        return Application.platform == RuntimePlatform.Android ? (SkinPrefix + charName).ToLower(): SkinPrefix + charName;
    }

    private string CoinPack(string coinID)
    {
        return Application.platform == RuntimePlatform.Android ? (CoinPrefix + coinID).ToLower() : CoinPrefix + coinID;
    }
    public void BuyCoin(string coinID)
    {
        BuyProductID(CoinPack(coinID));
    }
    public void BuyCharacter(string name)
    {
        BuyProductID(Character(name));
    }
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an ID that was never registered, which lands in the failure
            // branch below.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");

        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Contains is used rather than an exact match, so a prefix anywhere in the ID selects the
        // branch. IDs with none of the prefixes are only logged.
        string productID = args.purchasedProduct.definition.storeSpecificId;
        if (productID.Contains(SkinPrefix))
        {
            CharacterPurchaseProcess(productID);
        }
        else if (productID.Contains(WorldPrefix))
        {
            WorldPurchaseProcess(productID);
        }
        else if (productID.Contains(CoinPrefix))
        {
            CoinPurchaseProcess(productID);
        }
        Analytic.instance.PurchaseLog(productID);
        // Returning Complete finishes the transaction at once, since the grant above has already
        // happened locally.
        return PurchaseProcessingResult.Complete;
    }

    void WorldPurchaseProcess(string productID)
    {

    }

    void CoinPurchaseProcess(string productID)
    {
        // For example, "consumable_coin_0500" becomes "0500", which is found as 500 coins. An
        // unknown suffix only logs an error.
        string id = productID.Replace(CoinPrefix, string.Empty).ToUpper();
        if (coinPacks.ContainsKey(id))
        {
            CoinTable.instance.AddCoin(coinPacks[id]);
        }
        else
        {
            Debug.LogError(String.Format("Not found {0}", id));
        }
    }

    void CharacterPurchaseProcess(string productID)
    {
        // The character scroll always receives the ID in lower case, whatever case the store
        // reported.
        productID = productID.ToLower();
        scroll.UnlockPurchasedCharacter(productID);
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore is triggered only on Apple platforms. Elsewhere this method only logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only reports the result. Restored purchases arrive through
            // ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debugger.Instance.ShowLog("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
            Analytic.instance.RestorePurchaseLog();
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debugger.Instance.ShowLog("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
