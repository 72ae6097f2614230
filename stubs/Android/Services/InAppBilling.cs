// Stand-in for Plugin.InAppBilling: the device's billing client connects, the store owns nothing for this user, and nothing can be paid for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseState { Purchased, Canceled, Failed }

    public enum PurchaseError { }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string TransactionIdentifier { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        // What this user owns in the store: nothing, unless a test adds a purchase (Android.StandIn.Billing).
        internal static readonly List<InAppBillingPurchase> Owned = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        // The store has no product listing for this device, so no product info comes back.
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (Owned)
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Owned.ToList());
        }

        // Nothing is paid on this device: the purchase flow ends without a purchase.
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            lock (Owned)
                return Task.FromResult<IEnumerable<(string, bool)>>(transactionIdentifier.Select(t => (t, Owned.Any(p => p.TransactionIdentifier == t))).ToList());
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
        {
            lock (Owned)
                return Task.FromResult(Owned.RemoveAll(p => p.ProductId == productId || p.Id == productId) > 0);
        }
    }
}

namespace Android.StandIn
{
    using Plugin.InAppBilling;

    public static class Billing
    {
        /// <summary>FOR TESTS ONLY: makes the store report that this user owns productId. Nothing else adds purchases.</summary>
        public static void AddPurchaseForTest(string productId, PurchaseState state = PurchaseState.Purchased)
        {
            var id = Guid.NewGuid().ToString("N");
            lock (InAppBillingImplementation.Owned)
                InAppBillingImplementation.Owned.Add(new InAppBillingPurchase { Id = id, TransactionIdentifier = id, PurchaseToken = id, ProductId = productId, State = state });
        }

        /// <summary>FOR TESTS ONLY: removes the purchases a test added.</summary>
        public static void ClearPurchasesForTest()
        {
            lock (InAppBillingImplementation.Owned)
                InAppBillingImplementation.Owned.Clear();
        }
    }
}
