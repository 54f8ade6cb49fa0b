using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Facebook.Events
{
    /// <summary>
    /// The player has signed in to Facebook.
    /// </summary>
    public class FacebookLoginEvent : CompositeUnityBaseEvent
    {
    }
}
