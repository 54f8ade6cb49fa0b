namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// A map point's reaction to a finger hovering over it, leaving it and tapping it.
    /// </summary>
    public interface IGesturesTouch
    {
        void OnFingerHover();

        void OnFingerExit();

        void OnFingerTap();
    }
}
