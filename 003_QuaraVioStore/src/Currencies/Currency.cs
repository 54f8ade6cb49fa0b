using System;

namespace QuaraVio.Store.Currencies
{
    /// <summary>
    /// An amount of one currency type: an item's price, or currency a store item contains.
    /// </summary>
    [Serializable]
    public class Currency
    {
        public int Type { get; set; }
        public float CurrencyUnits { get; set; }
    }
}
