// Stand-in for the Unity engine's Time: advanced by EngineLoop by a fixed unscaled step per frame,
// scaled by timeScale; realtimeSinceStartup and the unscaled values advance by the step alone.
namespace UnityEngine
{
    public static class Time
    {
        static float timeScaleValue = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }
        public static int frameCount { get; private set; }

        static float frameDeltaTime;

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            realtimeSinceStartup += step;
            frameDeltaTime = step * timeScaleValue;
            deltaTime = frameDeltaTime;
            time += frameDeltaTime;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
        }

        internal static void EndFixedStep()
        {
            deltaTime = frameDeltaTime;
        }

        internal static void Restart()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = frameDeltaTime = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
