namespace QuaraVio.Core.EventAggregator.Events
{
    /// <summary>
    /// Payload of BackgroundProcessEvent: which background process (by name, e.g. "LoadEvent",
    /// "DownloadAssetBundle", "BindingList"), the phase it reached, how far it is (0 to 1) and an
    /// optional text such as "3/10".
    /// </summary>
    public class BackgroundProcessArguments
    {
        public BackgroundProcessArguments(string processName, BackgroundProcessPhase phase)
            : this(processName, phase, 0f, null)
        {
        }

        public BackgroundProcessArguments(string processName, BackgroundProcessPhase phase, float progress)
            : this(processName, phase, progress, null)
        {
        }

        public BackgroundProcessArguments(string processName, BackgroundProcessPhase phase, float progress, string message)
        {
            ProcessName = processName;
            Phase = phase;
            Progress = progress;
            Message = message;
        }

        /// <summary>
        /// Name of the process, the same in every phase it publishes.
        /// </summary>
        public string ProcessName { get; private set; }

        public BackgroundProcessPhase Phase { get; private set; }

        /// <summary>
        /// Fraction done, 0 to 1; 0 when the publisher gives none.
        /// </summary>
        public float Progress { get; private set; }

        /// <summary>
        /// Progress text, or null.
        /// </summary>
        public string Message { get; private set; }
    }
}
