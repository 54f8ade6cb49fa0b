// Stand-in for the DeltaDNA SDK's Product: a product sent with an event. Nothing reads the virtual
// currencies and parameters added to it here, so they are not kept.
namespace DeltaDNA
{
    public class Product
    {
        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            return this;
        }

        public Product AddParam(string key, object value)
        {
            return this;
        }
    }
}
