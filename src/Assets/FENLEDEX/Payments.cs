using System.Collections.Generic;
using UnityEngine;
using FENLEDEX;

namespace Assets.FENLEDEX
{
    /// <summary>
    /// Google Play purchases of gold. A paid purchase is reported to the game server, and only the
    /// server's confirmation credits the gold and consumes the purchase. A purchase that stays
    /// unconsumed (no server, or the app closed first) is reported again at the next start.
    /// </summary>
    public static class Payments
    {
        /// <summary>
        /// The server's answer to a purchase report that accepted it.
        /// </summary>
        private const byte PURCHASE_ACCEPTED = 0;

        private static bool billingStarted;

        /// <summary>
        /// Runs after the sync at start: every unconsumed purchase goes in one report, and those
        /// the server accepts are credited and consumed. The answer lists the product id of each
        /// accepted purchase, in the order they were sent.
        /// </summary>
        public static void Init()
        {
            StartBilling();
            List<GooglePurchase> purchases = GoogleBilling.UnconsumedPurchases();
            if (purchases.Count == 0)
            {
                return;
            }
            WraperClass.Instance.PurchaseSuccessMass(purchases, acceptedProducts =>
            {
                foreach (GooglePurchase purchase in purchases)
                {
                    if (acceptedProducts.Remove(purchase.productId))
                    {
                        CreditPurchase(purchase);
                    }
                }
            });
        }

        public static void OnPurchaseProduct(string productId)
        {
            StartBilling();
            GoogleBilling.Purchase(productId, OnPaid, error =>
            {
                Debug.Log("Purchase failed: " + productId + " " + error);
                ShopScript.IsAvaliableNextPurchase = true;
            });
        }

        private static void OnPaid(GooglePurchase purchase)
        {
            // Without a server connection the report would get no answer; the purchase stays
            // unconsumed and is reported at the next start.
            if (!WraperClass.Instance.Client.IsConnected)
            {
                ShopScript.IsAvaliableNextPurchase = true;
                return;
            }
            GoogleSkuInfo product = GetSku(purchase.productId);
            WraperClass.Instance.PurchaseSuccess(purchase, product, result =>
            {
                if (result == PURCHASE_ACCEPTED)
                {
                    CreditPurchase(purchase);
                }
                ShopScript.IsAvaliableNextPurchase = true;
            });
        }

        private static void CreditPurchase(GooglePurchase purchase)
        {
            ShopScript.OnPurchaseSuccess(purchase.productId);
            GoogleBilling.Consume(purchase);
        }

        /// <summary>
        /// Puts the store's own prices on the shop items; items the store does not know keep theirs.
        /// </summary>
        public static void UpdatePriceForStore(ShopItems shopItems)
        {
            if (shopItems == null)
            {
                return;
            }
            StartBilling();
            foreach (GoogleSkuInfo sku in GoogleBilling.QuerySkus(shopItems.items.Keys))
            {
                if (shopItems.items.ContainsKey(sku.productId))
                {
                    shopItems.items[sku.productId].Price = sku.price;
                }
            }
        }

        private static GoogleSkuInfo GetSku(string productId)
        {
            List<GoogleSkuInfo> skus = GoogleBilling.QuerySkus(new string[] { productId });
            return skus.Count > 0 ? skus[0] : null;
        }

        private static void StartBilling()
        {
            if (!billingStarted)
            {
                GoogleBilling.Init(LocalStorage.ANDROID_PUBLIC_KEY);
                billingStarted = true;
            }
        }
    }
}
