/*
 * Registers the products with Unity IAP and passes the store's callbacks on to _manager.
 * _controller and _extensions stay null until OnInitialized runs, so purchases, restores and text
 * lookups made before that fail or fall back to the base class. PurchaseProduct records the id in
 * _purchasing, and ProcessPurchase checks each delivered id against it to tell a new purchase from
 * a restored one. RestoreProducts clears _restoredAny, and each restored id the manager accepts
 * sets it again, so the callback can report whether anything was actually redeemed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// IAPInterface over Unity IAP, created by IAPManager.Initialize. Coin packs are consumable, the story
/// pack and the bundles are not. Results go back through the manager's OnInitialized,
/// OnPurchaseSuccess, OnPurchaseFailed and RestoreProductAction.
/// </summary>
public class IAPUnity : IAPInterface, IStoreListener
{
	IStoreController _controller;
	IExtensionProvider _extensions;

	/// <summary>
	/// The product the player is buying now. Any other purchase the store hands over is a restored one.
	/// </summary>
	string _purchasing;
	bool _restoredAny;

	public override void InitializeWithProducts () {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(IAPManager.CoinPack1, ProductType.Consumable);
		builder.AddProduct(IAPManager.CoinPack2, ProductType.Consumable);
		builder.AddProduct(IAPManager.CoinPack3, ProductType.Consumable);
		builder.AddProduct(IAPManager.StoryPack, ProductType.NonConsumable);
		builder.AddProduct(IAPManager.Bundle1, ProductType.NonConsumable);
		builder.AddProduct(IAPManager.Bundle2, ProductType.NonConsumable);
		builder.AddProduct(IAPManager.Bundle3, ProductType.NonConsumable);
		builder.AddProduct(IAPManager.Bundle4, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		_controller = controller;
		_extensions = extensions;
		_manager.OnInitialized();
	}

	public void OnInitializeFailed (InitializationFailureReason error) {
		Trace.Log("[IAP] Initialize Failed " + error);
	}

	public override void PurchaseProduct (string id) {
		// Null when the store is not initialized or the id is unknown. Either case reports the
		// failure at once and starts no purchase.
		Product product = _controller != null ? _controller.products.WithID(id) : null;
		if (product == null || !product.availableToPurchase) {
			Trace.Log("[IAP] Product Unavailable " + id);
			_manager.OnPurchaseFailed(id);
			return;
		}
		_purchasing = id;
		_controller.InitiatePurchase(product);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) {
		string id = e.purchasedProduct.definition.id;
		if (id == _purchasing) {
			_purchasing = null;
			_manager.OnPurchaseSuccess(id);
		} else if (_manager.RestoreProductAction(id)) {
			_restoredAny = true;
		}
		// Complete is returned on every branch, including ids the manager did not redeem, so the
		// store treats each transaction as finished.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason reason) {
		Trace.Log("[IAP] Purchase Failed " + product.definition.id + " " + reason);
		// Clearing the pending id means a later delivery of this product is handled as a restore,
		// not a purchase.
		_purchasing = null;
		_manager.OnPurchaseFailed(product.definition.id);
	}

	/// <summary>
	/// The callback gets true only when the store's restore succeeded and redeemed something.
	/// </summary>
	public override void RestoreProducts (Action<bool> callback) {
		if (_extensions == null) {
			callback(false);
			return;
		}
		_restoredAny = false;
		// The result lambda reads _restoredAny, which ProcessPurchase sets while the store replays
		// restored transactions.
		_extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {
			callback(result && _restoredAny);
		});
	}

	public override string GetProductTitle (string id) {
		Product product = _controller != null ? _controller.products.WithID(id) : null;
		// Before initialization, or for an unknown id, the base class supplies the text.
		return product != null ? product.metadata.localizedTitle : base.GetProductTitle(id);
	}

	public override string GetProductDescription (string id) {
		Product product = _controller != null ? _controller.products.WithID(id) : null;
		return product != null ? product.metadata.localizedDescription : base.GetProductDescription(id);
	}

	public override string GetProductPrice (string id) {
		Product product = _controller != null ? _controller.products.WithID(id) : null;
		return product != null ? product.metadata.localizedPriceString : base.GetProductPrice(id);
	}
}
