namespace QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure
{
    /// <summary>
    /// A server answer that carries one whole number (a level, a count).
    /// </summary>
    public class IntRequest
    {
        public IntRequest() { }

        public int Result { get; set; }
    }
}
