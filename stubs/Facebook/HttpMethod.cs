// Stand-in for the Facebook SDK for Unity's HttpMethod: the Graph API request method.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST
    }
}
