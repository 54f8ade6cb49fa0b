/*
 * Drives Quavarel.Timer through EngineLoop steps. A one-shot event fires once after its delay even
 * with Time.timeScale at zero. A repeating event fires each period until it is stopped, and a
 * paused event waits until it is unpaused.
 */
using QuaraVio.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C8: callbacks scheduled on Quavarel.Timer in unscaled real time.</summary>
    public class TimerTests
    {
        public TimerTests()
        {
            CoreScene.Start();
            // Stepped once here, so each test schedules its events after a first frame has already
            // run.
            EngineLoop.Step();
        }

        [Fact]
        public void C8_ACallbackFiresAfterItsRealTimeEvenWithTheGamePaused()
        {
            int fired = 0;
            Time.timeScale = 0f;
            Quavarel.Timer.ScheduleTimeEvent(() => fired++, 0.49f);

            // Twenty steps must fall short of 0.49 s and thirty must reach it, so the step length
            // lies between those bounds.
            EngineLoop.Run(20);
            Assert.Equal(0, fired);

            EngineLoop.Run(10);
            Assert.Equal(1, fired);

            EngineLoop.Run(50);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void ARepeatingEventFiresEachPeriodUntilStoppedAndAPausedOneWaits()
        {
            int repeated = 0, paused = 0;
            var repeating = Quavarel.Timer.ScheduleTimeEvent(() => repeated++, 0.19f, true);
            var waiting = Quavarel.Timer.ScheduleTimeEvent(() => paused++, 0.1f);
            waiting.Paused = true;

            EngineLoop.Run(50);
            Assert.Equal(5, repeated);
            Assert.Equal(0, paused);

            Quavarel.Timer.StopTimeEvent(repeating);
            waiting.Paused = false;
            EngineLoop.Run(50);
            Assert.Equal(5, repeated);
            Assert.Equal(1, paused);
        }
    }
}
