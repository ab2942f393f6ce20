// Stand-in for the Google Play in-app billing plugin: prices from prices.json; every purchase fails as not paid unless a test marked it paid.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class GoogleBilling
{
    private static Dictionary<string, string> prices;
    private static readonly HashSet<string> paidNext = new HashSet<string>();
    private static readonly List<GooglePurchase> unconsumed = new List<GooglePurchase>();
    private static int orderCount;

    private static Dictionary<string, string> Prices
    {
        get
        {
            if (prices == null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, "stubs", "GoogleIAB", "prices.json");
                prices = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
            }
            return prices;
        }
    }

    public static void Init(string publicKey)
    {
        Debug.Log("GoogleBilling: init");
    }

    public static List<GoogleSkuInfo> QuerySkus(IEnumerable<string> productIds)
    {
        List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
        foreach (string id in productIds)
        {
            string price;
            if (Prices.TryGetValue(id, out price))
                skus.Add(new GoogleSkuInfo { productId = id, price = price });
        }
        return skus;
    }

    public static void Purchase(string productId, Action<GooglePurchase> onPaid, Action<string> onFailed)
    {
        if (!Prices.ContainsKey(productId))
        {
            Engine.Post(() => onFailed("unknown product"));
            return;
        }
        if (!paidNext.Remove(productId))
        {
            Debug.Log("GoogleBilling: " + productId + " not paid");
            Engine.Post(() => onFailed("not paid"));
            return;
        }
        GooglePurchase purchase = NewPurchase(productId);
        Engine.Post(() => onPaid(purchase));
    }

    public static List<GooglePurchase> UnconsumedPurchases()
    {
        return new List<GooglePurchase>(unconsumed);
    }

    public static void Consume(GooglePurchase purchase)
    {
        unconsumed.Remove(purchase);
    }

    public static void MarkPaid(string productId)
    {
        paidNext.Add(productId);
    }

    public static void AddUnconsumed(string productId)
    {
        NewPurchase(productId);
    }

    private static GooglePurchase NewPurchase(string productId)
    {
        orderCount++;
        GooglePurchase purchase = new GooglePurchase { productId = productId, orderId = "GPA.0000-" + orderCount, purchaseTime = DateTime.Now.Ticks };
        unconsumed.Add(purchase);
        return purchase;
    }
}
