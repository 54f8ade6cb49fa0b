using QuaraVio.Core;
using QuaraVio.Core.Audio.Events;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI.Settings.ViewModels
{
    /// <summary>
    /// View model of the settings panel: music and sound effects on or off, the language, the
    /// Facebook connection and the profile's game settings. The choices are kept (sound and
    /// language in the profile's settings, music in the preferences); music and sound are applied
    /// to every audio manager, and while an ad plays all audio can be silenced and then given
    /// back as the player chose.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/Settings View Model")]
    public class SettingsViewModel : BaseBehaviour
    {
        private const string MUSIC_KEY = "c2.EnableMusic";

        private static SettingsViewModel instance;

        private ProfileManager profileManager;
        private ISocial social;

        /// <summary>
        /// True while all audio is silenced whatever the player's choices.
        /// </summary>
        private bool silenced;

        #region Properties

        public static SettingsViewModel Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The current profile's settings; null while there is no profile.
        /// </summary>
        public GameSettings GameSettings
        {
            get
            {
                return ProfileManager != null && ProfileManager.CurrentPlayerProfile != null ? ProfileManager.CurrentPlayerProfile.Settings : null;
            }
        }

        /// <summary>
        /// Whether the player is signed in to Facebook.
        /// </summary>
        public bool FaceBookState
        {
            get { return Social != null && Social.IsLoggedIn; }
        }

        /// <summary>
        /// Whether music plays; on until the player turns it off.
        /// </summary>
        public bool MusicState
        {
            get
            {
                return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0);
                PlayerPrefs.Save();
                ApplyAudioSettings();
                OnPropertyChanged("MusicState");
            }
        }

        /// <summary>
        /// Whether sound effects play; on while there is no profile.
        /// </summary>
        public bool SoundState
        {
            get
            {
                return GameSettings == null || GameSettings.EnableSoundFx;
            }
            set
            {
                if (GameSettings != null)
                {
                    GameSettings.EnableSoundFx = value;
                    ProfileManager.SaveCurrentPlayerProfile();
                }

                ApplyAudioSettings();
                OnPropertyChanged("SoundState");
            }
        }

        /// <summary>
        /// The language of the game's texts; English while there is no profile. A choice is kept
        /// only when the localisation switches to it, and the labels on screen then follow.
        /// </summary>
        public LanguageOption Language
        {
            get
            {
                return GameSettings != null ? GameSettings.Language : LanguageOption.EN;
            }
            set
            {
                if (!SwitchLanguage(value))
                {
                    return;
                }

                if (GameSettings != null)
                {
                    GameSettings.Language = value;
                    ProfileManager.SaveCurrentPlayerProfile();
                }

                Quavarel.EventAggregator.GetEvent<SwitchLanguageEvent>().Publish();
                OnPropertyChanged("Language");
            }
        }

        protected ProfileManager ProfileManager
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

        #endregion

        #region Methods

        /// <summary>
        /// Silences music and sound effects (while an ad plays), whatever the player chose.
        /// </summary>
        public void TurnOffSoundAndMusic()
        {
            silenced = true;
            Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Publish(true);
            Quavarel.EventAggregator.GetEvent<MasterMuteBGMEvent>().Publish(true);
        }

        /// <summary>
        /// Gives music and sound effects back as the player chose them.
        /// </summary>
        public void TurnOnSoundAndMusic()
        {
            silenced = false;
            ApplyAudioSettings();
        }

        /// <summary>
        /// Signs the player in to Facebook; on the map the cloud copy of the progress is offered
        /// too. FacebookLoginEvent tells the screens when the sign-in is done.
        /// </summary>
        public void FacebookOffToOn()
        {
            if (FaceBookState)
            {
                return;
            }

            if (MapViewModel.Instance != null)
            {
                MapViewModel.Instance.FBLogin(true);
            }
            else if (Social != null)
            {
                Social.LoginAsync(loggedIn =>
                {
                    if (!IsDisposed)
                    {
                        OnPropertyChanged("FaceBookState");
                    }
                });
            }
        }

        protected override void Awake()
        {
            base.Awake();

            instance = this;
            Quavarel.RegisterSingleton<SettingsViewModel>(this);
            NotifyPropertyChanged();
        }

        protected override void Start()
        {
            base.Start();
            ApplyAudioSettings();
            SwitchLanguage(Language);
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed && instance == this)
            {
                instance = null;
                Quavarel.UnregisterSingleton<SettingsViewModel>();
            }

            base.OnDestroy();
        }

        private void ApplyAudioSettings()
        {
            if (silenced)
            {
                return;
            }

            Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Publish(!SoundState);
            Quavarel.EventAggregator.GetEvent<MasterMuteBGMEvent>().Publish(!MusicState);
        }

        /// <summary>
        /// Switches the localisation to the option's code ("en", "es", "pt"); true when it did.
        /// </summary>
        private static bool SwitchLanguage(LanguageOption option)
        {
            return Quavarel.Language.SwitchLanguage(option.ToString().ToLowerInvariant());
        }

        #endregion
    }
}
