/*
 * Lists and checks in-app purchases; PurchaseInAppPurchase returns nothing and reports its outcome
 * through a bool-and-string callback instead of a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BusesDue.ServiceAgents
{
    public interface ILicenseService
    {
        Task<List<DataModel.InAppPurchase>> GetInAppPurchases();
        Task<bool> IsInAppPurchaseActive(string name);
        void PurchaseInAppPurchase(string name, System.Action<bool, string> callback);
        Task<DataModel.InAppPurchase> GetProduct(string productId);
    }
}
