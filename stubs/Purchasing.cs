// Stands in for Unity IAP's purchased product, which the store hands to UI.RemoveAds.
namespace UnityEngine.Purchasing
{
    public class Product
    {
    }
}
