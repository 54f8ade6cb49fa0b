// Stand-in for the Unity engine's SystemInfo: describes this machine as a generic phone.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Generic Android Phone"; }
        }

        /// <summary>This machine's name, which tells it from other machines.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return System.Environment.MachineName; }
        }
    }
}
