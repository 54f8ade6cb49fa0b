using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// Loads the store scene and its sections; registered as a singleton by AsyncStoreLoader.
    /// </summary>
    public interface IStoreLoader
    {
        /// <summary>
        /// The section (StoreSection value) the store shows or is to show; -1 when the store is
        /// unloaded.
        /// </summary>
        int ActiveSceneIndex { get; set; }

        /// <summary>
        /// The race the store was opened for; null outside race mode.
        /// </summary>
        RaceEvent CurrentRaceEvent { get; set; }

        /// <summary>
        /// Load progress from 0 to 1; -1 while nothing is loading.
        /// </summary>
        float Progress { get; }

        void LoadStore(RaceEvent currentEvent);

        void LoadStoreSection(string sceneName);

        void UnloadStore();

        void CleanStoreSection();
    }
}
