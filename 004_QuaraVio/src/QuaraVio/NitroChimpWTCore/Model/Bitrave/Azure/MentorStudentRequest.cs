namespace QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure
{
    /// <summary>
    /// Asks the server for the mentor/student rows of the user's friends with the given status, at
    /// most Limit of them.
    /// </summary>
    public class MentorStudentRequest
    {
        public MentorStudentRequest() { }

        public string FacebookId { get; set; }

        public string[] FacebookIdFriends { get; set; }

        public int Limit { get; set; }

        public int Status { get; set; }
    }
}
