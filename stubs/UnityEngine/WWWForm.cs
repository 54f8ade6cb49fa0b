// Stand-in for the Unity engine's WWWForm: holds the text fields and binary files added to a form
// to be posted.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        /// <summary>The text fields by name.</summary>
        internal IDictionary<string, string> Fields
        {
            get { return fields; }
        }

        /// <summary>The binary contents by field name.</summary>
        internal IDictionary<string, byte[]> Files
        {
            get { return files; }
        }

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value;
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            files[fieldName] = contents;
        }
    }
}
