namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	using System.Collections;

	using QuaraVio.NitroChimpWTCore.Model;

	using UnityEngine;

	/// <summary>
	/// Store scene loader registered as a singleton: loads the store (for an event or on its own)
	/// and its sections, returns to the map, and reports the running load's progress (-1 while
	/// idle).
	/// </summary>
	public interface IStoreLoader
	{
		int ActiveSceneIndex { get; set; }

		RaceEvent CurrentRaceEvent { get; set; }

		GameObject GameRoot { get; }

		bool IsDisposed { get; set; }

		bool IsDone { get; }

		ILevelLoader LevelLoader { get; }

		float Progress { get; }

		GameObject StoreRoot { get; }

		void LoadMap();

		void LoadStore(RaceEvent currentEvent);

		void LoadStore();

		void LoadStoreSection(string sceneName);

		void UnloadStore();

		void CleanStoreSection();

		IEnumerator UnloadStoreRoutine();
	}
}
