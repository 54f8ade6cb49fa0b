/*
 * Fixed-step action that stays scheduled after its first Execute only if its elements loaded;
 * subclasses supply ExecuteFixedTimeUpdate.
 */
namespace QuaraVio.ActionProcessing
{
    public abstract class EntityActionFixedTimeAction<TActionObject> : EntityActionBase<TActionObject>, IEntityFixedTimeAction where TActionObject : class, IActionObject
    {
        public EntityActionFixedTimeAction() {}

        public override void Execute()
        {
            IsActive = ElementsLoaded;
        }

        public abstract void ExecuteFixedTimeUpdate();
    }
}
