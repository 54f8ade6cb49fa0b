namespace QuaraVio.Contracts
{
    /// <summary>
    /// Marks an editable collection of asset items.
    /// </summary>
    public interface IAssetCollection
    {
    }
}
