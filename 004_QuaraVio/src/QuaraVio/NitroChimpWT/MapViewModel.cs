using System;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.Store.Controllers;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// View model of the map screen: the map's HUD, the way into the store, the player's default
    /// equipment, and the player's Facebook account with the cloud copy of the progress. The latest
    /// one woken is the instance and the registered singleton.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/Map View Model")]
    public class MapViewModel : BaseBehaviour
    {
        #region Fields

        /// <summary>
        /// True when the store is a scene of its own; false when it lives in the map scene.
        /// </summary>
        [SerializeField]
        private bool loadSeparateStoreScene = true;

        [SerializeField]
        private EventViewModel eventViewModel;

        private static MapViewModel instance;

        private ProfileManager profileManager;
        private ProfileExperienceManager profileExperienceManager;
        private ISocial social;
        private IDataCloud dataCloud;
        private IDialogBox dialogBox;
        private MapAvatarController mapAvatarController;
        private FingerGestureController fingerGestureController;
        private StoreManager storeManager;

        private bool retrievingEquipment;

        #endregion

        #region Properties

        public static MapViewModel Instance
        {
            get { return instance; }
        }

        public bool LoadSeparateStoreScene
        {
            get { return loadSeparateStoreScene; }
        }

        /// <summary>
        /// True while the avatar walks to a point or the camera travels to one; taps wait then.
        /// </summary>
        public bool IsMoving
        {
            get
            {
                bool avatarMoving = MapAvatarController != null && !MapAvatarController.ArrivedToPoint;
                bool cameraMoving = FingerGestureController != null && FingerGestureController.CameraMapPan != null && FingerGestureController.CameraMapPan.IsMoving;

                return avatarMoving || cameraMoving;
            }
        }

        /// <summary>
        /// The renderer of the player's character on the map, once it has loaded.
        /// </summary>
        public Renderer ChimpRenderer { get; private set; }

        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }

                return profileManager;
            }
        }

        public ProfileExperienceManager ProfileExperienceManager
        {
            get
            {
                if (profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
                }

                return profileExperienceManager;
            }
        }

        public EventViewModel EventViewModelInstance
        {
            get
            {
                // A disposed model is dropped and resolved again.
                if (eventViewModel == null || eventViewModel.IsDisposed)
                {
                    eventViewModel = Quavarel.CanResolve<EventViewModel>() ? Quavarel.Resolve<EventViewModel>() : null;

                    if (eventViewModel != null && eventViewModel.IsDisposed)
                    {
                        eventViewModel = null;
                    }
                }

                return eventViewModel;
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

        protected IDataCloud DataCloud
        {
            get
            {
                if (dataCloud == null && Quavarel.CanResolve<IDataCloud>())
                {
                    dataCloud = Quavarel.Resolve<IDataCloud>();
                }

                return dataCloud;
            }
        }

        protected IDialogBox DialogBox
        {
            get
            {
                if ((dialogBox == null || dialogBox.IsDisposed) && Quavarel.CanResolve<IDialogBox>())
                {
                    dialogBox = Quavarel.Resolve<IDialogBox>();
                }

                return dialogBox;
            }
        }

        protected MapAvatarController MapAvatarController
        {
            get
            {
                if (mapAvatarController == null && Quavarel.CanResolve<MapAvatarController>())
                {
                    mapAvatarController = Quavarel.Resolve<MapAvatarController>();
                }

                return mapAvatarController;
            }
        }

        protected FingerGestureController FingerGestureController
        {
            get
            {
                if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
                {
                    fingerGestureController = Quavarel.Resolve<FingerGestureController>();
                }

                return fingerGestureController;
            }
        }

        protected StoreManager StoreManager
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

        #endregion

        #region Map HUD and store

        public void ShowMainPanel()
        {
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Map;

            if (MapHUDIntegration.Instance != null)
            {
                MapHUDIntegration.Instance.BringIn();
            }
        }

        public void HideMainPanel()
        {
            if (MapHUDIntegration.Instance != null)
            {
                MapHUDIntegration.Instance.Dismiss();
            }
        }

        /// <summary>
        /// Opens the store for the selected event: its own scene through the store loader, or,
        /// when the store lives in the map scene, its pre-race screen in place of the map's HUD.
        /// </summary>
        public void LoadStore()
        {
            EventViewModel events = EventViewModelInstance;
            RaceEvent raceEvent = events != null ? events.RaceEvent : null;

            if (LoadSeparateStoreScene)
            {
                if (events != null && events.StoreLoader != null)
                {
                    events.StoreLoader.LoadStore(raceEvent);
                }
                else
                {
                    Quavarel.LogError("No store loader available.");
                }

                return;
            }

            HideMainPanel();
            MapHUDIntegration.SetLoadedStore(true);
            PlayMakerFSM.BroadcastEvent("LoadPreRace");
        }

        #endregion

        #region Player

        /// <summary>
        /// Gives the player a character and a motorbike to ride when the profile has none
        /// selected: the first ones owned, the store's default ones being granted if missing.
        /// onRetrieved runs once both are selected.
        /// </summary>
        public void RetrieveDefaultEquipment(Action onRetrieved)
        {
            if (retrievingEquipment)
            {
                return;
            }

            if (ProfileManager == null || ProfileManager.CurrentPlayerProfile == null)
            {
                Quavarel.LogError("No profile to equip.");
                return;
            }

            if (SelectOwnedEquipment())
            {
                FinishRetrieve(onRetrieved);
                return;
            }

            if (StoreManager == null)
            {
                Quavarel.LogError("No store to get the default equipment from.");
                return;
            }

            retrievingEquipment = true;

            // Reading the catalogues grants the default character and motorbike when the player
            // lacks them.
            StoreManager.GetCharactersAsync(characters =>
            {
                StoreManager.GetVehiclesAsync(vehicles =>
                {
                    retrievingEquipment = false;

                    if (IsDisposed)
                    {
                        return;
                    }

                    if (SelectOwnedEquipment())
                    {
                        FinishRetrieve(onRetrieved);
                    }
                    else
                    {
                        Quavarel.LogError("The player has no character or motorbike to ride.");
                    }
                }, false);
            }, false);
        }

        public void SetChimpRenderer(Renderer chimpRenderer)
        {
            ChimpRenderer = chimpRenderer;
        }

        /// <summary>
        /// Fills an empty selection with the first character and motorbike owned; true when both
        /// are selected.
        /// </summary>
        private bool SelectOwnedEquipment()
        {
            PlayerProfile profile = ProfileManager.CurrentPlayerProfile;

            if (string.IsNullOrEmpty(profile.SelectedCharacterId) && profile.Characters != null && profile.Characters.Length > 0 && profile.Characters[0] != null)
            {
                profile.SelectedCharacterId = profile.Characters[0].Id;
            }

            if (string.IsNullOrEmpty(profile.SelectedVehicleId) && profile.Vehicles != null && profile.Vehicles.Length > 0 && profile.Vehicles[0] != null)
            {
                profile.SelectedVehicleId = profile.Vehicles[0].Id;
            }

            return !string.IsNullOrEmpty(profile.SelectedCharacterId) && !string.IsNullOrEmpty(profile.SelectedVehicleId);
        }

        private void FinishRetrieve(Action onRetrieved)
        {
            ProfileManager.SaveCurrentPlayerProfile();

            if (onRetrieved != null)
            {
                onRetrieved();
            }
        }

        #endregion

        #region Facebook and cloud

        /// <summary>
        /// Backs the progress up in the cloud (see SyncProfileIntegration).
        /// </summary>
        public void SaveDataCloud()
        {
            SyncProfileIntegration.SaveProgressToCloud(null);
        }

        /// <summary>
        /// Sends the player's name to the cloud.
        /// </summary>
        public void SaveName()
        {
            if (DataCloud == null || ProfileManager == null || ProfileManager.CurrentPlayerProfile == null)
            {
                return;
            }

            DataCloud.SaveNameAsync(ProfileManager.CurrentPlayerProfile, saved =>
            {
                if (!saved)
                {
                    Quavarel.LogWarning("The player's name could not be saved in the cloud.");
                }
            });
        }

        /// <summary>
        /// Signs the player in to Facebook. With restoreCloudProgress, a copy of the progress that
        /// another profile saved under the same account is offered to the player first; otherwise
        /// (and when the player declines or there is none) the progress on this device is backed
        /// up under the account.
        /// </summary>
        public void FBLogin(bool restoreCloudProgress)
        {
            if (Social == null)
            {
                Quavarel.LogWarning("No social service to sign in with.");
                return;
            }

            if (Social.IsLoggedIn)
            {
                OnLoggedIn(restoreCloudProgress);
                return;
            }

            Social.LoginAsync(loggedIn =>
            {
                if (IsDisposed)
                {
                    return;
                }

                if (loggedIn)
                {
                    OnLoggedIn(restoreCloudProgress);
                }
                else
                {
                    Quavarel.LogWarning("Facebook sign-in did not complete.");
                }
            });
        }

        private void OnLoggedIn(bool restoreCloudProgress)
        {
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && string.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.FacebookId))
            {
                ProfileManager.CurrentPlayerProfile.FacebookId = Social.UserId;
                ProfileManager.SaveCurrentPlayerProfile();
            }

            if (!restoreCloudProgress || DataCloud == null)
            {
                SaveDataCloud();
                return;
            }

            DataCloud.ExistFacebookIdAsync(Social.UserId, exists =>
            {
                if (IsDisposed)
                {
                    return;
                }

                PlayerProfile cloudProfile = DataCloud.PlayerProfileSwap;
                PlayerProfile profile = ProfileManager != null ? ProfileManager.CurrentPlayerProfile : null;

                // Only a copy saved by another profile is offered; this profile's own copy is just
                // brought up to date.
                if (exists && cloudProfile != null && profile != null && cloudProfile.Id != profile.Id && DialogBox != null)
                {
                    DialogBox.ShowDialog(
                        Quavarel.Language.Get("LOAD_CLOUD_PROGRESS_TITLE", "MessageDialogs"),
                        Quavarel.Language.Get("LOAD_CLOUD_PROGRESS", "MessageDialogs"),
                        Quavarel.Language.Get("YES", "General"),
                        Quavarel.Language.Get("NO", "General"),
                        true,
                        restore =>
                        {
                            if (restore)
                            {
                                RestoreCloudProgress();
                            }

                            SaveDataCloud();
                        });
                }
                else
                {
                    SaveDataCloud();
                }
            });
        }

        /// <summary>
        /// Makes the cloud copy found at sign-in the player's progress. The profile keeps its own
        /// id and takes the rest: owned items, results, resources, level, missions and the map.
        /// </summary>
        private void RestoreCloudProgress()
        {
            PlayerProfile cloudProfile = DataCloud.PlayerProfileSwap;
            PlayerProfile profile = ProfileManager.CurrentPlayerProfile;

            // Owned vehicles, characters, accessories, power-ups and event results.
            DataCloud.SaveProfileMapper();

            profile.FacebookId = Social.UserId;
            profile.Name = cloudProfile.Name;
            profile.CurrentLevel = cloudProfile.CurrentLevel;
            profile.LastUnlockedZone = cloudProfile.LastUnlockedZone;
            profile.SelectedVehicleId = cloudProfile.SelectedVehicleId;
            profile.SelectedCharacterId = cloudProfile.SelectedCharacterId;
            profile.CurrentTournamentId = cloudProfile.CurrentTournamentId;
            profile.CurrentTournamentEventIndex = cloudProfile.CurrentTournamentEventIndex;

            if (cloudProfile.Resources != null)
            {
                profile.Resources = cloudProfile.Resources;
            }

            if (cloudProfile.PlayerStats != null)
            {
                profile.PlayerStats = cloudProfile.PlayerStats;
            }

            if (cloudProfile.Settings != null)
            {
                profile.Settings = cloudProfile.Settings;
            }

            if (cloudProfile.StoreInventory != null)
            {
                profile.StoreInventory = cloudProfile.StoreInventory;
            }

            if (cloudProfile.MissionProfiles != null)
            {
                profile.MissionProfiles = cloudProfile.MissionProfiles;
            }

            if (cloudProfile.UnlockedItems != null)
            {
                profile.UnlockedItems = cloudProfile.UnlockedItems;
            }

            if (cloudProfile.Tournament != null)
            {
                profile.Tournament = cloudProfile.Tournament;
            }

            if (cloudProfile.TournamentPro != null)
            {
                profile.TournamentPro = cloudProfile.TournamentPro;
            }

            if (cloudProfile.TournamentItems != null)
            {
                profile.TournamentItems = cloudProfile.TournamentItems;
            }

            if (cloudProfile.Achievements != null)
            {
                profile.Achievements = cloudProfile.Achievements;
            }

            if (cloudProfile.Promotions != null)
            {
                profile.Promotions = cloudProfile.Promotions;
            }

            ProfileManager.SaveCurrentPlayerProfile();

            if (DataCloud.MapInfoListSwap != null)
            {
                if (NitroMapController.Instance != null)
                {
                    NitroMapController.Instance.SaveMapInfoList(DataCloud.MapInfoListSwap);
                    NitroMapController.Instance.LoadMap();
                }
                else
                {
                    IRepositoryMapInfoList repository = Quavarel.CanResolve<IRepositoryMapInfoList>()
                        ? Quavarel.Resolve<IRepositoryMapInfoList>()
                        : new RepositoryMapInfoList();
                    repository.Save(DataCloud.MapInfoListSwap);
                }
            }
        }

        #endregion

        #region Unity

        protected override void Awake()
        {
            base.Awake();

            instance = this;
            Quavarel.RegisterSingleton<MapViewModel>(this);
            // The map's panels read the player's level rows, which otherwise only a race's results
            // load; no level-up is reported here.
            ProfileExperienceManager.ReloadProfileExperienceTable(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity, false);
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed && instance == this)
            {
                instance = null;
                Quavarel.UnregisterSingleton<MapViewModel>();
            }

            base.OnDestroy();
        }

        #endregion
    }
}
