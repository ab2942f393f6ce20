/*
 * Keeps one shop canvas as static state: OpenShop instantiates the "Shop-Canvas" resource and
 * caches its ShopScript, while CloseShop destroys it. Both tell the top bars whether the shop is
 * shown.
 */
using UnityEngine;


public static class ShopController 
{
  public static GameObject ShopObject = null;

  public static ShopScript ShopComponent;
  public static bool ShopOpen = false;

  public static void OpenShop()
  {
    ShopObject = Object.Instantiate(Resources.Load("Shop-Canvas")) as GameObject;
    ShopObject.name = "Shop-Canvas";
    ShopComponent = ShopObject.GetComponent<ShopScript>();
    ShopOpen = true;
    TopGuiBarsManager.OnShopShown(true);
  }

  public static void CloseShop()
  {
    if (ShopObject)
    {
      UnityEngine.Object.Destroy(ShopObject);
      ShopOpen = false;
    }
    TopGuiBarsManager.OnShopShown(false);
  }
}
