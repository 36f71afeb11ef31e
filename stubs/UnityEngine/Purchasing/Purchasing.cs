// Part of the stand-in for Unity's engine (headless, no renderer): Unity IAP 1.x with a store that declines payment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable = 0,
		NonConsumable = 1,
		Subscription = 2
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable = 0,
		NoProductsAvailable = 1,
		AppNotKnown = 2
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable = 0,
		ExistingPurchasePending = 1,
		ProductUnavailable = 2,
		SignatureInvalid = 3,
		UserCancelled = 4,
		PaymentDeclined = 5,
		DuplicateTransaction = 6,
		Unknown = 7
	}

	public enum PurchaseProcessingResult
	{
		Complete = 0,
		Pending = 1
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// Every product gets a fixed price of 0.99 USD here, unlike Unity, where the store
			// supplies each product's localized price and currency.
			metadata = new ProductMetadata { localizedPrice = 0.99m, isoCurrencyCode = "USD" };
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true here; in Unity it follows what the store reports for the product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }

		public Product[] all { get; private set; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; private set; }
	}

	public class StandardPurchasingModule
	{
		/// <summary>
		/// Test-only switch: the next purchase is paid (it delivers a receipt to ProcessPurchase)
		/// instead of declined. It resets after one purchase. Nothing in the game or the host sets it.
		/// </summary>
		public static bool testPayNext;

		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The module argument is ignored here.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class UnityPurchasing
	{
		/// <summary>Answers OnInitialized, on the next frame, with a store whose products are those of the builder.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StoreController store = new StoreController(listener, builder.products.Select(d => new Product(d)).ToArray());
			// Initialization always succeeds in this stub: OnInitializeFailed is never called.
			UnityStandIn.Engine.Post(() => listener.OnInitialized(store, store));
		}

		class StoreController : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;
			int transactions;

			public StoreController(IStoreListener listener, Product[] products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; private set; }

			/// <summary>The answer comes on the next frame: declined, unless a test set testPayNext.</summary>
			public void InitiatePurchase(Product product)
			{
				if (!StandardPurchasingModule.testPayNext)
				{
					UnityStandIn.Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
					return;
				}
				StandardPurchasingModule.testPayNext = false;
				product.receipt = Security.CrossPlatformValidator.MakeTestReceipt(product.definition.id, Application.identifier, "GPA.test-" + ++transactions);
				// The result of ProcessPurchase is dropped, so Pending and Complete act alike
				// here, whereas Unity keeps a Pending purchase open until ConfirmPendingPurchase.
				UnityStandIn.Engine.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
			}

			public void ConfirmPendingPurchase(Product product) { product.receipt = null; }
		}
	}
}
