// Stand-in for Unity IAP (UnityEngine.Purchasing), which can't be had here: the store's purchase button.
// The store answers unpaid: a click fails, unless a test has made the next purchase complete.
using System;

namespace UnityEngine.Purchasing;

public enum PurchaseFailureReason { PaymentDeclined }

public class Product
{
    public string transactionID;
}

public class IAPButton : Component
{
    // Set by a test only.
    public static bool CompleteNextPurchase;
    public string productId;
    public Action<Product> onPurchaseComplete;
    public Action<Product, PurchaseFailureReason> onPurchaseFailed;

    public void Click()
    {
        if (CompleteNextPurchase) onPurchaseComplete(new Product { transactionID = productId + "-" + Guid.NewGuid() });
        else onPurchaseFailed(new Product(), PurchaseFailureReason.PaymentDeclined);
        CompleteNextPurchase = false;
    }
}
