namespace Bitrave.Azure
{
    /// <summary>
    /// represents an authenticated user.
    /// </summary>
    public class MobileServiceUser
    {
        /// <summary>
        /// Gets or sets the authentication token. 
        /// </summary>
        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the provider specific user id.
        /// </summary>
        public string UserId { get; set; }
    }
}
