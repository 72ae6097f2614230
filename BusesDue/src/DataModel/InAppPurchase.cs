/*
 * A purchasable product: its store id, display name and price text already formatted.
 */
namespace BusesDue.DataModel
{
    public class InAppPurchase
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string FormattedPrice { get; set; }
    }
}
