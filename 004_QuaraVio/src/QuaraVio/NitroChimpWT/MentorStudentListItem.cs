namespace QuaraVio.NitroChimpWT
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Row data for one player in the mentor/student lists: filled from the server row's Facebook
    /// id, then from the social service's name and picture as they arrive.
    /// </summary>
    public class MentorStudentListItem
    {
        public MentorStudentListItem()
        { }

        public String FacebookId { get; set; }

        public String RacerName { get; set; }

        public String RacerLevel { get; set; }

        public Texture SocialSnapShot { get; set; }
    }
}
