/*
 * A versioned container of T items whose version string is parsed into integer parts that can be
 * compared against another container.
 */
using System;

namespace QuaraVio.Core.Interfaces.XMLSerialization
{
    public interface IGenericDataContainer<T>
    {
        T[] ItemList { get; set; }
        string Version { get; set; }
        int[] VersionValues { get; }
        bool IsThisVersionOlder(IGenericDataContainer<T> container);
        void ParseVersion();
    }
}
