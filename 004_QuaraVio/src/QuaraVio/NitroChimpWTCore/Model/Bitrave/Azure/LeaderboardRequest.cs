namespace QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure
{
    /// <summary>
    /// Asks the server for an event's leaderboard: the rows of the event, limited to the given
    /// Facebook ids when there are any, at most Limit of them.
    /// </summary>
    public class LeaderboardRequest
    {
        public LeaderboardRequest() { }

        public string EventId { get; set; }

        /// <summary>
        /// Tells the server whether the rows are ordered by score or by time.
        /// </summary>
        public TrackEventType EventType { get; set; }

        public string[] FacebookIds { get; set; }

        public int Limit { get; set; }
    }
}
