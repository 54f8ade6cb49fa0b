/*
 * Failure kinds a click can report: URI problems, age gate, internal.
 */
namespace ChartboostSDK {

    public enum CBClickError {
        UriInvalid,
        UriUnrecognized,
        AgeGateFailure,
        Internal
    }
}
