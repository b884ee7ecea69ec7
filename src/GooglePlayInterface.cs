/*
 * Wraps the GoogleIAB plugin for Google Play billing and keeps all purchase state in static
 * members. Initialise attaches the plugin events and starts billing; once billing is supported, an
 * inventory query fills Products in ms_skus order and picks up at most one owned purchase to
 * consume. Purchases begin in StartTransaction, and both a completed purchase and an owned one
 * found in inventory go through ConsumePurchase, which saves the product ID, purchase data and
 * signature in PlayerPrefs under LastConsumedSKU. That record stays until FinishTransaction or a
 * failed consume clears it, and while it exists HasPendingTransaction blocks new purchases.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GooglePlayInterface
{
    /// <summary>
    /// SKU of the purchase started by StartTransaction; non-null from that call until the purchase
    /// fails or ConsumePurchase runs.
    /// </summary>
    private static string ms_lastTransactionSKU = null;
    /// <summary>
    /// Owned purchases from the latest successful inventory query, rebuilt from scratch on each
    /// query.
    /// </summary>
    private static List<GooglePurchase> ms_purchasedItems = new List<GooglePurchase>();

    public static List<StoreProduct> Products { get; private set; }    
    public static bool HasInventoryRequest { get; private set; }
    public static bool BillingSupported { get; private set; }
    /// <summary>
    /// True while a purchase is in flight, or otherwise while a consumed purchase still waits in
    /// LastConsumedSKU for the server.
    /// </summary>
    public static bool HasPendingTransaction { get { return ms_lastTransactionSKU == null ? HasPendingConsume : true; } }
    public static bool HasPendingConsume { get { return LastConsumedSKU != null; } }

    /// <summary>
    /// Product IDs sent to the inventory query; their order sets each product's position in
    /// Products.
    /// </summary>
    private static readonly string[] ms_skus = new string[] { "com.dorbetor.twbk.starterpack", "com.dorbetor.twbk.450g", "com.dorbetor.twbk.950g", "com.dorbetor.twbk.2000g", "com.dorbetor.twbk.5500g", "com.dorbetor.twbk.12000g" };

    /// <summary>
    /// Kept in PlayerPrefs so an unconfirmed purchase survives a restart; the value has the form
    /// productId;purchaseData;signature as built in ConsumePurchase. Setting null deletes the key,
    /// and every set ends with PlayerPrefs.Save.
    /// </summary>
    public static string LastConsumedSKU
    {
        get { return PlayerPrefs.HasKey("LastConsumedSKU") ? PlayerPrefs.GetString("LastConsumedSKU", null) : null; }
        private set
        {
            if (value == null && PlayerPrefs.HasKey("LastConsumedSKU"))
            {
                PlayerPrefs.DeleteKey("LastConsumedSKU");
            }
            else if (value != null)
            {
                PlayerPrefs.SetString("LastConsumedSKU", value);
            }
            PlayerPrefs.Save();                
        }
    }

    public static void RequestInventory()
    {
        // Skips the query until billing is supported and while one is outstanding; the flag is
        // cleared again in both query callbacks.
        if (BillingSupported && !HasInventoryRequest)
        {
            HasInventoryRequest = true;
            GoogleIAB.queryInventory(ms_skus);
        }
    }

    public static bool CanBuyProductsNow()
    {
        // Every condition must hold; with Products null or empty a shop item cannot be mapped to a
        // product ID.
        bool result = NetworkAvailable() && BillingSupported && !HasPendingTransaction && Products != null && Products.Count > 0;
        if(!result)
        {
        }

        return result;
    }

    public static bool NetworkAvailable()
    {
        // Returns true in every case, so connectivity never blocks Available or CanBuyProductsNow.
        return true;
    }

    public static void Initialise()
    {
        ms_lastTransactionSKU = null;

        // Each handler is removed before it is added, so calling Initialise more than once leaves
        // one subscription per event instead of stacking duplicates.
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;

        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;

        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;

        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;

        GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;

        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;

        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;

        GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;

        // Billing starts only after the handlers are attached, so the supported and not-supported
        // events have a listener.
        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
    }

    public static void FinishTransaction()
    {
        // Clears the saved record once the server has handled it, which ends HasPendingConsume and
        // with it HasPendingTransaction.
        LastConsumedSKU = null;
    }

    public static bool StartTransaction(string productID, string payload)
    {
        // Recorded before the purchase call because PurchaseCompleteAwaitingVerificationEvent
        // reads it as the product ID to consume.
        ms_lastTransactionSKU = productID;
        GoogleIAB.purchaseProduct(productID, payload);

        return true;
    }

    private static void PurchaseFailedEvent(string error, int responseCode)
    {
        ms_lastTransactionSKU = null;
    }

    private static void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        // This event carries no product ID, so the SKU stored by StartTransaction is used.
        ConsumePurchase(ms_lastTransactionSKU, purchaseData, signature);
    }

    private static void BillingSupportedEvent()
    {
        BillingSupported = true;
        // Inventory is requested as soon as billing is known to work.
        RequestInventory();
    }

    private static void BillingNotSupportedEvent(string error)
    {
        BillingSupported = false;
    }

    private static void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
    {
        // Only interested in purchased items, so filter
        ms_purchasedItems.Clear();
        foreach (GooglePurchase purchase in purchases)
        {
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                ms_purchasedItems.Add(purchase);
            }
        }

        // Build a list of all our products
        Products = new List<StoreProduct>();
        foreach (GoogleSkuInfo info in skuInfo)
        {
            StoreProduct product = new StoreProduct(info.title, info.description, info.price, info.productId);
            Products.Add(product);
        }

        // Now make sure we have no gaps and they are order to match with the serialized order on the server
        List<StoreProduct> orderedProducts = new List<StoreProduct>(Products);
        foreach (StoreProduct product in Products)
        {
            // Moves each product to the slot whose ms_skus entry matches its ID; e.g. a product
            // with the ID at ms_skus[2] ends at orderedProducts[2] wherever the query returned it.
            // A product whose ID is not in ms_skus keeps its copied slot.
            for (int index = 0; index < ms_skus.Length; ++index)
            {
                if (ms_skus[index] == product.ID)
                {
                    orderedProducts[index] = product;
                    break;
                }
            }
        }
        Products = orderedProducts;

        foreach (StoreProduct product in orderedProducts)
        {
        }

        // If there are some just consume one per update as long as we consume an item only when we have successfully submitted its purchase to the server, otherwise subsequent attempts won't work
        GooglePurchase purchasedItem = ms_purchasedItems.Count > 0 ? ms_purchasedItems[0] : null;
        // Only the first owned purchase is consumed per query; the others stay in
        // ms_purchasedItems until the next query rebuilds the list.
        if (purchasedItem != null)
        {
            string productID = purchasedItem.productId;
            string purchaseData = purchasedItem.originalJson;
            string signature = purchasedItem.signature;
            ConsumePurchase(productID, purchaseData, signature);
        }

        // Cleared last so the guard in RequestInventory holds for the whole handler.
        HasInventoryRequest = false;
    }

    private static void QueryInventoryFailedEvent(string error)
    {
        HasInventoryRequest = false;
    }

    private static void PurchaseSucceeded(GooglePurchase purchase)
    {
    }

    private static void ConsumePurchase(string productID, string purchaseData, string signature)
    {
        // The three parts are joined with ';' and saved before consumeProduct is called, so the
        // record exists even if no consume result arrives; e.g. product p, data d and signature s
        // give "p;d;s".
        LastConsumedSKU = productID + ";" + purchaseData + ";" + signature;
        // The purchase is no longer in flight; from here HasPendingTransaction follows the saved
        // record alone.
        ms_lastTransactionSKU = null;
        GoogleIAB.consumeProduct(productID);
    }

    private static void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
    }

    private static void ConsumePurchaseFailedEvent(string error)
    {
        // A failed consume drops the record, so nothing is sent to the server for it and
        // HasPendingTransaction becomes false.
        LastConsumedSKU = null;        
    }
}

/// <summary>
/// Store listing built from one GoogleSkuInfo: title, description, price string and product ID.
/// </summary>
public class StoreProduct
{
    public StoreProduct(string productName, string productDesc, string productCost, string productID)
    {
        Name = productName;
        Desc = productDesc;
        Cost = productCost;
        ID = productID;
    }

    public string Name { get; set; }
    public string Desc { get; set; }
    public string Cost { get; set; }
    public string ID { get; set; }

    public string Serialize()
    {
        // Joins the four fields with '|', giving "Name|Desc|Cost|ID".
        return Name + "|" + Desc + "|" + Cost + "|" + ID;
    }
}
