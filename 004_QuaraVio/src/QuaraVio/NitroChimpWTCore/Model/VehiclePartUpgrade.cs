/*
 * Holds a vehicle parameter and a level for it. A new instance starts at VehicleParameterType.None
 * with level 1, and the setters store any value without checks.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	public class VehiclePartUpgrade
	{
		private VehicleParameterType upgradeParameter;

		private int upgradeParameterLevel;

		public VehiclePartUpgrade()
		{
			this.UpgradeParameter = VehicleParameterType.None;
			this.UpgradeParameterLevel = 1;
		}

		public VehicleParameterType UpgradeParameter
		{
			get
			{
				return this.upgradeParameter;
			}

			set
			{
				this.upgradeParameter = value;
			}
		}

		public int UpgradeParameterLevel
		{
			get
			{
				return this.upgradeParameterLevel;
			}

			set
			{
				this.upgradeParameterLevel = value;
			}
		}
	}
}
