/*
 * Packages a purchase under the "GooglePurchase" id without authentication, copying receipt fields
 * from the template and looking up price and currency for the same SKU in the purchase manager's
 * inventory.
 */
using System.Collections.Generic;

public class WS_Purchase : WS_BasePackage {

	public const string PackId = "GooglePurchase";
	public GooglePurchaseTemplate _tpl;

	public WS_Purchase(GooglePurchaseTemplate tpl): base(PackId) {
		_tpl = tpl;
	}

	override public bool AuthenticationRequired {
		get { return false; }
	}

	public string SKU {
		get {
			return _tpl.SKU;
		}
	}

	override public Dictionary<string, object> GenerateData() {

		Dictionary<string, object> results = new Dictionary<string, object>();

		results.Add("sku", SKU);
		results.Add("package_name", _tpl.packageName);
		results.Add("order_id", _tpl.orderId);
		results.Add("developer_payload", _tpl.developerPayload);
		results.Add("signature", _tpl.signature);
		results.Add("token", _tpl.token);
		results.Add("time", _tpl.time);

		// Price is the PriceAmountMicros value of the product details; both lookups repeat the
		// same inventory call on the template's SKU.
		results.Add("price", SA_Singleton<AndroidInAppPurchaseManager>.instance.Inventory.GetProductDetails(_tpl.SKU).PriceAmountMicros);
		results.Add("currency_code", SA_Singleton<AndroidInAppPurchaseManager>.instance.Inventory.GetProductDetails(_tpl.SKU).PriceCurrencyCode);
		
		return results;
	}
}
