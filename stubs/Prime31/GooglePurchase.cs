// Stand-in for Prime31's GooglePurchase: a purchase the billing stand-in made (only ones a test
// queued), with its order id and the purchase data as JSON.
namespace Prime31
{
    public class GooglePurchase
    {
        internal GooglePurchase(string productId, string orderId)
        {
            this.productId = productId;
            this.orderId = orderId;
            originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0}";
            // Not signed: no Google key exists here.
            signature = string.Empty;
        }

        public string productId { get; private set; }

        public string orderId { get; private set; }

        public string originalJson { get; private set; }

        public string signature { get; private set; }

        public override string ToString()
        {
            return string.Format("<GooglePurchase> productId: {0}, orderId: {1}", productId, orderId);
        }
    }
}
