/*
 * An action object with a processor that also holds a settable ISubActionManager.
 */
using QuaraVio.ActionProcessing;

namespace QuaraVio.Core.SubActions
{
    public interface IActionObjectWithSubActionManager : IActionObjectWithProcessor, ActionProcessing.IActionObject
    {
        ISubActionManager SubActionManager { get; set; }
    }
}
