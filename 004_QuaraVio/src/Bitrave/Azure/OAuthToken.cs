namespace Bitrave.Azure
{
    /// <summary>
    /// Empty base type. The subclasses differ only in which field holds the token text:
    /// access_token or authenticationToken.
    /// </summary>
    public class AuthenticationToken
    {

    }

    /// <summary>
    /// Used to authenticate any authentication token that uses the "access_token" member.  This is typical of Google+ and 
    /// Facebook
    /// </summary>
    public class FacebookGoogleAuthenticationToken : AuthenticationToken {
        /// <summary>
        /// token text
        /// </summary>
        public string access_token;
    }

    /// <summary>
    /// Used to authenticate into any microsoft authentication
    /// </summary>
    public class MicrosoftAuthenticationToken : AuthenticationToken
    {
        /// <summary>
        /// Microsoft token text
        /// </summary>
        public string authenticationToken;
    }
}
