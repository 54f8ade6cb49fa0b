/*
 * Restores a player's cloud profile by Facebook id and writes it back through Azure API calls.
 * ExistFacebookIdAsync takes the first returned PlayerProfileTable row and parses its JSON string
 * columns with fastJSON. It fills a new PlayerProfileSwap and several private swap arrays, and
 * copies the debug and control values into ProfileManager. SaveProfileMapper later hands those
 * swap arrays to the PlayerProfileMapper that ExistFacebookIdAsync created, so it needs
 * ExistFacebookIdAsync to run first. SaveAsync flattens a PlayerProfile into JSON strings and
 * sends them, reusing DebugEnableSwap and ControlGroupSwap from the last load. SaveNameAsync sends
 * only the name. Each server reply is handled through Quavarel.Timer before the caller's callback
 * runs.
 */
using System;
using UnityEngine;
using QuaraVio.Core.Gamification;
using Bitrave.Azure;
using System.Collections.Generic;
using QuaraVio.NitroChimpWT.TrimProfile;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Map;
using QuaraVio.Contracts.Store;
using QuaraVio.Core;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    ///     Cloud data agent that restores and saves the player profile.
    /// </summary>
    public class AgentDataCloud : AgentAzureBase, IDataCloud
    {
        bool stopCoroutine = false;
        /// <summary>
        /// Backing field for TimeOut. ExistFacebookIdAsync resets it to false at the start of each
        /// call.
        /// </summary>
        private bool timeout = false;
        /// <summary>
        /// Filled from the DeviceModel column of a loaded row. SaveAsync and SaveNameAsync send
        /// SystemInfo.deviceModel, not this value.
        /// </summary>
        private string deviceModelSwap;
        // data agent debug setting
        private int debugEnableSwap = -1;
        // data agent control data setting
        private int controlGroupSwap = -1;

        /// <summary>
        /// The profile mapper.
        /// </summary>
        private PlayerProfileMapper profileMapper;

        #region public properties
        /// <summary>
        /// The device model swap.
        /// </summary>
        public string DeviceModelSwap
        {
            get
            {
                return deviceModelSwap;
            }

            set
            {
                deviceModelSwap = value;
            }
        }

        public bool TimeOut
        {
            get
            {
                return timeout;
            }

            set
            {
                timeout = value;
            }
        }

        /// <summary>
        /// Map swap information.
        /// </summary>
        /// <value>The map info list swap.</value>
        public MapInfoList MapInfoListSwap { get; set; }

        /// <summary>
        /// Player Profile swap information.
        /// </summary>
        /// <value>The player profile swap.</value>
        public PlayerProfile PlayerProfileSwap { get; set; }

        /// <summary>
        /// Vehicles profile swap information.
        /// </summary>
        VehicleProfile[] vehicleProfileSwap;

        /// <summary>
        /// The character profile swap.
        /// </summary>
        CharacterProfile[] characterProfileSwap;


        /// <summary>
        /// The accessories swap.
        /// </summary>
        string[] accessoriesSwap;


        /// <summary>
        /// The power ups swap.
        /// </summary>
        string[] powerUpsSwap;

        /// <summary>
        /// The race event trimm variable.
        /// </summary>
        RaceEventTrimProfile[] eventTrimSwap;

        /// <summary>
        /// The unlocked items from the player profile.
        /// </summary>
        StoreUnlockedItemRegistry[] unlockedItemsSwap;

        /// <summary>
        /// Cached after the first successful resolve. While Quavarel cannot resolve it, the field
        /// stays null and every access tries again.
        /// </summary>
        ProfileManager profileManager;
        /// <summary>
        /// Gets the profile manager.
        /// </summary>
        /// <value>The profile manager.</value>
        public ProfileManager ProfileManager
        {
            get
            {
                // Resolves only when nothing is cached and the container can supply the type.
                // Otherwise the getter returns null, which callers must allow for.
                if (profileManager == null)
                    if (Quavarel.CanResolve<ProfileManager>())
                        profileManager = Quavarel.Resolve<ProfileManager>();

                return profileManager;
            }
        }

        /// <summary>
        /// The profile experience manager.
        /// </summary>
        ProfileExperienceManager profileExperienceManager;

        /// <summary>
        /// Gets the profile experience manager for profiler.
        /// </summary>
        /// <value>The profile experience.</value>
        public ProfileExperienceManager ProfileExperience
        {
            get
            {
                // Same lazy resolve-and-cache pattern as ProfileManager: null until Quavarel can
                // resolve the type.
                if (profileExperienceManager == null)
                    if (Quavarel.CanResolve<ProfileExperienceManager>())
                        profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();

                return profileExperienceManager;
            }
        }

        /// <summary>
        /// The Mentor Student view model.
        /// </summary>
        MentorStudentViewModel menStuViewModel;

        /// <summary>
        /// Gets the Mentor Student view model to control in the server database
        /// </summary>
        protected MentorStudentViewModel MenStuViewModel
        {
            get
            {
                // A freshly resolved instance that is already disposed is thrown away, so null is
                // returned and the next access resolves again. An instance that was cached while
                // still live is returned later without checking IsDisposed again.
                if (menStuViewModel == null && Quavarel.CanResolve<MentorStudentViewModel>())
                {
                    menStuViewModel = Quavarel.Resolve<MentorStudentViewModel>();
                    if (menStuViewModel != null)
                        if (menStuViewModel.IsDisposed)
                            menStuViewModel = null;
                }

                return menStuViewModel;
            }
        }

        // The debug setting
        public int DebugEnableSwap
        {
            // Holds -1 until ExistFacebookIdAsync loads a row. SaveAsync treats -1 as "not loaded"
            // and sends 0 instead.
            get
            {
                return debugEnableSwap;
            }

            set
            {
                debugEnableSwap = value;
            }
        }

        // The control group setting
        public int ControlGroupSwap
        {
            // Uses the same -1 "not loaded" convention as DebugEnableSwap, and SaveAsync maps it
            // to 0 in the same way.
            get
            {
                return controlGroupSwap;
            }

            set
            {
                controlGroupSwap = value;
            }
        }

        #endregion


        /// <summary>
        /// Verifies if the facebook ID is already regitered.
        /// Uses swap variable to save the information recived by the query
        /// </summary>
        /// <param name="facebookId">Facebook identifier.</param>
        /// <param name="actionResult">Action result.</param>
        public void ExistFacebookIdAsync(string facebookId, Action<bool> actionResult)
        {
            // Every call starts a fresh mapper and clears PlayerProfileSwap, so a failed lookup
            // leaves it null. The private swap arrays are not cleared, so a column that is empty
            // in this row keeps whatever an earlier call stored.
            TimeOut = false;
            profileMapper = new PlayerProfileMapper();
            this.PlayerProfileSwap = null;
            // Needs both an Azure query object and some network reachability. Otherwise the method
            // logs and reports false straight away, without scheduling anything.
            if (AzureQuery != null && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // Looks the player up by Facebook id only. UserId is sent as an empty string, and
                // the reply is a list of PlayerProfileTable rows.
                AzureQuery.ApiCall<PlayerProfileTable, UserIdFacebookRequest>(new UserIdFacebookRequest { UserId = string.Empty, RacerFacebookId = facebookId }, "ExistFacebookId", response =>
                {
                    // The reply is handled in a timer event with zero delay, so all swap
                    // assignments and the actionResult call happen inside that scheduled event,
                    // not inside the ApiCall callback itself.
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            var isSuccess = false;
                            // Success needs at least one row. Only row 0 is read. A null reply or
                            // an empty list reports false and leaves PlayerProfileSwap null.
                            if (response != null && response.ResponseData != null && response.ResponseData.Count > 0)
                            {
                                var data = response.ResponseData[0];
                                // The Map column becomes MapInfoListSwap. The "as" cast yields
                                // null if fastJSON returns some other type.
                                MapInfoListSwap = fastJSON.JSON.Instance.ToObject(data.Map, typeof(MapInfoList), new fastJSON.JSONParameters()) as MapInfoList;
                                this.PlayerProfileSwap = new PlayerProfile();
                                this.PlayerProfileSwap.Id = data.UserId;

                                // Vehicles and Characters go into swap arrays rather than onto
                                // PlayerProfileSwap. SaveProfileMapper passes them on to the
                                // mapper. Unlike the columns below, these two are parsed without
                                // an empty-string check.
                                System.Collections.Generic.List<VehicleProfile> vehicles = fastJSON.JSON.Instance.ToObject(data.Vehicles, typeof(System.Collections.Generic.List<VehicleProfile>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<VehicleProfile>;
                                vehicleProfileSwap = vehicles.ToArray();

                                System.Collections.Generic.List<CharacterProfile> characters = fastJSON.JSON.Instance.ToObject(data.Characters, typeof(System.Collections.Generic.List<CharacterProfile>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<CharacterProfile>;
                                characterProfileSwap = characters.ToArray();


                                this.PlayerProfileSwap.PlayerStats = fastJSON.JSON.Instance.ToObject(data.PlayerStats, typeof(PlayerStats), new fastJSON.JSONParameters()) as PlayerStats;
                                this.PlayerProfileSwap.SelectedVehicleId = data.SelectedVehicleId;
                                this.PlayerProfileSwap.SelectedCharacterId = data.SelectedCharacterId;
                                // The Facebook id comes from the caller's argument, not from the
                                // returned row.
                                this.PlayerProfileSwap.FacebookId = facebookId;
                                this.PlayerProfileSwap.Name = data.Name;
                                this.PlayerProfileSwap.Resources = fastJSON.JSON.Instance.ToObject(data.Resources, typeof(PlayerResources), new fastJSON.JSONParameters()) as PlayerResources;

                                // From here on, each optional column is parsed only when its
                                // string is non-empty. An empty column leaves the profile field at
                                // its default and leaves the swap array at its earlier value.
                                if (!string.IsNullOrEmpty(data.CharacterAccessories))
                                {
                                    System.Collections.Generic.List<string> accessoryList = fastJSON.JSON.Instance.ToObject(data.CharacterAccessories, typeof(System.Collections.Generic.List<string>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<string>;
                                    accessoriesSwap = accessoryList.ToArray();
                                }

                                // Power-ups, like accessories, are kept as id strings in a swap
                                // array and are not set on PlayerProfileSwap.
                                if (!string.IsNullOrEmpty(data.CharacterPowerUps))
                                {
                                    System.Collections.Generic.List<string> powerUpsList = fastJSON.JSON.Instance.ToObject(data.CharacterPowerUps, typeof(System.Collections.Generic.List<string>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<string>;
                                    powerUpsSwap = powerUpsList.ToArray();
                                }

                                if (!string.IsNullOrEmpty(data.Settings))
                                {
                                    this.PlayerProfileSwap.Settings = fastJSON.JSON.Instance.ToObject(data.Settings, typeof(GameSettings), new fastJSON.JSONParameters()) as GameSettings;
                                }

                                // An empty tournament id is skipped, so CurrentTournamentId keeps
                                // the new PlayerProfile's default. The event index on the next
                                // line is copied unconditionally.
                                if (!string.IsNullOrEmpty(data.CurrentTournamentId))
                                {
                                    this.PlayerProfileSwap.CurrentTournamentId = data.CurrentTournamentId;
                                }

                                this.PlayerProfileSwap.CurrentTournamentEventIndex = data.CurrentTournamentEventIndex;


                                // Store inventory is parsed as a list of ItemQuantityPair and
                                // stored on the profile as an array.
                                if (!string.IsNullOrEmpty(data.StoreInventory))
                                {
                                    System.Collections.Generic.List<ItemQuantityPair> storeInventoryItems = fastJSON.JSON.Instance.ToObject(data.StoreInventory, typeof(System.Collections.Generic.List<ItemQuantityPair>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<ItemQuantityPair>;
                                    this.PlayerProfileSwap.StoreInventory = storeInventoryItems.ToArray();
                                }

                                #region TRIMM

                                // Race event trims go to eventTrimSwap for the mapper, while
                                // missions and unlocked items just below are set directly on
                                // PlayerProfileSwap.
                                if (!string.IsNullOrEmpty(data.RaceEventProfiles))
                                {
                                    System.Collections.Generic.List<RaceEventTrimProfile> raceEventTrimmProfile = fastJSON.JSON.Instance.ToObject(data.RaceEventProfiles, typeof(System.Collections.Generic.List<RaceEventTrimProfile>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<RaceEventTrimProfile>;
                                    eventTrimSwap = raceEventTrimmProfile.ToArray();
                                }
                                if (!string.IsNullOrEmpty(data.MissionProfiles))
                                {
                                    System.Collections.Generic.List<MissionProfile> missionTrimmProfile = fastJSON.JSON.Instance.ToObject(data.MissionProfiles, typeof(System.Collections.Generic.List<MissionProfile>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<MissionProfile>;
                                    this.PlayerProfileSwap.MissionProfiles = missionTrimmProfile.ToArray();
                                }

                                if (!string.IsNullOrEmpty(data.UnlockedItems))
                                {
                                    System.Collections.Generic.List<StoreUnlockedItemRegistry> unlockedItemsTrimmProfile = fastJSON.JSON.Instance.ToObject(data.UnlockedItems, typeof(System.Collections.Generic.List<StoreUnlockedItemRegistry>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<StoreUnlockedItemRegistry>;
                                    this.PlayerProfileSwap.UnlockedItems = unlockedItemsTrimmProfile.ToArray();
                                }

                                // The UserLevel column maps to CurrentLevel, the reverse of the
                                // mapping SaveAsync uses.
                                this.PlayerProfileSwap.CurrentLevel = data.UserLevel;
                                this.PlayerProfileSwap.LastUnlockedZone = data.LastUnlockedZone;


                                // Tournament and TournamentPro share the TournamentTrimProfile
                                // type but come from separate columns.
                                if (!string.IsNullOrEmpty(data.Tournament))
                                {
                                    this.PlayerProfileSwap.Tournament = fastJSON.JSON.Instance.ToObject(data.Tournament, typeof(TournamentTrimProfile), new fastJSON.JSONParameters()) as TournamentTrimProfile;
                                }
                                if (!string.IsNullOrEmpty(data.TournamentPro))
                                {
                                    this.PlayerProfileSwap.TournamentPro = fastJSON.JSON.Instance.ToObject(data.TournamentPro, typeof(TournamentTrimProfile), new fastJSON.JSONParameters()) as TournamentTrimProfile;
                                }
                                if (!string.IsNullOrEmpty(data.Achievements))
                                {
                                    this.PlayerProfileSwap.Achievements = fastJSON.JSON.Instance.ToObject(data.Achievements, typeof(GlobalPlayerStats.AchievementsTrim), new fastJSON.JSONParameters()) as GlobalPlayerStats.AchievementsTrim;
                                }

                                if (!string.IsNullOrEmpty(data.Promotions))
                                {
                                    // Promotions are stored server-side as a JSON list of ints and
                                    // become an int array on the profile.
                                    System.Collections.Generic.List<int> promotions = fastJSON.JSON.Instance.ToObject(data.Promotions, typeof(System.Collections.Generic.List<int>), new fastJSON.JSONParameters()) as System.Collections.Generic.List<int>;
                                    this.PlayerProfileSwap.Promotions = promotions.ToArray();
                                }

                                if (!string.IsNullOrEmpty(data.TournamentItems))
                                {
                                    this.PlayerProfileSwap.TournamentItems = fastJSON.JSON.Instance.ToObject(data.TournamentItems, typeof(TournamentItemsProfile), new fastJSON.JSONParameters()) as TournamentItemsProfile;
                                }
                                #endregion

                                // Kept only in DeviceModelSwap. Nothing in this class copies it
                                // onto the profile.
                                DeviceModelSwap = data.DeviceModel;

                                // Setting the profile debug and control variables from Profile dialog
                                DebugEnableSwap = data.DebugEnable;
                                // These swaps are what SaveAsync sends back as DebugEnable and
                                // ControlGroup, so a later save round-trips the server values.
                                ControlGroupSwap = data.ControlGroup;

                                // store the data to the player profile so it won't be erased before save the profile
                                // this is the variable that the profile use to save
                                ProfileManager.CurrentPlayerProfile.DebugEnable = data.DebugEnable;
                                // Each value is written both to the current profile and to the
                                // manager itself. This needs ProfileManager and its
                                // CurrentPlayerProfile to be resolvable at this point.
                                ProfileManager.DebugEnable = data.DebugEnable;
                                ProfileManager.CurrentPlayerProfile.ControlGroup = data.ControlGroup;
                                ProfileManager.ControlGroup = data.ControlGroup;

                                // Set only after every field above has been assigned.
                                isSuccess = true;

                            }

                            // The callback is optional. With a null callback the result is applied
                            // to the swaps but never reported.
                            if (actionResult != null)
                            {
                                actionResult(isSuccess);
                            }
                        }, 0f);
                });
            }
            else
            {
                // The same message is logged whether AzureQuery is missing or the device is
                // offline.
                QuaraVio.Core.Quavarel.LogError("Azure initialization is null.");
                if (actionResult != null)
                    actionResult(false);
            }
        }

        /// <summary>
        /// Saves the profile mapper.
        /// Feed the custom profiler element with the current
        /// player profile changes to be saved
        /// </summary>
        public void SaveProfileMapper()
        {
            // Passes the five swap arrays in a fixed order. profileMapper exists only once
            // ExistFacebookIdAsync has run. An array is null if no load ever filled it.
            profileMapper.FeedProfileElements(vehicleProfileSwap, characterProfileSwap, accessoriesSwap, powerUpsSwap, eventTrimSwap);
        }


        /// <summary>
        /// Database Purchases
        /// </summary>
        /// <param name="facebookId">facebook id</param>
        /// <param name="mapInfoList">map list</param>
        /// <param name="playerProfile">player profile</param>
        /// <param name="actionResult">action after finish the function about saving</param>
        public void SaveAsync(MapInfoList mapInfoList, PlayerProfile playerProfile, string facebookId, Action<bool> actionResult)
        {
            // The flag is set to 1 on every call, before any validation, so it is written even
            // when nothing is sent.
            PlayerPrefs.SetInt("c2.CheckSync", 1);

            // userId and deviceModel are read before the validity check below.
            string userId = playerProfile.Id;

            string deviceModel = SystemInfo.deviceModel;

            // isValid is true if either argument is non-null. Sending also needs a non-empty
            // facebookId.
            bool isValid = mapInfoList != null || playerProfile != null;

            bool notFacebookId = string.IsNullOrEmpty(facebookId);

            // When this test fails, the else branch reports isValid rather than false. For
            // example, a non-null profile with an empty facebookId sends nothing but calls
            // actionResult(true).
            if (isValid && !notFacebookId)
            {
                // Transforming all the elements to string

                string map = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(mapInfoList, new fastJSON.JSONParameters()));
                // Each vehicle is reduced to its id plus four parameter levels. With no vehicles,
                // an empty array is serialized rather than null.
                MotorcyleBaseDefinition[] vehicleProfiles = playerProfile.Vehicles;
                VehicleProfile[] vehicles = new VehicleProfile[0];

                //saving the state of the vehicle body attachments
                if (vehicleProfiles != null && vehicleProfiles.Length > 0)
                {
                    vehicles = new VehicleProfile[vehicleProfiles.Length];

                    for (int i = 0; i < vehicleProfiles.Length; i++)
                    {
                        // The parameters always go in the order Speed, Acceleration, Handling,
                        // Turbo, with type stored as the enum's int value.
                        VehicleProfile.VehicleProfileParameter[] vehicleParameters = new VehicleProfile.VehicleProfileParameter[]
                        {
                            new VehicleProfile.VehicleProfileParameter{type = (int)BaseParameter.BaseParameterTypes.Speed , level = vehicleProfiles[i].SpeedParameter.ParameterLevel},
                            new VehicleProfile.VehicleProfileParameter{type = (int)BaseParameter.BaseParameterTypes.Acceleration, level = vehicleProfiles[i].AccelerationParameter.ParameterLevel},
                            new VehicleProfile.VehicleProfileParameter{type = (int)BaseParameter.BaseParameterTypes.Handling, level = vehicleProfiles[i].HandlingParameter.ParameterLevel},
                            new VehicleProfile.VehicleProfileParameter{type = (int)BaseParameter.BaseParameterTypes.Turbo, level = vehicleProfiles[i].TurboParameter.ParameterLevel}
                        };
                        VehicleProfile vehicleProfile = new VehicleProfile { id = vehicleProfiles[i].Id, vehicleParameters = vehicleParameters };
                        vehicles[i] = vehicleProfile;
                    }


                }
                // CheckIsNullOrEmpty turns a null JSON result into an empty string, so the table
                // never receives null for this column.
                string vehiclesProfile = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(vehicles, new fastJSON.JSONParameters()));

                // Each character is reduced to its id and the ids of its accessories.
                CharacterBaseDefinition[] characterProfiles = playerProfile.Characters;
                CharacterProfile[] characters = new CharacterProfile[0];

                //saving the state of the character body attachments
                if (characterProfiles != null && characterProfiles.Length > 0)
                {
                    characters = new CharacterProfile[characterProfiles.Length];

                    for (int i = 0; i < characterProfiles.Length; i++)
                    {
                        System.Collections.Generic.List<string> accesoriesList = new System.Collections.Generic.List<string>();

                        // Reads Accesories.Length directly, so every character definition must
                        // carry a non-null accessory array.
                        for (int j = 0; j < characterProfiles[i].Accesories.Length; j++)
                        {
                            accesoriesList.Add(characterProfiles[i].Accesories[j].Id);
                        }

                        string[] accesoriesIds = accesoriesList.ToArray();

                        CharacterProfile characterProfile = new CharacterProfile { id = characterProfiles[i].Id, accesoriesId = accesoriesIds };

                        characters[i] = characterProfile;
                    }


                }
                string charactersProfile = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(characters, new fastJSON.JSONParameters()));


                // PlayerStats and Resources are serialized whole, unlike vehicles and characters,
                // which are trimmed first.
                string playerStats = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.PlayerStats, new fastJSON.JSONParameters()));

                string resources = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.Resources, new fastJSON.JSONParameters()));
                // Only the Id of each accessory and power-up is kept. A null or empty source array
                // yields an empty string array.
                string[] accessories = new string[0];
                if (playerProfile.CharacterAccessories != null && playerProfile.CharacterAccessories.Length > 0)
                {
                    accessories = new string[playerProfile.CharacterAccessories.Length];
                    for (int i = 0; i < playerProfile.CharacterAccessories.Length; i++)
                    {
                        accessories[i] = playerProfile.CharacterAccessories[i].Id;
                    }
                }
                string characterAccessories = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(accessories, new fastJSON.JSONParameters()));


                string[] powerUps = new string[0];
                if (playerProfile.CharacterPowerUps != null && playerProfile.CharacterPowerUps.Length > 0)
                {
                    powerUps = new string[playerProfile.CharacterPowerUps.Length];
                    for (int i = 0; i < playerProfile.CharacterPowerUps.Length; i++)
                    {
                        powerUps[i] = playerProfile.CharacterPowerUps[i].Id;
                    }
                }
                string characterPowerUps = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(powerUps, new fastJSON.JSONParameters()));

                string settings = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.Settings, new fastJSON.JSONParameters()));

                // Store inventory, settings, tournaments, achievements, promotions, tournament
                // items and missions are serialized as they are.
                string storeInventory = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.StoreInventory, new fastJSON.JSONParameters()));

                // TRIMM
                RaceEventTrimProfile[] raceEventProfilesTrimm = new RaceEventTrimProfile[0];
                // Each race event becomes a compact RaceEventTrimProfile with a medal code, a
                // tournament flag and a best score.
                if (playerProfile.RaceEventProfiles != null && playerProfile.RaceEventProfiles.Length > 0)
                {
                    raceEventProfilesTrimm = new RaceEventTrimProfile[playerProfile.RaceEventProfiles.Length];
                    for (int i = 0; i < playerProfile.RaceEventProfiles.Length; i++)
                    {
                        // The highest medal wins. An event with both gold and silver flags gets 3,
                        // and one with only the bronze flag gets 1.
                        int medalType = 0; // 0-None, 1-Bronce, 2-Silver, 3-Gold
                        if (playerProfile.RaceEventProfiles[i].HasGoldMedal)
                        {
                            medalType = 3;
                        }
                        else if (playerProfile.RaceEventProfiles[i].HasSilverMedal)
                        {
                            medalType = 2;
                        }
                        else if (playerProfile.RaceEventProfiles[i].HasBronceMedal)
                        {
                            medalType = 1;
                        }
                        // An event counts as a tournament when its runtime type is
                        // TournamentProfile.
                        bool isTournament = playerProfile.RaceEventProfiles[i] as TournamentProfile != null;

                        // 0-Other, 1-Points
                        int scoreType = 0;
                        string scoreValue = "";
                        if (playerProfile.RaceEventProfiles[i].BestScore != null)
                        {
                            // A null BestScore leaves scoreType 0 and an empty score. Otherwise
                            // scoreType is 1 for EventPointsScore and 0 for any other score type,
                            // and the Score string is kept.
                            scoreType = playerProfile.RaceEventProfiles[i].BestScore is EventPointsScore ? 1 : 0;
                            scoreValue = playerProfile.RaceEventProfiles[i].BestScore.Score;
                        }
                        RaceEventTrimProfile raceEventProfile = new RaceEventTrimProfile { isTournament = isTournament, eventId = playerProfile.RaceEventProfiles[i].EventId, cupsWon = medalType, scoreType = scoreType, score = scoreValue };
                        raceEventProfilesTrimm[i] = raceEventProfile;
                    }
                }
                string raceEventProfiles = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(raceEventProfilesTrimm, new fastJSON.JSONParameters()));

                StoreUnlockedItemRegistry[] unlockedPureItems = new StoreUnlockedItemRegistry[0];
                if (playerProfile.UnlockedItems != null && playerProfile.UnlockedItems.Length > 0)
                {
                    // Unlocked items keep only their Key. Any other data on the registry entries
                    // is dropped before serializing.
                    unlockedPureItems = new StoreUnlockedItemRegistry[playerProfile.UnlockedItems.Length];
                    for (int i = 0; i < playerProfile.UnlockedItems.Length; i++)
                    {
                        var pure = new StoreUnlockedItemRegistry
                        {
                            Key = playerProfile.UnlockedItems[i].Key
                        };
                        unlockedPureItems[i] = pure;
                    }
                }
                string unlockedItems = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(unlockedPureItems, new fastJSON.JSONParameters()));
                // TRIMM

                string tournament = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.Tournament, new fastJSON.JSONParameters()));
                string tournamentPro = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.TournamentPro, new fastJSON.JSONParameters()));
                string achievements = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.Achievements, new fastJSON.JSONParameters()));
                string promotions = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.Promotions, new fastJSON.JSONParameters()));

                string tournamentItems = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.TournamentItems, new fastJSON.JSONParameters()));
                string missions = CheckIsNullOrEmpty(fastJSON.JSON.Instance.ToJSON(playerProfile.MissionProfiles, new fastJSON.JSONParameters()));
                // Null strings become empty strings here as well, so these columns are never null.
                string userName = CheckIsNullOrEmpty(playerProfile.Name);
                string selectedVehicle = CheckIsNullOrEmpty(playerProfile.SelectedVehicleId);
                string selectedCharacter = CheckIsNullOrEmpty(playerProfile.SelectedCharacterId);
                string currentTournament = CheckIsNullOrEmpty(playerProfile.CurrentTournamentId);
                int currentTournamentEventIndex = playerProfile.CurrentTournamentEventIndex;
                // Defaults to the level from the passed profile.
                int userLevel = playerProfile.CurrentLevel;
                int zoneLastUnlocked = playerProfile.LastUnlockedZone;

                // Getting the user level from the current profile
                if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                {
                    // When ProfileManager has a current profile, its level replaces the argument's
                    // level. For example, argument level 3 and manager level 5 sends 5.
                    userLevel = ProfileManager.CurrentPlayerProfile.CurrentLevel;
                }

                // setting by default
                int debugEnable = 0;
                // -1 means no row was loaded, so 0 is sent. A loaded value of 1 is sent as 1.
                if (DebugEnableSwap != -1)
                {
                    debugEnable = DebugEnableSwap;
                }
                //setting by default
                int controlGroup = 0;
                if (ControlGroupSwap != -1)
                {
                    controlGroup = ControlGroupSwap;
                }

                // Every column is set here. The JSON and string columns were all passed through
                // CheckIsNullOrEmpty, while the ints are copied as they are.
                PlayerProfileTable playerProfileData = new PlayerProfileTable
                {
                    UserId = userId,
                    Map = map,
                    Vehicles = vehiclesProfile,
                    Characters = charactersProfile,
                    PlayerStats = playerStats,
                    SelectedVehicleId = selectedVehicle,
                    SelectedCharacterId = selectedCharacter,
                    FacebookId = facebookId,
                    Name = userName,
                    DeviceModel = deviceModel,
                    Resources = resources,
                    CharacterAccessories = characterAccessories,
                    CharacterPowerUps = characterPowerUps,
                    Settings = settings,
                    CurrentTournamentId = currentTournament,
                    CurrentTournamentEventIndex = currentTournamentEventIndex,
                    StoreInventory = storeInventory,
                    RaceEventProfiles = raceEventProfiles,
                    MissionProfiles = missions,
                    DebugEnable = debugEnable,
                    ControlGroup = controlGroup,
                    UserLevel = userLevel,
                    LastUnlockedZone = zoneLastUnlocked,
                    UnlockedItems = unlockedItems,
                    Tournament = tournament,
                    TournamentPro = tournamentPro,
                    Achievements = achievements,
                    Promotions = promotions,
                    TournamentItems = tournamentItems
                };

                // Same reachability guard as the load. When it fails, the else branch reports
                // isValid, which is true on this path, so an offline save reports true without
                // sending anything.
                if (AzureQuery != null && Application.internetReachability != NetworkReachability.NotReachable)
                {
                    // "InsertMergeProfileComplete" carries the full row. The reply handling is
                    // deferred through the timer in the same way as in ExistFacebookIdAsync.
                    AzureQuery.ApiCall<PlayerProfileTable, PlayerProfileTable>(playerProfileData, "InsertMergeProfileComplete", response =>
                    {
                        Quavarel.Timer.ScheduleTimeEvent(
                            () =>
                            {
                                // A non-null response with no Error counts as success.
                                bool isSuccess = response != null && string.IsNullOrEmpty(response.Error);
                                if (!isSuccess)
                                {
                                    // Covers both a null reply and a reply with a non-empty Error.
                                    QuaraVio.Core.Quavarel.LogError("The data was not updated.");
                                }

                                if (actionResult != null)
                                {
                                    actionResult(isSuccess);
                                }
                            }, 0f);
                    });
                }
                else
                {
                    QuaraVio.Core.Quavarel.LogError("Azure initialization is null.");
                    if (actionResult != null)
                        actionResult(isValid);
                }

                // Runs right after the request is dispatched, online or offline, without waiting
                // for the server reply.
                if (MenStuViewModel != null)
                    MenStuViewModel.SendMentorXp();
            }
            else
            {
                // Reached when both arguments are null or facebookId is empty. The callback then
                // receives isValid.
                if (actionResult != null)
                    actionResult(isValid);
            }
        }


        /// <summary>
        /// Checks if is null or empty.
        /// </summary>
        /// <returns>The is null or empty.</returns>
        /// <param name="stringValue">String value.</param>
        private string CheckIsNullOrEmpty(string stringValue)
        {
            // Collapses null to string.Empty and returns any other value, including whitespace,
            // unchanged.
            if (string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }
            else
            {
                return stringValue;
            }
        }


        /// <summary>
        /// Saves the name async.
        /// For profile savings which are using save name seprated
        /// from the rest of the data
        /// </summary>
        /// <param name="playerProfile">Player profile.</param>
        /// <param name="actionResult">Action result.</param>
        public void SaveNameAsync(PlayerProfile playerProfile, Action<bool> actionResult)
        {
            // Only UserId, Name and DeviceModel are set, and every other column keeps its default.
            // Unlike SaveAsync, Name is not null-checked, the PlayerPrefs flag is not written, and
            // offline reports false.
            string deviceModel = SystemInfo.deviceModel;

            PlayerProfileTable playerProfileData = new PlayerProfileTable
            {
                UserId = playerProfile.Id,
                Name = playerProfile.Name,
                DeviceModel = deviceModel,
            };

            if (AzureQuery != null && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // "InsertMergeProfileUserName" is a separate endpoint that takes the same
                // PlayerProfileTable shape as the full save.
                AzureQuery.ApiCall<PlayerProfileTable, PlayerProfileTable>(playerProfileData, "InsertMergeProfileUserName", response =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            // Uses the same success rule as SaveAsync: a non-null reply whose
                            // Error is null or empty.
                            bool isSuccess = response != null && string.IsNullOrEmpty(response.Error);
                            if (!isSuccess)
                            {
                                QuaraVio.Core.Quavarel.LogError("The data was not updated.");
                            }

                            if (actionResult != null)
                            {
                                actionResult(isSuccess);
                            }
                        }, 0f);
                });
            }
            else
            {
                // With no AzureQuery or no network, the method logs and reports false at once,
                // with no timer event.
                QuaraVio.Core.Quavarel.LogError("Azure initialization is null.");
                if (actionResult != null)
                    actionResult(false);
            }
        }


    }


}
