/*
 * Mentor-student calls. Status changes, graduation, gifts, updates, acceptance and XP each send a
 * MentorStudentItem and report a bool through a callback. Other queries return this user's items,
 * or a date or count for a Facebook id.
 */
using System.Collections.Generic;
using QuaraVio.NitroChimpWT.Adapters.Repository;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    public interface IMentorStudent
    {
        void ChangeStatusAsync(MentorStudentItem request, System.Action<bool> actionResult);
        void GraduateAsync(MentorStudentItem request, System.Action<bool> actionResult);

        void GetMyInfoAsync(System.Action<List<MentorStudentItem>> actionResult);
        void GetRelLastConnAsync(string facebookId, System.Action<System.DateTime> actionResult);
        void GetUserLevelAsync(string facebookId, System.Action<int> actionResult);
        void GetGraduatedCountAsync(string facebookId, System.Action<int> actionResult);
        void SendGiftAsync(MentorStudentItem request, System.Action<bool> actionResult);
        void MenStuUpdateAsync(MentorStudentItem request, System.Action<bool> actionResult);

        /// <summary>
        /// Takes friend ids, a limit and an integer status, and returns a list of items.
        /// </summary>
        void GetMenStuListAsync(List<string> friends, int limit, int status, System.Action<List<MentorStudentItem>> actionResult);
        void AcceptMenStuAsync(MentorStudentItem request, System.Action<bool> actionResult);

        void MentorXpAsync(MentorStudentItem request, System.Action<bool> actionResult);
    }
}
