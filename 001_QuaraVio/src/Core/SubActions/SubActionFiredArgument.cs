using System;

namespace QuaraVio.Core.SubActions
{
    /// <summary>
    /// A sub-action (a pickup's effect) fired on an entity: which one, for how long, and whether it
    /// activates by itself.
    /// </summary>
    [Serializable]
    public class SubActionFiredArgument
    {
        public float SubActionTime { get; set; }
        public int SubActionId { get; set; }
        public bool AutoActivate { get; set; }
    }
}
