/*
 * Base for actions bound to one action object type. PreloadAction stores the owning entity, casts
 * its ActionObject to TActionObject and runs LoadElements. Execute clears IsActive, preloads if
 * needed, then runs the subclass Execute, which must set IsActive back to true for the action to
 * stay scheduled. Dispose acts once, adds one to the entity's disposed counter and drops both
 * references.
 */
using QuaraVio.Core;

namespace QuaraVio.ActionProcessing
{
    public abstract class EntityActionBase<TActionObject> : IEntityAction where TActionObject : class, IActionObject
    {
        public bool Disposed { get; private set; }
        public bool IsActive { get; set; }
        public bool ElementsLoaded { get; protected set; }

        protected ActionProcessingEntityBase EntityCache { get; private set; }
        protected TActionObject EntityTarget { get; private set; }

        public abstract bool IsDisposable { get; }

        public EntityActionBase()
        {
            IsActive = true;
        }

        public virtual void Dispose()
        {
            if (!Disposed)
            {
                if (EntityCache != null) EntityCache.TotalDisposedActions += 1;
                EntityCache = null;
                EntityTarget = null;
                Disposed = true;
                IsActive = false;
            }
        }

        public void PreloadAction(ActionProcessingEntityBase entity)
        {
            EntityCache = entity;

            TActionObject actionObject = EntityCache.ActionObject as TActionObject;
            // On a failed cast ElementsLoaded stays false, so every later Execute retries the
            // preload and logs again.
            if (actionObject == null)
            {
                Quavarel.LogError(string.Format("Action {0} could not cast action object {1}", GetType().Name, typeof(TActionObject).Name));
                return;
            }
            EntityTarget = actionObject;

            // LoadElements is run again on each preload until it returns true.
            if(!ElementsLoaded) ElementsLoaded = LoadElements();
        }

        public void Execute(ActionProcessingEntityBase entity)
        {
            IsActive = false;

            if (!ElementsLoaded) PreloadAction(entity);

            Execute();
        }

        public abstract void Execute();

        public virtual bool LoadElements()
        {
            return true;
        }
    }
}
