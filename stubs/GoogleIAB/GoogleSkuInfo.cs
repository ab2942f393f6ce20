// Stand-in for the Google Play billing plugin's product (SKU) details.
public class GoogleSkuInfo
{
    public string productId;
    public string price;
}
