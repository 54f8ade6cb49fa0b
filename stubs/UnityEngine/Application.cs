// Stand-in for the Unity engine's Application: the game runs in play mode on an Android phone;
// Quit() asks the host's player loop to stop.
namespace UnityEngine
{
    public static class Application
    {
        internal static bool quitRequested;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            quitRequested = true;
        }
    }
}
