namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	using System.Collections;

	using UnityEngine;

	/// <summary>
	/// Scene loader registered as a singleton: loads a scene by name or build index, returns to the
	/// map, reports the running load's progress (-1 while idle) and tears down added scene roots.
	/// </summary>
	public interface ILevelLoader
	{
		bool IsDisposed { get; set; }

		bool IsDone { get; }

		float Progress { get; }

		IEnumerator CleanAddedSceneRootRoutine(GameObject[] levelObjects);

		void LoadLevel(string sceneName);

		void LoadLevelByIndex(int sceneIndex);

		void UnloadLevel();
	}
}
