/*
 * Tournament info record keyed by AzureItemKey that stores daily and pro tournament ids and four
 * dates as long tick counts. Each DateTime property is read-only and built from its tick count.
 */
using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class TournamentInfoItem : AzureItemKey
    {
        public string TournamentIdDaily { get; set; }

        public string TournamentIdPro { get; set; }

        /// <summary>
        /// Unset ticks stay 0, which reads as DateTime.MinValue.
        /// </summary>
        public DateTime DateDaily { get { return new DateTime(DateDailyTicks); } }
        public long DateDailyTicks { get; set; }

        public DateTime DateProStart { get { return new DateTime(DateProStartTicks); } }
        public long DateProStartTicks { get; set; }

        public DateTime DateProEnd { get { return new DateTime(DateProEndTicks); } }
        public long DateProEndTicks { get; set; }

        public DateTime DateServer { get { return new DateTime(DateServerTicks); } }
        public long DateServerTicks { get; set; }
    }
}
