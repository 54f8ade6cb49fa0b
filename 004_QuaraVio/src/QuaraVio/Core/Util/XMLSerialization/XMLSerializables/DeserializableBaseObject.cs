namespace QuaraVio.Core.Util.XMLSerialization.XMLSerializables
{
    /// <summary>
    /// Base of every row read from the game data XML files. A GenericGameDataTypeContainer holds
    /// rows of a type derived from this one.
    /// </summary>
    public abstract class DeserializableBaseObject
    {
        /// <summary>
        /// Protected so that only the concrete row types, each with its own element mappings, are
        /// built.
        /// </summary>
        protected DeserializableBaseObject()
        {
        }
    }
}
