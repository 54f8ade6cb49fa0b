// Stand-in for the Heyzap SDK's HZIncentivizedShowOptions: which tag's rewarded video to show.
namespace Heyzap
{
    public class HZIncentivizedShowOptions
    {
        public string Tag { get; set; }
    }
}
