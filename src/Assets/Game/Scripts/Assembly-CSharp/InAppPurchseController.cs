using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UniRx;
using UniRx.Async;
using Zenject;

public class InAppPurchseController : IStoreListener
{
    [Inject] GameSceneManager gsm = null;
    [Inject] ADManager adm = null;
    // Unity IAP objects 
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    public string RemoveAds = "sbwyx_removeads";

    public static InAppPurchseController GetAndInit(DiContainer container)
    {
        InAppPurchseController a = new InAppPurchseController();
        container.Inject(a);
        a.InitializePurchasing();
        return a;
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(RemoveAds, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public string GetPrice(string id)
    {
        if (m_StoreController != null && m_StoreController.products != null)
        {
            return m_StoreController.products.WithID(id).metadata.localizedPriceString;
        }
        return "";
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set. 
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyTip()
    {
    }

    public void BuyRevival()
    {
    }

    public void BuyReducePotionTime()
    {
    }

    public void BuyRemoveAds()
    {
        BuyProductID(RemoveAds);
    }

    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    public class PurchaseResult
    {
        public string id;
        public bool result;
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            gsm.ShowBuyPanel();

            Product product = m_StoreController.products.WithID(productId);
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously. 
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
                {
                    id = productId,
                    result = false
                });
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
            {
                id = productId,
                result = false
            });
            // ... report the product look-up failure situation  
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
            {
                id = "",
                result = false
            });
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization. 
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        gsm.ShowBuyPanel();
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
                {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
        }
        // Otherwise ...
        else
        {
            MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
            {
                id = "",
                result = false
            });
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener 
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The remove-ads product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, RemoveAds, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
            {
                id = RemoveAds,
                result = true
            });

            adm.isDesAd = 1;
            PlayerPrefs.SetInt("desAd", 1);
            adm.HideBanner();
            gsm.HideBuyBtn();
        }
        // Or ... an unknown product has been purchased by this user. Fill in additional products here.
        else
        {
            MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
            {
                id = args.purchasedProduct.definition.id,
                result = false
            });
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        MessageBroker.Default.Publish<InAppPurchseController.PurchaseResult>(new InAppPurchseController.PurchaseResult()
        {
            id = product.definition.id,
            result = false
        });
    }
}
