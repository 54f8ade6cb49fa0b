// Stand-in for the Unity engine's Screen: a phone screen in landscape.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get; private set; } = 320f;
    }
}
