// Stand-in for the Unity engine's QualitySettings: the index of the quality level in use (Unity's
// default list has six levels, 0 "Fastest" to 5 "Fantastic"; a phone build starts on 3 "Good").
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level = 3;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, 5);
        }
    }
}
