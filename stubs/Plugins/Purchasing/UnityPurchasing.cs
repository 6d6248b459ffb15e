// Stands in for Unity IAP (UnityEngine.Purchasing): billing, not rebuilt. Initialization knows the
// products it is given; every purchase answers unpaid (PaymentDeclined) unless a test's own call
// (UnityPurchasing.SucceedNextPurchase) makes the next one succeed. The store account owns the
// non-consumables paid so far in this process, across restarts (EngineLoop.Reset, a reinstall), until
// a test's own call (UnityPurchasing.NewAccount) signs in an account that owns nothing; a restore
// hands those back through ProcessPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	/// <summary>What the store tells about a product; the stand-in store names it by its id.</summary>
	public class ProductMetadata
	{
		public string localizedTitle { get; internal set; } = "";
		public string localizedDescription { get; internal set; } = "";
		public string localizedPriceString { get; internal set; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get { return true; } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata.localizedTitle = definition.id;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> products = new List<Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> definitions)
		{
			foreach (ProductDefinition d in definitions) products.Add(new Product(d));
		}

		public Product[] all { get { return products.ToArray(); } }

		public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		static bool succeedNext;
		static readonly List<string> owned = new List<string>();

		static UnityPurchasing()
		{
			EngineLoop.Resetting += () => succeedNext = false;
		}

		/// <summary>Answers at once: the store knows every product the builder names.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, new ProductCollection(builder.products));
			listener.OnInitialized(store, store);
		}

		/// <summary>Stand-in: the next purchase is paid and succeeds.</summary>
		public static void SucceedNextPurchase() { succeedNext = true; }

		/// <summary>Stand-in: the store account is a new one that owns nothing.</summary>
		public static void NewAccount() { owned.Clear(); }

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			public Store(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				if (!succeedNext) {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				succeedNext = false;
				if (product.definition.type == ProductType.NonConsumable && !owned.Contains(product.definition.id)) owned.Add(product.definition.id);
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

			/// <summary>Every product the account owns comes back as a purchase, then the restore succeeds.</summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				foreach (string id in owned.ToArray())
				{
					Product product = products.WithID(id);
					if (product != null) listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				callback(true);
			}
		}
	}
}
