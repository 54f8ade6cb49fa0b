/*
 * Loads tournament balance data, AI profile data and the store's vehicle items through coroutines,
 * turns each tournament record into an EndgameTournamentEvent with its race events, tracks, reward
 * caps and gatcha table, and serves a filtered, reordered list of those events to callers. It also
 * carries the player's tournament progress both ways between the full TournamentProfile and the
 * compact TournamentTrimProfile kept on the player profile, in a regular slot and a pro slot.
 * Start registers the component as a singleton and runs ReloadContainers, which fetches
 * tournaments, then AI profiles, then vehicles, and only then builds the definitions. Until that
 * chain finishes, BuiltTournamentDefintions returns an empty array. Services are resolved lazily
 * through Quavarel and cached in fields that OnDestroy clears.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;

using QuaraVio.NitroChimpWT;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Store.Controllers;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.TrimProfile;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWTCore
{
    public class EndgameTournamentManager : MonoBehaviour
    {
        /// <summary>
        /// Inspector data for LoadTestEvent: characterBank supplies the AI characters in order, and
        /// it needs at least TotalRacers - 1 entries for the first built tournament. eventVehicle
        /// is the single bike FillEventVehicles uses when no store vehicle list has arrived.
        /// </summary>
        [Header("Test definitions")]
        [SerializeField]
        CharacterAsset[] characterBank;
        [SerializeField]
        MotorcycleAsset eventVehicle;

        [Header("Store bike keys")]
        [SerializeField]
        private string defaultBikeKey;
        [SerializeField]
        private string[] bikeKeys50cc;
        [SerializeField]
        private string[] bikeKeys100cc;
        [SerializeField]
        private string[] bikeKeys150cc;
        [SerializeField]
        bool autoLoadTestEvent;

        /// <summary>
        /// Base folders under Resources for track assets. ResolveTrackDefinition picks one by the
        /// zone digit in front of the dash in a track code and appends the asset name.
        /// </summary>
        const string ZONE_1_PATH_BASE = "Tracks/West_Tracks";
        const string ZONE_2_PATH_BASE = "Tracks/Desert_Tracks";
        const string ZONE_3_PATH_BASE = "Tracks/Jungle_Tracks";

        /// <summary>
        /// Replaced only when a retrieved container has at least one item, so a failed or empty
        /// download keeps the earlier data.
        /// </summary>
        TournamentDataContainer tournamentContainer;
        AiProfileContainer aiProfileContainer;
        /// <summary>
        /// Unfiltered definitions, one slot per tournamentContainer.ItemList entry at the same
        /// index. A slot stays null where the source record was null.
        /// </summary>
        EndgameTournamentEvent[] builtTournamentDefintions;
        LevelManager levelManager;
        /// <summary>
        /// Filled by the StoreManager.GetVehiclesAsync callback, which may run after
        /// RetrieveVehicleList has finished.
        /// </summary>
        IList<StoreItem> vehicleList;

        bool isTournamentCompleted;
        bool isInMiddleOfTournament;
        string currentPlayedTournamentID;
        EndgameTournamentEvent currentPlayedTournament;
        StoreManager storeManager;
        GatchaRewardController gatchaRewardController;
        BalanceVersionController versionController;
        TournamentServerViewModel serverViewModel;

        /// <summary>
        /// Resolved on first use and cached. While Quavarel cannot resolve the type, it stays null
        /// and is retried on every read.
        /// </summary>
        public TournamentServerViewModel ServerViewModel
        {
            get
            {
                if (serverViewModel == null && Quavarel.CanResolve<TournamentServerViewModel>())
                {
                    serverViewModel = Quavarel.Resolve<TournamentServerViewModel>();
                }

                return serverViewModel;
            }
        }
        /// <summary>
        /// Same lazy resolve-and-cache pattern as ServerViewModel. It receives the version of each
        /// container the retrieval coroutines accept.
        /// </summary>
        public BalanceVersionController VersionController
        {
            get
            {
                if (versionController == null && Quavarel.CanResolve<BalanceVersionController>())
                {
                    versionController = Quavarel.Resolve<BalanceVersionController>();
                }

                return versionController;
            }
        }

        /// <summary>
        /// ID of the player's current tournament
        /// </summary>
        public string CurrentPlayedTournamentID
        {
            get
            {
                return currentPlayedTournamentID;
            }
            set
            {
                currentPlayedTournamentID = value;
            }
        }
        /// <summary>
        /// The information about the tournament that the player has played last
        /// </summary>
        public EndgameTournamentEvent CurrentPlayedTournament
        {
            get
            {
                return currentPlayedTournament;
            }
            set
            {
                currentPlayedTournament = value;
            }
        }
        public bool IsTournamentCompleted
        {
            get
            {
                return isTournamentCompleted;
            }
            set
            {
                isTournamentCompleted = value;
            }
        }
        public bool IsInMiddleOfTournament
        {
            get
            {
                return isInMiddleOfTournament;
            }
            set
            {
                isInMiddleOfTournament = value;
            }
        }

        /// <summary>
        /// Set from the Version of the last accepted container. The tournament version is taken
        /// even when its item list is empty, but the AI version only when the AI container has
        /// items.
        /// </summary>
        public string CachedTournamentBalanceVersion { get; private set; }
        public string CachedAIBalanceVersion { get; private set; }

        /// <summary>
        /// Resolved through the StoreManagerBase registration and cast down. If the registered
        /// instance is not a StoreManager, the cast yields null, nothing is cached, and the next
        /// read tries again.
        /// </summary>
        public StoreManager StoreManager
        {
            get
            {
                if (storeManager == null && Quavarel.CanResolve<StoreManagerBase>())
                {
                    storeManager = Quavarel.Resolve<StoreManagerBase>() as StoreManager;
                }

                return storeManager;
            }
        }
        /// <summary>
        /// Resolved lazily like the other services. RewardEndgameTournament uses it to roll and
        /// deliver rewards.
        /// </summary>
        public GatchaRewardController GatchaRewardController
        {
            get
            {
                if (gatchaRewardController == null && Quavarel.CanResolve<GatchaRewardController>())
                {
                    gatchaRewardController = Quavarel.Resolve<GatchaRewardController>();
                }

                return gatchaRewardController;
            }
        }

        /// <summary>
        /// Builds a new array on every read, so callers should keep the result instead of reading
        /// it in a loop. It filters by unlock point and by the server's current pro tournament,
        /// then reorders: badged tournaments move to the front, then the in-progress regular
        /// tournament moves in front of those. It may also set IsSpecial on a stored definition,
        /// which changes later reads.
        /// </summary>
        public EndgameTournamentEvent[] BuiltTournamentDefintions
        {
            get
            {
             

                List<EndgameTournamentEvent> listofTournament = new List<EndgameTournamentEvent>();
                if (builtTournamentDefintions != null && builtTournamentDefintions.Length > 0)
                {


                    for (int i = 0; i < builtTournamentDefintions.Length; i++)
                    {

                        // A tournament is offered only once the map progress has reached its
                        // unlock point. For example, PointToUnlockIndex 3 with LastPointSuccess 2
                        // is skipped, and with LastPointSuccess 3 it is kept.
                        if (builtTournamentDefintions[i] != null && builtTournamentDefintions[i].PointToUnlockIndex <= NitroMapController.Instance.LastPointSuccess)
                        {
                            if (builtTournamentDefintions[i] != null)
                            {
                                // Special tournaments appear only while the server names them as
                                // the current pro tournament, by ProfileId. With no server view
                                // model or an empty id, they are left out.
                                if (builtTournamentDefintions[i].IsSpecial)
                                {
                                    if (ServerViewModel != null &&
                                        !string.IsNullOrEmpty(ServerViewModel.CurrentTournamentPro()) && builtTournamentDefintions[i].ProfileId == ServerViewModel.CurrentTournamentPro())
                                    {

                                        listofTournament.Add(builtTournamentDefintions[i]);
                                    }

                                }
                                else
                                {

                                    // Without a server view model, no non-special tournament
                                    // reaches the list either, so the result is empty.
                                    if (ServerViewModel != null)
                                    {

                                        if (!string.IsNullOrEmpty(ServerViewModel.CurrentTournamentPro()))
                                        {
                                            // A regular tournament whose ProfileId equals the
                                            // server's current pro id is promoted to special here.
                                            // Any other regular tournament is added unchanged.
                                            if (builtTournamentDefintions[i].ProfileId == ServerViewModel.CurrentTournamentPro())
                                            {
                                                if (!string.IsNullOrEmpty(ServerViewModel.CurrentTournamentPro()) &&
                                                  builtTournamentDefintions[i].ProfileId == ServerViewModel.CurrentTournamentPro())
                                                {
                                                    // This writes to the shared definition in
                                                    // builtTournamentDefintions, so from the next read
                                                    // on the entry goes through the special branch. It
                                                    // then stays listed only while it remains the
                                                    // server's current pro tournament.
                                                    builtTournamentDefintions[i].IsSpecial = true;
                                                    listofTournament.Add(builtTournamentDefintions[i]);
                                                }
                                            }
                                            else
                                            {
                                                listofTournament.Add(builtTournamentDefintions[i]);
                                            }
                                        }
                                        else
                                        {
                                            listofTournament.Add(builtTournamentDefintions[i]);
                                        }

                                    }


                                }

                            }
                        }

                      
                    }

                    // Moves each tournament whose matching TournamentItems entry has badge set to
                    // index 0. Shifting the earlier items right keeps the loop from skipping
                    // anything. The badged tournament met last ends up first. Example: [A, B, C]
                    // with A and C badged becomes [A, B, C] and then [C, A, B].
                    if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.TournamentItems != null && ProfileManager.CurrentPlayerProfile.TournamentItems.items != null && ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length > 0)
                    {

                        for (int i = 0; i < listofTournament.Count; i++)
                        {
                            for (int j = 0; j < ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length; j++)
                            {

                                if (listofTournament[i].ProfileId == ProfileManager.CurrentPlayerProfile.TournamentItems.items[j].id && ProfileManager.CurrentPlayerProfile.TournamentItems.items[j].badge)
                                {
                                    EndgameTournamentEvent tournamentEvent = listofTournament[i];
                                    listofTournament.Remove(listofTournament[i]);
                                    listofTournament.Insert(0, tournamentEvent);
                                    break;

                                }

                            }
                        }

                    }



                    // IF 1ST IS IN PROGRESS
                    if (ProfileManager != null && ProfileManager.CurrentPlayerProfile.Tournament != null && ProfileManager.CurrentPlayerProfile.Tournament.tournamentId != null)
                    {
                        // Runs after the badge pass, so the tournament stored in the regular
                        // Tournament slot is placed first, ahead of any badged one. The pro slot
                        // is not consulted here.
                        for (int i = 0; i < listofTournament.Count; i++)
                        {

                            if (ProfileManager.CurrentPlayerProfile.Tournament.tournamentId == listofTournament[i].ProfileId)
                            {
                                EndgameTournamentEvent tournamentEvent = listofTournament[i];
                                listofTournament.Remove(listofTournament[i]);
                                listofTournament.Insert(0, tournamentEvent);
                            }




                        }
                    }

                }

                return listofTournament.ToArray();

            }
        }
        /// <summary>
        /// A resolved instance that reports IsDisposed is dropped rather than cached, so the next
        /// read resolves again.
        /// </summary>
        public LevelManager LevelManager
        {
            get
            {
                if (levelManager == null && Quavarel.CanResolve<LevelManager>())
                {
                    levelManager = Quavarel.Resolve<LevelManager>();
                    if (levelManager != null && levelManager.IsDisposed)
                    {
                        levelManager = null;
                    }
                }
                return levelManager;
            }
        }
        /// <summary>
        /// Not cached: it is read through LevelManager on each access and is null whenever
        /// LevelManager is unavailable. Most methods here start by checking it.
        /// </summary>
        public ProfileManager ProfileManager
        {
            get
            {
                ProfileManager profileManager = null;
                if (LevelManager != null && LevelManager.ProfileManager != null)
                {
                    profileManager = LevelManager.ProfileManager;
                }
                return profileManager;
            }
        }

        /// <summary>
        /// Shared by OrdeScoreList and GetScorePosition. OrdeScoreList must fill it for the current
        /// trimmed profile before positions are looked up.
        /// </summary>
        private List<TournamentTrimProfile.DataScore> scoresList = new List<TournamentTrimProfile.DataScore>();
        /// <summary>
        /// Collects the player score, only if its id is set, and then every AI score, and sorts
        /// them by score, highest first. OrderByDescending is stable, so on a tie the player stays
        /// ahead of the AI. Example: player 40, AI 50 and 30 give [AI 50, player 40, AI 30].
        /// </summary>
        private void OrdeScoreList(TournamentTrimProfile baseProfile)
        {
            if (baseProfile != null)
            {
                scoresList = new List<TournamentTrimProfile.DataScore>();

                if (baseProfile.scorePlayer != null && baseProfile.scorePlayer.id != null)
                {
                    scoresList.Add(baseProfile.scorePlayer);
                }

                if (baseProfile.scoresAi != null && baseProfile.scoresAi.Length > 0)
                {
                    for (int i = 0; i < baseProfile.scoresAi.Length; i++)
                    {
                        scoresList.Add(baseProfile.scoresAi[i]);
                    }
                }

                scoresList = scoresList.OrderByDescending(o => o.score).ToList();
            }
        }

        /// <summary>
        /// Returns a 1-based place in scoresList, or 1 when the id is absent. With the list [AI 50,
        /// player 40, AI 30], the player's id gives 2.
        /// </summary>
        private int GetScorePosition(string id)
        {
            var returnIndex = 1;

            for (int i = 0; i < scoresList.Count; i++)
            {
                if (scoresList[i].id == id)
                {
                    returnIndex = i + 1;
                    break;
                }
            }
            return returnIndex;
        }

        /// <summary>
        /// Restores a TournamentProfile from a trimmed profile. If the profile manager has none for
        /// the tournament id, a default profile is filled with one result per AI score plus the
        /// player last, and positions come from the sorted scores. If one exists and its
        /// CurrentEventIndex is 0, the trimmed event index and scores are appended to it and saved.
        /// Any other existing profile is left as it is and only logged.
        /// </summary>
        private TournamentProfile RebuildTournamentFromTrimmedProfile(TournamentTrimProfile baseProfile)
        {
            TournamentProfile tournamentProfile = null;

            if (ProfileManager != null && baseProfile != null && baseProfile.scorePlayer != null && baseProfile.scoresAi != null)
            {
                tournamentProfile = ProfileManager.GetEventProfileById(baseProfile.tournamentId, true) as TournamentProfile;

                if (tournamentProfile == null)
                {
                    OrdeScoreList(baseProfile);

                    tournamentProfile = TournamentProfile.DefaultTournamentProfile();

                    // One slot per AI score plus one for the player. For example, four AI scores
                    // give five slots: indices 0 to 3 for AI and 4 for the player.
                    tournamentProfile.RacersEventResults = new EventRacerResults[baseProfile.scoresAi.Length + 1];

                    for (int i = 0; i < tournamentProfile.RacersEventResults.Length; i++)
                    {
                        if (i < tournamentProfile.RacersEventResults.Length - 1)
                        {
                            TournamentTrimProfile.DataScore dataScore = baseProfile.scoresAi[i];


                            tournamentProfile.RacersEventResults[i] = new EventRacerResults
                            {
                                EventPosition = GetScorePosition(dataScore.id),
                                RacerId = dataScore.id,
                                EventScore = new EventPointsScore
                                {
                                    PointsScore = dataScore.score
                                }
                            };
                        }
                        else
                        {
                            // The player's position is looked up under the id "localPlayer". If
                            // scorePlayer.id holds another value, that lookup misses and
                            // GetScorePosition returns 1.
                            EventRacerResults localPlayerResults = new EventRacerResults
                            {
                                RacerId = "localPlayer",
                                EventPosition = GetScorePosition("localPlayer"),
                                EventScore = new EventPointsScore
                                {
                                    PointsScore = baseProfile.scorePlayer.score
                                }
                            };
                            tournamentProfile.RacersEventResults[i] = localPlayerResults;
                            tournamentProfile.PlayerEventResult = localPlayerResults;
                        }
                    }
                }
                else
                {

                    // Only a profile whose event index is still 0 takes the trimmed data. Results
                    // appended here all get EventPosition 0, unlike the fresh-profile branch,
                    // which computes positions.
                    if (tournamentProfile.CurrentEventIndex == 0)
                    {
                        tournamentProfile.CurrentEventIndex = baseProfile.currEvtIndex;
                        // save player's results
                        EventRacerResults playerResults = new EventRacerResults
                        {
                            RacerId = baseProfile.scorePlayer.id,
                            EventPosition = 0,
                            EventScore = new EventPointsScore
                            {
                                PointsScore = baseProfile.scorePlayer.score
                            }
                        };
                        tournamentProfile.RacersEventResultsList.Add(playerResults);
                        tournamentProfile.PlayerEventResult = playerResults;
                        for (int i = 0; i < baseProfile.scoresAi.Length; i++)
                        {
                            TournamentTrimProfile.DataScore dataScore = baseProfile.scoresAi[i];
                            tournamentProfile.RacersEventResultsList.Add(new EventRacerResults
                            {
                                RacerId = dataScore.id,
                                EventPosition = 0,
                                EventScore = new EventPointsScore
                                {
                                    PointsScore = dataScore.score
                                }
                            });
                        }
                        // Persists the updated tournament profile before the warning is logged.
                        ProfileManager.SaveTournamentProfile();
                        Quavarel.LogWarning(string.Format("Found profile and updated for tournament {0}", baseProfile.tournamentId));
                    }
                    else
                    {
                        Quavarel.LogWarning(string.Format("Found profile for tournament {0}", baseProfile.tournamentId));
                    }

                }
            }

            return tournamentProfile;
        }
        /// <summary>
        /// Does the reverse of the rebuild: it copies the current TournamentProfile's event index,
        /// player score, event id and AI scores into the pro slot when isSpecialTournament is set,
        /// otherwise into the regular slot. It then saves the player profile. An existing trim
        /// profile is reused and its fields overwritten.
        /// </summary>
        public void UpdateTournamentProfile(bool isSpecialTournament)
        {
            if (ProfileManager != null &&
                ProfileManager.CurrentPlayerProfile != null &&
                ProfileManager.CurrentTournamentProfile != null)
            {
                List<TournamentTrimProfile.DataScore> dataScoreList = new List<TournamentTrimProfile.DataScore>();

                TournamentTrimProfile.DataScore dataScore;

                int currentTournamentEventIndex = ProfileManager.CurrentTournamentProfile.CurrentEventIndex;
                int playerPosition = ProfileManager.CurrentTournamentProfile.PlayerEventResult.EventPosition;
                // PointsScore is converted to int by truncation, so 12.7 points are stored as 12.
                // The same applies to each AI score below.
                int playerScore = (int)(ProfileManager.CurrentTournamentProfile.PlayerEventResult.EventScore as EventPointsScore).PointsScore;
                // The tournament's id (its event id), which the selection screen and the rebuild
                // from the trimmed profile look the tournament up by.
                string tournamentId = ProfileManager.CurrentTournamentProfile.EventId;

                // create ai profiles
                for (int i = 0; i < ProfileManager.CurrentTournamentProfile.RacersEventResults.Length; i++)
                {
                    EventRacerResults eventRacerResults = ProfileManager.CurrentTournamentProfile.RacersEventResults[i];

                    // The player is told apart by reference, not by RacerId. Only the exact
                    // PlayerEventResult object is excluded from the AI list.
                    if (eventRacerResults != ProfileManager.CurrentTournamentProfile.PlayerEventResult)
                    {
                        dataScore = new TournamentTrimProfile.DataScore
                        {
                            id = eventRacerResults.RacerId,
                            score = (int)(eventRacerResults.EventScore as EventPointsScore).PointsScore
                        };
                        dataScoreList.Add(dataScore);
                    }
                }

                if (isSpecialTournament)
                {

                    if (ProfileManager.CurrentPlayerProfile.TournamentPro == null)
                    {
                        ProfileManager.CurrentPlayerProfile.TournamentPro = new TournamentTrimProfile();
                    }

                    ProfileManager.CurrentPlayerProfile.TournamentPro.currEvtIndex = currentTournamentEventIndex;
                    // Only the score of scorePlayer is written; its id is left as it was.
                    ProfileManager.CurrentPlayerProfile.TournamentPro.scorePlayer.score = playerScore;
                    ProfileManager.CurrentPlayerProfile.TournamentPro.tournamentId = tournamentId;
                    ProfileManager.CurrentPlayerProfile.TournamentPro.scoresAi = dataScoreList.ToArray();

                }
                else
                {

                    if (ProfileManager.CurrentPlayerProfile.Tournament == null)
                    {
                        ProfileManager.CurrentPlayerProfile.Tournament = new TournamentTrimProfile();
                    }

                    ProfileManager.CurrentPlayerProfile.Tournament.currEvtIndex = currentTournamentEventIndex;
                    ProfileManager.CurrentPlayerProfile.Tournament.scorePlayer.score = playerScore;
                    ProfileManager.CurrentPlayerProfile.Tournament.tournamentId = tournamentId;
                    ProfileManager.CurrentPlayerProfile.Tournament.scoresAi = dataScoreList.ToArray();
                }

                ProfileManager.SaveCurrentPlayerProfile();
            }
        }

        /// <summary>
        /// Checks only the slot chosen by isSpecialTournament. It returns true when that slot's
        /// tournamentId equals the given id with case-sensitive ordinal comparison. A missing
        /// profile, an empty slot or a null id gives false.
        /// </summary>
        public bool IsTournamentAlreadyStarted(string tournamentId, bool isSpecialTournament)
        {
            bool didAlreadyStart = false;
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                TournamentTrimProfile playerTrimProfile = !isSpecialTournament ? ProfileManager.CurrentPlayerProfile.Tournament : ProfileManager.CurrentPlayerProfile.TournamentPro;
                didAlreadyStart = playerTrimProfile != null && playerTrimProfile.tournamentId != null && playerTrimProfile.tournamentId.Equals(tournamentId);
            }
            return didAlreadyStart;
        }

        /// <summary>
        /// Handles the regular slot first and then the pro slot. Each slot is rebuilt only when it
        /// holds a non-empty tournamentId, so a player with neither slot set causes no work.
        /// </summary>
        public void RebuildTournamentsFromProfile()
        {
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                if (ProfileManager.CurrentPlayerProfile.Tournament != null && !string.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.Tournament.tournamentId))
                {
                    RebuildTournamentFromTrimmedProfile(ProfileManager.CurrentPlayerProfile.Tournament);

                }

                if (ProfileManager.CurrentPlayerProfile.TournamentPro != null && !string.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.TournamentPro.tournamentId))
                {
                    RebuildTournamentFromTrimmedProfile(ProfileManager.CurrentPlayerProfile.TournamentPro);

                }

            }
        }
        /// <summary>
        /// Rolls a uniform random value from 0 to 1 and asks the gatcha controller for the matching
        /// item in the tournament's table. Nothing is delivered when the controller, the
        /// tournament, its table or the selected item is null.
        /// </summary>
        public void RewardEndgameTournament(EndgameTournamentEvent tournament)
        {
            if (GatchaRewardController != null && tournament != null && tournament.GatchaTable != null)
            {
                GatchaTableItem targetItem = GatchaRewardController.RetrieveGatchaItem(tournament.GatchaTable, UnityEngine.Random.Range(0f, 1f));
                if (targetItem != null)
                {
                    GatchaRewardController.DeliverGatchaReward(targetItem, null, false);
                }
            } 
        }

        /// <summary>
        /// The order matters: BuildTournamentDefinitions reads tournamentContainer, and the AI
        /// container and vehicle list are used afterwards when events are filled. The vehicle
        /// callback may arrive later than this coroutine ends.
        /// </summary>
        public IEnumerator ReloadContainers()
        {
            yield return StartCoroutine(RetrieveTournamentContainer());
            yield return StartCoroutine(RetrieveAiProfileContainer());
            yield return StartCoroutine(RetrieveVehicleList());
            BuildTournamentDefinitions();
        }

        /// <summary>
        /// Passes the default, cached and remote addresses to GetWWWTextResourceCR, which chooses
        /// the source and calls back with the parsed container. An empty or null result keeps the
        /// previous container and logs an error.
        /// </summary>
        private IEnumerator RetrieveAiProfileContainer()
        {
            string defaultUrl = SerializedDataManager.GetDefaultAiProfileDataUrl();
            string cachedUrl = SerializedDataManager.GetAiProfileDataUrl(true);
            string url = SerializedDataManager.GetAiProfileDataUrl(false);
            yield return StartCoroutine(AiProfileContainer.GetWWWTextResourceCR(defaultUrl, cachedUrl, url,
                (AiProfileContainer retrievedContainer) =>
                {
                    // ItemList is read without a null check, so a container whose ItemList is null
                    // fails here rather than taking the error branch.
                    if (retrievedContainer != null && retrievedContainer.ItemList.Length > 0)
                    {
                        aiProfileContainer = retrievedContainer;

                        if (VersionController != null)
                        {
                            VersionController.SetVersionValue(retrievedContainer.Version, BalanceVersionController.BalanceVersionElement.AI);
                        }

                        CachedAIBalanceVersion = retrievedContainer.Version;
                    }
                    else
                    {
                        Quavarel.LogError("Omega: AI profile data container was null");
                    }
                }));
        }

        /// <summary>
        /// Like the AI retrieval, but the version is recorded for any non-null container, while the
        /// container itself is replaced only when it has items.
        /// </summary>
        private IEnumerator RetrieveTournamentContainer()
        {
            string defaultUrl = SerializedDataManager.GetDefaultTournamentsDataUrl();
            string cachedUrl = SerializedDataManager.GetTournamentsDataUrl(true);
            string url = SerializedDataManager.GetTournamentsDataUrl(false);
            yield return StartCoroutine(TournamentDataContainer.GetWWWTextResourceCR(defaultUrl, cachedUrl, url,
                (TournamentDataContainer retrievedContainer) =>
                {
                    if (retrievedContainer != null)
                    {
                        if (retrievedContainer.ItemList != null && retrievedContainer.ItemList.Length > 0)
                        {
                            tournamentContainer = retrievedContainer;
                        }

                        if (VersionController != null)
                        {
                            VersionController.SetVersionValue(retrievedContainer.Version, BalanceVersionController.BalanceVersionElement.Tournament);
                        }
                        CachedTournamentBalanceVersion = retrievedContainer.Version;
                    }
                    else
                    {
                        Quavarel.LogError("Omega: Tournament data container was null");
                    }
                }));
        }

        /// <summary>
        /// Registers before loading so other components can resolve this manager while its data is
        /// still being fetched. The definitions are ready only when ReloadContainers completes.
        /// </summary>
        IEnumerator Start()
        {
            Quavarel.RegisterSingleton(this);
            yield return StartCoroutine(ReloadContainers());
        }

        /// <summary>
        /// When the container has no items, the previous definitions are kept. Otherwise the array
        /// is rebuilt at full length, with a null slot for each null record. Each event's cc cap
        /// comes from RequiredCategory, and all other parameter caps are left uncapped.
        /// </summary>
        private void BuildTournamentDefinitions()
        {
            if (tournamentContainer != null && tournamentContainer.ItemList != null && tournamentContainer.ItemList.Length > 0)
            {
                int totalTournaments = tournamentContainer.ItemList.Length;
                builtTournamentDefintions = new EndgameTournamentEvent[totalTournaments];
                for (int i = 0; i < totalTournaments; i++)
                {
                    DeserializableTournamentData deserializableTournament = tournamentContainer.ItemList[i];
                    if (deserializableTournament != null)
                    {
                        builtTournamentDefintions[i] = new EndgameTournamentEvent
                        {
                            TotalRacers = deserializableTournament.TotalRacers,
                            CashReward = (int)deserializableTournament.SoftCurrencyReward,
                            HardCurrencyReward = (int)deserializableTournament.HardCurrencyReward,
                            ExperienceReward = (int)deserializableTournament.ExperienceReward,
                            RequiredCups = deserializableTournament.RequiredCups,
                            RequiredCylinders = deserializableTournament.RequiredCategory,
                            RequiredLevel = deserializableTournament.UnlockLevel,
                            PreviewPicUrlPath = deserializableTournament.PreviewPicUrlPath,
                            IsDaily = deserializableTournament.IsDaily,
                            IsRandom = deserializableTournament.IsRandom,
                            IsSpecial = deserializableTournament.IsSpecial,
                            EventAiDifficulty = (AIType)deserializableTournament.AiDificulty,
                            Name = deserializableTournament.TournamentName,
                            RewardCaps = new RewardCap[]
                            {
                                new RewardCap()
                                {
                                    TimeCap = DateTime.MinValue,
                                    ScoreCap = deserializableTournament.RewardCapScores[2],
                                },
                                new RewardCap()
                                {
                                    TimeCap = DateTime.MinValue,
                                    ScoreCap = deserializableTournament.RewardCapScores[1],
                                },
                                new RewardCap()
                                {
                                    TimeCap = DateTime.MinValue,
                                    ScoreCap = deserializableTournament.RewardCapScores[0],
                                },
                            },
                            EventParameterCap = new TrackParametersCap
                            {
                                CcCap = deserializableTournament.RequiredCategory,
                                BoostspeedIncreaseCap = TrackParametersCap.NO_CAP,
                                GripCap = TrackParametersCap.NO_CAP,
                                HandlingCap = TrackParametersCap.NO_CAP,
                                SpeedCap = TrackParametersCap.NO_CAP,
                                SpeedModifierCap = TrackParametersCap.NO_CAP
                            },
                            OverrideRewards = deserializableTournament.OverrideRewards,
                            BaseExperienceMultiplier = deserializableTournament.BaseExperienceMultiplier,
                            BaseSoftCurrencyMultiplier = deserializableTournament.BaseSoftCurrencyMultiplier,
                            UIParticleEffectIndex = deserializableTournament.UiEffectIndex,
                            PointToUnlockIndex = deserializableTournament.UnlockIndex,
                            LeaderBoardID = deserializableTournament.iOSLeaderboardId,
                            AndroidLeaderboardID = deserializableTournament.AndroidLeaderboardId,
                            ProfileId = deserializableTournament.Id,
                            TournamentEventDefinitions = new RaceEvent[deserializableTournament.TournamentEvents.Length]
                        };
                        // Each tournament event below gets the tournament's TotalRacers, which
                        // replaces the event's own count whenever it is non-zero.
                        builtTournamentDefintions[i].GatchaTable = BuildGatchaTableFromDeserializable(deserializableTournament.GatchaTable);
                        for (int j = 0; j < builtTournamentDefintions[i].TournamentEventDefinitions.Length; j++)
                        {
                            builtTournamentDefintions[i].TournamentEventDefinitions[j] = BuildEventData(deserializableTournament.TournamentEvents[j], builtTournamentDefintions[i].TotalRacers);
                        }
                    }
                }
            }
        }

        private GatchaTable BuildGatchaTableFromDeserializable(DeserializableGatchaTableData table)
        {
            return GlobalBalanceDataManager.BuildGatchaTableFromDeserializable(table);
        }

        /// <summary>
        /// A totalRacers of 0 means use the event's own TotalRacers; for example, 0 with an event
        /// value of 8 gives 8. Parameter caps and all three reward caps use the defaults, unlike
        /// the tournament-level caps.
        /// </summary>
        private RaceEvent BuildEventData(DeserializableTournamentEventData eventData, int totalRacers = 0)
        {
            RaceEvent returnResult = new RaceEvent
            {
                TotalRacers = (totalRacers != 0) ? totalRacers : eventData.TotalRacers,
                EventTrack = ResolveTrackDefinition(eventData.TrackCode, eventData.TrackAssetPath),
                EventPickups = ResolveEventPickups(eventData.EventPickups),
                EventType = (TrackEventType)eventData.Type,
                TotalLaps = eventData.TotalLaps,
                TimeLimit = eventData.TimeLimit,
                CheckpointsTimeToAdd = eventData.CheckpointTimes,

                EventParameterCap = TrackParametersCap.DefaultCap(),
                RewardCaps = new RewardCap[]
                    {
                        RewardCap.DefaultRewardCap(),
                        RewardCap.DefaultRewardCap(),
                        RewardCap.DefaultRewardCap()
                    }
            };

            return returnResult;
        }

        /// <summary>
        /// Expects a track code with exactly one dash; only the part before it is used, to choose
        /// the zone folder. Example: "2-07" with asset "Canyon" loads
        /// "Tracks/Desert_Tracks/Canyon". A code such as "3-1-2", an empty zone as in "-4", or a
        /// zone other than 1, 2 or 3 logs an error and returns null.
        /// </summary>
        private TrackAsset ResolveTrackDefinition(string trackCode, string trackAssetName)
        {
            TrackAsset result = null;
            string[] trackData = trackCode.Split(new char[] { '-' });
            string trackZone = string.Empty;

            if (trackData != null && trackData.Length == 2)
            {
                trackZone = trackData[0];
                if (!string.IsNullOrEmpty(trackZone))
                {
                    string targetPath = string.Empty;
                    switch(trackZone)
                    {
                        case "1":
                            targetPath = string.Format("{0}/{1}", ZONE_1_PATH_BASE, trackAssetName);
                            break;
                        case "2":
                            targetPath = string.Format("{0}/{1}", ZONE_2_PATH_BASE, trackAssetName);
                            break;
                           
                        case "3":
                            targetPath = string.Format("{0}/{1}", ZONE_3_PATH_BASE, trackAssetName);
                            break;
                        
                    }

                    if (string.IsNullOrEmpty(targetPath))
                    {
                        Quavarel.LogError( string.Format( "Couldn't find the resource path for requested definition [{0} -- {1}]", trackCode, trackAssetName));
                    }
                    else
                    {
                        // Resources.Load returns null when no TrackAsset exists at the path, which
                        // is logged and passed back as a null track.
                        result = Resources.Load<TrackAsset>(targetPath);
                        if (result == null)
                        {
                            Quavarel.LogError(string.Format("Couldn't find track asset at path {0}", targetPath));
                        }
                    }
                }
                else
                {
                    Quavarel.LogError(string.Format("Omega: Received track code [{0}] couldn't be parsed properly", trackCode));
                }
            }
            else
            {
                Quavarel.LogError(string.Format("Omega: Received track code [{0}] is invalid", trackCode));
            }

            return result;
        }

        /// <summary>
        /// Casts each integer straight to the enum, so values with no defined member pass through
        /// unchanged. The result has the same length as the input array.
        /// </summary>
        private PickupEffectType[] ResolveEventPickups(int[] pickupIndeces)
        {
            PickupEffectType[] result = new PickupEffectType[pickupIndeces.Length];
            for(int i = 0; i < result.Length; i++)
            {
                result[i] = (PickupEffectType)pickupIndeces[i];
            }
            return result;
        }

        /// <summary>
        /// Drops the cached service references and the built definitions, then unregisters the
        /// singleton so later lookups no longer return this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            tournamentContainer = null;
            levelManager = null;
            builtTournamentDefintions = null;
            storeManager = null;
            gatchaRewardController = null;
            versionController = null;

            Quavarel.UnregisterSingleton<EndgameTournamentManager>();
        }

        /// <summary>
        /// Picks one vehicle per AI racer, which is TotalRacers - 1, so TotalRacers must be at
        /// least 1. From the store list, it keeps bikes whose first contained item is a
        /// MotorcyleBaseDefinition with the tournament's cylinder count and a key containing "EGB".
        /// It draws from them uniformly with replacement; for example, six racers give five
        /// independent draws.
        /// </summary>
        public void FillEventVehicles(EndgameTournamentEvent tournament)
        {
            if (tournament != null)
            {
                MotorcyleBaseDefinition[] eventVehicles = new MotorcyleBaseDefinition[tournament.TotalRacers - 1];



                    if (vehicleList != null && vehicleList.Count > 0)
                {
                    List<MotorcyleBaseDefinition> validVehicleList = new List<MotorcyleBaseDefinition>();
                    for (int i = 0; i < vehicleList.Count; i++)
                    {
                        StoreItem item = vehicleList[i];
                        if (item != null)
                        {
                            MotorcyleBaseDefinition storeVehicle = item.ContainedItems[0] as MotorcyleBaseDefinition;
                            if (storeVehicle != null)
                            {
                                if (storeVehicle.Cylinders == tournament.RequiredCylinders &&
                                   item.Key.Contains( "EGB" ))
                                {
                                    validVehicleList.Add(storeVehicle);
                                }
                            }
                        }
                    }

                    //no fallback in case the store bikes don't work

                    for (int i = 0; i < eventVehicles.Length; i++)
                    {

                        // The integer overload of Random.Range excludes its upper bound, so every
                        // index drawn is within the list.
                        eventVehicles[i] = validVehicleList [UnityEngine.Random.Range (0, validVehicleList.Count)];
                    }
                }
                else
                {
                    // validVehicles starts empty, so the length check always swaps in the single
                    // eventVehicle, and every AI racer gets its Definition.
                    MotorcycleAsset[] validVehicles = new MotorcycleAsset[0];

                    // fallback to the event vehicle

                    MotorcycleAsset[] backupVehicles = new MotorcycleAsset[]{ eventVehicle };

                    if (validVehicles.Length == 0)
                        validVehicles = backupVehicles;

                    for (int i = 0; i < tournament.TotalRacers - 1; i++)
                    {
                        eventVehicles[i] = validVehicles[UnityEngine.Random.Range(0, validVehicles.Length)].Definition;
                    }

                }
                // Overwrites any previous vehicle choice on the tournament object, which is shared
                // with BuiltTournamentDefintions readers.
                tournament.EventVehicleDefinitions = eventVehicles;
            }
        }
        /// <summary>
        /// When the store has no vehicle data yet and balance is enabled, it downloads the vehicle
        /// container first, stores it on the store, and only then requests the vehicle items.
        /// Otherwise it requests them directly and waits one frame. In both branches vehicleList is
        /// set only when GetVehiclesAsync calls back, and nothing happens without a StoreManager.
        /// </summary>
        private IEnumerator RetrieveVehicleList()
        {
            if (StoreManager != null)
            {
                string defaultBalanceDataUrl = string.Empty;
                string cachedDataUrl = string.Empty;
                string dataUrl = string.Empty;
                StoreCategory category = StoreCategory.None;




                if (StoreManager.DeserializedVehicleData == null && StoreManager.EnabledBalance)
                {
                    category = StoreCategory.Vehicle;
                    defaultBalanceDataUrl = StoreManager.GetDefaultDataUrl(category);
                    cachedDataUrl = StoreManager.GetCategoryDataUrl(category, true);
                    dataUrl = StoreManager.GetCategoryDataUrl(category, false);
                    yield return StartCoroutine(VehicleContainer.GetWWWTextResourceCR(defaultBalanceDataUrl, cachedDataUrl, dataUrl,
                                (VehicleContainer retrievedCollection) =>
                                {
                                    if (retrievedCollection != null)
                                    {
                                        StoreManager.DeserializedVehicleData = retrievedCollection;
                                    }

                                    StoreManager.GetVehiclesAsync((IList<StoreItem> retrievedItems) =>
                                    {
                                        vehicleList = retrievedItems;
                                    }, (false));
                                }));
                }
                else
                {
                    StoreManager.GetVehiclesAsync((IList<StoreItem> retrievedItems) =>
                    {
                        vehicleList = retrievedItems;
                    }, (false));
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Gives each non-null event character an AI profile built from the first AI record whose
        /// type code matches the tournament difficulty. A difficulty outside the AIType enum falls
        /// back to SuperEasy. Nothing changes while the AI container is empty.
        /// </summary>
        private void AssignAiProfilesToEventCharacters(EndgameTournamentEvent tournament)
        {
            if (tournament != null &&
                tournament.EventCharacterDefinitions != null &&
                tournament.EventCharacterDefinitions.Length > 0)
            {
                for (int i = 0; i < tournament.EventCharacters.Length; i++)
                {
                    CharacterBaseDefinition character = tournament.EventCharacterDefinitions[i];
                    if (character != null)
                    {
                        AIType targetAIType = tournament.EventAiDifficulty;
                        if (!Enum.IsDefined(typeof(AIType), targetAIType))
                        {
                            targetAIType = AIType.SuperEasy;
                        }

                        if (aiProfileContainer != null && aiProfileContainer.ItemList != null && aiProfileContainer.ItemList.Length > 0)
                        {
                            DeserializableAiProfileData aiProfileData = null;
                            for (int j = 0; j < aiProfileContainer.ItemList.Length; j++)
                            {
                                DeserializableAiProfileData checkedAiData = aiProfileContainer.ItemList[j];
                                if (checkedAiData.AiTypeCode == (int)targetAIType)
                                {
                                    aiProfileData = checkedAiData;
                                    break;
                                }
                            }
                            // Record factors are percentages scaled to fractions, so a factor of
                            // 75 becomes 0.75. BoostOverPercentage is always 0.
                            character.CharacterAIProfile = new AIProfile
                            {
                                AIType = (AIType)aiProfileData.AiTypeCode,
                                BoostOverPercentage = 0f,
                                FlipMaster = aiProfileData.FlipMasterFactor / 100f,
                                ItemUser = aiProfileData.ItemUserFactor / 100f,
                                ObsticleDodger = aiProfileData.DodgerFactor / 100f,
                                OffRoader = aiProfileData.OffroaderFactor / 100f,
                                Overtaker = aiProfileData.OvertakerFactor / 100f,
                                PickupStealer = aiProfileData.PickupStealerFactor / 100f,
                                StartBoostAfinity = aiProfileData.StartBoostFactor / 100f,
                                StuntMaster = aiProfileData.StuntMasterFactor / 100f,
                                VehicleCrasher = aiProfileData.CrasherFactor / 100f
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An inspector context-menu action. It takes the first raw built definition (not the
        /// filtered list), logs its gatcha items, and fills the AI slots with vehicles and
        /// characterBank characters in order. It then asks the level manager to load it, and does
        /// nothing before the definitions have been built.
        /// </summary>
        [ContextMenu("Load Test tournament")]
        void LoadTestEvent()
        {
            if (LevelManager != null && builtTournamentDefintions != null && builtTournamentDefintions.Length > 0)
            {
                EndgameTournamentEvent testEvent = builtTournamentDefintions[0];
                if (testEvent != null && testEvent.GatchaTable != null && testEvent.GatchaTable.GatchaItems != null && testEvent.GatchaTable.GatchaItems.Length > 0)
                {
                    for (int i = 0; i < testEvent.GatchaTable.GatchaItems.Length; i++)
                    {
                        Quavarel.Log(testEvent.GatchaTable.GatchaItems[i]);
                    }
                }
                else
                {
                    Quavarel.LogError("There was an error loading the gatcha tables");
                }

                testEvent.EventCharacterDefinitions = new CharacterBaseDefinition[testEvent.TotalRacers - 1];
                FillEventVehicles(testEvent);
                for (int i = 0; i < testEvent.EventCharacterDefinitions.Length; i++)
                {
                    testEvent.EventCharacterDefinitions[i] = characterBank[i].Definition;
                }
                // Characters and vehicles are both assigned before the load call, since the level
                // manager receives the filled event.
                LevelManager.LoadEvent(testEvent, true, true);
            }
        }
    }
}
