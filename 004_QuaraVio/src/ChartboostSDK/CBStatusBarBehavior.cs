/*
 * Three choices for how layout treats the status bar.
 */
namespace ChartboostSDK {

    public enum CBStatusBarBehavior {
        Ignore,
        RespectButtons,
        Respect
    }
}
