/*
 * Offers two editor context-menu actions: fetching AI racer profiles through a player-profile
 * agent resolved from C2gs, and spawning a vehicle with rider for each fetched profile. Fetching
 * runs only when instanceDirectlyFromAzure is set. The agent's callback stores a list of table
 * rows whose vehicle and character fields are JSON strings, and InstanceAICharacters later parses
 * those through PlayerProfileMapper into base definitions. When the flag is clear, spawning reads
 * retrievedProfiles instead, whose arrays already hold definitions. Start must run before either
 * action, because it creates the mapper and the id list handed to the agent.
 */
using UnityEngine;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using fastJSON;

/// <summary>
/// Tests AI character instancing
/// </summary>
public class AICharacterInstanceTester : MonoBehaviour
{
    #region Inspector Fields

    /// <summary>
    /// Passed as the first argument of GetAIProfiles.
    /// </summary>
    [SerializeField]
    private string fbId = "100000000000001";

    /// <summary>
    /// Passed to GetAIProfiles as the number of profiles to request.
    /// </summary>
    [SerializeField]
    private int racers = 3;

    /// <summary>
    /// Chooses the path in both context-menu methods: parse JSON table rows when true, read
    /// ready-made profiles when false.
    /// </summary>
    [SerializeField]
    private bool instanceDirectlyFromAzure = false;

    /// <summary>
    /// Copied into friendsIdsList in Start; the agent receives that list, not this array.
    /// </summary>
    private string[] friendsIds = new string[]
    {
        "100000000000002", "100000000000003", "100000000000004", "100000000000005", "100000000000006", "100000000000007", "100000000000008", "100000000000009", "100000000000010"
    };

    #endregion

    #region Protected

    /// <summary>
    /// Read only by the non-direct spawn path.
    /// </summary>
    [HideInInspector]
    private List<PlayerProfile> retrievedProfiles;

    /// <summary>
    /// Filled asynchronously by the GetAIProfiles callback; it stays null until that callback runs.
    /// </summary>
    [HideInInspector]
    private List<PlayerProfileTable> retrievedProfilesTable;

    #endregion

    #region Private Members

    [HideInInspector]
    private List<string> friendsIdsList;

    private PlayerProfileMapper profileMapper;
    #endregion

    #region Dependency Propierties

    private QuaraVio.NitroChimpWTCore.Interfaces.Repository.IAgentPlayerProfileAsync playerProfileAgent;

    /// <summary>
    /// Resolves the agent from C2gs on first read if one is registered. While it is still null,
    /// each later read tries again. The setter lets a caller inject an agent instead.
    /// </summary>
    public QuaraVio.NitroChimpWTCore.Interfaces.Repository.IAgentPlayerProfileAsync PlayerProfileAgent
    {
        get
        {
            if (playerProfileAgent == null && C2gs.CanResolve<QuaraVio.NitroChimpWTCore.Interfaces.Repository.IAgentPlayerProfileAsync>())
            {
                playerProfileAgent = C2gs.Resolve<QuaraVio.NitroChimpWTCore.Interfaces.Repository.IAgentPlayerProfileAsync>();
            }
            return playerProfileAgent;
        }
        set
        {
            playerProfileAgent = value;
        }
    }
    #endregion

    #region Unity Members

    void Start()
    {
        profileMapper = new PlayerProfileMapper();
        friendsIdsList = new List<string>(friendsIds);
    }

    /// <summary>
    /// Drops the held references.
    /// </summary>
    void OnDestroy()
    {
        playerProfileAgent = null;
        retrievedProfiles = null;
        profileMapper = null;
    }
    #endregion

    [ContextMenu("Retrieve AI Profiles")]
    void RetrieveAIProfiles()
    {
        // Does nothing when no agent can be resolved or the direct flag is off.
        if(PlayerProfileAgent != null)
        {
            if(instanceDirectlyFromAzure)
            {
                RetrieveAIChractersFromAzureProfile();
            }
        }
    }

