/*
 * An entity action that can be prepared and enabled with a SubActionFiredArgument and disabled,
 * optionally clearing, and exposes its remaining activation count.
 */
using System;
using QuaraVio.Core.SubActions;

namespace QuaraVio.Core
{
    public interface  IEntitySubAction : ActionProcessing.IEntityAction, IDisposable
    {
        int ActivationRemainingCount { get; }
        void EnableSubAction(SubActionFiredArgument argument);
        void DisableSubAction();
        void DisableSubAction(bool clearRemainingCount);
        void PrepareSubAction(SubActionFiredArgument argument);

    }
}
