// Stand-in for the MyWar helper library's Purchaser: only the purchase platform enum the game names.
namespace MyWar.Helpers
{
    public class Purchaser
    {
        public enum PurchasePlatformType
        {
            GooglePlay
        }
    }
}
