// Stand-in for Unity IAP (UnityEngine.Purchasing): the interfaces and types that Billing uses, and
// StandInStore, a store for a host to hand to Billing.OnInitialized. It holds the products that
// the host gives it and never takes a payment.
using System;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		/// <summary>
		/// Only products is offered; Unity's IStoreController also has InitiatePurchase and
		/// ConfirmPendingPurchase.
		/// </summary>
		ProductCollection products { get; }
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;

		public ProductDefinition(string id, string storeSpecificId)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
		}
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;

		public ProductMetadata(decimal price) { localizedPrice = price; }
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public string transactionID;
		public string receipt;

		public Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		/// <summary>
		/// A settable field here; in Unity, all is a read-only property.
		/// </summary>
		public Product[] all;

		public ProductCollection(Product[] all) { this.all = all; }

		public Product WithID(string id)
		{
			return Array.Find(all, product => product.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		public ProductCollection products { get; private set; }

		public StandInStore(params Product[] products) { this.products = new ProductCollection(products); }

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		// Nothing was ever paid here, so a restore finishes with nothing to hand back.
		public void RestoreTransactions(Action<bool> callback) { callback(true); }
	}
}
