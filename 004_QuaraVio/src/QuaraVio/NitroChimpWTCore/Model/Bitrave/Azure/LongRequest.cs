using System;

namespace QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure
{
    /// <summary>
    /// A server answer that carries one long number; dates travel as their ticks.
    /// </summary>
    public class LongRequest
    {
        public LongRequest() { }

        public long Result { get; set; }

        /// <summary>
        /// Result read as ticks; out-of-range ticks throw.
        /// </summary>
        public DateTime DateResult { get { return new DateTime(Result); } }
    }
}
