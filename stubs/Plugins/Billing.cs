// Stands in for the billing plug-ins (UM_InAppPurchaseManager, AndroidInAppPurchaseManager, the
// purchase template and the iOS store-kit result types): billing connects, a fixed product list
// has prices, and every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_BillingConnectionResult {

	public bool isSuccess;
	public string message;

	public UM_BillingConnectionResult(bool isSuccess, string message) {
		this.isSuccess = isSuccess;
		this.message = message;
	}
}

public class UM_InAppProduct {

	public string id;

	public UM_InAppProduct(string id) {
		this.id = id;
	}
}

public class UM_PurchaseResult {

	public UM_InAppProduct product;
	public bool isSuccess;

	public UM_PurchaseResult(UM_InAppProduct product, bool isSuccess) {
		this.product = product;
		this.isSuccess = isSuccess;
	}
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager> {

	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction = delegate {};
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinished = delegate {};

	public void Init() {
		OnBillingConnectFinishedAction(new UM_BillingConnectionResult(true, "Billing connected"));
	}

	/// <summary>
	/// The stub raises OnPurchaseFlowFinished synchronously before Purchase returns, so
	/// ShopButtonController's handler runs inside Buy; the real plug-in answers later, after the
	/// store's purchase flow.
	/// </summary>
	public void Purchase(string productId) {
		OnPurchaseFlowFinished(PurchaseAnswer(new UM_InAppProduct(productId)));
	}

	/// <summary>
	/// Every purchase comes back unpaid. Only test code overrides this.
	/// </summary>
	protected virtual UM_PurchaseResult PurchaseAnswer(UM_InAppProduct product) {
		return new UM_PurchaseResult(product, false);
	}
}

public class GoogleProductTemplate {

	public long PriceAmountMicros;
	public string PriceCurrencyCode;
}

public class AndroidInventory {

	// price in millionths of a dollar, by SKU
	private Dictionary<string, long> _prices = new Dictionary<string, long> {
		{ "FireBundle", 990000 },
		{ "IceBundle", 990000 },
		{ "CureBundle", 990000 },
		{ "NoAds", 1990000 },
		{ "Character2", 2990000 }
	};

	public GoogleProductTemplate GetProductDetails(string sku) {
		if(!_prices.ContainsKey(sku)) {
			return null;
		}

		GoogleProductTemplate product = new GoogleProductTemplate();
		product.PriceAmountMicros = _prices[sku];
		product.PriceCurrencyCode = "USD";
		return product;
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {

	public AndroidInventory Inventory { get; } = new AndroidInventory();
}

public class GooglePurchaseTemplate {

	public string SKU;
	public string packageName;
	public string orderId;
	public string developerPayload;
	public string signature;
	public string token;
	public long time;
}

public enum InAppPurchaseState {
	Purchased,
	Restored,
	Deferred,
	Failed
}

public class IOSStoreKitResult {

	public string ProductIdentifier;
	public InAppPurchaseState State;
	public SA_Error Error;
}

public class IOSStoreKitRestoreResult {

	public bool IsSucceeded;
}
