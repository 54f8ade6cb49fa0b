/*
 * Builds lookup tables of race-result portraits and names, keyed by character Id, and serves them
 * to other components. Awake registers the component as a Quavarel singleton. Start then reads the
 * level loader cache and fills pictures from bundled SocialPicture textures, or from the user's
 * social picture when logged in. For eligible opponent slots it also starts async social requests
 * whose callbacks later overwrite the picture and fill names. GetPicture and GetName read the
 * tables and fall back to the NitroDefault texture or an empty string, while SocialPictureInfo
 * maps character types to resource names.
 */
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class RaceResultPicture : BaseBehaviour
    {

        /// <summary>
        /// Keyed by character Id. Start only adds missing keys, so the first picture stored for an
        /// Id stays, but PictureFriend callbacks replace existing entries.
        /// </summary>
        public Dictionary<string, Texture> pictures = new Dictionary<string, Texture>();
        /// <summary>
        /// Filled only by NameFriend callbacks, so it stays empty until a social name request
        /// completes.
        /// </summary>
        public Dictionary<string, string> names = new Dictionary<string, string>();

        private ILevelLoaderCache levelLoaderCache;
        private ISocial social;
        private ITrackController trackController;

        /// <summary>
        /// Resolved lazily and cached once found; while Quavarel cannot resolve it, this returns
        /// null and retries on the next access.
        /// </summary>
        public ILevelLoaderCache LevelLoaderCache
        {
            get
            {
                if (levelLoaderCache == null && Quavarel.CanResolve<ILevelLoaderCache>()) {
                    levelLoaderCache = Quavarel.Resolve<ILevelLoaderCache>();
                }
                return levelLoaderCache;
            }
        }
        protected ISocial Social
        {
            get
            {
                if (social == null && Quavarel.CanResolve<ISocial>()) {
                    social = Quavarel.Resolve<ISocial>();
                }
                return social;
            }
        }
        /// <summary>
        /// Re-resolves whenever the cached controller is missing or disposed, and returns null
        /// rather than a disposed instance.
        /// </summary>
        public ITrackController TrackController
        {
            get
            {
                if ((trackController == null) || (trackController != null && trackController.IsDisposed)) {
                    if (Quavarel.CanResolve<ITrackController>()) {
                        trackController = Quavarel.Resolve<ITrackController>();
                        if (trackController != null && trackController.IsDisposed) {
                            trackController = null;
                        }
                    }
                    else {
                        trackController = null;
                    }
                }
                return trackController;
            }
        }

        void Awake()
        {
            // Lets other components, such as SocialPicturePlayer, look this instance up through
            // Quavarel.Resolve; OnDestroy removes the registration.
            Quavarel.RegisterSingleton<RaceResultPicture>(this);
        }

        void OnDestroy()
        {
            Quavarel.UnregisterSingleton<RaceResultPicture>();
        }

        void Start()
        {
            // If the cache cannot be resolved, no pictures are preloaded and GetPicture serves
            // only the NitroDefault fallback.
            if (LevelLoaderCache != null)
            {
                // The tournament path needs a current tournament event that either lists event
                // characters or is special/daily; everything else takes the social path further
                // down.
                if (LevelLoaderCache.CurrentTournamentEvent != null && (LevelLoaderCache.CurrentTournamentEvent.EventCharacters != null || LevelLoaderCache.CurrentTournamentEvent.IsSpecialOrDailyTournament))
                {

                    if (LevelLoaderCache.CurrentTournamentEvent.IsSpecialOrDailyTournament)
                    {
                        QuaraVio.NitroChimpWTCore.Model.CharacterBaseDefinition[] playerCharacters = LevelLoaderCache.PlayerCharacters;
                        if (playerCharacters != null)
                        {
                            // Only the first player character gets a picture, stored under its Id.
                            string playerPictureName = SocialPictureInfo.GetPictureName(playerCharacters[0].CharacterType);
                            if (!pictures.ContainsKey(playerCharacters[0].Id))
                            {
                                // The path is built as SocialPicture/{name}; for example, a Fox
                                // character loads SocialPicture/FoxDefault.
                                pictures.Add(playerCharacters[0].Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", playerPictureName)));
                            }
                        }

                        // Starts as NitroDefault and is overwritten with the mapped name in each
                        // loop pass.
                        string pictureName = "NitroDefault";
                        QuaraVio.NitroChimpWTCore.Model.CharacterBaseDefinition[] computerCharacters = LevelLoaderCache.ComputerCharacters;
                        if (computerCharacters != null)
                        {
                            for (int i = 0; i < computerCharacters.Length; i++)
                            {
                                if (computerCharacters != null)
                                {
                                    pictureName = SocialPictureInfo.GetPictureName(computerCharacters[i].CharacterType);
                                }
                                if (!pictures.ContainsKey(computerCharacters[i].Id))
                                {
                                    pictures.Add(computerCharacters[i].Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", pictureName)));
                                }
                            }
                        }
                    }
                    else 
                    {
                        // One pass per event character. The player entry is re-checked on every
                        // pass, but the ContainsKey guard adds it only once.
                        for (int i = 0; i < LevelLoaderCache.CurrentTournamentEvent.EventCharacters.Length; i++)
                        {
                            QuaraVio.NitroChimpWTCore.Model.CharacterBaseDefinition[] playerCharacters = LevelLoaderCache.PlayerCharacters;
                            if (playerCharacters != null)
                            {
                                string playerPictureName = SocialPictureInfo.GetPictureName(playerCharacters[0].CharacterType);
                                if (!pictures.ContainsKey(playerCharacters[0].Id))
                                {
                                    pictures.Add(playerCharacters[0].Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", playerPictureName)));
                                }
                            }


                            string pictureName = "NitroDefault";

                            // When the definition is null, pictureName keeps NitroDefault.
                            QuaraVio.NitroChimpWTCore.Model.CharacterBaseDefinition characterDefinition = LevelLoaderCache.CurrentTournamentEvent.EventCharacters[i].Definition;
                            if (characterDefinition != null)
                            {
                                pictureName = SocialPictureInfo.GetPictureName(characterDefinition.CharacterType);
                            }
                            if (!pictures.ContainsKey(LevelLoaderCache.CurrentTournamentEvent.EventCharacters[i].Definition.Id))
                            {
                                pictures.Add(LevelLoaderCache.CurrentTournamentEvent.EventCharacters[i].Definition.Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", pictureName)));
                            }
                        }
                    }
                }
                else {
                    QuaraVio.NitroChimpWTCore.Model.CharacterBaseDefinition[] playerCharacters = LevelLoaderCache.PlayerCharacters;
                    if (playerCharacters != null)
                    {
                        // A logged-in player gets the user's social picture texture instead of the
                        // bundled portrait for the character type.
                        if(Social.IsLoggedIn)
                        {
                            if (!pictures.ContainsKey(playerCharacters[0].Id))
                            {
                                pictures.Add(playerCharacters[0].Id, Social.UserPicture); 
                            }
                        }
                        else {
                            string playerPictureName = SocialPictureInfo.GetPictureName(playerCharacters[0].CharacterType);
                            
                            if (!pictures.ContainsKey(playerCharacters[0].Id))
                            {
                                pictures.Add(playerCharacters[0].Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", playerPictureName)));
                            }
                        }

                    }

                    QuaraVio.NitroChimpWTCore.Model.CharacterBaseDefinition[] computerCharacters = LevelLoaderCache.ComputerCharacters;
                    if (computerCharacters != null)
                    {
                        for (int i = 0; i < computerCharacters.Length; i++)
                        {
                            // When the cache holds a social ID list, each opponent first gets a
                            // bundled placeholder texture, which the async callbacks may replace.
                            if (LevelLoaderCache.ComputerCharacterFacebookId != null)
                            {
                                string pictureName = SocialPictureInfo.GetPictureName(computerCharacters[i].CharacterType);
                                if (!pictures.ContainsKey(computerCharacters[i].Id))
                                {
                                    pictures.Add(computerCharacters[i].Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", pictureName)));
                                }
                                // Social lookups run only for slots inside the Irreplaceable array
                                // whose flag is false. If that array is null, every opponent keeps
                                // its bundled picture and has no name.
                                if(LevelLoaderCache.CurrentEvent.Irreplaceable!=null 
                                    && i<LevelLoaderCache.CurrentEvent.Irreplaceable.Length
                                    && !LevelLoaderCache.CurrentEvent.Irreplaceable[i])
                                {
                                    // The social ID at the same index i as the computer character
                                    // is used for both the picture request and the name request.
                                    PictureFriend(LevelLoaderCache.ComputerCharacterFacebookId[i], computerCharacters[i].Id);
                                    NameFriend(LevelLoaderCache.ComputerCharacterFacebookId[i], computerCharacters[i].Id); 
                                }
                            }
                            else
                            {
                                // Without social IDs, opponents get only bundled pictures and no
                                // name entries.
                                string pictureName = SocialPictureInfo.GetPictureName(computerCharacters[i].CharacterType);
                                if (!pictures.ContainsKey(computerCharacters[i].Id))
                                {
                                    pictures.Add(computerCharacters[i].Id, Resources.Load<Texture>(string.Format("SocialPicture/{0}", pictureName)));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests a friend's picture asynchronously and stores it under the character Id when it
        /// arrives. A null result leaves the placeholder in place, and a callback after disposal
        /// changes nothing.
        /// </summary>
        private void PictureFriend(string facebookId, string id)
        {
            Social.GetPictureFriendAsync(facebookId, (socialPicture) =>
            {
                if (IsDisposed == false && socialPicture != null)
                {
                    if (!pictures.ContainsKey(id))
                    {
                        pictures.Add(id, socialPicture);
                    }
                    else {
                        // Unlike Start, this overwrites, so the social picture replaces the
                        // bundled placeholder.
                        pictures[id] = socialPicture;
                    }
                }
            });
        }

        /// <summary>
        /// Returns the stored texture for the Id. Unknown Ids load the NitroDefault texture on each
        /// call without caching it.
        /// </summary>
        public Texture GetPicture(string id) {
            if (pictures.ContainsKey(id))
            {
                return pictures[id];
            }
            else {
                return Resources.Load<Texture>("SocialPicture/NitroDefault");
            }
        }

        /// <summary>
        /// Requests a friend's display name asynchronously and stores it under the character Id. It
        /// has the same disposal and null checks as PictureFriend.
        /// </summary>
        private void NameFriend(string facebookId, string id)
        {
            Social.GetFriendNameAsync(facebookId, (socialName) =>
            {
                if (IsDisposed == false && socialName != null)
                {
                    if (!names.ContainsKey(id))
                    {
                        names.Add(id, socialName);
                    }
                    else
                    {
                        names[id] = socialName;
                    }
                }
            });
        }

        /// <summary>
        /// Returns an empty string for Ids whose name request was never made, has not completed, or
        /// returned null.
        /// </summary>
        public string GetName(string id)
        {
            if (names.ContainsKey(id))
            {
                return names[id];
            }
            else
            {
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// Converts character types into resource names under the SocialPicture folder.
    /// </summary>
    public class SocialPictureInfo
    {
        /// <summary>
        /// Nitro and any type not listed map to NitroDefault. The others map to their own name plus
        /// Default; for example, Tanuki gives TanukiDefault and MoleKing gives MolekingDefault.
        /// </summary>
        public static string GetPictureName(QuaraVio.NitroChimpWTCore.Model.CharacterType characterType) {
            string pictureName = "NitroDefault";
            switch (characterType)
            {
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.Nitro:
                    pictureName = "NitroDefault";
                    break;
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.Mongo:
                    pictureName = "MongoDefault";
                    break;
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.Fox:
                    pictureName = "FoxDefault";
                    break;
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.Minion1:
                    pictureName = "Minion1Default";
                    break;
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.Rex:
                    pictureName = "RexDefault";
                    break;
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.Tanuki:
                    pictureName = "TanukiDefault";
                    break;
                case QuaraVio.NitroChimpWTCore.Model.CharacterType.MoleKing:
                    pictureName = "MolekingDefault";
                    break;

                default:
                    pictureName = "NitroDefault";
                    break;
            }
            return pictureName;
        }      
    }  
}
