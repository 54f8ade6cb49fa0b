/*
 * Per-action trick totals, keyed by ActionID: stunt score plus experience, AP and cash gains.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface ITrickSummaryInfo
    {
        int ActionID { get; }
        bool IsPlayerAction { get; set; }
        float TotalStuntScore { get; set; }
        float TotalExpAdd { get; }
        float TotalApAdd { get; }
        float TotalCashAdd { get; }
        float CurrentStuntScore { get; }
    }
}
