namespace QuaraVio.Core.Map
{
    public enum MapPathState : int
    {
        Disabled = 0,
        Enabled = 1
    }
}
