namespace QuaraVio.Core.Util
{
    /// <summary>
    /// Tests on the control group flags of store items.
    /// </summary>
    public static class ControlGroupExtensions
    {
        /// <summary>
        /// True when every flag of controlGroup is among controlGroups. A player with no control
        /// group (0) is included in all of them.
        /// </summary>
        public static bool IncludesControlGroup(this ControlGroup controlGroups, ControlGroup controlGroup)
        {
            return (controlGroups & controlGroup) == controlGroup;
        }
    }
}
