/*
 * Wraps Unity IAP for eight consumable gold packs. On non-PC builds Start registers the product
 * ids, and Unity later calls OnInitialized, which stores the store controller and extension
 * provider in static fields that every other method checks through IsInitialized. Shop buttons
 * call the BuyGold methods, which all funnel into BuyProductID to start a purchase. The store then
 * reports the result through ProcessPurchase, which matches the id, shows a popup, adds gold to
 * the shared player data and saves through BuyGoldCallback. GetGoldInfo reads the localized price
 * and title for a shop slot numbered 1 to 8.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These references are static, so they are shared by every IAPController instance; a later
    /// instance's Start finds the controller set and skips initialization.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Store product ids. Each string is used three times: to register the product, to look it up
    /// when buying, and to match it in ProcessPurchase, so changing one here changes all three.
    /// </summary>
    public static string gold100 = "gold100";
    public static string gold300 = "gold300";
    public static string gold900 = "gold900";
    public static string gold2500 = "gold2500";
    public static string gold5000 = "gold5000";
    public static string gold7500 = "gold7500";
    public static string gold20000 = "gold20000";
    /// <summary>
    /// The gold amount credited for this pack comes from the hard-coded value in ProcessPurchase,
    /// not from this id string.
    /// </summary>
    public static string gold50000 = "gold50000_02";

    void Start()
    {    
        // PC builds never initialize, so IsInitialized stays false and every buy, restore and
        // price lookup takes its not-initialized path.
        if(GameController.IsPC()==false){
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }    
        }
    }
    public void InitializePurchasing()
    {
        // This returns early only after OnInitialized has stored both references.
        if (IsInitialized())
        {
            return;
        }
        // Each pack is registered as Consumable, so it can be bought again and again, and
        // ProcessPurchase must grant gold on every delivery.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(gold100, ProductType.Consumable);
        builder.AddProduct(gold300, ProductType.Consumable);
        builder.AddProduct(gold900, ProductType.Consumable);
        builder.AddProduct(gold2500, ProductType.Consumable);
        builder.AddProduct(gold5000, ProductType.Consumable);
        builder.AddProduct(gold7500, ProductType.Consumable);
        builder.AddProduct(gold20000, ProductType.Consumable);
        builder.AddProduct(gold50000, ProductType.Consumable);
        // Initialization is asynchronous. Its result arrives later through OnInitialized or
        // OnInitializeFailed on this object, which acts as the IStoreListener.
        UnityPurchasing.Initialize(this, builder);
    }
    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized, so a null in either means
        // initialization has not succeeded.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    /// <summary>
    /// The BuyGold wrappers are reached from ObjectController.DoBuyCrystalWithMoney, which picks
    /// one by crystalId 1 to 8.
    /// </summary>
    public void BuyGold100()
    {
        BuyProductID(gold100);
    }
    public void BuyGold300()
    {
        BuyProductID(gold300);
    }
    public void BuyGold900()
    {
        BuyProductID(gold900);
    }
    public void BuyGold2500()
    {
        BuyProductID(gold2500);
    }
    public void BuyGold5000()
    {
        BuyProductID(gold5000);
    }
    public void BuyGold7500()
    {
        BuyProductID(gold7500);
    }
    public void BuyGold20000()
    {
        BuyProductID(gold20000);
    }
    public void BuyGold50000()
    {
        BuyProductID(gold50000);
    }
    /// <summary>
    /// Only logs and does nothing else when the store is not ready, or when the id is unknown or
    /// unavailable. Otherwise InitiatePurchase starts the store flow, and the outcome arrives later
    /// through ProcessPurchase or OnPurchaseFailed rather than as a return value.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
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
    /// <summary>
    /// Restoring is attempted only on iPhone and macOS players. The callback here only logs the
    /// boolean result; anything the store redelivers goes through ProcessPurchase.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    /// <summary>
    /// After this runs, IsInitialized returns true, and buying, restoring and GetGoldInfo start
    /// working.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }
    /// <summary>
    /// A failure is only logged and both fields stay null. Nothing here retries unless
    /// InitializePurchasing is called again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }
    /// <summary>
    /// Each branch compares the product id with ordinal equality and runs the same steps with its
    /// own amount. For example, gold2500 shows "+2,500 Gold" and adds 2500. Every path returns
    /// Complete, including an unrecognized id, which tells Unity IAP the transaction is finished
    /// and should not be delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, gold100, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // The popup is created under the main canvas. Its ObjectController's first text holds
            // the message, and the delayed Destroy removes it after five seconds.
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+100 Gold";
            Destroy(popUp, 5.0f);
            // Gold is added before BuyGoldCallback runs, so the display refresh and the save both
            // see the new total.
            Singleton<GameController>.Instance.playerDataVO.gold += 100;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold300, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+300 Gold";
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 300;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold900, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+900 Gold";
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 900;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold2500, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+2,500 Gold";
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 2500;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold5000, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+5,000 Gold";
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 5000;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold7500, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+7,500 Gold";
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 7500;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold20000, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+20,000 Gold";
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 20000;
            BuyGoldCallback();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold50000, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameObject popUp = Instantiate(Singleton<GameController>.Instance.prefabController.shopPopUp, Singleton<GameController>.Instance.mainCanvasTransform);
            ObjectController objectController = popUp.GetComponent<ObjectController>();
            objectController.texts[0].text = "+50,000 Gold";
            Destroy(popUp, 5.0f);
            Destroy(popUp, 5.0f);
            Singleton<GameController>.Instance.playerDataVO.gold += 50000;
            BuyGoldCallback();
        }
        else
        {
            // An unknown id grants no gold, but the method still returns Complete below.
            Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// Called only after the caller has already changed gold. It plays two sounds, updates the gold
    /// display and then saves the player data.
    /// </summary>
    private void BuyGoldCallback()
    {
        Singleton<GameController>.Instance.PlaySoundEffect("Buy");
        Singleton<GameController>.Instance.PlaySoundEffect("GachaponOpen");
        Singleton<GameController>.Instance.RefreshGold();
        Singleton<GameController>.Instance.Save();
    }
    /// <summary>
    /// Only logs. The log uses storeSpecificId, which can differ from the definition id used
    /// everywhere else in this class.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
    /// <summary>
    /// Slot numbers 1 to 8 map to the packs in ascending order, the same numbering as
    /// ObjectController.crystalId. Any other number, or an uninitialized store, returns an empty
    /// string. For example, t = 3 selects gold900 and returns its price and title.
    /// </summary>
    public string GetGoldInfo(int t)
    {
        if (!IsInitialized())
        {
            return "";
        }
        string goldItem = "";
        if (t == 1)
        {
            goldItem = gold100;
        }
        else if (t == 2)
        {
            goldItem = gold300;
        }
        else if (t == 3)
        {
            goldItem = gold900;
        }
        else if (t == 4)
        {
            goldItem = gold2500;
        }
        else if (t == 5)
        {
            goldItem = gold5000;
        }
        else if (t == 6)
        {
            goldItem = gold7500;
        }
        else if (t == 7)
        {
            goldItem = gold20000;
        }
        else if (t == 8)
        {
            goldItem = gold50000;
        }
        if (!string.IsNullOrEmpty(goldItem))
        {
            // The localized price goes on the first line and the localized title on the second,
            // joined by a newline.
            return m_StoreController.products.WithID(goldItem).metadata.localizedPriceString + "\n" + m_StoreController.products.WithID(goldItem).metadata.localizedTitle;
        }
        return "";
    }
}
