/*
 * Creates sub-actions from an integer ID and reports the total number of sub-actions it offers.
 */
using QuaraVio.Core.SubActions;

namespace QuaraVio.Core
{
    public interface  ISubActionFactory
    {
        int TotalSubActions { get; }
        IEntitySubAction CreateSubAction(int subActionID);
    }
}