    void RetrieveAIChractersFromAzureProfile()
    {
        if(PlayerProfileAgent != null)
        {
            // The call is asynchronous. Running "Instance AI Chars" before the callback fires
            // finds retrievedProfilesTable null and only logs an error.
            PlayerProfileAgent.GetAIProfiles(fbId, friendsIdsList, racers, (List<PlayerProfileTable> profileList) =>
            {
                C2gs.Log("Finished loading profiles for AI");
                retrievedProfilesTable = profileList;
            }
            );
        }
    }

    [ContextMenu("Instance AI Chars")]
    void InstanceAICharacters()
    {
        MotorcyleBaseDefinition motoParameters = null;
        CharacterBaseDefinition definitionParams = null;
        if (instanceDirectlyFromAzure)
        {
            if (retrievedProfilesTable == null)
            {
                C2gs.LogError("Profile list is null");
            }
            else
            {
                // These lists are cleared for each profile, so vehicles[0] is the current
                // profile's first vehicle.
                List<MotorcyleBaseDefinition> vehicles = new List<MotorcyleBaseDefinition>();
                List<CharacterBaseDefinition> characters = new List<CharacterBaseDefinition>();

                for (int i = 0; i < retrievedProfilesTable.Count; i++)
                {
                    var profile = retrievedProfilesTable[i];
                    // Skipped when the row has no vehicle JSON. motoParameters then keeps the
                    // previous row's vehicle, or null on the first row. For example, row A with
                    // vehicles followed by row B without spawns B on A's first vehicle.
                    if(profile.Vehicles != null && profile.Vehicles.Length > 0)
                    {
                        C2gs.Log(string.Format("<color=magenta>Vehicle profile for id {1}: {0}</color>", profile.Vehicles, profile.FacebookId));
                        // Deserialises the JSON string into VehicleProfile objects, which are then
                        // mapped one by one to definitions.
                        var vehiclesList = JSON.Instance.ToObject(profile.Vehicles, typeof(List<VehicleProfile>), new JSONParameters()) as List<VehicleProfile>;
                        vehicles.Clear();
                        for (int j = 0; j < vehiclesList.Count; j++)
                        {
                            vehicles.Add(profileMapper.RetrieveVehicleDefinitionFromProfile(vehiclesList[j]));
                        }
                        // If the JSON decodes to an empty list, vehicles is empty and indexing it
                        // throws ArgumentOutOfRangeException.
                        motoParameters = vehicles[0];
                    }

                    // Follows the same carry-over rule as vehicles: a row without character JSON
                    // reuses the last parsed character.
                    if(profile.Characters != null && profile.Characters.Length > 0)
                    {
                        C2gs.Log(string.Format("<color=cyan>Character profile for id {1}: {0}</color>", profile.Characters, profile.FacebookId));
                        var charactersList = JSON.Instance.ToObject(profile.Characters, typeof(List<CharacterProfile>), new JSONParameters()) as List<CharacterProfile>;
                        characters.Clear();
                        for (int j = 0; j < charactersList.Count; j++)
                        {
                            characters.Add(profileMapper.RetrieveCharacterDefinitionFromProfile(charactersList[j]));
                        }
                        definitionParams = characters[0];
                        // Logs the chosen definition serialised back to JSON.
                        C2gs.Log(JSON.Instance.ToJSON(definitionParams));

                    }

                    // Called once per row, even when neither block above ran, with whatever
                    // definitions were last set.
                    LevelManager.InstanceBasicVehicleFromPrefabPathAsync(motoParameters, definitionParams, null);
                }

            }
        }
        else
        {
            if(retrievedProfiles == null)
            {
                C2gs.LogError("Profile list is null");
            }
            else
            {
                // Takes the first character and first vehicle of each profile. Empty arrays carry
                // over the previous profile's picks, as in the JSON path.
                for (int i = 0; i < retrievedProfiles.Count; i++)
                {
                    var profile = retrievedProfiles[i];
                    if (profile.Characters != null && profile.Characters.Length > 0)
                    {
                        definitionParams = profile.Characters[0];
                    }

                    if (profile.Vehicles != null && profile.Vehicles.Length > 0)
                    {
                        motoParameters = profile.Vehicles[0];
                    }

                    LevelManager.InstanceBasicVehicleFromPrefabPathAsync(motoParameters, definitionParams, null);
                }
            }

        }

    }
}
