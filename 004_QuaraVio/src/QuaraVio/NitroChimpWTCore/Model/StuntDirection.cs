namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Swipe direction that asks for a stunt. The four straight directions come first, so a random
    /// value from 0 to 3 picks one of them; the diagonals follow.
    /// </summary>
    public enum StuntDirection
    {
        Up = 0,
        Down,
        Left,
        Right,
        ULeft,
        URight,
        DLeft,
        DRight
    }
}
