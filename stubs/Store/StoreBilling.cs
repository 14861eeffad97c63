// Stands in for the app store's in-app billing service (Google Play billing) that the game's IAPModel
// talks to. Nothing is ever paid: every purchase answers "not paid", unless a test has called AnswerPaidFor
// for that product, in which case that one next purchase answers paid with a made-up receipt.
// The store knows no local prices or titles, so the game falls back on its own defaults.
using System;
using System.Collections.Generic;

namespace Stores
{
    public class StorePurchase
    {
        public string productId;
        public bool paid;
        public string receipt = string.Empty;
        public string signature = string.Empty;
        public string error = string.Empty;
    }

    public static class StoreBilling
    {
        private static readonly HashSet<string> products = new HashSet<string>();
        private static readonly HashSet<string> paidOnce = new HashSet<string>();

        public static bool isInitialized { get; private set; }

        // every answer the store gave, oldest first
        public static readonly List<StorePurchase> purchases = new List<StorePurchase>();

        public static void Init(IEnumerable<string> productIds, Action<bool> onDone)
        {
            products.Clear();
            products.UnionWith(productIds);
            isInitialized = true;
            if (onDone != null)
                onDone(true);
        }

        // a real store gives the price in the player's currency; this one has none to give
        public static string GetLocalizedPrice(string productId)
        {
            return null;
        }

        public static void Purchase(string productId, Action<StorePurchase> onDone)
        {
            StorePurchase purchase = new StorePurchase();
            purchase.productId = productId;

            if (!isInitialized || !products.Contains(productId))
            {
                purchase.error = "unknown product: " + productId;
            }
            else if (paidOnce.Remove(productId))
            {
                purchase.paid = true;
                purchase.receipt = "test-receipt-" + Guid.NewGuid().ToString("N");
                purchase.signature = "test-signature";
            }
            else
            {
                purchase.error = "payment not completed: nothing was paid";
            }

            purchases.Add(purchase);
            if (onDone != null)
                onDone(purchase);
        }

        // for tests only: the next purchase of this product answers paid
        public static void AnswerPaidFor(string productId)
        {
            paidOnce.Add(productId);
        }
    }
}
