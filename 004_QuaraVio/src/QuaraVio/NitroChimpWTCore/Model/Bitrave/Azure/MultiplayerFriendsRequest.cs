namespace QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure
{
    /// <summary>
    /// Asks the server for the profiles of Racers opponents for the user, taken from the given
    /// Facebook friends first.
    /// </summary>
    public class MultiplayerFriendsRequest
    {
        public MultiplayerFriendsRequest() { }

        public string UserId { get; set; }

        public int Racers { get; set; }

        public string[] FacebookIds { get; set; }
    }
}
