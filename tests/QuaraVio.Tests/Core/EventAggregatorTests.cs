using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C1: events published through Quavarel.EventAggregator.</summary>
    public class EventAggregatorTests
    {
        public class ScoreEvent : CompositeUnityBaseEvent<int>
        {
        }

        public class PingEvent : CompositeUnityBaseEvent
        {
        }

        class Listener
        {
            public static int Calls;

            public void OnScore(int score)
            {
                Calls++;
            }
        }

        public EventAggregatorTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C1_SubscribersGetThePayloadsTheirFilterAccepts()
        {
            var received = new List<int>();
            var evens = new List<int>();
            Quavarel.EventAggregator.GetEvent<ScoreEvent>().Subscribe(received.Add, true);
            // This subscriber's filter passes only even scores.
            Quavarel.EventAggregator.GetEvent<ScoreEvent>().Subscribe(evens.Add, true, score => score % 2 == 0);

            for (int i = 1; i <= 4; i++)
            {
                Quavarel.EventAggregator.GetEvent<ScoreEvent>().Publish(i);
            }

            // Every payload arrives, in publishing order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, received);
            Assert.Equal(new[] { 2, 4 }, evens);
        }

        [Fact]
        public void UnsubscribeStopsDeliveryAndAnEventWithoutPayloadStillRuns()
        {
            int pings = 0;
            Action ping = () => pings++;
            var pingEvent = Quavarel.EventAggregator.GetEvent<PingEvent>();
            pingEvent.Subscribe(ping, true);
            pingEvent.Publish();
            Assert.True(pingEvent.Contains(ping));

            pingEvent.Unsubscribe(ping);
            pingEvent.Publish();

            Assert.Equal(1, pings);
            Assert.False(pingEvent.Contains(ping));
        }

        /// <summary>
        /// Keeps the Listener out of the test's own frame, so no local reference holds it when
        /// GC.Collect runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SubscribeListener(bool keepAlive)
        {
            Quavarel.EventAggregator.GetEvent<ScoreEvent>().Subscribe(new Listener().OnScore, keepAlive);
        }

        [Fact]
        public void AWeaklyHeldSubscriberIsDroppedOnceCollectedAndAKeptOneIsNot()
        {
            // Calls is static and shared with every Listener, so it is reset first.
            Listener.Calls = 0;
            SubscribeListener(false);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Quavarel.EventAggregator.GetEvent<ScoreEvent>().Publish(1);
            // The listener subscribed with keepAlive false was collected, so nothing reaches it.
            Assert.Equal(0, Listener.Calls);

            SubscribeListener(true);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Quavarel.EventAggregator.GetEvent<ScoreEvent>().Publish(1);
            // Only the kept listener counts; a result of 2 would mean the collected one still ran.
            Assert.Equal(1, Listener.Calls);
        }
    }
}
