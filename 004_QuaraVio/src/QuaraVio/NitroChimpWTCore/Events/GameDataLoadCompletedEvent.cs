using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Game Data Load Completed 
    /// </summary>
    public class GameDataLoadCompletedEvent : CompositeUnityBaseEvent
    {

    }
}
