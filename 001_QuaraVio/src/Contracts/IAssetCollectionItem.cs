namespace QuaraVio.Contracts
{
    /// <summary>
    /// An entry of an asset collection, named by its key.
    /// </summary>
    public interface IAssetCollectionItem
    {
        string Key { get; set; }
        void ResetPurchaseData();
    }
}
