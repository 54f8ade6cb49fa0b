// Stand-in for the DeltaDNA SDK's IosNotifications: the game runs as an Android build, so a
// registration request does nothing.
namespace DeltaDNA
{
    public class IosNotifications
    {
        public void RegisterForPushNotifications()
        {
        }
    }
}
