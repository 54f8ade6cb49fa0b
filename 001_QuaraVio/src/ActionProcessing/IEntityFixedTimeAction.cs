/*
 * An entity action that also exposes a parameterless ExecuteFixedTimeUpdate method.
 */
using System;

namespace QuaraVio.ActionProcessing
{
    public interface IEntityFixedTimeAction : IEntityAction, IDisposable
    {
        void ExecuteFixedTimeUpdate();
    }
}
