using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core.EventAggregator;
using UnityEngine;

namespace QuaraVio.Core.SubActions
{
    /// <summary>
    /// Holds the sub-actions of an entity (one for each id of the registered ISubActionFactory) and
    /// the queue of those fired on it through its SubActionFiredEvent. The sub-action at the head of
    /// the queue is the selected effect: it is prepared when it gets there and stays until its
    /// activations are used up. Each SubActionActivatedEvent uses one activation, at most one every
    /// SubActionCooldown seconds; a fired argument with AutoActivate uses its own as soon as the
    /// cooldown allows. The manager registers itself on the entity, as its sub action manager or,
    /// for consumable sub-actions, as its race start powerup manager.
    /// </summary>
    public abstract class SubActionManager<TActionObject> : EntityActionFrameTimeAction<TActionObject>, ISubActionManager
        where TActionObject : class, IActionObjectWithSubActionManager
    {
        #region Constants

        private const int DEFAULT_QUEUE_SIZE = 1;

        #endregion

        #region Fields

        private readonly Queue<SubActionFiredArgument> actionFiredQueue = new Queue<SubActionFiredArgument>();
        private IEntitySubAction[] subActions = new IEntitySubAction[0];
        private IEventAggregator subscribedEventAggregator;

        /// <summary>
        /// The head argument whose sub-action has been prepared; a head that differs from it has
        /// not been selected yet.
        /// </summary>
        private SubActionFiredArgument selectedArgument;
        private int currentRemainingCount;
        private float lastActivationTime;
        private bool activatedOnce;

        #endregion

        #region Constructors

        public SubActionManager()
        {
            QueueSize = DEFAULT_QUEUE_SIZE;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True for the managers of consumables (race start powerups), false for race pickups.
        /// </summary>
        public abstract bool IsConsumableSubAction { get; }

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// How many fired sub-actions the queue holds at most.
        /// </summary>
        public int QueueSize { get; protected set; }

        /// <summary>
        /// The activations left of the selected sub-action; 0 while nothing is queued.
        /// </summary>
        public int CurrentSubActionActiveRemainingCount
        {
            get
            {
                return IsQueueWithActions ? currentRemainingCount : 0;
            }
        }

        public bool IsQueueFull
        {
            get
            {
                return actionFiredQueue.Count >= QueueSize;
            }
        }

        public bool IsQueueWithActions
        {
            get
            {
                return actionFiredQueue.Count > 0;
            }
        }

        /// <summary>
        /// True while the sub-action at the head of the queue has been selected (prepared) and not
        /// used up.
        /// </summary>
        public bool SelectedEffect
        {
            get
            {
                return actionFiredQueue.Count > 0 && selectedArgument != null && ReferenceEquals(actionFiredQueue.Peek(), selectedArgument);
            }
        }

        public Queue<SubActionFiredArgument> ActionFiredQueue
        {
            get
            {
                return actionFiredQueue;
            }
        }

        /// <summary>
        /// The least time in seconds between two activations.
        /// </summary>
        public float SubActionCooldown { get; set; }

        /// <summary>
        /// The sub-actions by id; an entry is null for an id the factory does not build.
        /// </summary>
        protected IEntitySubAction[] SubActions
        {
            get
            {
                return subActions;
            }
        }

        #endregion

        #region Methods

        public override void Dispose()
        {
            if (!Disposed)
            {
                if (subscribedEventAggregator != null)
                {
                    subscribedEventAggregator.GetEvent<SubActionFiredEvent>().Unsubscribe(SubActionFired);
                    subscribedEventAggregator.GetEvent<SubActionActivatedEvent>().Unsubscribe(SubActionActivated);
                    subscribedEventAggregator = null;
                }

                UnregisterFromEntity();

                for (int i = 0; i < subActions.Length; i++)
                {
                    if (subActions[i] != null && !subActions[i].Disposed)
                    {
                        subActions[i].Dispose();
                    }
                }

                ResetManager();
            }

            base.Dispose();
        }

        /// <summary>
        /// Builds and preloads the sub-actions, listens to the entity's fired and activated events
        /// and registers the manager on the entity. Fails (and is tried again) while no
        /// ISubActionFactory is registered.
        /// </summary>
        public override bool LoadElements()
        {
            ISubActionFactory subActionFactory = Quavarel.CanResolve<ISubActionFactory>() ? Quavarel.Resolve<ISubActionFactory>() : null;
            bool loaded = subActionFactory != null && EntityCache != null;

            if (loaded)
            {
                subActions = new IEntitySubAction[subActionFactory.TotalSubActions];
                for (int i = 0; i < subActions.Length; i++)
                {
                    subActions[i] = subActionFactory.CreateSubAction(i);
                    if (subActions[i] != null)
                    {
                        EntityCache.PreloadAction(subActions[i]);
                    }
                }

                subscribedEventAggregator = EntityCache.ActionObjectEventAggregator;
                subscribedEventAggregator.GetEvent<SubActionFiredEvent>().Subscribe(SubActionFired);
                subscribedEventAggregator.GetEvent<SubActionActivatedEvent>().Subscribe(SubActionActivated);

                RegisterOnEntity();
            }
            else
            {
                Quavarel.LogWarning(string.Format("{0}: no sub action factory registered.", GetType().Name));
            }

            return loaded && base.LoadElements();
        }

        /// <summary>
        /// An auto-activating head waits here for the cooldown to pass.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (IsQueueWithActions && actionFiredQueue.Peek().AutoActivate && IsCooldownOver())
            {
                SubActionActivated();
            }
        }

        /// <summary>
        /// Drops the queue and the selected sub-action; the sub-actions themselves are left as they
        /// are.
        /// </summary>
        public void ResetManager()
        {
            actionFiredQueue.Clear();
            selectedArgument = null;
            currentRemainingCount = 0;
            activatedOnce = false;
        }

        /// <summary>
        /// Reports one activation of the sub-action with the given id.
        /// </summary>
        protected abstract void ReportSubActionActivated(int subActionId);

        /// <summary>
        /// Uses one activation of the selected sub-action: enables it and runs it on the entity. The
        /// queue moves on once its activations are used up.
        /// </summary>
        protected virtual void SubActionActivated()
        {
            if (!IsQueueWithActions || !IsCooldownOver())
            {
                return;
            }

            SelectHeadSubAction();

            SubActionFiredArgument argument = actionFiredQueue.Peek();
            IEntitySubAction subAction = GetSubAction(argument.SubActionId);
            if (subAction == null)
            {
                RemoveHeadSubAction();
                return;
            }

            lastActivationTime = Time.time;
            activatedOnce = true;

            int countBefore = subAction.ActivationRemainingCount;
            subAction.EnableSubAction(argument);
            RunSubAction(subAction);
            int countAfter = subAction.ActivationRemainingCount;

            // A sub-action that counts its own uses (chilli, shield, missiles) says what is left;
            // one that does not (punch, bat) is used up one activation at a time.
            currentRemainingCount = countAfter < countBefore ? countAfter : currentRemainingCount - 1;

            ReportSubActionActivated(argument.SubActionId);

            if (currentRemainingCount <= 0)
            {
                RemoveHeadSubAction();
            }
        }

        /// <summary>
        /// Queues the fired sub-action unless the queue is full or no sub-action has its id. An
        /// auto-activating one is used at once when the cooldown allows, else on a later frame.
        /// </summary>
        protected virtual void SubActionFired(SubActionFiredArgument argument)
        {
            if (argument == null || GetSubAction(argument.SubActionId) == null)
            {
                Quavarel.LogWarning(string.Format("{0}: no sub action for id {1}.", GetType().Name, argument == null ? -1 : argument.SubActionId));
                return;
            }

            if (IsQueueFull)
            {
                return;
            }

            if (actionFiredQueue.Count == 0)
            {
                // The queue may have been emptied from outside; what was selected went with it.
                selectedArgument = null;
            }

            actionFiredQueue.Enqueue(argument);
            SelectHeadSubAction();

            if (argument.AutoActivate && ReferenceEquals(actionFiredQueue.Peek(), argument) && IsCooldownOver())
            {
                SubActionActivated();
            }
        }

        private IEntitySubAction GetSubAction(int subActionId)
        {
            return subActionId >= 0 && subActionId < subActions.Length ? subActions[subActionId] : null;
        }

        private bool IsCooldownOver()
        {
            return !activatedOnce || Time.time - lastActivationTime >= SubActionCooldown;
        }

        /// <summary>
        /// Prepares the sub-action at the head of the queue once, when it gets there.
        /// </summary>
        private void SelectHeadSubAction()
        {
            if (actionFiredQueue.Count > 0 && !ReferenceEquals(actionFiredQueue.Peek(), selectedArgument))
            {
                SubActionFiredArgument argument = actionFiredQueue.Peek();
                IEntitySubAction subAction = GetSubAction(argument.SubActionId);
                selectedArgument = argument;
                currentRemainingCount = 0;

                if (subAction != null)
                {
                    subAction.PrepareSubAction(argument);
                    currentRemainingCount = Mathf.Max(1, subAction.ActivationRemainingCount);
                }
            }
        }

        private void RemoveHeadSubAction()
        {
            actionFiredQueue.Dequeue();
            selectedArgument = null;
            currentRemainingCount = 0;

            SelectHeadSubAction();
        }

        /// <summary>
        /// Adds the sub-action to the entity's updates, or runs it again where it is still listed.
        /// </summary>
        private void RunSubAction(IEntitySubAction subAction)
        {
            bool listed = (subAction is IEntityFrameTimeAction && EntityCache.FrameActions.Contains((IEntityFrameTimeAction)subAction))
                          || (subAction is IEntityFixedTimeAction && EntityCache.FixedTimeActions.Contains((IEntityFixedTimeAction)subAction));

            if (listed)
            {
                subAction.Execute(EntityCache);
            }
            else
            {
                EntityCache.AddAction(subAction);
            }
        }

        private void RegisterOnEntity()
        {
            if (IsConsumableSubAction)
            {
                IActionObjectWithRaceStartPowerupManager raceStartEntity = EntityTarget as IActionObjectWithRaceStartPowerupManager;
                if (raceStartEntity != null)
                {
                    raceStartEntity.RaceStartPowerupSubActionManager = this;
                }
            }
            else
            {
                EntityTarget.SubActionManager = this;
            }
        }

        private void UnregisterFromEntity()
        {
            if (EntityTarget == null)
            {
                return;
            }

            IActionObjectWithRaceStartPowerupManager raceStartEntity = EntityTarget as IActionObjectWithRaceStartPowerupManager;
            if (raceStartEntity != null && ReferenceEquals(raceStartEntity.RaceStartPowerupSubActionManager, this))
            {
                raceStartEntity.RaceStartPowerupSubActionManager = null;
            }

            if (ReferenceEquals(EntityTarget.SubActionManager, this))
            {
                EntityTarget.SubActionManager = null;
            }
        }

        #endregion
    }
}
