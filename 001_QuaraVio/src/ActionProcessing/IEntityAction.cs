/*
 * Contract for a disposable action that an ActionProcessingEntityBase can preload and execute,
 * with a settable active flag and separate disposability and disposed flags.
 */
using System;

namespace QuaraVio.ActionProcessing
{
    public interface IEntityAction : IDisposable
    {
        bool IsActive { get; set; }
        bool IsDisposable { get; }
        bool Disposed { get; }
        void Execute(ActionProcessingEntityBase entity);
        void PreloadAction(ActionProcessingEntityBase entity);
    }
}
