// Stand-in for the Android billing plug-in (Google Play in-app billing through Android Native): every purchase answers unpaid.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;

public class GoogleProductTemplate
{
    public string SKU;
    public float Price;
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string PackageName = "stand-in";
}

public class BillingResult
{
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) { this.response = response; this.message = message; this.purchase = purchase; }
    public bool isSuccess { get { return response == 0; } }
    public GooglePurchaseTemplate Purchase { get { return purchase; } }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
    public bool IsProductPurchased(string sku) { return Purchases.Exists(p => p.SKU == sku); }
    public GoogleProductTemplate GetProductDetails(string sku) { return Products.Find(p => p.SKU == sku); }
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    // For tests only (nothing in the game or the example sets it): the next purchase is paid.
    public static bool TestNextPurchasePaid;

    public static event Action<BillingResult> ActionProductPurchased = delegate { };
    public static event Action<BillingResult> ActionProductConsumed = delegate { };
    public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

    public AndroidInventory Inventory = new AndroidInventory();

    public void AddProduct(string sku)
    {
        if (Inventory.GetProductDetails(sku) == null) Inventory.Products.Add(new GoogleProductTemplate { SKU = sku });
    }

    /// <summary>
    /// Reports a successful setup without contacting Google Play, which the plug-in connects to.
    /// </summary>
    public void LoadStore() { Later(1, () => ActionBillingSetupFinished(new BillingResult(0, "Setup successful."))); }

    /// <summary>
    /// Reports success but fills in nothing: products keep the Price of 0 they were added with,
    /// where the plug-in loads their details from Google Play.
    /// </summary>
    public void RetrieveProducDetails() { Later(1, () => ActionRetrieveProducsFinished(new BillingResult(0, "Products retrieved."))); }

    public void Purchase(string sku)
    {
        bool paid = TestNextPurchasePaid;
        TestNextPurchasePaid = false;
        Later(1, () =>
        {
            if (!paid) { ActionProductPurchased(new BillingResult(6, "No payment was made.")); return; }
            var purchase = new GooglePurchaseTemplate { SKU = sku };
            Inventory.Purchases.Add(purchase);
            ActionProductPurchased(new BillingResult(0, "Purchase successful.", purchase));
        });
    }

    public void Consume(string sku)
    {
        Later(1, () =>
        {
            var purchase = Inventory.Purchases.Find(p => p.SKU == sku);
            if (purchase == null) { ActionProductConsumed(new BillingResult(8, "Item not owned.")); return; }
            Inventory.Purchases.Remove(purchase);
            ActionProductConsumed(new BillingResult(0, "Consumed.", purchase));
        });
    }
}
