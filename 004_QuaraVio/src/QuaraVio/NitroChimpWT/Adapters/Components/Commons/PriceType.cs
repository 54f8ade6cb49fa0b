namespace QuaraVio.NitroChimpWT.Adapters.Components.Commons
{
    /// <summary>
    /// The currency a catalogue price is paid in, as the CURRENCY_CODE of the item data gives it.
    /// It is stored in Currency.Type, so it converts from the data code and to the int type, and
    /// its named values are int constants that compare with Currency.Type directly.
    /// </summary>
    public struct PriceType
    {
        /// <summary>
        /// Paid with real money through the platform store (PriceTypes.Currency).
        /// </summary>
        public const int RealMoney = 0;

        /// <summary>
        /// Paid with coins, the soft currency (CurrencyType.SoftCurrency).
        /// </summary>
        public const int Coin = 1;

        private readonly int value;

        private PriceType(int value)
        {
            this.value = value;
        }

        public static explicit operator PriceType(int currencyCode)
        {
            return new PriceType(currencyCode);
        }

        public static implicit operator int(PriceType priceType)
        {
            return priceType.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
