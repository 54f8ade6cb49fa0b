/*
 * Exposes the inherited Data member as an int VehicleId; reads cast Data back to int.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class GameCameraShakeArguments : QuaraVio.Core.EventAggregator.Events.GameCameraShakeArguments
	{

		public int VehicleId
		{
			get
			{
				return (int)Data;
			}
			set
			{
				Data = value;
			}
		}

	}
}
