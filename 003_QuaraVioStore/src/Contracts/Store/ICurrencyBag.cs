namespace QuaraVio.Contracts.Store
{
    /// <summary>
    /// The player's currencies, found by currency type id.
    /// </summary>
    public interface ICurrencyBag
    {
        Resource FindResourceByCurrencyTypeId(int currencyTypeId);
    }
}
