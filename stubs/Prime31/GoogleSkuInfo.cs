// Stand-in for Prime31's GoogleSkuInfo: a product's store listing. The billing stand-in lists only
// the products a test queued a purchase for, with the listing the test gave.
namespace Prime31
{
    public class GoogleSkuInfo
    {
        internal GoogleSkuInfo(string productId, string title, string price, string priceCurrencyCode)
        {
            this.productId = productId;
            this.title = title;
            this.price = price;
            this.priceCurrencyCode = priceCurrencyCode;
        }

        public string productId { get; private set; }

        public string title { get; private set; }

        public string price { get; private set; }

        public string priceCurrencyCode { get; private set; }
    }
}
