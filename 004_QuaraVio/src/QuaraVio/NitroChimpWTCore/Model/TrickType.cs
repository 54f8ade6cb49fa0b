namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum TrickType
    {
        None = 0,
        Wheelie,
        BackFlip,
        FrontFlip,
        BigAir,
        Split,
        Superman,
        CanCan,
        Amazon,
        HandStand,
        Christ,
        Surf,
        BreakDance,

        /// <summary>
        /// TrickCount is 13 and COUNT is 14; both come after BreakDance at 12.
        /// </summary>
        TrickCount,

        COUNT
    }
}
