// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Every purchase fails unless a test's
// own call to StandardPurchasingModule.MarkPaid(productId) paid for it first; then ProcessPurchase gets it with a receipt.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule
	{
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
		public ProductType type;
	}

	public class ProductMetadata
	{
		// One price for every product: the stand-in store has no price list.
		public decimal localizedPrice = 0.99m;
		public string isoCurrencyCode = "USD";
		public string localizedPriceString = "$0.99";
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public string receipt;
	}

	public class ProductCollection
	{
		private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

		public void Add(Product product)
		{
			products[product.definition.id] = product;
		}

		// An id that was never added gives null.
		public Product WithID(string id)
		{
			Product product;
			products.TryGetValue(id, out product);
			return product;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		// Product ids paid for and not yet delivered, one entry a purchase.
		private static readonly List<string> paid = new List<string>();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}

		public static void MarkPaid(string productId)
		{
			paid.Add(productId);
		}

		internal static bool TakePaid(string productId)
		{
			return paid.Remove(productId);
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		/// <summary>
		/// The modules passed in are ignored; Unity IAP uses them to pick the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StoreController controller = new StoreController(listener);
			foreach (ProductDefinition definition in builder.definitions)
			{
				controller.products.Add(new Product { definition = definition });
			}
			// OnInitialized is called at once, inside Initialize, and OnInitializeFailed never is,
			// whereas Unity IAP calls one of them after the store answers.
			listener.OnInitialized(controller, controller);
		}

		private class StoreController : IStoreController, IExtensionProvider
		{
			private readonly IStoreListener listener;

			public ProductCollection products { get; } = new ProductCollection();

			public StoreController(IStoreListener listener)
			{
				this.listener = listener;
			}

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				if (product == null)
				{
					Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
					return;
				}
				if (!StandardPurchasingModule.TakePaid(productId))
				{
					Debug.Log("Store: purchase of " + productId + " declined");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"" + productId + "\"}";
				Debug.Log("Store: purchase of " + productId + " paid, receipt " + product.receipt);
				// ProcessPurchase's result is ignored and ConfirmPendingPurchase only logs, so a
				// Pending purchase is not delivered again as it would be in Unity IAP.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product)
			{
				Debug.Log("Store: purchase of " + product.definition.id + " confirmed");
			}
		}
	}
}
