/*
 * Race event kinds numbered 1 to 8 after None; COUNT equals 9.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum TrackEventType
    {
        None = 0,
        SpeedCup,
        StyleCup,
        HeadToHead,
        Elimination,
        EnduroCross,
        TimeAttack,
        Tournament,
        Tutorial,

        COUNT
    }
}
