// Stand-in for the DeltaDNA SDK's Product: holds the virtual currencies and parameters added to a
// product sent with an event.
using System.Collections.Generic;

namespace DeltaDNA
{
    public class Product
    {
        /// <summary>One virtual currency added to the product.</summary>
        public sealed class VirtualCurrency
        {
            internal VirtualCurrency(string name, string type, int amount)
            {
                Name = name;
                Type = type;
                Amount = amount;
            }

            public string Name { get; private set; }

            public string Type { get; private set; }

            public int Amount { get; private set; }
        }

        readonly List<VirtualCurrency> virtualCurrencies = new List<VirtualCurrency>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public IList<VirtualCurrency> VirtualCurrencies
        {
            get { return virtualCurrencies.AsReadOnly(); }
        }

        public IDictionary<string, object> Params
        {
            get { return parameters; }
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            virtualCurrencies.Add(new VirtualCurrency(name, type, amount));
            return this;
        }

        public Product AddParam(string key, object value)
        {
            parameters[key] = value;
            return this;
        }
    }
}
