using System;

namespace QuaraVio.ActionProcessing
{
    /// <summary>
    /// A delayed call of an entity: it runs once WaitTime seconds of game time have passed since
    /// InitialTime.
    /// </summary>
    public class InvokeNode
    {
        public Action ActionToInvoke { get; set; }
        public float WaitTime { get; set; }
        public float InitialTime { get; set; }
    }
}
