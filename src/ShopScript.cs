/*
 * Builds the shop screen at runtime from the loaded shop items and turns taps into purchase
 * requests. Awake fills the grid when item data is present and translates the captions.
 * LoadShopData lays out rowCount rows of colCount plates, each a button with a title tape, amount,
 * currency icon, item icon and price bar, all placed by fractional anchors. A tap goes through
 * Purchase, which lets one request at a time reach Payments, and the static OnPurchaseSuccess
 * credits the bought sum, saves it, refreshes the top bar and reports the purchase. CloseShop
 * hands teardown to ShopController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using FENLEDEX;
using Assets;
using Assets.FENLEDEX;


public class ShopScript : MonoBehaviour
{
    public RectTransform ShopPanel;
    public UnityEngine.UI.Button CloseButton;
    public UnityEngine.UI.Text BackBtnText;
    public Font FontGUI;
    public int ShopItemTitleSize;
    #region public variables

    public Color FirstPriceTextColor;
    public Color SecondPriceTextColor;
    public List<Sprite> ShopSpriteList;
    public List<Sprite> ShopIconsList;
    public List<GameObject> ShopItemsUI;

    public Sprite PremiumIcon;
    public int colCount;
    public int rowCount;
    public float rowMargin;
    public float colMargin;
    public UnityEngine.UI.Text shopCaption;
    #endregion

    #region private variables

    /// <summary>
    /// Maps each product id on screen to the amount it grants. It is static, so every LoadShopData
    /// clears and refills it, and Purchase reads it for its log line.
    /// </summary>
    static Dictionary<string, int> purchaseChoises = new Dictionary<string, int>();
    /// <summary>
    /// Set true when a shop instance wakes and false when it closes.
    /// </summary>
    static bool isShopShown = false;
    /// <summary>
    /// Static gate shared by all shop instances: Purchase clears it before calling Payments, and no
    /// further purchase is sent until something sets it back to true.
    /// </summary>
    public static bool IsAvaliableNextPurchase = true;//Use 1 coin
    #endregion

    private void Awake()
    {
        isShopShown = true;
        // When LocalStorage has no shop items yet, no plates are built, but the captions below are
        // still translated.
        if (LocalStorage.Instance.ShopItems != null)
            LoadShopData(LocalStorage.Instance.ShopItems);
      shopCaption.text = Localizator.Translate("Shop-Title-Text");
      BackBtnText.text = Localizator.Translate(Localizator.BACK_BUTTON);
    }

    public void LoadShopData(ShopItems shopData)
    {
        // Items are taken in the order of the dictionary's Values, one per plate, so the grid
        // needs at least rowCount * colCount items. ShopIconsList is indexed by the same running
        // index, so icon i belongs to the i-th item.
        var shopItems = System.Linq.Enumerable.ToArray(shopData.items.Values);
        // Dictionary.Add below throws on a repeated key, so each product id may appear only once
        // per build; clearing first keeps a rebuild from clashing with the previous ids.
        purchaseChoises.Clear();
        int itemIndex = 0;
        for (int i = 0; i < rowCount; i++)
        {
            // Each row is an empty rect stretched across the panel, and its vertical anchors take
            // one band of the panel's height.
            GameObject row = new GameObject();
            RectTransform rectRow = row.AddComponent<RectTransform>();
            row.AddComponent<CanvasRenderer>();
            row.name = "NewRow" + (i + 1);
            rectRow.SetParent(this.ShopPanel.transform);
            rectRow.sizeDelta = new Vector2(0, 0);
            rectRow.localScale = new Vector3(1, 1, 1);
            rectRow.pivot = new Vector2(0.5f, 0.5f);

            // Rows share the height left after half a margin, and each band then loses half a
            // margin at its lower edge. For example, with rowCount 2 and rowMargin 0.1 the cell is
            // 0.475: row i=0 spans 0.525–0.95 and i=1 spans 0.05–0.475, so rowCount-1-i puts the
            // first row on top.
            var relativelyCellHeight = (1 - rowMargin * 0.5f)/rowCount;
            var yPosFromByRow = relativelyCellHeight*(rowCount-1 - i) + rowMargin*0.5f;
            var yPosToByRow = yPosFromByRow + relativelyCellHeight - rowMargin*0.5f;
            
            rectRow.anchorMin = new Vector2(0, yPosFromByRow);
            rectRow.anchorMax = new Vector2(1, yPosToByRow);
            // Zero offsets make the rect match its anchor band exactly at any screen size.
            rectRow.offsetMin = new Vector2(0, 0);
            rectRow.offsetMax = new Vector2(0, 0);

            for (int j = 0; j < colCount; j++)
            {
                GameObject plate = new GameObject();
                // currentData is declared inside the loop, so each click listener captures its own
                // item rather than the last one built.
                var currentData = shopItems[itemIndex];
                plate.name = itemIndex+1 + "-" + currentData.Name;
                RectTransform rectPlate = plate.AddComponent<RectTransform>();
                plate.AddComponent<CanvasRenderer>();
                Image im = plate.AddComponent<Image>();
                im.sprite = ShopSpriteList[0];
                Button bt = plate.AddComponent<Button>();
                bt.targetGraphic = im;
                bt.onClick.AddListener(() => Purchase(currentData.ProductId));
                purchaseChoises.Add(currentData.ProductId, currentData.Sum);
                rectPlate.SetParent(rectRow.transform);
                rectPlate.sizeDelta = new Vector2(0, 0);
                rectPlate.localScale = new Vector3(1, 1, 1);
                rectPlate.pivot = new Vector2(0.5f, 0.5f);
                rectPlate.rect.Set(0, 0, 0, 0);

                // Columns use the same scheme across the width. For example, with colCount 3 and
                // colMargin 0.1 the cell is about 0.317, and the columns span 0.05–0.317,
                // 0.367–0.633 and 0.683–0.95; plates keep 5% of their row free at the top and
                // bottom.
                var  relativelyCellWidth = (1 - colMargin*0.5f)/colCount;
                var xPosFromByCol = relativelyCellWidth * j + colMargin*0.5f;
                var xPosToByCol = xPosFromByCol + relativelyCellWidth-colMargin*0.5f;
                
                rectPlate.anchorMin = new Vector2(xPosFromByCol, 0.05f);
                rectPlate.anchorMax = new Vector2(xPosToByCol, 0.95f);
                rectPlate.offsetMin = new Vector2(0, 0);
                rectPlate.offsetMax = new Vector2(0, 0);

                // The tape sprite covers the top quarter of the plate, and offsetMax raises its
                // top edge 30 units, so it sticks out above the plate.
                GameObject tapeGo = new GameObject();
                tapeGo.name = plate.name + "-Plask";
                RectTransform tapeRect = tapeGo.AddComponent<RectTransform>();
                tapeGo.AddComponent<CanvasRenderer>();
                tapeGo.AddComponent<Image>();
                tapeGo.GetComponent<Image>().sprite = ShopSpriteList[1];
                tapeRect.SetParent(plate.transform);
                tapeRect.sizeDelta = new Vector2(0, 30);
                tapeRect.localScale = new Vector3(1, 1, 1);
                tapeRect.pivot = new Vector2(0.5f, 0.5f);
                tapeRect.anchorMin = new Vector2(0f, 0.75f);
                tapeRect.anchorMax = new Vector2(1, 1);
                tapeRect.offsetMin = new Vector2(0, 0);
                tapeRect.offsetMax = new Vector2(0, 30);

                // The title fills the upper half of the tape and shrinks to fit, up to
                // ShopItemTitleSize. Its localization key is the item name with spaces turned into
                // dashes, so "Small Bag" is looked up as "Small-Bag".
                GameObject title = new GameObject();

                title.name = plate.name + "-Title";
                RectTransform rect = title.AddComponent<RectTransform>();
                title.AddComponent<CanvasRenderer>();
                UnityEngine.UI.Text txt = title.AddComponent<UnityEngine.UI.Text>();
                var textOutline = title.AddComponent<UnityEngine.UI.Outline>();
                txt.text = Localizator.Translate(currentData.Name.Replace(" ", "-"));
                txt.font = FontGUI;
                txt.resizeTextMaxSize = ShopItemTitleSize;
                txt.alignment = TextAnchor.MiddleCenter;
                txt.resizeTextForBestFit = true;
                rect.SetParent(tapeGo.transform);
                rect.sizeDelta = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);
                rect.anchorMin = new Vector2(0f, 0.5f);
                rect.anchorMax = new Vector2(1, 1);
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);

                // The amount the item grants sits in the tape's 25%–70% band, aligned to the
                // bottom, with a black shadow 2 units down and to the right.
                GameObject goodCount = new GameObject();
                goodCount.name = plate.name + "-GoodCount";
                goodCount.AddComponent<RectTransform>();
                goodCount.AddComponent<UnityEngine.UI.Text>();
                goodCount.AddComponent<UnityEngine.UI.Shadow>();

                RectTransform rectGold = goodCount.GetComponent<RectTransform>();
                UnityEngine.UI.Text goodCountText = goodCount.GetComponent<UnityEngine.UI.Text>();
                UnityEngine.UI.Shadow goodCountShadow = goodCount.GetComponent<UnityEngine.UI.Shadow>();

                rectGold.SetParent(tapeGo.transform);
                rectGold.sizeDelta = new Vector2(0, 0);
                rectGold.localScale = new Vector3(1, 1, 1);
                rectGold.anchorMin = new Vector2(0f, 0.25f);
                rectGold.anchorMax = new Vector2(1, 0.70f);
                rectGold.offsetMin = new Vector2(0, 0);
                rectGold.offsetMax = new Vector2(0, 0);
                goodCountText.text = currentData.Sum.ToString();
                goodCountText.font = FontGUI;
                goodCountText.resizeTextForBestFit = true;
                goodCountText.resizeTextMaxSize = 28;
                goodCountText.alignment = TextAnchor.LowerCenter;
                goodCountText.color = SecondPriceTextColor;
                goodCountShadow.effectColor = Color.black;
                goodCountShadow.effectDistance = new Vector2(2, -2);

                GameObject currencyIcon = new GameObject("Currency-Icon");
                currencyIcon.AddComponent<RectTransform>();
                currencyIcon.AddComponent<CanvasRenderer>();
                currencyIcon.AddComponent<Image>();
                RectTransform rectGoldIcon = currencyIcon.GetComponent<RectTransform>();
                CanvasRenderer goldIconMesh = currencyIcon.GetComponent<CanvasRenderer>();
                Image goldIconImage = currencyIcon.GetComponent<Image>();

                // The count text is centred, so the icon goes half the text's preferred width plus
                // 8 units left of centre, just before the first digit. For example, a text 40
                // units wide puts the icon's centre 28 units left.
                var textSize = goodCountText.preferredWidth;
                var xOffset = 8 + textSize * 0.5f;

                rectGoldIcon.SetParent(goodCount.transform);
                rectGoldIcon.localScale = new Vector3(1, 1, 1);
                rectGoldIcon.anchorMin = new Vector2(0.5f, 0.5f);
                rectGoldIcon.anchorMax = new Vector2(0.5f, 0.5f);
                rectGoldIcon.anchoredPosition = new Vector2(-xOffset, 0);
                rectGoldIcon.sizeDelta = new Vector2(18, 24);
                goldIconImage.preserveAspect = true;
                // Without a PremiumIcon the image has no sprite and is drawn as a plain white
                // 18x24 rect.
                if (PremiumIcon)
                {
                    goldIconImage.sprite = PremiumIcon;
                }
                goldIconImage.color = Color.white;
                    


                // The item icon fills the middle 60% of the plate's width, between 25% and 85% of
                // its height, keeping the sprite's aspect.
                GameObject icon = new GameObject();
                icon.name = plate.name + "-Icon";
                RectTransform rectIcon = icon.AddComponent<RectTransform>();
                icon.AddComponent<CanvasRenderer>();
                Image imageIcon = icon.AddComponent<Image>();

                rectIcon.SetParent(plate.transform);
                rectIcon.sizeDelta = new Vector2(0, 0);
                rectIcon.localScale = new Vector3(1, 1, 1);
                rectIcon.anchorMin = new Vector2(0.2f, 0.25f);
                rectIcon.anchorMax = new Vector2(0.8f, 0.85f);
                rectIcon.offsetMin = new Vector2(0, 0);
                rectIcon.offsetMax = new Vector2(0, 0);
                imageIcon.preserveAspect = true;
                imageIcon.sprite = ShopIconsList[itemIndex];
                
                // A half-transparent black bar across the bottom of the plate carries the price
                // string, upper-cased from the item data.
                GameObject price = new GameObject();
                price.name = plate.name + "-Price";
                RectTransform rectPrice = price.AddComponent<RectTransform>();
                price.AddComponent<CanvasRenderer>();
                Image imagePrice = price.AddComponent<Image>();
                imagePrice.color = new Color(0, 0, 0, 0.5f);

                rectPrice.SetParent(plate.transform);
                rectPrice.sizeDelta = new Vector2(0, 0);
                rectPrice.localScale = new Vector3(1, 1, 1);
                rectPrice.anchorMin = new Vector2(0.1f, 0.05f);
                rectPrice.anchorMax = new Vector2(0.9f, 0.25f);
                rectPrice.offsetMin = new Vector2(0, 0);
                rectPrice.offsetMax = new Vector2(0, 0);

                GameObject priceText = new GameObject();
                priceText.name = plate.name + "-PriceText";
                RectTransform rectPriceText = priceText.AddComponent<RectTransform>();
                priceText.AddComponent<CanvasRenderer>();
                UnityEngine.UI.Text txtPrice = priceText.AddComponent<UnityEngine.UI.Text>();
                
                rectPriceText.SetParent(price.transform);
                rectPriceText.sizeDelta = new Vector2(0, 0);
                rectPriceText.localScale = new Vector3(1, 1, 1);
                rectPriceText.anchorMin = new Vector2(0, 0);
                rectPriceText.anchorMax = new Vector2(1, 1);
                rectPriceText.offsetMin = new Vector2(0, 0);
                rectPriceText.offsetMax = new Vector2(0, 0);

                txtPrice.text = currentData.Price.ToUpper();
                txtPrice.font = FontGUI;
                txtPrice.resizeTextMaxSize = 24;
                txtPrice.alignment = TextAnchor.MiddleCenter;
                txtPrice.resizeTextForBestFit = true;
                txtPrice.color = SecondPriceTextColor;
                // The running index moves on only after the plate is complete, so name, icon and
                // purchase id all come from the same item.
                itemIndex++;
                // ShopItemsUI collects the root plate of every item built.
                ShopItemsUI.Add(plate);
            }
        }
    }

    /// <summary>
    /// Clears the shown flag and informs the currency panel before ShopController destroys the
    /// canvas and updates the top bars, so this component's object is gone after the call.
    /// </summary>
    public void CloseShop()
    {
        isShopShown = false;
        PremiumCurrencyPanelScript.Instance.OnShopShown(false);
        ShopController.CloseShop();
    }

    /// <summary>
    /// Only the first tap gets through until the gate is reopened. The log line reads
    /// purchaseChoises, so the id must be one that LoadShopData added.
    /// </summary>
    void Purchase(string product_id)
    {
        if (!IsAvaliableNextPurchase) return;
        IsAvaliableNextPurchase = false;
        Payments.OnPurchaseProduct(product_id);
        Debug.Log("Try to buy: " + product_id + ", Sum: " + purchaseChoises[product_id]);
    }

    /// <summary>
    /// Static, so it works with no shop open. It looks the item up by id in LocalStorage's shop
    /// items, adds its Sum to premium currency and saves, refreshes the top bar when one exists,
    /// and sends a Flurry event with the device id, product id, price string and amount.
    /// </summary>
    public static void OnPurchaseSuccess(string product_id)
    {
        var item = LocalStorage.Instance.ShopItems.items[product_id];
        var sum = item.Sum;
        Debug.Log("OnPurchaseSuccess " + product_id + " " + sum);
        Debug.Log("UserData.premiumCurrency " + UserDataManager.Instance.UserData.premiumCurrency);
        UserDataManager.Instance.UserData.premiumCurrency += sum;
        LocalStorage.Instance.SaveUserData();
        Debug.Log("UserData.premiumCurrency " + UserDataManager.Instance.UserData.premiumCurrency);

        if (TopGuiBarsManager.Instance != null)
        {
            TopGuiBarsManager.Instance.UpdatePremiumCurrency();
        }

        var reportDict = new Dictionary<string,string>();
        reportDict.Add("user",SystemInfo.deviceUniqueIdentifier);
        reportDict.Add("productId",product_id);
        reportDict.Add("price",LocalStorage.Instance.ShopItems.items[product_id].Price);
        reportDict.Add("premiumCount",sum.ToString());
        Analytics.Flurry.Instance.LogEvent("Purchase Premium",reportDict);
    }

    /// <summary>
    /// Runs the same gated path as a tapped plate, so Purchase can be called from outside this
    /// class.
    /// </summary>
    public void TestPurchase(string product_id)
    {
        Purchase(product_id);
    }
}
