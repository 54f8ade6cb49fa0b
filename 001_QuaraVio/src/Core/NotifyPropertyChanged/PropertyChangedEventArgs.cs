/*
 * Carries the name of a changed property and the name of the type that owns it. Both are fixed at
 * construction because both setters are private.
 */
using System.Diagnostics;

namespace QuaraVio.Core.NotifyPropertyChanged
{
    public class PropertyChangedEventArgs
    {
        /// <summary>
        /// Hidden from the debugger's variable view, so only the public properties show there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string propertyName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string typeName;

        /// <summary>
        /// The type name comes first and the property name second.
        /// </summary>
        public PropertyChangedEventArgs(
            string typeName,
            string propertyName)
        {
            PropertyName = propertyName;
            TypeName = typeName;
        }

        public virtual string PropertyName
        {
            get
            {
                return this.propertyName;
            }
            private set
            {
                this.propertyName = value;
            }
        }

        public virtual string TypeName
        {
            get
            {
                return this.typeName;
            }
            private set
            {
                this.typeName = value;
            }
        }
    }
}
