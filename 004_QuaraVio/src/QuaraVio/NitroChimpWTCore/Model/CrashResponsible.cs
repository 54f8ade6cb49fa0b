/*
 * Causes a crash can be blamed on, from None at zero to Bat at 14.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum CrashResponsible
    {
        None,
        Track,
        Ramp,
        Offroad,
        EnemyStomp,
        Punch,
        Missile,
        Shield,
        SuperChilli,
        Bomb,
        Wall,
        Spikes,
        Overtake,
        Stuck,
        Bat,
    }
}
