/*
 * Two path states with aliases: Locked, Lock and disabled equal Disabled (0), and Unlocked equals
 * Enabled (1).
 */
namespace QuaraVio.Core.Map
{
    public enum MapPathState : int
    {
        Disabled = 0,
        Enabled = 1,
        Locked = Disabled,
        Lock = Disabled,
        disabled = Disabled,
        Unlocked = Enabled
    }
}
