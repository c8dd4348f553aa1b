/*
 * Sets up in-app purchasing for a fixed product list and handles purchase results. ProcessPurchase
 * leaves every purchase pending. In the hangar scene, CheckPurchase sends the receipt to the
 * backend, and the order is confirmed with the store only after that succeeds. In any other scene,
 * the purchase is queued in ApplicationManager.scheduledTasks under its product id. Purchase and
 * GetPriceString need OnInitialized to have stored the controller first.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using I2.Loc;

public class StoreManager : MonoBehaviour, IStoreListener
{
    public static StoreManager Instance {get;private set;}
    /// <summary>
    /// Stays null until initialization succeeds.
    /// </summary>
    private IStoreController m_StoreController; 


    public void Awake()
    {

        // Configure products
        if (Instance == null)
        {
            Instance = this;


            // Only the first instance builds the catalog and starts initialization. The purchasing
            // system then reports back through OnInitialized or OnInitializeFailed.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct("540cry", ProductType.Consumable);
            builder.AddProduct("1400cry", ProductType.Consumable);
            builder.AddProduct("2900cry", ProductType.Consumable);
            builder.AddProduct("6075cry", ProductType.Consumable);
            builder.AddProduct("16000cry", ProductType.Consumable);
            builder.AddProduct("34000cry", ProductType.Consumable);

            builder.AddProduct("offer_1", ProductType.Consumable);
            builder.AddProduct("offer_1_2", ProductType.Consumable);
            builder.AddProduct("offer_1_3", ProductType.Consumable);
            builder.AddProduct("offer_2", ProductType.Consumable);
            builder.AddProduct("offer_new_year", ProductType.Consumable);
            builder.AddProduct("offer_viper", ProductType.Consumable);
            builder.AddProduct("offer_predator", ProductType.Consumable);
            builder.AddProduct("offer_scout", ProductType.Consumable);


            UnityPurchasing.Initialize(this, builder);

        }
    }
        
    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Purchase(string purchaseId)
    {
        m_StoreController.InitiatePurchase(purchaseId);
    }

    public string GetPriceString(string productId)
    {
        return m_StoreController.products.WithID(productId).metadata.localizedPriceString;
    }

    #region storeListener implementation

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Purchasing has succeeded initializing");
        m_StoreController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "hangar")
        {
            CheckPurchase(args);
        }
        else
        {
            // in case if processing not in hangar
            if (!ApplicationManager.Instance.scheduledTasks.ContainsKey(args.purchasedProduct.definition.id))
            {
                // A product id is queued at most once; a repeat while it is still queued is not
                // stored again.
                ApplicationManager.Instance.scheduledTasks.Add(args.purchasedProduct.definition.id, args);
            }
            
        }


        // Pending keeps the transaction open until ConfirmPendingPurchase is called, so the store
        // can deliver an unconfirmed purchase again.
        return PurchaseProcessingResult.Pending; 
    }

    public void CheckPurchase(PurchaseEventArgs args)
    {
        // Captured now for SavePurchase, which runs inside the nested callbacks after the backend
        // replies.
        string purchaseId = args.purchasedProduct.definition.id;
        // check out purchase in backend
        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("purchase-data-processing"), 1f, () =>
        {
            // Sends the store receipt to the backend. The first delegate handles failure, and the
            // second receives the updated character.
            BackendManager.PurchaseCRY(args.purchasedProduct.receipt, ex =>
               {
                   // In the error dialog, the first action calls UIGlobalOverlayProcessing.Show
                   // with no arguments. The second runs ProcessPurchase again, which re-checks the
                   // scene before this method is reached.
                   UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),() =>
                   {
                       UIGlobalOverlayProcessing.Show();
                   }, ()=>
                   {
                       ProcessPurchase(args);
                   });
               }, character =>
               {
                   // Runs only after the backend succeeds. Revenue is reported with the localized
                   // price and currency, then the profile is updated, and only after that is the
                   // order confirmed with the store.
                   AppMetrica.Instance.ReportRevenue(new YandexAppMetricaRevenue((double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode.ToString()));

                   // update character info
                   BackendManager.UpdateProfileData(character, true);

                   // confirm order on store
                   m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);

                   // update hangar
                   Hangar.UpdateHangarInfo(() =>
                   {

                        UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("operation-is-successful"), LocalizationManager.GetTermTranslation("purchase-thanks"), LocalizationManager.GetTermTranslation("ok").ToUpper(), () =>
                        {
                            UIGlobalOverlayProcessing.Show();

                        });


                        // After the hangar info refreshes, ads are disabled, the product id is
                        // saved as bought, and every offer item in the scene is reset.
                        Utilities.DisableAds();
                        UIStoreOfferMarketItem.SavePurchase(purchaseId);
                        ResetOffers();

                    });
               }); ;
        });
    }

    void ResetOffers()
    {
        // FindObjectsOfType returns only active objects, so inactive offer items are not reset.
        UIStoreOfferMarket[] offers = FindObjectsOfType<UIStoreOfferMarket>();
        if (offers != null)
        {
            foreach (UIStoreOfferMarket offer in offers)
            {
                offer.ResetOffers();
            }
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // A user cancellation only calls Show on the overlay. Any other reason is first reported
        // as a notification, and the same call runs when it is dismissed.
        if (failureReason != PurchaseFailureReason.UserCancelled)
        {
            ApplicationManager.OnNotification(new Exception(failureReason.ToString()), () =>
            {
                UIGlobalOverlayProcessing.Show();
            });
        }
        else
        {
            UIGlobalOverlayProcessing.Show();
        }
    }

    #endregion

}
