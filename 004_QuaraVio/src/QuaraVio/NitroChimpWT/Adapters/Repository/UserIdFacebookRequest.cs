namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// A server request that names a user and a racer's Facebook id.
    /// </summary>
    public class UserIdFacebookRequest : UserIdRequest
    {
        public UserIdFacebookRequest() { }

        public string RacerFacebookId { get; set; }
    }
}
