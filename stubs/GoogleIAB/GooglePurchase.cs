// Stand-in for the Google Play billing plugin's purchase record.
public class GooglePurchase
{
    public string productId;
    public string orderId;
    public long purchaseTime;
}
