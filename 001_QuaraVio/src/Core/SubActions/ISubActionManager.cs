/*
 * An entity action that queues SubActionFiredArgument items. It reports the queue's size, whether
 * it is full and whether it holds entries. It also exposes the active sub-action's remaining
 * count, a SelectedEffect flag, and a reset.
 */
using QuaraVio.ActionProcessing;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.SubActions
{
    public interface ISubActionManager : ActionProcessing.IEntityAction
    {
        int QueueSize { get; }

        int CurrentSubActionActiveRemainingCount { get; }

        bool IsQueueFull { get; }
        bool IsQueueWithActions { get; }
        bool SelectedEffect { get; }

        Queue<SubActionFiredArgument> ActionFiredQueue { get; }

        void ResetManager();
    }
}
