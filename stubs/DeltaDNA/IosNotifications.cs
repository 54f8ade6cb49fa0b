// Stand-in for the DeltaDNA SDK's IosNotifications: the game runs as an Android build, so a
// registration request is only counted.
namespace DeltaDNA
{
    public class IosNotifications
    {
        public int RegisterRequests { get; private set; }

        public void RegisterForPushNotifications()
        {
            RegisterRequests++;
        }
    }
}
