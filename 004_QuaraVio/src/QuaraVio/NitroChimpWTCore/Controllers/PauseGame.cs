/*
 * A static pause switch. Pausing stores the current Time.timeScale and sets it to zero, while
 * unpausing restores the stored value; each change is announced through PauseGameEvent before it
 * is applied.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Events;

    using UnityEngine;

    public static class PauseGame
    {
        private static float previousTimeScale;

        public static bool IsGamePaused
        {
            get
            {
                // The paused state is inferred from the stored scale. If timeScale is already 0
                // when pausing, 0 is stored and IsGamePaused stays false.
                return previousTimeScale > 0f;
            }
        }

        public static void Pause()
        {
            if (!IsGamePaused)
            {
                Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Publish(true);
                previousTimeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
        }

        public static void Unpause()
        {
            if (IsGamePaused)
            {
                Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Publish(false);
                Time.timeScale = previousTimeScale;
                previousTimeScale = 0f;
            }
        }
    }
}
