// Stand-in for Prime31's GoogleSkuInfo: a product's store listing. The billing stand-in reaches no
// store listing, so it returns none.
namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId { get; private set; }

        public string title { get; private set; }

        public string price { get; private set; }

        public string priceCurrencyCode { get; private set; }
    }
}
