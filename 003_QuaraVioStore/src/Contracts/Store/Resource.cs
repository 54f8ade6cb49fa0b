namespace QuaraVio.Contracts.Store
{
    /// <summary>
    /// An amount the player holds of one currency or resource, with its cap.
    /// </summary>
    public class Resource
    {
        public string ResourceId { get; set; }
        public virtual float Quantity { get; set; }
        public virtual float MaxQuantity { get; set; }
    }
}
