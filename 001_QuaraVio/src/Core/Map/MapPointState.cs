/*
 * Three point states with aliases. None, LOCKED and disabled are 0; Lock, UNLOCKED and visible are
 * 1; OPENED, Complete and enabled are 2. Because names share values, ToString on a value may
 * return any of its aliases.
 */
namespace QuaraVio.Core.Map
{
    public enum MapPointState : int
    {
        Locked = 0,
        Unlocked = 1,
        Success = 2,
        None = Locked,
        LOCKED = Locked,
        disabled = Locked,
        Lock = Unlocked,
        UNLOCKED = Unlocked,
        visible = Unlocked,
        OPENED = Success,
        Complete = Success,
        enabled = Success
    }
}
