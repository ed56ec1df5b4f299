// Stand-in for the in-app billing service, which can't be had here: billing answers unpaid, so
// PurchaseProduct never succeeds. Only a test's own call of ReportPurchase reports a purchase.
using UnityEngine;

public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase>
{
    public delegate void ProductPurchasedDelegate(string productId);
    public static event ProductPurchasedDelegate productPurchasedEvent;

    public void PurchaseProduct(int productIndex)
    {
        Debug.Log("GameEngineInAppPurchase: no billing, product " + productIndex + " not purchased");
    }

    /// <summary>
    /// The index of the product id in the build configuration's products, -1 when not there.
    /// </summary>
    public int GetProductIndex(string productId)
    {
        GameEngineInAppProductDefinition[] products = GameEngine.buildConfiguration.inAppProducts;
        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].productId == productId)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// For tests only: reports the product as purchased.
    /// </summary>
    public void ReportPurchase(string productId)
    {
        if (productPurchasedEvent != null)
        {
            productPurchasedEvent(productId);
        }
    }
}
