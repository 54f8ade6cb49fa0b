using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Effects;
using QuaraVio.Core.Map;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Spline;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Tests.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// The race as the game reaches it: the first scene's GameSetup on a fresh device, the bike
    /// and rider prefabs at the Resources paths the shipped catalogue and events name, and the
    /// map and track scenes' objects built when the engine reports each scene loaded. The race
    /// itself is set up by LevelManager from an event of the shipped data.
    /// </summary>
    internal static class RaceRig
    {
        public const float TrackLength = 400f;
        public const float LaneRadius = 3f;
        public const float SubLaneSeparation = 1.5f;
        /// <summary>The map point whose events the map scene holds.</summary>
        public const string MapPoint = "MapPoints/Point1_1";
        /// <summary>The bike frames the shipped catalogue names, placed at their Resources paths.</summary>
        public static readonly string[] BikeFrames = { "RustyBike_PREF", "DesertRacer_PREF", "DuneRunner_PREF" };

        /// <summary>What else the track scene holds beyond the track, its camera and the HUD; set per test.</summary>
        public static Action TrackScene;

        /// <summary>Builds each scene's objects when the engine reports the scene loaded.</summary>
        class SceneObjects : MonoBehaviour
        {
            void OnLevelWasLoaded(int level)
            {
                // A scene added over the active one (the store over a kept map) holds none of these.
                if (level != Application.loadedLevel)
                {
                    return;
                }
                string scene = SceneManager.GetActiveScene().name;
                if (scene == SyncLevelLoader.MapSceneName)
                {
                    Map();
                }
                else if (LevelManager.Instance != null && LevelManager.Instance.CurrentTrack != null && scene == LevelManager.Instance.CurrentTrack.TrackSceneName)
                {
                    Track();
                }
            }
        }

        public static ProfileManager Profiles
        {
            get { return Quavarel.Resolve<ProfileManager>(); }
        }

        /// <summary>
        /// The game's start on a fresh device, offline and unpaused: GameSetup composes it and
        /// the level manager loads the map.
        /// </summary>
        public static void Start(bool newPlayer = true)
        {
            EngineLoop.Reset();
            Application.internetReachability = NetworkReachability.NotReachable;
            PauseGame.Unpause();
            TrackScene = null;
            if (newPlayer)
            {
                PlayerPrefs.DeleteAll();
                // The profile manager keeps the profile it loaded for the whole process: a new player has none yet.
                if (Quavarel.CanResolve<ProfileManager>())
                {
                    Profiles.CurrentPlayerProfile = null;
                    Profiles.CurrentRaceEventProfile = null;
                    Profiles.CurrentTournamentProfile = null;
                }
                new RepositoryMapInfoList().DeleteById(string.Empty);
            }
            // As in a new process, the experience manager GameSetup makes finds no table repository
            // of an earlier start, the map no level info of an earlier map (neither registered nor
            // held by the map controllers), and the balance tables are read again.
            Quavarel.UnregisterSingleton<IRepositoryExperienceTables>();
            Quavarel.UnregisterSingleton<MapLevelInfo>();
            typeof(MapController).GetField("mapLevel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GlobalBalanceDataManager.ClearData();
            foreach (string frame in BikeFrames)
            {
                Place("Vehicles/" + frame, Bike(frame));
            }
            foreach (string rider in new[] { "Rookie", "Rosa" })
            {
                Place("Characters/" + rider, Rider(rider));
            }
            // The loading screen's static prefab: its root and its state machine.
            StartAndDataScene.PlacedPrefab("StaticPrefabs/LoadingScreen_v3_PREF", go =>
            {
                var loading = go.AddComponent<LoadScreenController>();
                loading.root = new GameObject("Root");
                loading.root.transform.SetParent(go.transform);
                loading.mainFSM = ResultsAndUiScene.Fsm(go.transform);
            });
            // The effects manager's static prefab, with its (empty) effect pool.
            StartAndDataScene.PlacedPrefab("StaticPrefabs/FxManager_v1_PREF", go =>
            {
                var pool = go.AddComponent<PreAllocatedObjectManager>();
                pool.objectPools = new ObjectPool[0];
                go.AddComponent<C2EffectsController>().effectPool = pool;
            });
            // The tricks controller's static prefab, with its tricks table.
            StartAndDataScene.PlacedPrefab("StaticPrefabs/TricksController_v1_PREF", go => Inspector.Set(go.AddComponent<TricksController>(), "tricks", new[]
            {
                new Trick { Type = TrickType.BackFlip, BaseScore = 100f, BaseTurboAdd = 0.5f },
                new Trick { Type = TrickType.Wheelie, BaseScore = 20f, BaseTurboAdd = 0.25f },
            }));
            var scenes = new GameObject("SceneObjects");
            scenes.AddComponent<SceneObjects>();
            UnityEngine.Object.DontDestroyOnLoad(scenes);
            new GameObject("GameSetup") { tag = "GameSetup" }.AddComponent<GameSetup>();
            EngineLoop.Step();
            LevelManager.Instance.LoadMap();
            EngineLoop.Run(40);
        }

        /// <summary>The map point's first event, as the map holds it once the events table is read.</summary>
        public static RaceEvent MapEvent()
        {
            return UnityEngine.Object.FindObjectOfType<MapPointTouch>().RaceEvents[0].Definition;
        }

        /// <summary>A finger on the right of the screen drags from one point to another and lets go.</summary>
        public static void Swipe(Vector2 from, Vector2 to)
        {
            Input.SetTouches(new Touch { fingerId = 1, position = from, phase = TouchPhase.Began });
            EngineLoop.Step();
            Input.SetTouches(new Touch { fingerId = 1, position = to, deltaPosition = to - from, phase = TouchPhase.Moved });
            EngineLoop.Step();
            Input.SetTouches(new Touch { fingerId = 1, position = to, phase = TouchPhase.Ended });
            EngineLoop.Step();
            Input.SetTouches();
            EngineLoop.Step();
        }

        /// <summary>The bike thrown eight above where it rides, as off a ramp.</summary>
        public static void Jump(Motorcycle bike)
        {
            bike.transform.position += Vector3.up * 8f;
            EngineLoop.Step();
        }

        /// <summary>Turns the bike about its right axis, as the flip torque does: negative pitches the nose up.</summary>
        public static void Pitch(Motorcycle bike, float degrees)
        {
            bike.transform.rotation = Quaternion.Euler(degrees, 0f, 0f);
            EngineLoop.Step();
        }

        /// <summary>The bike back on the road, upright.</summary>
        public static void Land(Motorcycle bike)
        {
            bike.transform.rotation = Quaternion.identity;
            bike.transform.position = new Vector3(bike.transform.position.x, 1f, bike.transform.position.z);
            EngineLoop.Step();
        }

        /// <summary>The action of the type that the game joined to the bike.</summary>
        public static T Action<T>(Motorcycle bike)
        {
            return bike.ActionProcessor.FrameActions.OfType<T>().Concat(bike.ActionProcessor.FixedTimeActions.OfType<T>()).First();
        }

        // ---------------------------------------------------------------- prefabs

        /// <summary>A prefab built inactive, placed at its Resources path, then switched on as a prefab asset is.</summary>
        static void Place(string path, GameObject prefab)
        {
            Resources.PlaceForTests(path, prefab);
            prefab.SetActive(true);
        }

        static Transform Point(string name, Transform parent, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.localPosition = position;
            return go.transform;
        }

        static WheelCollider Wheel(string name, Transform parent, float z)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(0f, -0.5f, z);
            return go.AddComponent<WheelCollider>();
        }

        public static VehicleGear Gear(float minSpeed, float maxSpeed, float torque)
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
        /// A bike frame prefab: body and collider on the vehicle layer, the mesh with its wheelie
        /// pivot, the rider's and the bomb's points, two wheels, the player's enhancement props,
        /// its parameters and three gears.
        /// </summary>
        static GameObject Bike(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.layer = Layers.Vehicle;
            go.AddComponent<Rigidbody>().mass = 200f;
            go.AddComponent<BoxCollider>();
            var mesh = new GameObject("Mesh");
            mesh.transform.SetParent(go.transform);
            var moto = go.AddComponent<Motorcycle>();
            Inspector.Set(moto, "referencePoints", new[]
            {
                new ActionObjectReferencePoint { Id = "PivotPoint", PointTransform = Point("PivotPoint", mesh.transform, Vector3.zero) },
                new ActionObjectReferencePoint { Id = "CharacterPosition", PointTransform = Point("CharacterPosition", go.transform, Vector3.up) },
                new ActionObjectReferencePoint { Id = "BombPosition", PointTransform = Point("BombPosition", go.transform, Vector3.back * 1.5f) },
            });
            Inspector.Set(moto, "vehicleConfig", new BikeConfig
            {
                FrontWheels = new[] { Wheel("FrontWheel", go.transform, 1f) },
                BackWheels = new[] { Wheel("BackWheel", go.transform, -1f) },
            });
            moto.shieldEnhancementProp.propPrefab = Prop("ShieldEnhancement_PREF");
            moto.speedEnhancementProp.propPrefab = Prop("SpeedEnhancement_PREF");
            // Speed, acceleration, handling and turbo, each at its first level.
            moto.MotoParts.VehicleParameters = new[] { Parameter(1f, 1f), Parameter(1f, 1f), Parameter(1f, 0.5f), Parameter(1f, 1f) };
            Inspector.Set(moto, "bikeParams", new BikeParams { Gears = new[] { Gear(0f, 30f, 300f), Gear(25f, 60f, 200f), Gear(55f, 90f, 100f) } });
            return go;
        }

        /// <summary>An enhancement prop's prefab asset, which the bike's prefab names.</summary>
        static GameObject Prop(string name)
        {
            var prop = new GameObject(name);
            Resources.PlaceForTests("Props/" + name, prop);
            return prop;
        }

        /// <summary>A rider prefab: the character with its animator and its ragdoll.</summary>
        static GameObject Rider(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<Animator>();
            go.AddComponent<RagdollManager>();
            go.AddComponent<Character>();
            return go;
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>
        /// The map scene: the balance data manager, the map with the one point whose events the
        /// game ships, the rider's avatar on it, the map HUD's view model and the scene notifier.
        /// </summary>
        static void Map()
        {
            new GameObject("Balance").AddComponent<GlobalBalanceDataManager>();
            ResultsAndUiScene.Prefab("MapHUD", go =>
            {
                go.AddComponent<MapViewModel>();
                go.AddComponent<EventViewModel>();
            });
            ResultsAndUiScene.Prefab("Map", go =>
            {
                var point = new GameObject("Point1").AddComponent<NitroMapPoint>();
                point.transform.SetParent(go.transform);
                point.pointId = "1-1";
                point.state = MapPointState.Unlocked;
                point.left = new MapPoint.MapPath();
                point.right = new MapPoint.MapPath();
                ResultsAndUiScene.Prefab("Touch", touch =>
                {
                    touch.AddComponent<MapGesturesTouch>();
                    Inspector.Set(touch.AddComponent<MapPointTouch>(), "pointDefinition", Resources.Load<MapPointAsset>(MapPoint));
                }, point.transform);
                var map = go.AddComponent<NitroMapController>();
                map.points = new MapPoint[] { point };
                map.startingPoint = point;
                go.AddComponent<MapAvatarController>();
            });
            new GameObject("SceneLoaded").AddComponent<SceneLoaderNotifier>();
        }

        /// <summary>
        /// The track scene: the track section (two lanes side by side, the bikes starting on the
        /// first, the distance lane, the start and finish line points, the road's collider under
        /// them, its surface level with the splines), the race camera, the HUD's view model, the
        /// loop track controller, what the test adds, and the level notifier.
        /// </summary>
        static void Track()
        {
            var level = new GameObject("Level") { tag = "LevelRoot" }.transform;
            var section = ResultsAndUiScene.Prefab("Track_PREF", go =>
            {
                var config = go.AddComponent<TrackConfig>();
                config.Lanes = new List<TrackLane> { Lane("Lane0", go.transform, 0f), Lane("Lane1", go.transform, 8f) };
                config.DistanceLanes = new List<TrackLaneBase> { Lane("DistanceLane", go.transform, 0f) };
                config.ReferencePoints = new[]
                {
                    new ActionObjectReferencePoint { Id = "StartPosition", PointTransform = Point("Start", go.transform, new Vector3(0f, 0f, 10f)) },
                    new ActionObjectReferencePoint { Id = "FinishLinePosition", PointTransform = Point("FinishLine", go.transform, new Vector3(0f, 0f, 10f)) },
                };
                var road = Point("Road", go.transform, new Vector3(4f, -0.5f, TrackLength / 2f)).gameObject;
                road.layer = (int)LayerUsage.Floor;
                road.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, TrackLength);
            }, level);
            RaceCamera();
            ResultsAndUiScene.Prefab("GameHud", go => go.AddComponent<GameHudViewModel>(), level);
            ResultsAndUiScene.Prefab("TrackController", go => Inspector.Set(go.AddComponent<TrackLoopController>(), "trackPrefabInstance", section), level);
            if (TrackScene != null)
            {
                TrackScene();
            }
            new GameObject("LevelLoaded").AddComponent<LevelLoaderNotifier>();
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

        static TrackLane Lane(string name, Transform parent, float x)
        {
            return new TrackLane
            {
                Spline = Spline(name, parent, x, 0f, TrackLength),
                ISplineTypeString = MegaShapeSplineProcessor.FULL_TYPE_NAME,
                Radius = LaneRadius,
                SubLaneSeparation = SubLaneSeparation,
            };
        }

        /// <summary>
        /// The race camera rig: the main camera under its shake parent, a chase preset, and the
        /// intro animator that flies the camera along the track.
        /// </summary>
        static void RaceCamera()
        {
            ResultsAndUiScene.Prefab("RaceCamera", rig =>
            {
                var shake = new GameObject("CameraShake").transform;
                shake.SetParent(rig.transform);
                var cameraObject = new GameObject("MainCamera") { tag = "MainCamera" };
                cameraObject.transform.SetParent(shake);
                var toggler = rig.AddComponent<ToggleCameras>();
                toggler.mainCamera = cameraObject.AddComponent<Camera>();
                var chase = new GameObject("ChaseCamera");
                chase.transform.SetParent(rig.transform);
                toggler.cameras = new[] { chase.AddComponent<Camera>() };
                var path = new GameObject("CameraPath").transform;
                path.SetParent(rig.transform);
                var animator = rig.AddComponent<QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator>();
                Inspector.Set(animator, "cameraToggler", toggler);
                Inspector.Set(animator, "animationParent", path);
                Inspector.Set(animator, "mainCameraParent", shake);
            });
        }

        // ---------------------------------------------------------------- the race

        /// <summary>
        /// A race that LevelManager set up on the loaded track scene: the player's bike and the
        /// rival's, spawned from their prefabs with the actions the game joined to them.
        /// </summary>
        public class Race
        {
            public TrackLoopController Track;
            public Motorcycle Player;
            public Motorcycle Rival;

            /// <summary>
            /// From the start, the map point's event loaded with its track scene, which holds what
            /// trackScene builds, until the racers are on the track.
            /// </summary>
            public static Race Load(Action trackScene = null, bool newPlayer = true)
            {
                Start(newPlayer);
                return Next(trackScene, MapEvent(), false);
            }

            /// <summary>
            /// The event loaded with its track scene from where the game is (or the one the game
            /// is loading, given none), until the racers are on the track.
            /// </summary>
            public static Race Next(Action trackScene, RaceEvent raceEvent, bool tournament)
            {
                TrackScene = trackScene;
                if (raceEvent != null)
                {
                    LevelManager.Instance.LoadEvent(raceEvent, tournament, true);
                }
                EngineLoop.Run(40);
                var race = new Race { Track = UnityEngine.Object.FindObjectOfType<TrackLoopController>() };
                race.Player = (Motorcycle)race.Track.PlayerVehicle;
                race.Rival = race.Track.TrackVehiclesCache.Select(v => v.Vehicle).OfType<Motorcycle>().FirstOrDefault(v => !v.IsPlayer);
                return race;
            }

            /// <summary>Starts the race as the end of the countdown does, and lets the start boost run out.</summary>
            public void Go()
            {
                Track.StartRace();
                EngineLoop.Run(200);
            }

            public TrackVehicle Entry(Motorcycle bike)
            {
                return Track.GetVehicleByID(bike.GetInstanceID());
            }
        }
    }
}
