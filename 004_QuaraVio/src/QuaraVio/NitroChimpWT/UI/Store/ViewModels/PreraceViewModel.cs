/*
 * Builds the racer list, the power-up choices and the racer pictures for the pre-race screen, and
 * publishes change notifications so bound views refresh. LoadRacers first rebuilds the power-up
 * list. In race mode it then adds the player's racer and then the computer racers, up to the
 * event's racer total. It assigns the result through Racers, which splits it into PlayerRacer and
 * AIRacers. It then starts the async loaders that fill character and social textures and publish a
 * PropertyChangedEvent once their work completes. Dependencies are resolved lazily from Quavarel
 * and cached in fields. Async callbacks check IsDisposed because the view may be destroyed before
 * they return.
 */
#region

using System;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.Core.EventAggregator;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace QuaraVio.NitroChimpWT.UI.Store.ViewModels
{
    [AddComponentMenu("NitroChimpWT/UI/Pre-race View Model")]
    public class PreraceViewModel : BaseBehaviour
    {
        /// <summary>
        /// Camera rig instantiated for each racer whose loaded character is of Nitro type. When
        /// this is unassigned, no character snapshots are taken and the completion callback runs at
        /// once.
        /// </summary>
        [SerializeField] private GameObject nitroSnapshotPrefab;
        /// <summary>
        /// Camera rig instantiated for each racer whose loaded character is of Mongo type.
        /// </summary>
        [SerializeField] private GameObject mongoSnapshotPrefab;

        private ILevelLoaderCache levelLoaderCache;
        private LevelManager levelManager;
        /// <summary>
        /// Replaced as a whole by the Racers setter on each LoadRacers call, never edited in place.
        /// </summary>
        private IList<RacerItem> racers = new List<RacerItem>();
        private IList<RacerPair> racersPairs = new List<RacerPair>();
        private List<BasePowerUp> playerPowerUps;
        private BasePowerUp playerSelectedPowerUp;
        private ProfileManager profileManager;
        private ISocial social;
        private IStoreLoader storeLoader;
        /// <summary>
        /// Holds the player's racer built by the most recent race-mode LoadRacers call.
        /// </summary>
        private RacerItem racerItemPlayer;

        public RaceEvent CurrentRaceEvent
        {
            // Returns null outside race mode, so callers only need a null check instead of
            // consulting IsRaceMode as well.
            get { return IsRaceMode ? StoreLoader.CurrentRaceEvent : null; }
        }

        public bool IsTimeAttackEvent
        {
            get { return CurrentRaceEvent != null && CurrentRaceEvent.EventType == TrackEventType.TimeAttack; }
        }

        /// <summary>
        ///   Is this view in race mode.
        /// </summary>
        /// <value> <c>true</c> if this view in race mode; otherwise, <c>false</c> . </value>
        public bool IsRaceMode
        {
            // Race mode needs both a resolvable store loader and an active race event on it.
            get { return StoreLoader != null && StoreLoader.CurrentRaceEvent != null; }
        }

        public List<BasePowerUp> PlayerPowerUps
        {
            get
            {
                return playerPowerUps;
            }
            set
            {
                playerPowerUps = value;
                OnPropertyChanged("PlayerPowerUps");
            }
        }

        public BasePowerUp PlayerSelectedPowerUp
        {
            get
            {
                return playerSelectedPowerUp;
            }
            set
            {
                playerSelectedPowerUp = value;
                OnPropertyChanged("PlayerSelectedPowerUp");
                // Also raises the index notification, because PlayerSelectedPowerupIndex is
                // derived from this value and has no setter of its own.
                OnPropertyChanged("PlayerSelectedPowerupIndex");
            }
        }

        public int PlayerSelectedPowerupIndex
        {
            get
            {
                // The result is the power-up type number, not a position in PlayerPowerUps. With
                // no selection it is 0, the same type as the NONE and MORE placeholders; a
                // selected power-up of type 3 gives 3 wherever it sits in the list.
                int resultIndex = 0;
                if (PlayerSelectedPowerUp != null)
                    resultIndex = PlayerSelectedPowerUp.PowerupType;

                return resultIndex;
            }
        }

        public void SelectPowerUp(BasePowerUp powerup)
        {
            Quavarel.Log("Player selected power up");
            // Goes through the property so that both selection notifications fire.
            PlayerSelectedPowerUp = powerup;

            if (LevelLoaderCache != null)
            {
                Quavarel.Log(string.Format("Player selected power up {0}", powerup != null));
                // Only real power-ups (type above 0) are written to the cache. Choosing NONE, MORE
                // or null leaves the previously cached selection in place.
                if (PlayerSelectedPowerUp != null && PlayerSelectedPowerUp.PowerupType > 0)
                {
                    LevelLoaderCache.SelectedPowerup = PlayerSelectedPowerUp;
                }
            }

            // Set the pre-race Player-Racer right away
            Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(typeof(RacerItem).Name, "EquippedPowerUp"));
        }

        /// <summary>
        ///   Gets the profile manager.
        /// </summary>
        /// <value> The profile manager. </value>
        public ProfileManager ProfileManager
        {
            get
            {
                // Resolution is attempted only when the container can supply the manager.
                // Otherwise null is returned, and each later access tries again.
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }

                return profileManager;
            }
        }

        public IList<RacerItem> Racers
        {
            get { return racers; }
            set
            {
                racers = value;
                // The player/AI split runs before the notification, so listeners reacting to
                // Racers already see matching PlayerRacer and AIRacers.
                LoadAIRacers(value);
                OnPropertyChanged("Racers");
            }
        }

        /// <summary>
        /// Filled by LoadAIRacers with only the racers flagged IsAI, in list order.
        /// </summary>
        public IList<RacerItem> AIRacers { get; set; }

        /// <summary>
        /// Set by LoadAIRacers to the last non-AI racer. It keeps its old value when a new list
        /// contains no player.
        /// </summary>
        public RacerItem PlayerRacer { get; set; }

        public IList<RacerPair> RacersPairs
        {
            get { return racersPairs; }
            set
            {
                // Unlike Racers, this setter raises no property notification.
                racersPairs = value;
            }
        }

        #region Dependency injection

        /// <summary>
        ///   Gets the level loader cache.
        /// </summary>
        /// <value> The level loader cache. </value>
        protected ILevelLoaderCache LevelLoaderCache
        {
            get
            {
                if (levelLoaderCache == null)
                {
                    // Looked up again on every access while the singleton is not yet available.
                    levelLoaderCache = Quavarel.GetSingleton<ILevelLoaderCache>();
                }

                return levelLoaderCache;
            }
        }

        /// <summary>
        ///   Gets the level manager.
        /// </summary>
        /// <value> The level manager. </value>
        protected LevelManager LevelManager
        {
            get
            {
                // A cached manager that has been disposed is swapped for whatever singleton is
                // registered now.
                if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
                {
                    levelManager = Quavarel.GetSingleton<LevelManager>();
                }

                return levelManager;
            }
        }

        protected ISocial Social
        {
            get
            {
                if (social == null && Quavarel.CanResolve<ISocial>())
                {
                    social = Quavarel.Resolve<ISocial>();
                }

                return social;
            }
        }

        /// <summary>
        ///   Gets the store loader.
        /// </summary>
        /// <value> The store loader. </value>
        protected IStoreLoader StoreLoader
        {
            get
            {
                if (storeLoader == null)
                {
                    // Looked up again on every access while null, so IsRaceMode stays false until
                    // a store loader is registered.
                    storeLoader = Quavarel.GetSingleton<IStoreLoader>();
                }
                return storeLoader;
            }
        }

        #endregion

        public bool IsPlayerPowerupSelected
        {
            get
            {
                return PlayerSelectedPowerUp != null;
            }
        }

        // load my racers
        public void LoadRacers()
        {
            // A fresh list is built on each call. Outside race mode it stays empty, and Racers is
            // cleared.
            var newRacers = new List<RacerItem>();

            // The power-up list is refreshed before the cached selection is restored below.
            LoadPoweUps();

            if (LevelLoaderCache != null && IsRaceMode)
            {
                // Restores the selection held in the level cache, so a power-up chosen earlier
                // carries over into the new player racer.
                PlayerSelectedPowerUp = LevelLoaderCache.SelectedPowerup;

                // Set the player racer first
                if (ProfileManager != null)
                {
                    Quavarel.Log(string.Format("Event count {0}, total racers {1}", newRacers.Count, CurrentRaceEvent.TotalRacers));
                    lock (newRacers)
                    {
                        // The player is added only when the event allows at least one racer, so a
                        // TotalRacers of 0 yields no player item.
                        if (newRacers.Count < CurrentRaceEvent.TotalRacers)
                        {
                            // Built from the current profile's selected character and vehicle, and
                            // carries the restored power-up as its equipment.
                            racerItemPlayer = new RacerItem
                            {
                                Character = ProfileManager.GetCharacterById(ProfileManager.CurrentPlayerProfile.SelectedCharacterId),
                                Vehicle = ProfileManager.GetVehicleById(ProfileManager.CurrentPlayerProfile.SelectedVehicleId),
                                IsAI = false,
                                EquippedPowerUp = PlayerSelectedPowerUp
                            };
                            newRacers.Add(racerItemPlayer);
                        }
                    }
                }

                // Set the AI objects next
                if (LevelLoaderCache.ComputerCharacters != null && LevelLoaderCache.ComputerVehicles != null &&
                    LevelLoaderCache.ComputerCharacters.Length == LevelLoaderCache.ComputerVehicles.Length)
                {
                    // Computer characters and vehicles are paired by index. Once the count reaches
                    // TotalRacers, later entries are skipped. For example, with TotalRacers 4, a
                    // player already added and 5 computer entries, entries 0–2 are added and 3–4
                    // are dropped.
                    for (int i = 0; i < LevelLoaderCache.ComputerVehicles.Length; i++)
                    {
                        Quavarel.Log(string.Format("Event count {0}, total racers {1}", newRacers.Count, CurrentRaceEvent.TotalRacers));
                        lock (newRacers)
                        {
                            if (newRacers.Count < CurrentRaceEvent.TotalRacers)
                            {
                                newRacers.Add(new RacerItem
                                {
                                    Character = LevelLoaderCache.ComputerCharacters[i],
                                    Vehicle = LevelLoaderCache.ComputerVehicles[i],
                                    IsAI = true
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Reached when either array is missing or their lengths differ. In that case
                    // no computer racers are added.
                    Quavarel.LogWarning(string.Format("No computer characters and/or vehicles to load in the prerace"));
                }
            }

            // Assigning through the property runs LoadAIRacers and raises the Racers notification.
            Racers = newRacers;
            // Each loader publishes one event once its work completes, and the events carry the
            // RacerItem type name so every bound racer item refreshes.
            if (Racers.Count > 0)
            {
                LoadRacersSnapshotsAsync(() => Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(typeof(RacerItem).Name, "CharacterSnapShot")));
                LoadSocialSnapshotsAsync(() => Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(typeof(RacerItem).Name, "SocialSnapShot")));
            }

            // Friend pictures are requested once per non-player slot. Slot i takes its friend id
            // from position i-1 of the cache's id array, which assumes the player sits at slot 0.
            if (Racers.Count > 1)
            {
                for (int i = 1; i < Racers.Count; i++)
                {
                    LoadSocialFriendsSnapshotsAsync(i, () => Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(typeof(RacerItem).Name, "SocialSnapShot")));
                }
            }
        }

        /// <summary>
        /// Produces NONE first, then each profile power-up with a non-empty id and a type above 0,
        /// deduplicated by id, then MORE last. For example, profile entries [A type 2, A type 2, B
        /// type 0, empty id type 1] give NONE, A, MORE. Without a profile the previous list stays.
        /// </summary>
        private void LoadPoweUps()
        {
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                List<BasePowerUp> newPowerUps = new List<BasePowerUp>();

                newPowerUps.Add(new BasePowerUp() { Id = "NONE", PowerupType = 0 });

                if (ProfileManager.CurrentPlayerProfile.CharacterPowerUps != null)
                {
                    for (int i = 0; i < ProfileManager.CurrentPlayerProfile.CharacterPowerUps.Length; i++)
                    {
                        if (!BasePowerUpInList(newPowerUps, ProfileManager.CurrentPlayerProfile.CharacterPowerUps[i]) &&
                            !String.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.CharacterPowerUps[i].Id) &&
                            ProfileManager.CurrentPlayerProfile.CharacterPowerUps[i].PowerupType > 0)
                        {
                            newPowerUps.Add(ProfileManager.CurrentPlayerProfile.CharacterPowerUps[i]);
                        }
                    }
                }

                newPowerUps.Add(new BasePowerUp() { Id = "MORE", PowerupType = 0 });

                PlayerPowerUps = newPowerUps;
            }
        }

        /// <summary>
        /// Linear search by Id using String.Compare, so equality follows that method's default
        /// culture-sensitive comparison. A null list gives false.
        /// </summary>
        private bool BasePowerUpInList(List<BasePowerUp> list, BasePowerUp powerUp)
        {
            bool findSomething = false;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (String.Compare(list[i].Id, powerUp.Id) == 0)
                    {
                        findSomething = true;
                        break;
                    }
                }
            }

            return findSomething;
        }

        /// <summary>
        ///   Awake is called when the script instance is being loaded.     NOTE: If you override this make sure to call the base method. Some things will not work like DisposingBehaviour
        /// </summary>
        protected override void Awake()
        {
            // The base call must run first, as its own documentation notes.
            base.Awake();

            NotifyPropertyChanged();

            // Only the first instance is registered as the container singleton; a second one only
            // logs a warning.
            if (Quavarel.CanResolve<PreraceViewModel>())
            {
                Quavarel.LogWarning("PreraceViewModel already registered");
            }
            else
            {
                Quavarel.RegisterSingleton(this);
            }
        }

        /// <summary>
        /// A countdown starts at the racer count, and every per-racer outcome decrements it:
        /// texture set, no texture, no snapshot controller, no camera rig, or character failed to
        /// load. The completion action runs when it reaches 0. With three racers it runs after the
        /// third outcome, in whatever order they arrive. Without a prefab or racers it runs
        /// immediately.
        /// </summary>
        protected void LoadRacersSnapshotsAsync(System.Action actionResult)
        {
            // Load the snap shot image and set the CharacterSnapShot
            if (nitroSnapshotPrefab != null && Racers != null && Racers.Count > 0)
            {
                GameObject cameraPrefabInstance = null;
                CharacterSnapshotController snapShotComponent = null;
                int sumControlRacers = Racers.Count;
                for (int i = 0; i < Racers.Count; i++)
                {
                    var currentRacer = Racers[i];
                    // Each racer's rig is shifted 20 units further along local x, so racer 2 sits
                    // at x = 40. This keeps the rigs from overlapping while they render.
                    var racerPosOffset = i * 20f;
                    LevelManager.InstanceBasicCharacterFromPrefabPathAsync(currentRacer.Character, MyTransform, false, new System.Action<Character>(characterFactory =>
                        {
                            // Once the view is disposed, the callback does nothing further, and
                            // the countdown is no longer advanced.
                            if (IsDisposed == false)
                            {
                                if (characterFactory)
                                {
                                    // The camera rig is chosen by the loaded character's type.
                                    switch (characterFactory.CharacterType)
                                    {
                                        case CharacterType.Nitro:
                                            cameraPrefabInstance = Instantiate(nitroSnapshotPrefab, MyTransform.position, MyTransform.rotation);
                                            break;
                                        case CharacterType.Mongo:
                                            cameraPrefabInstance = Instantiate(mongoSnapshotPrefab, MyTransform.position, MyTransform.rotation);
                                            break;
                                    }

                                    if (cameraPrefabInstance != null)
                                    {
                                        // The rig is parented to this view's transform and reset
                                        // to the local origin before the per-racer offset is
                                        // added.
                                        cameraPrefabInstance.transform.parent = MyTransform;
                                        cameraPrefabInstance.transform.localPosition = Vector3.zero;
                                        cameraPrefabInstance.transform.localRotation = Quaternion.identity;
                                        cameraPrefabInstance.transform.localPosition = cameraPrefabInstance.transform.localPosition
                                                                                       + (Vector3.right * racerPosOffset);
                                        snapShotComponent =
                                            cameraPrefabInstance.GetComponent<CharacterSnapshotController>();

                                        if (snapShotComponent != null)
                                        {
                                            // Set to preload mode and make sure the rendering overlay is disabled
                                            snapShotComponent.IsLoadingPreRace = true;

                                            // The snapshot controller renders the loaded
                                            // character's transform and returns the texture
                                            // through this callback.
                                            snapShotComponent.LoadRacersSnapshotsAsync(characterFactory.MyTransform, new System.Action<Texture>(characterTexture =>
                                                    {
                                                        // Put the character image in the Racer item
                                                        if (characterTexture != null)
                                                        {
                                                            Quavarel.Log("Character snap shot updated");
                                                            currentRacer.CharacterSnapShot = characterTexture;
                                                            Quavarel.Log(string.Format("snap shot size {0} {1}", currentRacer.CharacterSnapShot.height, currentRacer.CharacterSnapShot.width));
                                                        }

                                                        // Counts as finished whether or not a texture was
                                                        // produced, so one failed capture cannot block the
                                                        // completion event.
                                                        sumControlRacers--;
                                                        if (IsDisposed == false && actionResult != null)
                                                        {
                                                            if (sumControlRacers == 0)
                                                            {
                                                                actionResult();
                                                            }
                                                        }
                                                    }));
                                        }
                                        else
                                        {
                                            // A rig without a snapshot controller still counts as
                                            // finished for the countdown.
                                            sumControlRacers--;
                                            if (IsDisposed == false && actionResult != null)
                                            {
                                                if (sumControlRacers == 0)
                                                {
                                                    actionResult();
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // No rig was created for this character, and the racer is
                                        // still counted as finished.
                                        sumControlRacers--;
                                        if (IsDisposed == false && actionResult != null)
                                        {
                                            if (sumControlRacers == 0)
                                            {
                                                actionResult();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Quavarel.LogError("<color=cyan>Character not loaded.</color>");
                                    // A character that failed to load also counts as finished, so
                                    // the countdown can still reach 0.
                                    sumControlRacers--;
                                    if (IsDisposed == false && actionResult != null)
                                    {
                                        if (sumControlRacers == 0)
                                        {
                                            actionResult();
                                        }
                                    }
                                }
                            }
                        }));
                }

            }
            else if (IsDisposed == false && actionResult != null)
            {
                // With nothing to load, completion is reported straight away so listeners are not
                // left waiting.
                actionResult();
            }
        }

        protected void LoadSocialSnapshotsAsync(System.Action actionResult)
        {
            // Only the player's own picture is fetched. It requires the first racer to be non-AI
            // and the social service to be logged in.
            if (Social != null && Racers != null && Racers.Count > 0 && Racers[0].IsAI == false && Social.IsLoggedIn)
            {
                Social.GetPictureAsync(new System.Action<Texture>(socialPicture =>
                {

                    if (socialPicture != null)
                    {
                        // Writes into whichever list Racers holds at the moment the picture
                        // arrives.
                        Racers[0].SocialSnapShot = socialPicture;
                    }

                    // The picture is stored even after disposal, but the completion action runs
                    // only while the view is alive.
                    if (IsDisposed == false && actionResult != null)
                    {
                        Quavarel.Log("Social snap shot updated.");
                        actionResult();
                    }
                }));

            }
            else
            {
                Quavarel.Log("Social not logged in.");
                if (IsDisposed == false && actionResult != null)
                {
                    actionResult();
                }
            }
        }

        /// <summary>
        /// Loads the snapshot of the friend to be used in multiplayer mode
        /// </summary>
        /// <param name="index">index of the racer(>0===FB Friend, 0 is the player itself)</param>
        /// <param name="actionResult">Action result.</param>
        protected void LoadSocialFriendsSnapshotsAsync(int index, System.Action actionResult)
        {
            // Needs at least one slot beyond the player, a non-AI player at slot 0, a logged-in
            // social service, and the cache's friend id array.
            if (Social != null && Racers != null && Racers.Count > 1 && Racers[0].IsAI == false && Social.IsLoggedIn && LevelLoaderCache.ComputerCharacterFacebookId != null)
            {
                // The slot maps to the id array one position lower; for example, slot 2 uses
                // ComputerCharacterFacebookId[1].
                Social.GetPictureFriendAsync(LevelLoaderCache.ComputerCharacterFacebookId[index - 1], new System.Action<Texture>(socialPicture =>
                    {

                        // Note that this VM could have been disposed during the async call
                        if (IsDisposed == false)
                        {
                            if (LevelLoaderCache != null && socialPicture != null)
                            {
                                // The picture is also kept in the level cache, so it stays
                                // available after this view is gone.
                                LevelLoaderCache.ComputerCharacterPicture[index - 1] = socialPicture;
                            }

                            if (actionResult != null)
                            {
                                if (socialPicture != null)
                                {
                                    // The racer item is updated only when a completion action was
                                    // supplied.
                                    Racers[index].SocialSnapShot = socialPicture;
                                }
                                Quavarel.Log("Social friend snap shot updated.");
                                actionResult();
                            }
                        }
                        else
                        {
                            // Only attempt to put social pic in the levelloadercache which was created upon Facebook.LoadFriendsProfile() having succeeded
                            var loader = Quavarel.GetSingleton<ILevelLoaderCache>();
                            // After disposal, the cache is fetched again from the container
                            // instead of through this view's cached property.
                            if (loader != null && socialPicture != null)
                            {
                                loader.ComputerCharacterPicture[index - 1] = socialPicture;
                            }

                            // Unlike the other loaders, this path still runs the completion action
                            // after the view is disposed.
                            if (actionResult != null)
                            {
                                Quavarel.Log("Social friend snap shot updated.");
                                actionResult();
                            }
                        }
                    }));
            }
            else
            {
                Quavarel.Log("Social not logged in.");
                if (IsDisposed == false && actionResult != null)
                {
                    actionResult();
                }
            }
        }

        protected override void OnDestroy()
        {
            // Cleanup runs only while the view has not been disposed yet. It drops the cached
            // profile manager and removes the singleton registration made in Awake.
            if (IsDisposed == false)
            {
                profileManager = null;
                Quavarel.UnregisterSingleton<PreraceViewModel>();
            }

            base.OnDestroy();
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Groups racers two at a time, left then right. For example, 5 racers give 3 pairs, and
        /// the last pair has only a left racer. A null list yields an empty pair list.
        /// </summary>
        private void LoadRacersPairs(IList<RacerItem> newRacers)
        {
            var newRacersPair = new List<RacerPair>();
            RacerPair pair = null;
            if (newRacers != null)
            {
                for (int i = 0; i < newRacers.Count; i += 2)
                {
                    pair = new RacerPair();
                    if (i < newRacers.Count)
                    {
                        pair.LeftRacer = newRacers[i];
                    }

                    if (i + 1 < newRacers.Count)
                    {
                        pair.RightRacer = newRacers[i + 1];
                    }

                    newRacersPair.Add(pair);
                }
            }

            // Replaces the pair list as a whole; no notification is raised.
            RacersPairs = newRacersPair;
        }

        /// <summary>
        /// Splits the list by IsAI. For example, [player, ai1, ai2] sets PlayerRacer to the player
        /// and AIRacers to [ai1, ai2]. A null list leaves both untouched.
        /// </summary>
        private void LoadAIRacers(IList<RacerItem> newRacers)
        {
            var newAIRacers = new List<RacerItem>();
            if (newRacers != null)
            {
                for (int i = 0; i < newRacers.Count; i++)
                {
                    if (newRacers[i].IsAI == true)
                    {
                        newAIRacers.Add(newRacers[i]);
                    }
                    else
                    {
                        // If the list holds several non-AI racers, the last one wins.
                        PlayerRacer = newRacers[i];
                    }
                }
                AIRacers = newAIRacers;
            }
        }
    }
}
