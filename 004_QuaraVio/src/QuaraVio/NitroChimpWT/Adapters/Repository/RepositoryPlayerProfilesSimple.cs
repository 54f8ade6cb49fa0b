using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using fastJSON;


    /// <summary>
    /// Player Profile repository, it does save the profile as a json in player prefs.
    /// </summary>
    public class RepositoryPlayerProfilesSimple : IRepositoryPlayerProfiles
    {
        public bool IsDisposed
        {
            get;
            set;
        }

        /// <summary>
        /// All profiles share this one PlayerPrefs key, so there is a single profile per device.
        /// </summary>
        const string PLAYER_PROFILE_PREFS_ID = "ProfileRepository";

        /// <summary>
        /// Not implemented !
        /// </summary>
        /// <returns>The create.</returns>
        public PlayerProfile Create()
        {
            throw new System.NotImplementedException("This repository do not implements this fuctionality");
        }

        /// <summary>
        /// Delete the profile.
        /// </summary>
        /// <param name="profile">Profile.</param>
        public bool Delete(PlayerProfile profile)
        {
            return this.DeleteById(profile.Id);
        }

        /// <summary>
        /// Delete the profile by id.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public bool DeleteById(string id)
        {
            // The id is ignored; the only stored profile is deleted. Returns false when nothing
            // was stored.
            bool hasProfile = PlayerPrefs.HasKey(PLAYER_PROFILE_PREFS_ID);

            if (hasProfile)
            {
                PlayerPrefs.DeleteKey(PLAYER_PROFILE_PREFS_ID);
            }

            return hasProfile;
        }

        public virtual void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Not implemented !
        /// </summary>
        /// <returns>The collection.</returns>
        public IList<PlayerProfile> Get()
        {
            throw new System.NotImplementedException("This repository do not implements this fuctionality");
        }

        /// <summary>
        /// Gets the repository entity base by it's id.
        /// </summary>
        /// <returns>The base.</returns>
        /// <param name="id">Identifier.</param>
        public IRepositoryEntityBase GetById(string id)
        {
            PlayerProfile playerProfile = null;
            string playerProfileString = PlayerPrefs.GetString(PLAYER_PROFILE_PREFS_ID);

            // A missing key returns an empty string, which gives a new default profile that is not
            // saved here.
            if (string.IsNullOrEmpty(playerProfileString))
            {
                playerProfile = PlayerProfile.CreateDefaultProfile();
            }
            else
            {
				// No type is passed, so the JSON must carry its own type information; if it is not
				// a PlayerProfile, the result is null.
				playerProfile = JSON.Instance.ToObject(playerProfileString, null, new JSONParameters()) as PlayerProfile;
            }

            return playerProfile;
        }

        /// <summary>
        /// Not implemented!
        /// </summary>
        /// <returns>The collection.</returns>
        public IList<IRepositoryEntityBase> GetCollection()
        {
            throw new System.NotImplementedException("This repository do not implements this fuctionality");
        }

        /// <summary>
        /// Save the specified profile.
        /// </summary>
        /// <param name="element">Profile.</param>
        public bool Save(PlayerProfile element)
        {
            return this.Save((IRepositoryEntityBase)element);
        }

        /// <summary>
        /// Save the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Save(IRepositoryEntityBase element)
        {
            bool saved = false;

            if (element != null)
            {
				string playerProfileString = JSON.Instance.ToJSON(element, new JSONParameters());
                // Nothing is written when serialization produces an empty string; PlayerPrefs.Save
                // is not called, so Unity writes to disk at its own time.
                saved = !string.IsNullOrEmpty(playerProfileString);

                if (saved)
                {
                    PlayerPrefs.SetString(PLAYER_PROFILE_PREFS_ID, playerProfileString);
                }
            }

            return saved;
        }
    }
}
