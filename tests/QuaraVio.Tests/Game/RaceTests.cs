/*
 * Drives one race on the loaded track through its countdown and finish, a pause while a bike is
 * crashed, and a restart. The constructor builds the finish line, the countdown with its two
 * sounds and the start barrier inside the load callback. It also subscribes to the race events
 * there, so the load itself is recorded. The handlers append to raceEvents and finishes, which the
 * tests read. Each test starts the countdown through LevelManager, advances the engine frame by
 * frame with EngineLoop, and asserts on bikes, track entries, sounds and events. By the test's own
 * comments, 250 frames are five seconds, so the loop runs 50 frames a second.
 */
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.Props;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Tests.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G11: the race LevelManager set up on the loaded track, from the countdown to the finish line.</summary>
    public class RaceTests
    {
        readonly RaceRig.Race race;
        readonly TrackLoopController track;
        readonly Motorcycle player;
        readonly Motorcycle rival;
        /// <summary>
        /// These three fields are not readonly like those above because they are assigned inside
        /// the load lambda, and C# allows a readonly field to be assigned only in the constructor
        /// body itself.
        /// </summary>
        FinishLineTrigger finishLine;
        Transform barrier;
        AudioManager countdownSounds;
        /// <summary>
        /// Holds the names of the race events in arrival order; "loaded" comes first because the
        /// subscriptions are made inside the load callback.
        /// </summary>
        readonly List<string> raceEvents = new List<string>();
        /// <summary>
        /// Gets one entry per RaceFinishedEvent and stays empty until the player crosses the line
        /// after the last lap.
        /// </summary>
        readonly List<RaceFinishedEventArguments> finishes = new List<RaceFinishedEventArguments>();

        public RaceTests()
        {
            // The track scene's finish line and countdown; the race's events from the scene's load on.
            race = RaceRig.Race.Load(() =>
            {
                finishLine = FinishLine();
                countdownSounds = Countdown();
                // The start barrier, a plain arm turned a little on its hinge.
                barrier = new GameObject("StartBarrier").transform;
                // The 10 degrees set here are what a restart must put back; the restart test reads
                // 90 degrees while racing and 10 afterwards.
                barrier.localRotation = Quaternion.Euler(10f, 0f, 0f);
                barrier.gameObject.AddComponent<StartBarrierController>();
                var events = Quavarel.EventAggregator;
                events.GetEvent<RaceLoadedEvent>().Subscribe(() => raceEvents.Add("loaded"), true);
                events.GetEvent<RaceStartCountdownEvent>().Subscribe(() => raceEvents.Add("countdown"), true);
                events.GetEvent<RaceStartEvent>().Subscribe(() => raceEvents.Add("start"), true);
                // The method group passes each event's arguments straight into the list.
                events.GetEvent<RaceFinishedEvent>().Subscribe(finishes.Add, true);
            });
            // Read after Load returns, once the rig has placed the track and both bikes.
            track = race.Track;
            player = race.Player;
            rival = race.Rival;
        }

        static FinishLineTrigger FinishLine()
        {
            var go = new GameObject("FinishLine");
            // The object stays inactive while its components are added, and Unity defers Awake and
            // OnEnable until activation, so the trigger starts only after its collider field is
            // set.
            go.SetActive(false);
            // A z of 10 is also where a restart puts the player back, as the restart test asserts.
            go.transform.position = new Vector3(0f, 0f, 10f);
            var trigger = go.AddComponent<FinishLineTrigger>();
            // Sets the trigger's finishLineCollider field by name to the box collider that the
            // race test later checks is enabled.
            Inspector.Set(trigger, "finishLineCollider", go.AddComponent<BoxCollider>());
            go.SetActive(true);
            return trigger;
        }

        /// <summary>
        /// Builds the countdown integration but returns only its sound manager, whose clip 0 is the
        /// beep and clip 1 is the go that the first test checks with IsPlaying.
        /// </summary>
        static AudioManager Countdown()
        {
            var soundObject = new GameObject("CountdownSounds");
            soundObject.SetActive(false);
            var sounds = soundObject.AddComponent<AudioManager>();
            sounds.isSoundFX = true;
            sounds.audioClip.Add(new C2AudioClip { name = "beep", clip = Resources.Load<AudioClip>("Audio/beep"), volume = 1f });
            sounds.audioClip.Add(new C2AudioClip { name = "go", clip = Resources.Load<AudioClip>("Audio/go"), volume = 1f });
            soundObject.SetActive(true);

            var go = new GameObject("StartCountdown");
            go.SetActive(false);
            var countdown = go.AddComponent<StartCountdownIntegration>();
            // Adds three separate FSM components to one object; the integration only receives
            // references to them.
            countdown.mainFSM = go.AddComponent<PlayMakerFSM>();
            countdown.boostStateLabelFSM = go.AddComponent<PlayMakerFSM>();
            countdown.orientationChangeFSM = go.AddComponent<PlayMakerFSM>();
            countdown.startCountdownView = go.AddComponent<StartCountdownView>();
            countdown.SFX = sounds;
            go.SetActive(true);
            return sounds;
        }

        void MoveTo(Motorcycle bike, float z)
        {
            // Only z counts as distance along the track here; x is kept so the bike stays in its
            // lane, and y lifts it 1 above the road.
            bike.transform.position = new Vector3(bike.transform.position.x, 1f, z);
        }

        void CrossFinishLine(Motorcycle bike)
        {
            // Calls the trigger's handler directly with the bike's collider, so a crossing needs
            // no physics contact.
            finishLine.SendMessage("OnTriggerEnter", bike.GetComponent<BoxCollider>());
        }

        TrackVehicle Entry(Motorcycle bike)
        {
            // Track entries are keyed by the bike's Unity instance id.
            return track.GetVehicleByID(bike.GetInstanceID());
        }

        static void CountDown()
        {
            // As the pre-race panel does once the racers are on the track.
            LevelManager.Instance.StartRaceCountDown();
        }

        [Fact]
        public void G11_TheCountdownStartsTheRaceAndLapsPositionsAndTheFinishFollowTheBikes()
        {
            CountDown();
            EngineLoop.Step();
            // One frame after the countdown starts, the beep (clip 0) is already playing.
            Assert.True(countdownSounds.IsPlaying(0));

            // Three countdown steps one second apart, then the start.
            EngineLoop.Run(148);
            // After 149 frames, three countdown events have arrived but not the start, and the go
            // sound (clip 1) is still silent.
            Assert.Equal(new[] { "loaded", "countdown", "countdown", "countdown" }, raceEvents);
            Assert.False(player.IsRacing);
            Assert.False(countdownSounds.IsPlaying(1));
            // Two more frames, 151 in all, pass the three-second mark, and the start event
            // arrives.
            EngineLoop.Run(2);
            Assert.Equal("start", raceEvents[raceEvents.Count - 1]);
            Assert.True(player.IsRacing && rival.IsRacing);
            Assert.True(countdownSounds.IsPlaying(1));

            // Positions follow the distance run along the track.
            MoveTo(rival, 100f);
            MoveTo(player, 60f);
            EngineLoop.Run(20);
            // With the rival at 100 and the player at 60, the bike that has run more distance
            // holds the better position.
            Assert.Equal(2, Entry(player).RacePosition);
            Assert.Equal(1, Entry(rival).RacePosition);
            // Short of the finish line the lap counts up to its end: the bike nearer the line leads.
            MoveTo(rival, 8f);
            MoveTo(player, 5f);
            EngineLoop.Run(20);
            Assert.Equal(2, Entry(player).RacePosition);
            Assert.Equal(1, Entry(rival).RacePosition);

            // The finish line is armed five seconds after the start; crossing it and running on
            // starts the next lap.
            EngineLoop.Run(250);
            Assert.True(finishLine.GetComponent<BoxCollider>().enabled);
            // The player is placed at 390, near the lap's end, before crossing; then at 15, past
            // the line, its entry shows lap 2.
            MoveTo(player, 390f);
            EngineLoop.Run(10);
            CrossFinishLine(player);
            MoveTo(player, 15f);
            EngineLoop.Run(10);
            Assert.Equal(2, Entry(player).LapCount);
            Assert.Equal(1, Entry(player).RacePosition);
            // There is no finish yet: one crossing only completed the first lap, and the second
            // crossing below finishes the race.
            Assert.Empty(finishes);

            // Crossing after the last lap finishes the race for the player, in first place.
            MoveTo(player, 390f);
            EngineLoop.Run(10);
            CrossFinishLine(player);
            Assert.Single(finishes);
            Assert.Equal(1, finishes[0].PlayerFinishedPosition);
            // Race time has been set once the player finishes.
            Assert.True(Entry(player).RaceTime > System.DateTime.MinValue);
        }

        [Fact]
        public void PausingStopsTheRaceClockAndHoldsACrashedBikesRespawnUntilTheGameResumes()
        {
            CountDown();
            // 160 frames are past the start at 151, so both bikes are racing when the rival
            // crashes.
            EngineLoop.Run(160);
            bool restored = false;
            rival.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(racing => restored = true, true);

            // The rival crashes against the track; 50 frames later, before it is restored, the
            // game is paused.
            CrashTrigger.SendCrashMessage(rival, CrashResponsible.Track);
            EngineLoop.Run(50);
            PauseGame.Pause();
            // Race time is sampled at the moment of pausing; 150 paused frames must leave it
            // unchanged and hold back the restore event.
            System.TimeSpan raceTime = track.RaceTimeTimeSpan;
            EngineLoop.Run(150);

            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal(raceTime, track.RaceTimeTimeSpan);
            Assert.False(restored);

            PauseGame.Unpause();
            EngineLoop.Run(60);
            // 60 frames after resuming, the crashed rival has been restored and the clock has
            // moved on.
            Assert.True(restored);
            Assert.True(track.RaceTimeTimeSpan > raceTime);
        }

        [Fact]
        public void ARestartPutsTheBikesBackOnTheStartLineAndCountsDownAgain()
        {
            CountDown();
            EngineLoop.Run(160);
            MoveTo(player, 200f);
            EngineLoop.Run(20);
            // Cleared so that only the restart's countdown events are compared; no new "loaded"
            // arrives.
            raceEvents.Clear();

            // While racing, the barrier arm stands at 90 degrees.
            Assert.Equal(90f, barrier.localEulerAngles.x, 3);
            LevelManager.Instance.Restart();
            // One frame is enough for the restart to put the barrier, the bike and its distance
            // back.
            EngineLoop.Step();

            Assert.Equal(10f, barrier.localEulerAngles.x, 3);
            Assert.False(player.IsRacing);
            Assert.Equal(10f, player.transform.position.z, 3);
            Assert.Equal(0f, Entry(player).RunningDistance);
            EngineLoop.Run(150);
            // Restart, one step and 150 frames again make 151 frames, as in the first race, so the
            // start has arrived.
            Assert.Equal(new[] { "countdown", "countdown", "countdown", "start" }, raceEvents);
            Assert.True(player.IsRacing);
        }
    }
}
