/*
 * Currency kinds: None, then soft and hard currency.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum CurrencyType
    {
        None,
        SoftCurrency,
        HardCurrency
    }
}
