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

        COUNT,

        /// <summary>
        /// Names the callers use: NoTrick is None; Invalid is an id that is no trick; Firebreath
        /// ends the stunt tricks whose animator states are cached (2 up to it), so it is TrickCount.
        /// </summary>
        NoTrick = None,
        Invalid = -1,
        Firebreath = TrickCount
    }
}
