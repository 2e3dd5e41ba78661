// Stand-in for Plugin.InAppBilling (Google Play billing): there is no store here, so a purchase answers
// unpaid (PurchaseAsync returns null). Test hook: CrossInAppBilling.SucceedNextPurchase() makes the next
// PurchaseAsync succeed once, as a paid purchase.
using System;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();

        internal static bool succeedNext;

        public static void SucceedNextPurchase() => succeedNext = true;
    }

    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled, Failed }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public PurchaseState State { get; set; }
        public bool AutoRenewing { get; set; }
        public string Payload { get; set; }
    }

    public class InAppBillingImplementation
    {
        bool connected;

        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
        {
            // Always reports success here; the plugin's ConnectAsync returns false when the
            // device's Play billing service cannot be reached.
            connected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            connected = false;
            return Task.CompletedTask;
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            if (!connected)
                throw new InvalidOperationException("You are not connected to the Google Play App store.");
            if (!CrossInAppBilling.succeedNext)
                return Task.FromResult<InAppBillingPurchase>(null);
            CrossInAppBilling.succeedNext = false;
            return Task.FromResult(new InAppBillingPurchase
            {
                Id = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 16),
                ProductId = productId,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                TransactionDateUtc = DateTime.UtcNow,
                State = PurchaseState.Purchased,
                AutoRenewing = itemType == ItemType.Subscription,
                Payload = payload
            });
        }
    }
}
