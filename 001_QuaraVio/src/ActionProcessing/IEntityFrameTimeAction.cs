/*
 * An entity action that also exposes a parameterless ExecuteFrameUpdate method.
 */
using System;
namespace QuaraVio.ActionProcessing
{
    public interface IEntityFrameTimeAction : IEntityAction, IDisposable
    {
        void ExecuteFrameUpdate();
    }
}
