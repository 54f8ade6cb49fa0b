// Stand-in for the Bitrave Azure Mobile Services client's AzureResponseStatus: whether a call to
// the game's server succeeded (used by AzureResponse in the project's Bitrave folder).
namespace Bitrave.Azure
{
    public enum AzureResponseStatus
    {
        Success,
        Failure
    }
}
