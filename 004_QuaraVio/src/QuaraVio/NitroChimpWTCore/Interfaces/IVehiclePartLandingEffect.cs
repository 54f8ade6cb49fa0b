/*
 * Landing effect that adds separate hard and soft landing plays.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehiclePartLandingEffect : IVehiclePartEffect
    {
        void PlayHardLanding();

        void PlaySoftLanding();
    }
}
