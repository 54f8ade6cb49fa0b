namespace QuaraVio.Core.Map
{
    public enum MapPointState : int
    {
        Locked = 0,
        Unlocked = 1,
        Success = 2
    }
}
