// Stand-in for the DeltaDNA SDK's Settings: the options the game sets.
namespace DeltaDNA
{
    public class Settings
    {
        public bool DebugMode { get; set; }
    }
}
