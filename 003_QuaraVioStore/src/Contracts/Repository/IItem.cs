namespace QuaraVio.Contracts.Repository
{
    /// <summary>
    /// Anything the store sells or the player owns, found by its id.
    /// </summary>
    public interface IItem
    {
        string Id { get; }
        int ItemVersion { get; }
    }
}
