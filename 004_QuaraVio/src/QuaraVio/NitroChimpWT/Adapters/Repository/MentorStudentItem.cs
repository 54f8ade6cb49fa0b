/*
 * Holds one mentor–student record stored under an AzureItemKey, with status, reward, XP and gift
 * fields; its dates are kept as tick counts and read back as DateTime values.
 */
using System;
using QuaraVio.NitroChimpWTCore;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    public class MentorStudentItem : AzureItemKey
    {
        public MentorStudentItem()
        {
        }

       

        public int Status { get; set; }


        public string FbIdRelated { get; set; }

        public string FbIdMentor { get; set; }


        public int RewardMentor { get; set; }

        public int MentorXp { get; set; }

        /// <summary>
        /// Built from DateGiftTicks on every read, so only the ticks are set; zero gives
        /// DateTime.MinValue and out-of-range ticks throw.
        /// </summary>
        public DateTime DateGift { get { return new DateTime(DateGiftTicks); } }
        public long DateGiftTicks { get; set; }


        public int GiftType { get; set; }

        public DateTime DateServer { get { return new DateTime(DateServerTicks); } }
        public long DateServerTicks { get; set; }
    }
}
