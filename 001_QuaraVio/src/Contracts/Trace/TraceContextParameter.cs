namespace QuaraVio.Contracts.Trace
{
    /// <summary>
    /// One named value sent with an analytics event.
    /// </summary>
    public class TraceContextParameter
    {
        public TraceContextParameter(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public object Value { get; set; }
    }
}
