/*
 * Runs inspector context-menu commands that push profile data through a PlayerProfileMapper and
 * read it back for inspection. Start creates the mapper. "Write profile" feeds the serialized test
 * arrays into it. "ConvertProfileItems" resolves each entry in the mapper's Retrieved* arrays to a
 * definition and stores it as fastJSON text in the matching retrieved* field. "Build elements from
 * profile" refills the test arrays from the profile JSON saved in PlayerPrefs, so they can be
 * written again. Every command except BuildFromProfile uses the mapper that Start creates, which
 * is null until Start runs.
 */
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

/// <summary>
/// Component used to verify that we can map game elements to a profile and retrieve them.
/// </summary>
public class ProfileDataMapperTest : MonoBehaviour
{
    /// <summary>
    /// Created in Start and shared by the write, convert and copy commands; BuildFromProfile works
    /// from PlayerPrefs instead.
    /// </summary>
    private PlayerProfileMapper profileMapper;

    /// <summary>
    /// Inputs for RetrieveStoreData; BuildFromProfile overwrites every one of these arrays whose
    /// source list in the saved profile is present.
    /// </summary>
    [SerializeField]
    private VehicleProfile[] testVehicles;
    [SerializeField]
    private CharacterProfile[] testCharacters;
    [SerializeField]
    private string[] testAccessories;
    [SerializeField]
    private string[] testPowerups;
    [SerializeField]
    private RaceEventTrimProfile[] testEventProfiles;

    /// <summary>
    /// Outputs of ConvertProfileItems, index-aligned with the mapper's Retrieved* arrays; a slot
    /// stays null when its lookup returned null.
    /// </summary>
    [SerializeField]
    private string[] retrievedVehicleDefinitions;
    [SerializeField]
    private string[] retrievedCharacterDefinitions;
    [SerializeField]
    private string[] retrievedAccessoryDefinitions;
    [SerializeField]
    private string[] retrievedPowerupDefinitions;
    [SerializeField]
    private string[] retrievedRaceEvents;
    /// <summary>
    /// Holds the JSON of the last copy made by CopyCharacterDefinition; keeps its old value when
    /// the character or the copy is null.
    /// </summary>
    [SerializeField]
    private string copiedCharacterDefinition;

    private void Start()
    {
        // Builds the mapper on the first frame, so the context-menu commands that use it only have
        // a mapper after Start has run.
        profileMapper = new PlayerProfileMapper();
    }

    [ContextMenu("Test copy character definition")]
    private void CopyCharacterDefinition()
    {
        // Reads slot 0 of the current profile's Characters, so the profile needs at least one
        // character entry for this to index.
        var currentCharacter = profileMapper.ProfileManager.CurrentPlayerProfile.Characters[0];

        if (currentCharacter != null)
        {
            // Serializes the copy rather than the profile's own character, so the JSON shows what
            // CopyDefinition produces.
            var copiedCharacter = currentCharacter.CopyDefinition();

            if (copiedCharacter != null)
            {
                copiedCharacterDefinition = fastJSON.JSON.Instance.ToJSON(copiedCharacter);
            }
        }
    }

    [ContextMenu("Write profile")]
    private void RetrieveStoreData()
    {
        // testEventProfiles is not part of this check, so it is passed to the mapper even when it
        // is null.
        if (profileMapper != null && testVehicles != null && testCharacters != null && testPowerups != null && testAccessories != null)
        {
            profileMapper.FeedProfileElements(testVehicles, testCharacters, testAccessories, testPowerups, testEventProfiles);
        }
        else
        {
            // Reached when the mapper or any of the four checked arrays is null; nothing is
            // written then.
            Debug.LogError("Omega: Something wrong when writing profile");
        }
    }

