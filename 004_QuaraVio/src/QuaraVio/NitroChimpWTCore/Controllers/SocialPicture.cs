/*
 * Shows a profile picture on a billboard for the computer racer at Index. Start subscribes to
 * race, pause and finish events and enables the billboard a frame later. Unless the current event
 * marks that slot irreplaceable, it also fetches the friend picture and name for the slot's ID
 * through ISocial. Race start, restart, unpause and the end of bullet-time show the picture;
 * pause, finish and the start of bullet-time hide it. Both services are resolved lazily from
 * Quavarel on first use and then cached.
 */
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class SocialPicture : BaseBehaviour
    {
        public Renderer pictureRend;

        public GameObject textureObj;

        /// <summary>
        /// Slot number used to index the level cache's ID, picture, character and Irreplaceable
        /// arrays.
        /// </summary>
        public int Index { get; set; }

        private BillboardSimple billboardSimple;

        public string RacerId
        {
            get;
            set;
        }

        protected ISocial Social
        {
            get
            {
                // Stays null while nothing is registered for ISocial; the lookup is retried on
                // every access until it resolves.
                if (social == null && Quavarel.CanResolve<ISocial>())
                {
                    this.social = Quavarel.Resolve<ISocial>();
                }
                return this.social;
            }
        }

        public ILevelLoaderCache LevelLoaderCache
        {
            get
            {
                if (levelLoaderCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
                {
                    this.levelLoaderCache = Quavarel.Resolve<ILevelLoaderCache>();
                }
                return this.levelLoaderCache;
            }
        }

        private ILevelLoaderCache levelLoaderCache;

        private ISocial social;

        protected override void Awake()
        {
            base.Awake();
            billboardSimple = GetComponent<BillboardSimple>();
            // The bullet-time handlers are static events, so OnDestroy must remove them or the
            // static delegate keeps this instance referenced.
            BulletTimeSnapshot.onBulletTimeCameraStart += OnBulletTimeCameraStart;
            BulletTimeSnapshot.onBulletTimeCameraStop += OnBulletTimeCameraStop;
        }

        protected override void Start()
        {
            base.Start();
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(OnPauseGame);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinish);

            // Started by name; the billboard is switched on after one frame rather than in Awake.
            StartCoroutine("EnableBillboard");

            // The profile fetch runs only when an ID exists for this Index.
            if (LevelLoaderCache.ComputerCharacterFacebookId != null && LevelLoaderCache.ComputerCharacterFacebookId.Length > 0 && Index < LevelLoaderCache.ComputerCharacterFacebookId.Length)
            {
                // A slot whose Irreplaceable entry exists and is true keeps its cached picture and
                // name, and no social request is made.
                if (LevelLoaderCache.CurrentEvent.Irreplaceable != null && Index <= LevelLoaderCache.CurrentEvent.Irreplaceable.Length && LevelLoaderCache.CurrentEvent.Irreplaceable != null && Index < LevelLoaderCache.CurrentEvent.Irreplaceable.Length && LevelLoaderCache.CurrentEvent.Irreplaceable[Index])
                {
                    return;
                }

                // Both requests complete later; the IsDisposed checks drop results that arrive
                // after this object is gone.
                Social.GetPictureFriendAsync(
                    LevelLoaderCache.ComputerCharacterFacebookId[Index], (socialPicture) =>
                   {
                       if (!IsDisposed && socialPicture != null)
                           SetTexture(socialPicture);
                   });
                Social.GetFriendNameAsync(LevelLoaderCache.ComputerCharacterFacebookId[Index], (socialName) =>
                {
                    if (!IsDisposed && socialName != null)
                    {
                        // The fetched name replaces the computer character's name only in builds,
                        // not in the editor.
                        if (!Application.isEditor)
                        {
                            LevelLoaderCache.ComputerCharacters[Index].Name = socialName;
                        }

                    }
                });
            }
        }

        private IEnumerator EnableBillboard()
        {
            yield return null;
            billboardSimple.enabled = true;
        }

        void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnPauseGame);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinish);

            BulletTimeSnapshot.onBulletTimeCameraStart -= OnBulletTimeCameraStart;
            BulletTimeSnapshot.onBulletTimeCameraStop -= OnBulletTimeCameraStop;

            // Reading material earlier gave this renderer its own copy, so destroying it here
            // frees that instance.
            Destroy(pictureRend.material);
        }

        void OnRaceStart()
        {
            ShowSocialPicture();
        }

        void OnRaceRestart()
        {
            ShowSocialPicture();
        }

        void OnPauseGame(bool ispaused)
        {
            if (ispaused)
                HideSocialPicture();
            else
                ShowSocialPicture();
        }

        void OnRaceFinish(RaceFinishedEventArguments args)
        {
            HideSocialPicture();
        }

        void ShowSocialPicture()
        {
            // Falls back to the cached picture for this slot when no texture has arrived from the
            // social fetch yet.
            if ((pictureRend.material.mainTexture == null) && (LevelLoaderCache.ComputerCharacterPicture != null) && (LevelLoaderCache.ComputerCharacterPicture[Index] != null))
            {
                SetTexture(LevelLoaderCache.ComputerCharacterPicture[Index]);
            }

            if (pictureRend.material.mainTexture != null)
            {
                textureObj.SetActive(true);
            }
            else
            {
                // With no texture at all, the picture object stays hidden.
                HideSocialPicture();
            }

        }

        void HideSocialPicture()
        {
            textureObj.SetActive(false);
        }

        void OnBulletTimeCameraStart()
        {
            HideSocialPicture();
        }

        void OnBulletTimeCameraStop()
        {
            ShowSocialPicture();
        }

        public void SetTexture(Texture tex)
        {
            // Writes to the renderer's own material copy, so other users of the shared material
            // are unaffected.
            pictureRend.material.mainTexture = tex;
        }

        /// <summary>
        /// Returns that same per-renderer instance, so changes made through it show on this
        /// picture.
        /// </summary>
        public Material GetPictureMaterial()
        {
            return pictureRend.material;
        }

    }
}
