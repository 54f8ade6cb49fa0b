namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using QuaraVio.Core;

	using UnityEngine;

	/// <summary>
	/// Placed in each scene: once every object of the scene is awake it tells the game that the
	/// scene is loaded, publishing SceneLoadedEvent with the scene's build index. A notifier under
	/// the object tagged "GameRoot" (the scene that stays loaded under the others) is a game root
	/// notifier.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Scene loading notifier")]
	public class SceneLoaderNotifier : MonoBehaviour
	{
		private const string GAME_ROOT_TAG = "GameRoot";

		[SerializeField]
		private bool isGameRoot;

		/// <summary>
		/// True when set in the inspector or when the notifier sits under the game root object.
		/// </summary>
		public bool IsGameRoot
		{
			get { return this.isGameRoot; }
		}

		protected virtual void Awake()
		{
			if (!this.isGameRoot)
			{
				this.isGameRoot = this.transform.root.CompareTag(GAME_ROOT_TAG);
			}
		}

		/// <summary>
		/// Notifies from Start, so every object of the scene has run its Awake first.
		/// </summary>
		protected virtual void Start()
		{
			this.NotifyLevel();
		}

		protected virtual void NotifyLevel()
		{
			int sceneIndex = Application.loadedLevel;
			Quavarel.Log(string.Format("Scene {0} ({1}) loaded", Application.loadedLevelName, sceneIndex));
			Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Publish(sceneIndex);
		}
	}
}
