/*
 * Holds a fetched resource's error message, raw bytes and text, and reports when no usable text
 * arrived.
 */
using System;

namespace QuaraVio.Core.Util.XmlSerialization.WWWResources
{
    public struct WWWResource
    {
        public String Error { get; set; }

        public byte[] Bytes { get; set; }

        public String Text { get; set; }

        public bool IsNull
        {
            get
            {
                // Bytes are not checked, so a result with only bytes and no text still counts as
                // null.
                return Error != null || String.IsNullOrEmpty(Text);
            }
        }
    }
}