    [ContextMenu("ConvertProfileItems")]
    private void ConvertProfileItems()
    {
        if (profileMapper != null)
        {
            if (profileMapper.RetrievedVehicles != null)
            {
                // Sized to the retrieved count so index i here matches RetrievedVehicles[i]; when
                // RetrievedVehicles is null this block is skipped and the field keeps its previous
                // contents.
                retrievedVehicleDefinitions = new string[profileMapper.RetrievedVehicles.Length];

                for (int i = 0; i < retrievedVehicleDefinitions.Length; i++)
                {
                    // Each profile vehicle is mapped back to its full definition before
                    // serialization; a null result leaves the slot null.
                    var vehicleDefinition = profileMapper.RetrieveVehicleDefinitionFromProfile(profileMapper.RetrievedVehicles[i]);
                    
                    if (vehicleDefinition != null)
                    {
                        retrievedVehicleDefinitions[i] = ConvertToJson(vehicleDefinition);
                    }
                }
            }

            if (profileMapper.RetrievedCharacters != null)
            {
                // Same pattern as vehicles: one JSON slot per retrieved character, left null when
                // no definition is found.
                retrievedCharacterDefinitions = new string[profileMapper.RetrievedCharacters.Length];

                for (int i = 0; i < retrievedCharacterDefinitions.Length; i++)
                {
                    var characterDefinition = profileMapper.RetrieveCharacterDefinitionFromProfile(profileMapper.RetrievedCharacters[i]);
                    
                    if (characterDefinition != null)
                    {
                        retrievedCharacterDefinitions[i] = ConvertToJson(characterDefinition);
                    }
                }
            }

            if (profileMapper.RetrievedAccessoryIds != null)
            {
                // Accessories and powerups are kept as ids, so they are resolved by id lookup
                // instead of from a profile object.
                retrievedAccessoryDefinitions = new string[profileMapper.RetrievedAccessoryIds.Length];

                for (int i = 0; i < retrievedAccessoryDefinitions.Length; i++)
                {
                    var accessoryDefinition = profileMapper.RetrieveProfileAccessoryFromId(profileMapper.RetrievedAccessoryIds[i]);
                    
                    if (accessoryDefinition != null)
                    {
                        retrievedAccessoryDefinitions[i] = ConvertToJson(accessoryDefinition);
                    }
                }
            }

            if (profileMapper.RetrievedPowerupIds != null)
            {
                retrievedPowerupDefinitions = new string[profileMapper.RetrievedPowerupIds.Length];

                for (int i = 0; i < retrievedPowerupDefinitions.Length; i++)
                {
                    var powerupDefinition = profileMapper.RetrieveProfilePowerupFromId(profileMapper.RetrievedPowerupIds[i]);
                    
                    if (powerupDefinition != null)
                    {
                        retrievedPowerupDefinitions[i] = ConvertToJson(powerupDefinition);
                    }
                }
            }

            if (profileMapper.RetrievedEventDatas != null)
            {
                retrievedRaceEvents = new string[profileMapper.RetrievedEventDatas.Length];

                for (int i = 0; i < retrievedRaceEvents.Length; i++)
                {
                    // Event entries are built into a race event profile by the mapper instead of
                    // being looked up, then serialized like the others.
                    var raceEventProfile = profileMapper.BuildRaceEventProfile(profileMapper.RetrievedEventDatas[i]);

                    if (raceEventProfile != null)
                    {
                        retrievedRaceEvents[i] = ConvertToJson(raceEventProfile);
                    }
                }
            }
        }
    }

