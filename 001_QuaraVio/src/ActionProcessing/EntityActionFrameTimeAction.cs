/*
 * Per-frame action that stays scheduled after its first Execute only if its elements loaded;
 * subclasses supply ExecuteFrameUpdate.
 */
namespace QuaraVio.ActionProcessing
{
    public abstract class EntityActionFrameTimeAction<TActionObject> : EntityActionBase<TActionObject>, IEntityFrameTimeAction where TActionObject : class, IActionObject
    {
        public EntityActionFrameTimeAction() { }

        public override void Execute()
        {
            IsActive = ElementsLoaded;
        }

        public abstract void ExecuteFrameUpdate();
    }
}
