namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    /// <summary>
    /// The lane change a vehicle is asked for. LaneUp moves along the vehicle's negative right
    /// axis and LaneDown along its right axis; None keeps the current lane.
    /// </summary>
    public enum LaneSwitch
    {
        None = 0,
        LaneUp,
        LaneDown
    }
}
