/*
 * Runs the game's test and demo rig components through the engine loop together, feeding held keys
 * and a touch swipe, and checks that no exception reaches the console log. It also checks what a
 * few rigs produce. Each rig is built inactive so its fields are set before it comes alive.
 * Console output is redirected to a string buffer for the run and restored afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G38: the test and demo rigs of the game, run through the player loop.</summary>
    public class RaceTestRigTests
    {
        /// <summary>
        /// The object stays inactive while setUp assigns fields, so the component's Awake and
        /// OnEnable only run once activation sees a complete rig.
        /// </summary>
        static T Rig<T>(string name, Action<T> setUp = null) where T : MonoBehaviour
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var rig = go.AddComponent<T>();
            if (setUp != null)
            {
                setUp(rig);
            }
            go.SetActive(true);
            return rig;
        }

        static Transform Point(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            return go.transform;
        }

        [Fact]
        public void G38_TheRigsRunTheirMessagesWithoutFaultsAndDoWhatTheirKeysAndTargetsSay()
        {
            RaceRig.Start();
            // Faults in the rigs' messages are caught by the player loop and written to the log.
            var log = new StringWriter();
            TextWriter console = Console.Out;
            // The player loop writes caught faults to the console, so capturing Console.Out is how
            // the final assert sees them.
            Console.SetOut(log);
            TestRot lookAt;
            TestCameraFollow follow;
            TestResetPositionList list;
            TestEngineData engineData;
            WheelCollider rearWheel;
            try
            {
                var target = Point("Target", new Vector3(10f, 0f, 10f));
                var body = new GameObject("Body").AddComponent<Rigidbody>();
                rearWheel = new GameObject("RearWheel").AddComponent<WheelCollider>();

                Rig<DotProductTest>("DotProduct", r => { r.a = Point("A", Vector3.zero); r.b = target; });
                Rig<AddForceTest>("AddForce", r => r.target = body);
                Rig<TestRotation>("Rotation", r => r.gameObject.AddComponent<Rigidbody>());
                lookAt = Rig<TestRot>("LookAt", r => r.target = target);
                Rig<TestVector>("Vector");
                follow = Rig<TestCameraFollow>("CameraFollow", r => { r.Target = target.gameObject; r.PositionOffset = new Vector3(0f, 5f, -10f); });
                Rig<TestGroundAlignment>("GroundAlignment");
                Rig<VehicleTest>("Vehicle", r => { r.rearWheel = rearWheel; r.vehicleRigidBody = body; r.motorTorque = 300f; });
                Rig<SwipeTest>("Swipe");
                Rig<TestTime>("Time");
                Rig<TestStream>("Stream");
                Rig<TestInstantiate>("Instantiate");
                list = Rig<TestResetPositionList>("ResetPositionList", r => r.scrollBar = r.gameObject.AddComponent<Scrollbar>());
                Rig<TestShader>("Shader", r => r.gameObject.AddComponent<MeshRenderer>());
                engineData = Rig<TestEngineData>("EngineData");
                Rig<DeltaDNATest>("DeltaDNA");
                Rig<AndroidAnalyticsTest>("AndroidAnalytics");
                Rig<UnityAdsTest>("UnityAds");
                Rig<TestCharacterLoader>("CharacterLoader");
                Rig<TestDialogBox>("DialogBox");
                Rig<TestDialog>("Dialog");
                Rig<TestSpecialTournament>("SpecialTournament");
                Rig<ResetTournamentProfileTest>("ResetTournamentProfile");
                Rig<ProfileDataMapperTest>("ProfileDataMapper");
                Rig<TestProfiles>("Profiles");
                Rig<TestButtonEvent>("ButtonEvent");
                Rig<TestDebugEnable>("DebugEnable");
                Rig<GroundBoostTest>("GroundBoost");

                // W and M stay held for every later frame; the touch begins at the origin and then
                // moves 100 up, making a swipe over ten frames.
                Input.SetKey(KeyCode.W, true);
                Input.SetKey(KeyCode.M, true);
                Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began, position = Vector2.zero });
                EngineLoop.Run(5);
                Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Moved, position = new Vector2(0f, 100f) });
                EngineLoop.Run(5);

                // The audio rig stops game time as it starts, so it comes last.
                Rig<AudioTest>("Audio");
                EngineLoop.Run(2);
            }
            finally
            {
                // Restoring the console in finally keeps later tests' output visible even if
                // building a rig throws.
                Console.SetOut(console);
            }

            Assert.DoesNotContain("Exception", log.ToString());
            // The follow rig's target at (10, 0, 10) plus its offset (0, 5, -10) gives (10, 5, 0).
            Assert.Equal(new Vector3(10f, 5f, 0f), follow.transform.position);
            Assert.Equal(300f, rearWheel.motorTorque);
            Assert.Equal(1f, list.scrollBar.value);
            // From the origin toward (10, 0, 10), the yaw is atan2(10, 10), which is 45 degrees.
            Assert.Equal(45f, lookAt.transform.eulerAngles.y, 1);
            Assert.Equal(0f, engineData.CurrentRPM);
            // Time scale is still zero from the audio rig added last, which is why it had to come
            // after the input frames.
            Assert.Equal(0f, Time.timeScale);
        }
    }
}