    [ContextMenu("Build elements from profile")]
    private void BuildFromProfile()
    {
        PlayerProfile profile = null;
        // PlayerPrefs.GetString returns an empty string when the key is missing, so in that case
        // the method returns without logging.
        string profileData = PlayerPrefs.GetString("ProfileRepository");

        if (!string.IsNullOrEmpty(profileData))
        {
            // The "as" cast gives null when the JSON deserializes to a type other than
            // PlayerProfile, which leads to the error log at the end.
            profile = fastJSON.JSON.Instance.ToObject(profileData) as PlayerProfile;

            if (profile != null)
            {
                if (profile.Vehicles != null)
                {
                    // One slot per saved vehicle; a null saved vehicle leaves its slot null.
                    testVehicles = new VehicleProfile[profile.Vehicles.Length];

                    for (int i = 0; i < testVehicles.Length; i++)
                    {
                        var vehicleDefinition = profile.Vehicles[i];

                        if (vehicleDefinition != null)
                        {
                            // VehicleParameters is read without a null check, so each non-null
                            // saved vehicle needs a parameter array.
                            var vehicleParameters = new VehicleProfile.VehicleProfileParameter[vehicleDefinition.VehicleParameters.Length];

                            for (int j = 0; j < vehicleParameters.Length; j++)
                            {
                                var vehicleParameter = vehicleDefinition.VehicleParameters[j];

                                if (vehicleParameter != null)
                                {
                                    // The enum parameter type is stored as its int value, because
                                    // VehicleProfileParameter keeps the type as an int.
                                    vehicleParameters[j] = new VehicleProfile.VehicleProfileParameter()
                                    {
                                        type = (int)vehicleParameter.ParameterType,
                                        level = vehicleParameter.ParameterLevel
                                    };
                                }
                            }

                            testVehicles[i] = new VehicleProfile()
                            {
                                id = vehicleDefinition.Id,
                                vehicleParameters = vehicleParameters
                            };
                        }
                    }
                }
                else
                {
                    Debug.LogError("Omega: Error processing the profile vehicles");
                }

                if (profile.Characters != null)
                {
                    testCharacters = new CharacterProfile[profile.Characters.Length];

                    for (int i = 0; i < testCharacters.Length; i++)
                    {
                        var characterDefinition = profile.Characters[i];

                        // A character is skipped, leaving a null slot, when it or its accessory
                        // list is null.
                        if (characterDefinition != null && characterDefinition.Accesories != null)
                        {
                            string[] accessoryIds = new string[characterDefinition.Accesories.Length];

                            for (int j = 0; j < accessoryIds.Length; j++)
                            {
                                // Only accessory ids are kept; every element of Accesories must be
                                // non-null here.
                                accessoryIds[j] = characterDefinition.Accesories[j].Id;
                            }

                            testCharacters[i] = new CharacterProfile()
                            {
                                id = characterDefinition.Id,
                                accesoriesId = accessoryIds
                            };
                        }
                    }
                }
                else
                {
                    Debug.LogError("Omega: Error processing the profile characters");
                }

                if (profile.CharacterAccessories != null)
                {
                    // The flat accessory and powerup lists are reduced to their Id strings, which
                    // is the form RetrieveStoreData passes to the mapper.
                    testAccessories = new string[profile.CharacterAccessories.Length];

                    for (int i = 0; i < testAccessories.Length; i++)
                    {
                        testAccessories[i] = profile.CharacterAccessories[i].Id;
                    }
                }
                else
                {
                    Debug.LogError("Omega: Error processing the profile accessories");
                }

                if (profile.CharacterPowerUps != null)
                {
                    testPowerups = new string[profile.CharacterPowerUps.Length];

                    for (int i = 0; i < testPowerups.Length; i++)
                    {
                        testPowerups[i] = profile.CharacterPowerUps[i].Id;
                    }
                }
                else
                {
                    Debug.LogError("Omega: Error processing the profile powerups");
                }

                // Unlike the other lists, a null RaceEventProfiles logs nothing and leaves
                // testEventProfiles as it was.
                if (profile.RaceEventProfiles != null)
                {
                    testEventProfiles = new RaceEventTrimProfile[profile.RaceEventProfiles.Length];

                    for (int i = 0; i < testEventProfiles.Length; i++)
                    {
                        var eventProfile = profile.RaceEventProfiles[i];

                        if (eventProfile != null)
                        {
                            // Counts medals, from 0 to 3, with no regard to which ones: bronze
                            // plus gold without silver gives cupsWon = 2.
                            int cupsWon = 0;
                            if (eventProfile.HasBronceMedal)
                            {
                                cupsWon++;
                            }
                            if (eventProfile.HasSilverMedal)
                            {
                                cupsWon++;
                            }
                            if (eventProfile.HasGoldMedal)
                            {
                                cupsWon++;
                            }

                            // Starts with scoreType 0 and an empty score, which stay in place when
                            // the event has no best score.
                            testEventProfiles[i] = new RaceEventTrimProfile()
                            {
                                eventId = eventProfile.EventId,
                                isTournament = eventProfile is TournamentProfile,
                                cupsWon = cupsWon,
                                scoreType = 0,
                                score = string.Empty
                            };

                            var bestScore = eventProfile.BestScore;
                            if (bestScore != null)
                            {
                                // Score type 1 marks an EventPointsScore; every other score class
                                // maps to 0.
                                testEventProfiles[i].scoreType = bestScore is EventPointsScore ? 1 : 0;
                                testEventProfiles[i].score = bestScore.Score;
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when the saved string does not deserialize to a PlayerProfile; the test
                // arrays stay unchanged.
                Debug.LogError("Omega: Error processing the profile data");
            }
        }
    }

    /// <summary>
    /// Shared fastJSON serialization used for every retrieved* output string.
    /// </summary>
    private string ConvertToJson(object obj)
    {
        return fastJSON.JSON.Instance.ToJSON(obj);
    }
}
