/*
 * Connects the app to Unity IAP with a fixed list of consumable products. It sends each validated
 * Google Play receipt to the game server and credits diamonds once the server accepts it.
 * Construction starts asynchronous store setup; OnInitialized then stores the controller and
 * extensions in static fields, raises onInit and replays consumables that still carry a receipt.
 * New purchases arrive through ProcessPurchase, which always answers Pending, so each one stays
 * open until ConfirmPurchase gets a successful server reply and calls ConfirmPendingPurchase. A
 * static set of transaction IDs stops the same transaction being posted twice during one run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

using LanteTra;
using LanteTra.Net.Request;
using Application = UnityEngine.Application;


namespace Durak.Purshasing
{  
    /// <summary>
    /// Store operations exposed to callers; in GooglePurshase the price and currency lookups return
    /// empty strings until the store is initialized, and onInit marks the point where real store
    /// data becomes available.
    /// </summary>
    public interface IPurshase 
    {
        event Action onInit;

        string getProductPrice(string productId);
        string getProductISOCurrencyCode(string productId);

        void BuyProductID(string productId);
        void RestorePurchases();
        void ConfirmPurchase(ApiResponse res);
    }
    
    public class GooglePurshase : IStoreListener, IPurshase
    {
        /// <summary>
        /// Static, so every GooglePurshase instance shares one store connection; IsInitialized
        /// treats the store as ready only when both this and the extension provider are non-null.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider; 
        /// <summary>
        /// Holds transaction IDs already posted to the server in this process; Add returns false
        /// for a repeat, which is how ProcessPurchase and RestorePurchases avoid sending one
        /// transaction twice. It lives only in memory, so it starts empty after a restart.
        /// </summary>
        private static readonly HashSet<string> m_SentTransactions = new HashSet<string>();

        public event Action onInit;

        public GooglePurshase()
        {
            InitializePurchasing();
        }

        public void InitializePurchasing() 
        {
            // Returns early when an earlier instance already connected, because the controller
            // fields are static; in that case onInit is never raised for this instance.
            if (IsInitialized()) {
                return;
            }
            
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add products        
            builder.AddProduct("durak.clystal.pack1", ProductType.Consumable);
            builder.AddProduct("durak.clystal.pack2", ProductType.Consumable);
            builder.AddProduct("durak.clystal.pack3", ProductType.Consumable);
            builder.AddProduct("durak.clystal.pack4", ProductType.Consumable);
            builder.AddProduct("durak.clystal.pack5", ProductType.Consumable);
            builder.AddProduct("durak.clystal.pack6", ProductType.Consumable);

            // addProduct credits diamonds only for the six pack IDs above; this ID has no case
            // there, so confirming it adds nothing in that method.
            builder.AddProduct("durak.energy.unlimit", ProductType.Consumable);
            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance.
            UnityPurchasing.Initialize(this, builder);        
        }

        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        
        public void RestorePurchases()
        {
            Debug.Log("##### RestorePurchases");
            if (!IsInitialized()) {
                return;
            }

            // Walks every product the controller knows; only consumables that still hold a receipt
            // are replayed, such as a purchase still pending from an earlier ProcessPurchase.
            var cnt = m_StoreController.products.all.Length;
            int i = 0;
            Debug.Log("##### RestorePurchases IsInitialized !!! -----------");
            while(i < cnt) {
                Debug.Log("RECIPE [" + i + "] | type: " + m_StoreController.products.all[i].definition.type.ToString() + ", hasReceipt: " + m_StoreController.products.all[i].hasReceipt);
                if (m_StoreController.products.all[i].definition.type == ProductType.Consumable && m_StoreController.products.all[i].hasReceipt) {
                    Debug.Log("!RECIPE [" + i + "]");
                    try {
                        // Validation runs locally against the embedded Google Play and Apple
                        // tangle data and the app identifier; a receipt that fails throws, is
                        // caught below, and that product is skipped while the loop moves on.
                        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
                        Debug.Log("CrossPlatformValidator");
                        // On Google Play, result has a single product ID.
                        // On Apple stores, receipts contain multiple products.
                        var result = validator.Validate(m_StoreController.products.all[i].receipt);
                        Debug.Log("result.Length: " + result.Length);
                        // For informational purposes, we list the receipt(s)
                        foreach (IPurchaseReceipt productReceipt in result) {
                            Debug.Log("productReceipt.transactionID: " + productReceipt.transactionID);

                            // Only Google Play receipts are posted; any other receipt type in the
                            // result is logged and ignored.
                            var purchasedReceipt = productReceipt as GooglePlayReceipt;
                            if (purchasedReceipt != null && m_SentTransactions.Add(purchasedReceipt.transactionID))
                            {
                                Debug.Log("google.transactionID: " + purchasedReceipt.transactionID);
                                // The server reply goes to ConfirmPurchase, which closes the
                                // pending purchase and credits diamonds.
                                Api.Execute(
                                    "player.storeBuy", 
                                    ConfirmPurchase,
                                    new QueryParam("packageName", purchasedReceipt.packageName),
                                    new QueryParam("productId", purchasedReceipt.productID),
                                    new QueryParam("token", purchasedReceipt.purchaseToken),
                                    new QueryParam("purchaseDate", purchasedReceipt.purchaseDate),
                                    new QueryParam("transactionID", purchasedReceipt.transactionID)
                                );
                            }
                        }
                    } catch (IAPSecurityException) {
                        Debug.Log("IAPSecurityException: Invalid receipt, not unlocking content");
                    } catch(System.Exception) {
                        Debug.Log("System.Exception Invalid receipt, not unlocking content");
                    }
                }
                i++;
            }    

            Debug.Log("##### RestorePurchases END END END -----------");
        }


        public string getProductPrice(string productId) 
        {
			// Three outcomes: localized price text when found, "-" when the store does not know
			// the ID, and an empty string before initialization.
			if (IsInitialized()) {
				Product product = m_StoreController.products.WithID(productId);

                if (product == null) {
					Debug.Log("productId: ("+ productId + ") is NULL");
					return "-";
				} else {
					return product.metadata.localizedPrice.ToString();
				}
			}

			return String.Empty;
        }

        public string getProductISOCurrencyCode(string productId)
        {
			// Unlike getProductPrice, an unknown ID and an uninitialized store both give an empty
			// string here.
			if (IsInitialized()) {
				Product product = m_StoreController.products.WithID(productId);
				if (product == null) {
					return String.Empty;
				}
				return product.metadata.isoCurrencyCode;
			}
			else {
				return String.Empty;
			}
        }

        public void BuyProductID(string productId)
		{			
			if (IsInitialized()) {

				Product product = m_StoreController.products.WithID(productId);
				// Skips IDs the store reports as not purchasable; the outcome arrives later
				// through ProcessPurchase or OnPurchaseFailed, not from this call.
				if (product != null && product.availableToPurchase) {
					Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					m_StoreController.InitiatePurchase(product);
					
                    // Logged when the purchase starts, before its outcome is known.
                    Metrics.LogEvent("IAP", new MetricEventParam("getInfo", product.definition.id));
				} else {
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			} else {
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}
        
        
        /// <summary> Тут мы уже проинициализирвоались </summary> 
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Setting both references makes IsInitialized true, and this happens before onInit
            // fires, so handlers can already query prices.
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

            Debug.Log("OnInitialized: PASS");
            
            if (onInit != null) onInit();

            // Runs right after connecting, so consumables still holding a receipt are sent to the
            // server again; the transaction set stops ones already sent in this run from being
            // posted twice.
            RestorePurchases();
        }
        
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Only logs; the controller stays null, so the lookup and purchase methods keep
            // returning early or empty values.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log("ProcessPurchase");
            var validProduct = true;
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            // Every path ends by returning Pending, valid receipt or not, so the store keeps the
            // purchase open until ConfirmPurchase calls ConfirmPendingPurchase after the server
            // answers.
            try {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(args.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result) {
                    var purcharse = productReceipt as GooglePlayReceipt;
                    // Add both records the transaction and reports whether it is new, so a
                    // transaction already posted by RestorePurchases or an earlier call is not
                    // sent again.
                    if (purcharse != null && m_SentTransactions.Add(purcharse.transactionID)) {
                        Debug.Log("receipt received");
                        Debug.Log("transactionID " + productReceipt.transactionID);
                        Metrics.LogEvent("IAP", new MetricEventParam("SendToServer", purcharse.productID));
                        Api.Execute(
                            "player.storeBuy", 
                            ConfirmPurchase,
                            new QueryParam("packageName", purcharse.packageName),
                            new QueryParam("productId", purcharse.productID),
                            new QueryParam("token", purcharse.purchaseToken),
                            new QueryParam("purchaseDate", purcharse.purchaseDate),
                            new QueryParam("transactionID", purcharse.transactionID)
                        );
                    }
                }
            } catch (IAPSecurityException e) {
                // No request reaches the server on these paths, so the purchase gets no
                // confirmation in this run and stays pending.
                Metrics.LogEvent("IAP", new MetricEventParam("Error", new MetricEventParam("IAPSecurityException", e.Message)));
                Debug.Log("IAPSecurityException: Invalid receipt, not unlocking content");
                validProduct = false;
            } catch (System.Exception e) {
                Debug.Log("System.Exception Invalid receipt, not unlocking content");
                Metrics.LogEvent("IAP", new MetricEventParam("Error", new MetricEventParam("Exception", e.Message)));
                validProduct = false;
            }
            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Maps a pack ID to a diamond amount; for example durak.clystal.pack3 sets toAdd to 100.
        /// Any ID without a case, including the energy product, leaves toAdd at 0 and credits
        /// nothing.
        /// </summary>
        public void addProduct(string product) 
        {
            Debug.Log("addProduct: " + product);

            int toAdd = 0;

            switch (product){
                case "durak.clystal.pack1":
                    toAdd = 20;
                    break;
                case "durak.clystal.pack2":
                    toAdd = 40;
                    break;
                case "durak.clystal.pack3":
                    toAdd = 100;
                    break;
                case "durak.clystal.pack4":
                    toAdd = 200;
                    break;
                case "durak.clystal.pack5":
                    toAdd = 500;
                    break;
                case "durak.clystal.pack6":
                    toAdd = 1500;
                    break;
            }

            if (toAdd > 0) {
                Progress.PlayerState.AddDiamond(toAdd);
            }
        }


        public void ConfirmPurchase(ApiResponse res) 
        {
            // responceState is cast to ApiErrorCodes only for the log text; 0 is the only state
            // treated as success below.
            Debug.Log("ConfirmPurchase | ApiErrorCode: " + ((ApiErrorCodes)res.responceState).ToString());
            if (res.responceState == 0) {
                // A reply without productId is ignored, and the purchase stays pending with the
                // store.
                if (res.json.ContainsKey("productId")) {
                    var productId = res["productId"].ToString();
                    Debug.Log("productId: " + productId);
                    // If WithID finds no product for the returned ID, neither confirmation nor
                    // credit happens.
                    Product product = m_StoreController.products.WithID(productId);
                    Metrics.LogEvent("IAP", new MetricEventParam("Valid", productId));

                    if (product != null) {
                        // Closes the pending purchase with the store first, then credits diamonds;
                        // for example a reply with productId durak.clystal.pack1 adds 20.
                        m_StoreController.ConfirmPendingPurchase(product);
                        addProduct(productId);
                    }
                }
            }
        }
        
        
        
    
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Only logs and reports the failure under storeSpecificId; nothing is credited or
            // retried.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            Metrics.LogEvent("IAP", new MetricEventParam("Fail", new MetricEventParam(product.definition.storeSpecificId, failureReason.ToString())));
        }
    }


    /// <summary> Управляем покупками </summary>
    public class PurchasManager
    {
        /// <summary>
        /// Shared instance reached through this static field; it stays null until Init runs.
        /// </summary>
        public static GooglePurshase manager;

        public static void Init() 
        {
            // Calling Init again replaces manager with a new instance. Because the store fields
            // are static, that instance skips initialization if a store is already connected.
            manager = new GooglePurshase();
        }
    }
}
