/*
 * Sets up a race scene. It registers itself as a singleton and picks the track: one already held
 * by the level loader cache, otherwise the inspector asset. It seeds LevelManager with that track
 * and a default race event, and starts the track's background music under the LevelRoot object.
 * When the scene track was used and a LevelManager exists, Start fills the loader cache with
 * player and AI character and vehicle picks for every racer slot. It then waits half a second and
 * closes the load screen. Dependencies come lazily from C2gs singletons.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using System;
using System.Collections.Generic;
using System.Collections;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Interfaces;
using System.Linq;
using QuaraVio.Core.Effects;
using QuaraVio.Core.Audio;
using QuaraVio.ObmeZaWTCore.Controllers;

/// <summary>
/// Load track.
/// </summary>
public class LoadTrack : MonoBehaviour
{
    #region Private Members

    /// <summary>
    /// Shared by every racer slot, player and AI alike.
    /// </summary>
    [SerializeField]
    private CharacterAsset characterDefinition;

    /// <summary>
    /// Pool from which each slot's vehicle is drawn at random; it must not be empty when vehicles
    /// are assigned.
    /// </summary>
    [SerializeField]
    private MotorcycleAsset[] motorcyles = new MotorcycleAsset[0];

    [SerializeField]
    private SubActionFiredArgument[] racePickups = new SubActionFiredArgument[0];

    /// <summary>
    /// When true, slot 0 also goes to an AI racer.
    /// </summary>
    [SerializeField]
    private bool onlyAI;
    /// <summary>
    /// A single clip object, filled in Awake from the track's music path.
    /// </summary>
    C2AudioClip audioClip = new C2AudioClip();

    private List<IVehicleActionObject> vehicles;
    #endregion
    #region Inspector Fields

    [SerializeField]
    private TrackAsset trackDefinition;
    #endregion

    #region Protected Members
    /// <summary>
    /// The track in use, taken either from the loader cache or from trackDefinition in Awake.
    /// </summary>
    protected Track TrackInstance { get; set; }

    /// <summary>
    /// Set only when the scene track was used and a LevelManager was found; it enables vehicle
    /// assignment in Start.
    /// </summary>
    bool createVehiclesStart;

    #endregion

    #region Unity Members

    void Awake()
    {
        // Registered first, so other components can fetch this instance through C2gs.
        C2gs.RegisterSingleton<LoadTrack>(this);
        // A track already loaded into the cache takes priority over the inspector asset.
        if(this.LevelLoaderCache != null && this.LevelLoaderCache.CurrentTrack != null)
        {
            C2gs.Log("Used loaded track");
            this.TrackInstance = this.LevelLoaderCache.CurrentTrack;
        }

        if(this.TrackInstance == null)
        {
            C2gs.Log("Used scene track");
            this.TrackInstance = trackDefinition.Definition;
            if(LevelManagerIntance != null)
            {
                this.LevelManagerIntance.CurrentTrack = TrackInstance;
                // An existing event is kept. A new one copies its type and racer count from the
                // inspector track asset.
                if(LevelManagerIntance.CurrentEvent == null)
                {
                    LevelManagerIntance.CurrentEvent = new RaceEvent();
                    LevelManagerIntance.CurrentEvent.EventType = TrackDefinition.Definition.EventType;
                    LevelManagerIntance.CurrentEvent.TotalRacers = TrackDefinition.Definition.TotalRacers;

                }
                createVehiclesStart = true;

            }
        }

        // Music is set up only when an object tagged LevelRoot exists; the music object is
        // parented under it.
        var levelRoot = GameObject.FindGameObjectWithTag("LevelRoot");
        if (levelRoot != null)
        {
            var music = (GameObject)Instantiate(Resources.Load("StaticPrefabs/RaceBGM_v1_PREF"));
            music.transform.parent = levelRoot.transform;
            var manager = music.GetComponent<AudioManager>();
            // Clears the manager's clip list first, so only this track's clip is played.
            manager.ClearList();
            if (trackDefinition != null)
            {
                audioClip.name = trackDefinition.Definition.BackgroundMusicPath;
                // Loads from the Resources folder under "Music/"; for example, a path "TrackA"
                // loads "Music/TrackA".
                audioClip.clip = (AudioClip)Resources.Load(string.Format("Music/{0}", trackDefinition.Definition.BackgroundMusicPath));
                audioClip.volume = 1.0f;
                audioClip.pitch = 1.0f;
                // When no clip is found, an error is logged and nothing plays.
                if (audioClip.clip != null)
                {
                    audioClip.loop = true;
                    manager.AddClip(audioClip);
                    manager.SetVolume(0, 0);
                    manager.PlayAllClips();
                }
                else
                {
                    C2gs.LogError("No background music");
                }
            }
        }
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, which allows the delay at the end.
    /// </summary>
    IEnumerator Start()
    {
        if (createVehiclesStart)
        {
            if (this.LevelManagerIntance != null)
            {
                // Set only when a loader cache is registered.
                if (this.LevelLoaderCache != null)
                {
                    // Set only when a loader cache is registered.
                    LevelLoaderCache.RacePickups = RacePickups;
                }

                var characters = new List<CharacterBaseDefinition>();
                var aICharacters = new List<CharacterBaseDefinition>();
                var vehicles = new List<MotorcyleBaseDefinition>();
                var aiVehicles = new List<MotorcyleBaseDefinition>();
                // Without a loader cache no picks are made, and the lists above stay unused.
                if (this.LevelLoaderCache != null)
                {
                    var racers = TrackInstance.TotalRacers;
                    var pickups = LevelManager.PickupEffectsTrack(TrackInstance);
                    for (int i = 0; i < TrackInstance.TotalRacers; i++)
                    {
                        // Slot 0 is the player unless onlyAI is set. For example, TotalRacers 4
                        // gives 1 player and 3 AI, or 4 AI with onlyAI.
                        var isPlayer = i == 0 && !onlyAI;
                        if (isPlayer)
                        {
                            characters.Add(characterDefinition.Definition);
                            // Random.Range with ints excludes the upper bound, so any index from 0
                            // to Length-1 can be chosen.
                            vehicles.Add(Motorcyles[UnityEngine.Random.Range(0, Motorcyles.Length)].Definition);
                        }
                        else
                        {
                            aICharacters.Add(characterDefinition.Definition);
                            aiVehicles.Add(Motorcyles[UnityEngine.Random.Range(0, Motorcyles.Length)].Definition);
                        }
                    }
                    // These arrays replace whatever the cache held before.
                    LevelLoaderCache.ComputerCharacters = aICharacters.ToArray();
                    LevelLoaderCache.ComputerVehicles = aiVehicles.ToArray();
                    LevelLoaderCache.PlayerCharacters = characters.ToArray();
                    LevelLoaderCache.PlayerVehicles = vehicles.ToArray();
                }
            }
        }
        // Runs on every path, so the load screen always closes after 0.5 seconds.
        yield return new WaitForSeconds(0.5f);
        LoadScreenController.Instance.CloseLoadscreen();
    }

    #endregion
    #region Inspector Propierties

    /// <summary>
    /// Gets or sets the character definition.
    /// </summary>
    /// <value>The character definition.</value>
    public CharacterAsset CharacterDefinition
    {
        get
        {
            return characterDefinition;
        }
        set
        {
            characterDefinition = value;
        }
    }

    /// <summary>
    /// Gets or sets the motorcyles.
    /// </summary>
    /// <value>The motorcyles.</value>
    public MotorcycleAsset[] Motorcyles
    {
        get
        {
            return motorcyles;
        }
        set
        {
            motorcyles = value;
        }
    }

    /// <summary>
    /// Gets or sets the race pickups.
    /// </summary>
    /// <value>The race pickups.</value>
    public SubActionFiredArgument[] RacePickups
    {
        get
        {
            return racePickups;
        }
        set
        {
            racePickups = value;
        }
    }

    #endregion

    #region Dependency propierties

    /// <summary>
    /// Fetched from C2gs on first use and re-fetched while null.
    /// </summary>
    ILevelLoaderCache levelLoaderCache;

    /// <summary>
    /// Gets the level loader cache.
    /// </summary>
    /// <value>The level loader cache.</value>
    protected ILevelLoaderCache LevelLoaderCache
    {
        get
        {
            if (levelLoaderCache == null)
            {
                levelLoaderCache = C2gs.GetSingleton<ILevelLoaderCache>();
            }
            return levelLoaderCache;
        }
    }

    LevelManager levelManagerInstance;

    protected LevelManager LevelManagerIntance
    {
        get
        {
            // Also re-fetched when the cached manager reports itself disposed, so a replacement
            // LevelManager is picked up.
            if (levelManagerInstance == null || (levelManagerInstance != null && levelManagerInstance.IsDisposed))
            {
                levelManagerInstance = C2gs.GetSingleton<LevelManager>();
            }
            return levelManagerInstance;
        }
    }

    /// <summary>
    /// Gets or sets the track definition.
    /// </summary>
    /// <value>The track definition.</value>
    public TrackAsset TrackDefinition
    {
        get
        {
            return trackDefinition;
        }
        set
        {
            trackDefinition = value;
        }
    }

    #endregion
}
