// Stand-in for the Heyzap SDK's HZShowOptions: which tag's interstitial to show.
namespace Heyzap
{
    public class HZShowOptions
    {
        public string Tag { get; set; }
    }
}
