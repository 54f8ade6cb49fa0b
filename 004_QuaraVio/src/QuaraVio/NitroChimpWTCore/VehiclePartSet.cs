/*
 * Lets one vehicle part describe several parts, keeping reference point names, prefab paths and
 * bundle paths in three parallel string arrays. The single-part properties inherited from
 * VehiclePart read and write element 0 of the matching array, so code handling it as a plain part
 * sees only the first entry.
 */
namespace QuaraVio.NitroChimpWTCore
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	[System.Serializable]
	public class VehiclePartSet : VehiclePart, IVehiclePartSet
	{
		/// <summary>
		/// Each array starts with two null slots, so the single-part getters return null until
		/// element 0 is assigned.
		/// </summary>
		public VehiclePartSet()
		{
			this.PartsReferencePointNames = new string[2];
			this.PartsPrefabsAbsolutePaths = new string[2];
			this.PartsBundlesAbsolutePaths = new string[2];
		}

		public override string PartReferencePointName
		{
			get
			{
				// A null or zero-length array reads as an empty string.
				if (this.PartsReferencePointNames == null || this.PartsReferencePointNames.Length <= 0)
				{
					return string.Empty;
				}

				return this.PartsReferencePointNames[0];
			}

			set
			{
				// A null array is replaced by a one-slot array before element 0 is written.
				if (this.PartsReferencePointNames == null)
				{
					this.PartsReferencePointNames = new string[1];
				}

				this.PartsReferencePointNames[0] = value;
			}
		}

		public override string PartPrefabAbsolutePath
		{
			get
			{
				if (this.PartsPrefabsAbsolutePaths == null || this.PartsPrefabsAbsolutePaths.Length <= 0)
				{
					return string.Empty;
				}

				return this.PartsPrefabsAbsolutePaths[0];
			}

			set
			{
				if (this.PartsPrefabsAbsolutePaths == null)
				{
					this.PartsPrefabsAbsolutePaths = new string[1];
				}

				this.PartsPrefabsAbsolutePaths[0] = value;
			}
		}

		public override string PartBundleAbsolutePath
		{
			get
			{
				if (this.PartsBundlesAbsolutePaths == null || this.PartsBundlesAbsolutePaths.Length <= 0)
				{
					return string.Empty;
				}

				return this.PartsBundlesAbsolutePaths[0];
			}

			set
			{
				if (this.PartsBundlesAbsolutePaths == null)
				{
					this.PartsBundlesAbsolutePaths = new string[1];
				}

				this.PartsBundlesAbsolutePaths[0] = value;
			}
		}

		public string[] PartsReferencePointNames
		{
			get;
			set;
		}

		public string[] PartsPrefabsAbsolutePaths
		{
			get;
			set;
		}

		public string[] PartsBundlesAbsolutePaths
		{
			get;
			set;
		}
	}
}
