/*
 * Wraps Unity IAP for two consumable coin products: GetPrice reads store metadata and Purchase
 * buys an item. Calls made before the store is ready are queued and start initialization.
 * OnInitialized replays them, and OnInitializeFailed passes the failure reason to each queued
 * failure callback. Only one purchase is in flight at a time. Its callbacks sit in the
 * current-purchase fields until ProcessPurchase or OnPurchaseFailed reports back, and calls made
 * meanwhile wait in onPurchaseCompleteCallback until PurchaseCompleted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseSystem : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Calls deferred until initialization succeeds. Each one runs the original GetPrice or
    /// Purchase call again.
    /// </summary>
    private Queue<Action> onInitializationCallback = new Queue<Action>();
    /// <summary>
    /// Failure callbacks of deferred calls, invoked with the failure reason as text.
    /// </summary>
    private Queue<Action<string>> onInitializationFailureCallback = new Queue<Action<string>>();
    /// <summary>
    /// Purchase calls that arrived while another purchase was in progress.
    /// </summary>
    private Queue<Action> onPurchaseCompleteCallback = new Queue<Action>();

    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    private bool isInitializing;
    private bool isPurchasing;

    private Action currentPurchaseSuccessCallback;
    private Action<string> currentPurchaseFailureCallback;

    /// <summary>
    /// Only Android and iOS is supported at this point.
    /// SKU for each platform is defined in <see cref="PurchaseSystem.Initialize"/>
    /// </summary>
    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // With both fields set, IsInitialized becomes true, so the replayed calls take the
        // initialized path instead of queueing again.
        this.storeController = controller;
        this.storeExtensionProvider = extensions;

        while (this.onInitializationCallback.Count > 0)
        {
            this.onInitializationCallback.Dequeue()();
        }
    }

    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        while (this.onInitializationFailureCallback.Count > 0)
        {
            this.onInitializationFailureCallback.Dequeue()(error.ToString());
        }
    }

    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
    {
        // Reports success to the current purchase's caller and returns Complete, which tells the
        // store the consumable has been handled.
        this.currentPurchaseSuccessCallback();
        this.PurchaseCompleted();
        return PurchaseProcessingResult.Complete;
    }

    void IStoreListener.OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // The failure reason is passed as the text of its enum name.
        this.currentPurchaseFailureCallback(p.ToString());
        this.PurchaseCompleted();
    }

    private static PurchaseSystem _instance;

    public static PurchaseSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                // Returns null without caching when no "PurchaseSystem" object exists, so later
                // calls look again.
                GameObject go = GameObject.Find("PurchaseSystem");

                if (go == null)
                {
                    return null;
                }

                _instance = go.GetComponent<PurchaseSystem>();
            }

            return _instance;
        }
    }
	
    public void GetPrice(string productId, Action<decimal, string, string> successCallback, Action<string> failureCallback)
    {
        if (failureCallback == null)
        {
            throw new ArgumentNullException("failureCallback");
        }

        if (successCallback == null)
        {
            throw new ArgumentNullException("successCallback");
        }

        // The store is not ready yet, so the call is stored for replay and its failure callback is
        // registered. Initialization is started if needed.
        if (!this.IsInitialized() || this.IsInitializing())
        {
            this.onInitializationCallback.Enqueue(
                () => this.GetPrice(productId, successCallback, failureCallback));
            this.onInitializationFailureCallback.Enqueue(failureCallback.Invoke);

            if (!this.IsInitialized())
            {
                this.Initialize();
            }

            return;
        }

        // The success callback receives the localized price as a decimal, the ISO currency code
        // and the store's formatted price string.
        Product product = this.storeController.products.WithID(productId);

        if (product == null)
        {
            failureCallback("Failed to get product by id: " + productId);
            return;
        }

        successCallback(
            product.metadata.localizedPrice,
            product.metadata.isoCurrencyCode,
            product.metadata.localizedPriceString);
    }

    public void Purchase(string productId, Action successCallback, Action<string> failureCallback)
    {
        if (failureCallback == null)
        {
            throw new ArgumentNullException("failureCallback");
        }

        if (successCallback == null)
        {
            throw new ArgumentNullException("successCallback");
        }

        if (!this.IsInitialized() || this.IsInitializing())
        {
            this.onInitializationCallback.Enqueue(
                () => this.Purchase(productId, successCallback, failureCallback));
            this.onInitializationFailureCallback.Enqueue(failureCallback.Invoke);

            if (!this.IsInitialized())
            {
                this.Initialize();
            }

            return;
        }

        // A purchase is already running, so this call waits for PurchaseCompleted.
        if (this.isPurchasing)
        {
            this.onPurchaseCompleteCallback.Enqueue(
                    () => this.Purchase(productId, successCallback, failureCallback));

            return;
        }

        this.isPurchasing = true;
        this.currentPurchaseSuccessCallback = successCallback;
        this.currentPurchaseFailureCallback = failureCallback;

        Product product = this.storeController.products.WithID(productId);

        // A missing or unavailable product fails at once. PurchaseCompleted still runs, so queued
        // purchases are not left waiting.
        if (product != null && product.availableToPurchase)
        {
            this.storeController.InitiatePurchase(product);
        }
        else
        {
            failureCallback("Product not available for purchase: " + productId);
            this.PurchaseCompleted();
        }
    }

    private void Initialize()
    {
        if (IsInitialized())
        {
            return;
        }

        // Each product has one id used in code and a store-specific id for the Apple App Store and
        // for Google Play.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(
            "LabOutbreak250Coins",
            ProductType.Consumable,
            new IDs
            {
                { "LabOutbreak250Coins", AppleAppStore.Name },
                { "laboutbreak.250coins", GooglePlay.Name },
            });
        builder.AddProduct(
            "LabOutbreak1250Coins",
            ProductType.Consumable,
            new IDs
            {
                { "LabOutbreak1250Coins", AppleAppStore.Name },
                { "laboutbreak.1250coins", GooglePlay.Name },
            });

        // Results arrive asynchronously through the IStoreListener methods above.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitializing()
    {
        return this.isInitializing;
    }

    private bool IsInitialized()
    {
        // The store counts as ready only once OnInitialized has stored both the controller and the
        // extension provider.
        return this.storeController != null && this.storeExtensionProvider != null;
    }

    private void PurchaseCompleted()
    {
        // Clears the current-purchase state before replaying queued calls, so a replayed Purchase
        // can begin.
        this.isPurchasing = false;
        this.currentPurchaseSuccessCallback = null;
        this.currentPurchaseFailureCallback = null;

        while (this.onPurchaseCompleteCallback.Count > 0)
        {
            this.onPurchaseCompleteCallback.Dequeue()();
        }
    }
}
