using System.Collections.Generic;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Utils.SerializedData
{
    /// <summary>
    /// Keeps the version of each balance data set in use, as the data managers load them.
    /// </summary>
    public class BalanceVersionController
    {
        /// <summary>
        /// The balance data sets that carry a version.
        /// </summary>
        public enum BalanceVersionElement
        {
            Balance,
            Gatcha,
            AI,
            Tournament
        }

        private readonly Dictionary<BalanceVersionElement, string> versions = new Dictionary<BalanceVersionElement, string>();

        /// <summary>
        /// Records the version of a data set; a later call for the same set replaces it.
        /// </summary>
        public void SetVersionValue(string version, BalanceVersionElement element)
        {
            versions[element] = version;
            Quavarel.Log(string.Format("Balance version of {0}: {1}", element, version));
        }
    }
}
