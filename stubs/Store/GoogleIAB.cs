// Stand-in for Prime31's GoogleIAB (Google Play in-app billing plugin): not its code.
// Billing answers unpaid: a purchase always fails, and the inventory holds only the purchases a
// test put there itself with AddPurchaseForTest. Answers arrive at once through GoogleIABManager.
using System.Collections.Generic;

public static class GoogleIAB
{
	private static readonly List<GooglePurchase> ms_purchases = new List<GooglePurchase>();

	/// <summary>Billing is there; no purchase is ever made through it.</summary>
	public static void init(string publicKey)
	{
		GoogleIABManager.RaiseBillingSupported();
	}

	/// <summary>Answers with the test's purchases and one entry (no price) for each SKU asked.</summary>
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> skuInfo = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			skuInfo.Add(new GoogleSkuInfo { productId = sku, title = sku, description = "", price = "" });
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(ms_purchases), skuInfo);
	}

	/// <summary>Nothing is paid here, so every purchase fails.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		GoogleIABManager.RaisePurchaseFailed("Purchases are not available here", 3);
	}

	/// <summary>Consumes a purchase the test put in the inventory; anything else fails.</summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = ms_purchases.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		ms_purchases.Remove(purchase);
		GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
	}

	/// <summary>For tests only: the next inventory queries report this purchase until it is consumed.</summary>
	public static void AddPurchaseForTest(GooglePurchase purchase)
	{
		ms_purchases.Add(purchase);
	}
}
