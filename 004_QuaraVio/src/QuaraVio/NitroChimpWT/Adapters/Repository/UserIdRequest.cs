namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// A server request that names one user by id.
    /// </summary>
    public class UserIdRequest
    {
        public UserIdRequest() { }

        public string UserId { get; set; }
    }
}
