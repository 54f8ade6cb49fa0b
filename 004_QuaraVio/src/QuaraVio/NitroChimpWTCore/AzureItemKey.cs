namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// Key of a row of the game server's tables: the partition it belongs to and its key within
    /// the partition.
    /// </summary>
    public class AzureItemKey
    {
        public string PartitionKey { get; set; }

        public string RowKey { get; set; }
    }
}
