using System;

namespace QuaraVio.Core
{
    /// <summary>
    /// Keeps a property out of the list of properties a component's inspector exposes for editing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class HideExposePropertyAttribute : Attribute
    {
    }
}
