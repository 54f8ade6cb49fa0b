/*
 * Holds map-level unlock requirements (cups, level, coins, whether cups are used) on top of
 * MapLevelInfo; each setter stores its value unchanged.
 */
using UnityEngine;
using QuaraVio.Core.Map;


namespace QuaraVio.NitroChimpWT.Map
{
	public class NitroMapLevelInfo : MapLevelInfo
	{
		private int requiredCups;

		public int RequiredCoins {
			get {
				return requiredCoins;
			}
			set {
				requiredCoins = value;
			}
		}

		private int requiredLevel;

		private int requiredCoins;

		private bool useCupsToUnlock;

		public int RequiredCups {
			get {
				return requiredCups;
			}
			set {
				requiredCups = value;
			}
		}
		public int RequiredLevel {
			get {
				return requiredLevel;
			}
			set {
				requiredLevel = value;
			}
		}

		public bool UseCupsToUnlock {
			get {
				return useCupsToUnlock;
			}
			set {
				useCupsToUnlock = value;
			}
		}
	}
}
