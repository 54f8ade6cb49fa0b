/*
 * Names three thread choices: the publisher's thread, the UI thread, or a background thread.
 */
namespace QuaraVio.Core.EventAggregator
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread,
    }
}
