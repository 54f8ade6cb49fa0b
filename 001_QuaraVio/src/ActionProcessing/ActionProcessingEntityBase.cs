/*
 * Drives the actions attached to one action object. AddAction runs each new action once through
 * Execute; if it is still active afterwards, the action is filed under the fixed-step list, the
 * frame list, or both, by the interfaces it implements. Update steps the frame actions and then
 * fires delayed callbacks queued by Invoke, and FixedUpdate steps the fixed-step actions. An
 * action found inactive during a step is removed and passed to DisposeAction, and counters track
 * added, disposed and non-disposable actions. Dispose disposes every remaining listed action and
 * nulls the lists, after which both action loops stop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.ActionProcessing
{
    public class ActionProcessingEntityBase : IDisposable 
    {
        #region Events
        /// <summary>
        /// Created through Quavarel.Create on first read of the property, so an entity that never
        /// uses events never makes one; Dispose clears it, and a later read would create a new one.
        /// </summary>
        private IEventAggregator actionObjectEventAggregator;
        public IEventAggregator ActionObjectEventAggregator
        {
            get
            {
                if (this.actionObjectEventAggregator == null)
                {
                    this.actionObjectEventAggregator = Quavarel.Create<IEventAggregator>();
                }

                return this.actionObjectEventAggregator;
            }
        }
        #endregion Events

        private bool disposed = false;

        public long TotalAddedActions { get; private set; }
        /// <summary>
        /// Settable from outside because EntityActionBase.Dispose adds one to it on the owning
        /// entity.
        /// </summary>
        public long TotalDisposedActions { get; set; }
        /// <summary>
        /// Counts actions that reached DisposeAction while IsDisposable was false.
        /// </summary>
        public long TotalNonDisposabledActions { get; private set; }

        public List<IEntityFrameTimeAction> FrameActions
        {
            get
            {
                return frameActions;
            }
        }
        public List<IEntityFixedTimeAction> FixedTimeActions
        {
            get
            {
                return fixedTimeActions;
            }
        }

        private List<IEntityFrameTimeAction> frameActions = new List<IEntityFrameTimeAction>();
        private List<IEntityFixedTimeAction> fixedTimeActions = new List<IEntityFixedTimeAction>();

        /// <summary>
        /// Pending delayed callbacks; fired nodes are first copied to removeInvokeNodes and removed
        /// after the scan, so invokeList is not shrunk while it is being indexed.
        /// </summary>
        private List<InvokeNode> invokeList = new List<InvokeNode>();
        private List<InvokeNode> removeInvokeNodes = new List<InvokeNode>();

        public IActionObject ActionObject { get; private set; }

        public ActionProcessingEntityBase(IActionObject actionObject)
        {
            this.ActionObject = actionObject;
        }

        public virtual void Dispose()
        {
            if (!this.disposed)
            {
                for (int i = 0; i < fixedTimeActions.Count; i++)
                {
                    if (fixedTimeActions[i] != null)
                    {
                        fixedTimeActions[i].Dispose();
                    }
                }
                for (int i = 0; i < frameActions.Count; i++)
                {
                    if (frameActions[i] != null)
                    {
                        frameActions[i].Dispose();
                    }
                }

                // From here the list properties return null, so nothing may be added after
                // Dispose; Update and FixedUpdate test disposed before reading them.
                fixedTimeActions = null;
                frameActions = null;
                ActionObject = null;
                actionObjectEventAggregator = null;

                this.disposed = true;
            }
        }

        public virtual void AddAction(IEntityAction entityAction)
        {
            if (entityAction != null)
            {
                TotalAddedActions++;

                // Execute gets the chance to clear IsActive: EntityActionBase.Execute sets it
                // false and the subclass decides, so for example a frame action whose LoadElements
                // returned false ends inactive and is disposed here without ever being listed.
                entityAction.IsActive = true;
                entityAction.Execute(this);
                if (entityAction.IsActive)
                {
                    // The two checks are independent, so an action implementing both interfaces is
                    // stepped by both Update and FixedUpdate.
                    var timeActionEntityAction = entityAction as IEntityFixedTimeAction;
                    if (timeActionEntityAction != null)
                    {
                        fixedTimeActions.Add(timeActionEntityAction);
                    }

                    var frameActionEntityAction = entityAction as IEntityFrameTimeAction;
                    if (frameActionEntityAction != null)
                    {
                        frameActions.Add(frameActionEntityAction);
                    }
                }
                else
                {
                    DisposeAction(entityAction);
                }
            }
        }

        public virtual void Update()
        {            
            // disposed is rechecked on every pass because an action's step can dispose this
            // entity. When ExecuteFrameAction removes an inactive action, the next action shifts
            // into index i and is not stepped until the next frame.
            for (int i = 0; !this.disposed && i < FrameActions.Count; i++)
            {
                if (!this.disposed && !this.ActionObject.IsDisposed)
                {
                    ExecuteFrameAction(FrameActions[i]);
                }
            }

            if (invokeList != null)
            {
                for (int i = 0; i < invokeList.Count; i++)
                {
                    // Elapsed game time is compared with the wait: a node queued at 2.0 with wait
                    // 0.5 fires on the first Update at or after 2.5. A callback that queues
                    // another node with wait 0 is reached in this same pass, because the loop
                    // rereads Count, and it fires immediately.
                    if (Time.time - invokeList[i].InitialTime >= invokeList[i].WaitTime)
                    {
                        removeInvokeNodes.Add(invokeList[i]);
                        if (invokeList[i].ActionToInvoke != null)
                        {
                            invokeList[i].ActionToInvoke.Invoke();
                        }
                    }
                }

                if (removeInvokeNodes != null)
                {
                    for (int i = 0; i < removeInvokeNodes.Count; i++)
                    {
                        invokeList.Remove(removeInvokeNodes[i]);
                    }
                    removeInvokeNodes.Clear();
                }
            }
        }

        public virtual void FixedUpdate()
        {
            for (int i = 0; !this.disposed && i < FixedTimeActions.Count; i++)
            {
                if (!this.disposed && !this.ActionObject.IsDisposed)
                {
                    ExecuteTimeAction(FixedTimeActions[i]);
                }
            }
        }

        public virtual void PreloadAction(IEntityAction entityAction)
        {
            if (entityAction != null)
            {
                entityAction.PreloadAction(this);
            }
        }

        /// <summary>
        /// Null callbacks are ignored; the start time is Time.time, so the delay is in scaled game
        /// time and only advances while Update is being called.
        /// </summary>
        public virtual void Invoke(Action InvokeAction, float waitTime)
        {
            if (InvokeAction != null)
            {
                invokeList.Add(new InvokeNode
                {
                    ActionToInvoke = InvokeAction,
                    WaitTime = waitTime,
                    InitialTime = Time.time,
                });
            }
        }


        // EXECUTE ACTION
        protected virtual void ExecuteFrameAction(IEntityFrameTimeAction frameAction)
        {
            // Inactive actions are dropped from the list and disposed on the next step after they
            // deactivate.
            if (frameAction.IsActive)
            {
                frameAction.ExecuteFrameUpdate();
            }
            else
            {
                FrameActions.Remove(frameAction);
                DisposeAction(frameAction);
            }
        }

        protected virtual void ExecuteTimeAction(IEntityFixedTimeAction timeAction)
        {
            if (timeAction.IsActive)
            {
                timeAction.ExecuteFixedTimeUpdate();
            }
            else
            {
                FixedTimeActions.Remove(timeAction);
                DisposeAction(timeAction);
            }
        }


        // HELPER
        protected void DisposeAction(IEntityAction action)
        {
            // Only actions reporting IsDisposable are disposed; others are just counted and left
            // as they are.
            if (action != null)
            {
                if (action.IsDisposable)
                {
                    action.Dispose();
                }
                else
                {
                    TotalNonDisposabledActions += 1;
                }
            }
        }
    }

    /// <summary>
    /// Id and transform pair, looked up by Id through the GetTransform extension.
    /// </summary>
    [Serializable]
    public class ActionObjectReferencePoint
    {
        public string Id;
        public Transform PointTransform;
    }
}
