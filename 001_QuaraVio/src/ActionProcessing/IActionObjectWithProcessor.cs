/*
 * Extends IActionObject with a read-write ActionProcessor property of type
 * ActionProcessingEntityBase.
 */
namespace QuaraVio.ActionProcessing
{
    public interface IActionObjectWithProcessor : IActionObject
    {
        ActionProcessingEntityBase ActionProcessor { get; set; }
    }
}
