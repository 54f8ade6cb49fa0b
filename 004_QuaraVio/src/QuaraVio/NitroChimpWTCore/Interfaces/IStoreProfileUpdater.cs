using System;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// Brings profiles in line with the store catalogue: their vehicles, characters, parts and
    /// accessories are replaced by copies of the catalogue's definitions.
    /// </summary>
    public interface IStoreProfileUpdater
    {
        /// <summary>
        /// Syncs the given profiles (each cut down to its selected vehicle and character) and
        /// passes them to actionResult.
        /// </summary>
        void SyncPlayerProfilesAsync(List<PlayerProfile> profiles, Action<List<PlayerProfile>> actionResult);

        /// <summary>
        /// Syncs the current player's profile; actionResult gets false when something it holds is
        /// not in the catalogue or there is no profile.
        /// </summary>
        void SyncProfileStoreInventoryAsync(Action<bool> actionResult);
    }
}
