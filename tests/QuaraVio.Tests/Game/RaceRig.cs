using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.Trace;
using QuaraVio.NitroChimpWT.Adapters.Spline;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.Tests.Core;
using UnityEngine;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// Builds what the race scenes hold, the way the scenes and prefabs would: the first scene's
    /// setup with the race services GameSetup registers, a loop track whose lanes are MegaShape
    /// splines, and bikes (built inactive, serialized fields set, then switched on).
    /// </summary>
    internal static class RaceRig
    {
        public const float TrackLength = 400f;
        public const float LaneRadius = 3f;
        public const float SubLaneSeparation = 1.5f;

        /// <summary>
        /// The first scene: GameSetup composing the services, with the static components of the
        /// race (the rest need prefabs that are not written) and a plain trace instead of the
        /// analytics SDK.
        /// </summary>
        internal class RaceSetup : GameSetup
        {
            protected override ITrace CreateTraceProvider()
            {
                return new C2Trace();
            }

            protected override List<SetupStaticPrefab> CreateStaticPrefabList()
            {
                return new List<SetupStaticPrefab>
                {
                    new SetupStaticPrefab { ComponentType = typeof(AsyncStoreLoader), IsPersistent = true },
                    new SetupStaticPrefab { ComponentType = typeof(QuaraVio.NitroChimpWT.Adapters.Animation.TweenAdapter) },
                    new SetupStaticPrefab { ComponentType = typeof(AsyncLevelLoader) },
                    new SetupStaticPrefab { ComponentType = typeof(PickupTransformCollector) },
                    new SetupStaticPrefab { ComponentType = typeof(LevelManager), PrefabPath = "StaticPrefabs/LevelManager_v1_PREF", IsPersistent = true },
                    new SetupStaticPrefab { ComponentType = typeof(TricksController), PrefabPath = "StaticPrefabs/TricksController_v1_PREF" },
                };
            }
        }

        /// <summary>Starts the first scene offline, with fresh preferences and the game unpaused.</summary>
        public static GameObject Start()
        {
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            Application.internetReachability = NetworkReachability.NotReachable;
            PauseGame.Unpause();
            var setup = new GameObject("GameSetup") { tag = "GameSetup" };
            setup.AddComponent<RaceSetup>();
            EngineLoop.Step();
            return setup;
        }

        /// <summary>
        /// A single race on a track scene, as the game data holds it: the track asset with its
        /// scene and laps, the event's own laps and racers, and its rivals' riders and bikes.
        /// </summary>
        public static RaceEvent Event(string trackScene, int laps, int racers, params string[] rivals)
        {
            var trackAsset = ScriptableObject.CreateInstance<TrackAsset>();
            trackAsset.Definition = new Track
            {
                Name = trackScene,
                TrackSceneName = trackScene,
                TotalLaps = 1,
                TotalRacers = 1,
                DefaultSurfaceType = SurfaceType.Asphalt,
                PickupTypes = new[] { PickupEffectType.Chilli, PickupEffectType.SuperChilli, PickupEffectType.Shield },
                RewardCaps = new[] { RewardCap.DefaultRewardCap(), RewardCap.DefaultRewardCap(), RewardCap.DefaultRewardCap() },
            };
            var characters = new List<CharacterAsset>();
            foreach (string rival in rivals)
            {
                var character = ScriptableObject.CreateInstance<CharacterAsset>();
                character.Definition = new CharacterBaseDefinition { Id = rival, Name = rival };
                characters.Add(character);
            }
            var bike = ScriptableObject.CreateInstance<MotorcycleAsset>();
            bike.Definition = new MotorcyleBaseDefinition { Id = "RivalBike" };
            return new RaceEvent
            {
                Name = trackScene + " cup",
                EventType = TrackEventType.SpeedCup,
                EventTrack = trackAsset,
                TotalLaps = laps,
                TotalRacers = racers,
                EventCharacters = characters.ToArray(),
                EventVehicles = new[] { bike },
            };
        }

        /// <summary>A straight MegaShape spline along z, from z0 to z1 at lateral offset x.</summary>
        public static MegaShape Spline(string name, Transform parent, float x, float z0, float z1)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            var shape = go.AddComponent<MegaShape>();
            var spline = new MegaSpline();
            float third = (z1 - z0) / 3f;
            spline.knots.Add(new MegaKnot { p = new Vector3(x, 0f, z0), invec = new Vector3(x, 0f, z0 - third), outvec = new Vector3(x, 0f, z0 + third) });
            spline.knots.Add(new MegaKnot { p = new Vector3(x, 0f, z1), invec = new Vector3(x, 0f, z1 - third), outvec = new Vector3(x, 0f, z1 + third) });
            shape.splines.Add(spline);
            return shape;
        }

        public static TrackLane Lane(MegaShape spline)
        {
            return new TrackLane
            {
                Spline = spline,
                ISplineTypeString = MegaShapeSplineProcessor.FULL_TYPE_NAME,
                Radius = LaneRadius,
                SubLaneSeparation = SubLaneSeparation,
            };
        }

        static Transform Point(string name, Transform parent, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = position;
            return go.transform;
        }

        /// <summary>
        /// The track scene: the track section (its TrackConfig with two lanes side by side, the
        /// bikes starting on the first, the distance lane, the start and finish line points), the
        /// race camera and the loop track controller.
        /// </summary>
        public static TrackLoopController Track()
        {
            var section = new GameObject("Track_PREF");
            section.SetActive(false);
            var config = section.AddComponent<TrackConfig>();
            config.Lanes = new List<TrackLane>
            {
                Lane(Spline("Lane0", section.transform, 0f, 0f, TrackLength)),
                Lane(Spline("Lane1", section.transform, 8f, 0f, TrackLength)),
            };
            config.DistanceLanes = new List<TrackLaneBase> { Lane(Spline("DistanceLane", section.transform, 0f, 0f, TrackLength)) };
            config.ReferencePoints = new[]
            {
                new ActionObjectReferencePoint { Id = "StartPosition", PointTransform = Point("Start", section.transform, new Vector3(0f, 0f, 10f)) },
                new ActionObjectReferencePoint { Id = "FinishLinePosition", PointTransform = Point("FinishLine", section.transform, new Vector3(0f, 0f, 10f)) },
            };
            section.SetActive(true);

            RaceCamera();

            var controllerObject = new GameObject("TrackController");
            controllerObject.SetActive(false);
            var controller = controllerObject.AddComponent<TrackLoopController>();
            Inspector.Set(controller, "trackPrefabInstance", section);
            controllerObject.SetActive(true);
            return controller;
        }

        /// <summary>The race camera rig, which flies the main camera along the track in the intro.</summary>
        static void RaceCamera()
        {
            var rig = new GameObject("RaceCamera");
            rig.SetActive(false);
            var cameraObject = new GameObject("MainCamera") { tag = "MainCamera" };
            cameraObject.transform.SetParent(rig.transform);
            var toggler = rig.AddComponent<ToggleCameras>();
            toggler.mainCamera = cameraObject.AddComponent<Camera>();
            var preset = new GameObject("ChaseCamera");
            preset.transform.SetParent(rig.transform);
            toggler.cameras = new[] { preset.AddComponent<Camera>() };
            var animator = rig.AddComponent<QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator>();
            Inspector.Set(animator, "cameraToggler", toggler);
            Inspector.Set(animator, "animationParent", new GameObject("CameraPath").transform);
            rig.SetActive(true);
        }

        static WheelCollider Wheel(string name, Transform parent, float z)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(0f, -0.5f, z);
            return go.AddComponent<WheelCollider>();
        }

        static VehicleGear Gear(float minSpeed, float maxSpeed, float torque)
        {
            return new VehicleGear { MinSpeed = minSpeed, MaxSpeed = maxSpeed, Torque = torque, UpShiftRPM = 0.9f, DownShiftRPM = 0.3f, RpmTime = 1f, ClutchDelay = 0.1f, DecelerationRPMDamp = 1f };
        }

        static VehicleParameter Parameter(float value, float secondaryValue)
        {
            return new VehicleParameter
            {
                InitialLevel = 1,
                MaxLevel = 10,
                FirstParameterValue = value,
                LastParameterValue = value,
                FirstSecondaryParameterValue = secondaryValue,
                LastSecondaryParameterValue = secondaryValue,
            };
        }

        /// <summary>
        /// A bike as its frame prefab holds it (body, collider, two wheels, three gears) on the
        /// vehicle layer, with its rider and the rider's definition, and its parts loaded as
        /// LevelManager loads them.
        /// </summary>
        public static Motorcycle Bike(string name, bool player, AIProfile aiProfile = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.layer = Layers.Vehicle;
            go.AddComponent<Rigidbody>().mass = 200f;
            go.AddComponent<BoxCollider>();
            // The frame's mesh turns about its pivot point in a wheelie.
            var mesh = new GameObject("Mesh");
            mesh.transform.SetParent(go.transform);
            var pivot = new GameObject("PivotPoint");
            pivot.transform.SetParent(mesh.transform);
            var moto = go.AddComponent<Motorcycle>();
            // Bombs are dropped from a point behind the rider.
            var bombPoint = Point("BombPosition", go.transform, Vector3.back * 1.5f);
            Inspector.Set(moto, "referencePoints", new[]
            {
                new ActionObjectReferencePoint { Id = "PivotPoint", PointTransform = pivot.transform },
                new ActionObjectReferencePoint { Id = "BombPosition", PointTransform = bombPoint },
            });
            Inspector.Set(moto, "vehicleConfig", new BikeConfig
            {
                FrontWheels = new[] { Wheel("FrontWheel", go.transform, 1f) },
                BackWheels = new[] { Wheel("BackWheel", go.transform, -1f) },
            });
            // The frame prefab holds the player's enhancement props (the shield and the thrusters).
            moto.shieldEnhancementProp.propPrefab = new GameObject("ShieldEnhancement_PREF");
            moto.speedEnhancementProp.propPrefab = new GameObject("SpeedEnhancement_PREF");
            // Speed, acceleration, handling and turbo, each at its first level.
            moto.MotoParts.VehicleParameters = new[] { Parameter(1f, 1f), Parameter(1f, 1f), Parameter(1f, 0.5f), Parameter(1f, 1f) };
            Inspector.Set(moto, "bikeParams", new BikeParams { Gears = new[] { Gear(0f, 30f, 300f), Gear(25f, 60f, 200f), Gear(55f, 90f, 100f) } });
            go.SetActive(true);

            // The rider, as LoadCharacterAction puts it on the bike.
            var riderObject = new GameObject(name + "Rider");
            riderObject.transform.SetParent(go.transform);
            moto.Character = riderObject.AddComponent<Character>();

            moto.IsPlayer = player;
            moto.CharacterDefinition = new CharacterBaseDefinition { CharacterAIProfile = aiProfile ?? new AIProfile() };
            moto.LoadVehiclePartsAsync(new[] { new VehiclePart { Handling = 4f } }, false, null);
            return moto;
        }

        /// <summary>
        /// The actions the bike's prefab runs on it, joined as the prefab joins them: spline lane
        /// changes, snapping to the track, gears, pickups, respawn, surface and ground detection,
        /// wheelies, flips and the trick totals, and for the player the input action that drives
        /// them.
        /// </summary>
        public class Rider
        {
            public Motorcycle Bike;
            public ChangeLaneSplineAction Lanes;
            public VehicleSnapTrackLaneAction Snap;
            public ChangeGearAction Gears;
            public PickupEffectsAction Pickups;
            public VehicleRespawnAction Respawn;
            public ChangeSurfaceFrictionAction Surface;
            public WheelieAction Wheelie;
            public FlipAction Flip;
            public PlayerInputAction Input;
            public TricksControllerAction Tricks;
            public DetectEnviromentAction Detect;
            public OvertakeAction Overtake;
            public AIInputAction2 AI;
        }

        public static Rider Ride(Motorcycle bike)
        {
            var rider = new Rider
            {
                Bike = bike,
                Lanes = new ChangeLaneSplineAction(),
                Gears = new ChangeGearAction(),
                Pickups = new PickupEffectsAction(),
                Respawn = new VehicleRespawnAction(),
                Surface = new ChangeSurfaceFrictionAction(),
                Wheelie = new WheelieAction(),
                Flip = new FlipAction(),
            };
            rider.Snap = new VehicleSnapTrackLaneAction { ChangeLaneComponent = rider.Lanes };
            bike.ChangeLaneComponent = rider.Lanes;
            var processor = bike.ActionProcessor;
            processor.AddAction(rider.Lanes);
            processor.AddAction(rider.Snap);
            processor.AddAction(rider.Gears);
            processor.AddAction(rider.Pickups);
            processor.AddAction(rider.Respawn);
            processor.AddAction(rider.Surface);
            processor.AddAction(rider.Wheelie);
            processor.AddAction(rider.Flip);
            rider.Tricks = new TricksControllerAction { TrickDispatcherEventAggregator = processor.ActionObjectEventAggregator, IsPlayerAction = bike.IsPlayer };
            processor.AddAction(rider.Tricks);
            if (bike.IsPlayer)
            {
                rider.Input = new PlayerInputAction
                {
                    ChangeLaneComponent = rider.Lanes,
                    ChangeGearComponent = rider.Gears,
                    SnapToTrackAction = rider.Snap,
                    WheelieActionComponent = rider.Wheelie,
                    FlipActionComponent = rider.Flip,
                };
                processor.AddAction(rider.Input);
            }
            return rider;
        }

        /// <summary>The rival's computer driver, joined to the bike's actions as its prefab joins it.</summary>
        public static void Drive(Rider rider)
        {
            rider.Detect = new DetectEnviromentAction();
            rider.Overtake = new OvertakeAction { DetectEnviromentComponent = rider.Detect };
            rider.AI = new AIInputAction2
            {
                ChangeGearComponent = rider.Gears,
                ChangeLaneComponent = rider.Lanes,
                FlipActionComponent = rider.Flip,
                WheelieActionComponent = rider.Wheelie,
                DetectEnviromentComponent = rider.Detect,
                OvertakeComponent = rider.Overtake,
            };
            rider.Bike.ActionProcessor.AddAction(rider.Detect);
            rider.Bike.ActionProcessor.AddAction(rider.Overtake);
            rider.Bike.ActionProcessor.AddAction(rider.AI);
        }

        /// <summary>
        /// A race on the track scene of a two-lap event: the player and a rival (driven by the
        /// computer when it has an AI profile) spawned and loaded on the track as LevelManager
        /// does, ready for the start; trackScene builds what else the track scene holds.
        /// </summary>
        public class Race
        {
            public TrackLoopController Track;
            public Rider Player;
            public Rider Rival;

            public static Race Load(AIProfile rivalProfile = null, System.Action trackScene = null)
            {
                Start();
                LevelManager.Instance.LoadEvent(Event("Track01_SCN", 2, 2, "Rival1"), false, false);
                var race = new Race { Track = RaceRig.Track() };
                if (trackScene != null)
                {
                    trackScene();
                }
                race.Player = Ride(Bike("Player", true));
                race.Rival = Ride(Bike("Rival", false, rivalProfile));
                if (rivalProfile != null)
                {
                    Drive(race.Rival);
                }
                EngineLoop.Step();
                race.Track.LoadTrack(LevelManager.Instance.CurrentTrack, new List<IVehicleActionObject> { race.Player.Bike, race.Rival.Bike });
                return race;
            }

            /// <summary>Starts the race as the end of the countdown does, and lets the start boost run out.</summary>
            public void Go()
            {
                Track.StartRace();
                EngineLoop.Run(200);
            }

            public TrackVehicle Entry(Rider rider)
            {
                return Track.GetVehicleByID(rider.Bike.GetInstanceID());
            }
        }
    }
}
