// Stand-in for the Facebook SDK for Unity's AppEventName: names of the predefined app events.
namespace Facebook.Unity
{
    public static class AppEventName
    {
        public const string CompletedTutorial = "fb_mobile_tutorial_completion";
    }
}
