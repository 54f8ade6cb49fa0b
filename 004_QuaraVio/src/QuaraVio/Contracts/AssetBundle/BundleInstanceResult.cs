namespace QuaraVio.Contracts.AssetBundle
{
    /// <summary>
    /// Outcome of one bundle request: whether it completed, and the asset it gave (the new
    /// instance of a prefab, or the loaded asset itself); Instance stays null for download-only
    /// requests and failures.
    /// </summary>
    public class BundleInstanceResult
    {
        public bool OperationComplete { get; set; }

        public UnityEngine.Object Instance { get; set; }
    }
}
