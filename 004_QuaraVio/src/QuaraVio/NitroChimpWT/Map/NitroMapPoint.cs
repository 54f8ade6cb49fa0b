/*
 * A map point that carries its serialized unlock requirements (level, cups, coins, purchase flag),
 * which NitroMapController reads in CanUnlock and UnlockPath. It finds its MapPointTouch child and
 * caches it. ExecuteInEditMode makes Awake run in the editor as well.
 */
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using UnityEngine;


namespace QuaraVio.NitroChimpWT.Map
{
	[ExecuteInEditMode]
	[AddComponentMenu("C2/Map/Nitro Map Point")]

	public class NitroMapPoint : MapPoint
	{
		[SerializeField] private bool useCupsToUnlock;

		[SerializeField]  private bool purchaseToUnlockEnabled = true;

		public bool alwaysPlayUnlockAnimationOnSuccess;

		/// <summary>
		/// FormerlySerializedAs keeps values that scenes saved under the old field name.
		/// </summary>
		[SerializeField]
		[UnityEngine.Serialization.FormerlySerializedAs("cupsToUnlockNextPoint")]
		private int cupsToUnlockPoint;
		[SerializeField]
		private int levelToUnlock;
		[SerializeField]
		private int coinsToUnlock;

		private MapPointTouch mapPointTouch;
		/// <summary>
		/// Normally cached in Awake; searched for in the children again if still null, for example
		/// when read before Awake.
		/// </summary>
		public MapPointTouch MapPointTouch
		{
			get
			{
				if(mapPointTouch == null)
				{
					mapPointTouch = gameObject.GetComponentInChildren<MapPointTouch>();
				}
				return mapPointTouch;
			}
		}

		/// <summary>
		/// The camera that shows this point.
		/// </summary>
		public Transform PointCameraTransform { get; set; }

		public int CoinsToUnlock {
			get {
				return coinsToUnlock;
			}
		}

		/// <summary>
		/// Kept at a minimum of 1 on both read and write; a stored 0 or negative value is rewritten
		/// to 1 the first time it is read.
		/// </summary>
		public int LevelToUnlock {
			
			get {
				if(levelToUnlock <= 0) {
					levelToUnlock = 1;
				}
				return levelToUnlock;
			}
			set {
				levelToUnlock = value;
				if(levelToUnlock < 1) {
					levelToUnlock = 1;
				}
			}
		}

		public bool UseCupsToUnlock {
			get {
				return useCupsToUnlock;
			}
		}

		public int CupsToUnlockPoint {
			get {
				return cupsToUnlockPoint;
			}
			// The setter floors the value at 0.
			set {
				cupsToUnlockPoint = value;
				if(cupsToUnlockPoint < 0) {
					cupsToUnlockPoint = 0;
				}
			}
		}

		public bool PurchaseToUnlockEnabled {
			get {
				return purchaseToUnlockEnabled;
			}
			set {
				purchaseToUnlockEnabled = value;
			}
		}

		/// <summary>
		/// Any neighbour that is not Locked counts, whether Unlocked or Success, unlike CanUnlock,
		/// which requires Success; Unity's object check treats a destroyed neighbour as missing.
		/// </summary>
		public bool AdjacentPointUnlocked {
			get {
				bool adjacentPointUnlocked = false;
				if( up.point && up.point.state != MapPointState.Locked ||
					right.point && right.point.state != MapPointState.Locked ||
					down.point && down.point.state != MapPointState.Locked ||
					left.point && left.point.state != MapPointState.Locked) {
					adjacentPointUnlocked = true;
				}
				return adjacentPointUnlocked;
			}
		}

		void Awake()
		{
			mapPointTouch = gameObject.GetComponentInChildren<MapPointTouch>();
		}


	}
}
