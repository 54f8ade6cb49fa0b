/*
 * Awake removes any registered ILapPositionCalculator. NotifyLevel then registers a new one from
 * LevelManager's factory, unless IsGameRoot is set, and then runs the base notification.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	[AddComponentMenu("NitroChimpWT/Logic/Level loading notifier")]
	public class LevelLoaderNotifier : SceneLoaderNotifier
	{
		protected override void Awake()
		{
			base.Awake();
			Quavarel.Log("Level loaded");
			Quavarel.UnregisterSingleton<ILapPositionCalculator>();
		}

		protected override void NotifyLevel()
		{
			if (!this.IsGameRoot)
			{
				ILapPositionCalculator calculator = LevelManager.FactoryPositionCalculator();
				if (calculator == null)
				{
					Quavarel.LogWarning("No ILapPositionCalculator found");
				}
				else
				{
					Quavarel.RegisterSingleton(calculator);
				}
			}

			base.NotifyLevel();
		}
	}
}
