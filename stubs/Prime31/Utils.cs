// Stand-in for Prime31's Utils: logObject writes an object to the log, a dictionary or list one
// entry per line.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            StringBuilder text = new StringBuilder();
            Append(text, obj, 0);
            Debug.Log(text.ToString());
        }

        static void Append(StringBuilder text, object obj, int depth)
        {
            string indent = new string(' ', depth * 2);
            if (obj is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (entry.Value is IEnumerable && !(entry.Value is string))
                    {
                        text.Append(indent).Append(entry.Key).AppendLine(":");
                        Append(text, entry.Value, depth + 1);
                    }
                    else
                    {
                        text.Append(indent).Append(entry.Key).Append(": ").Append(entry.Value).AppendLine();
                    }
                }
            }
            else if (obj is IEnumerable list && !(obj is string))
            {
                foreach (object item in list)
                {
                    Append(text, item, depth + 1);
                }
            }
            else
            {
                text.Append(indent).Append(obj == null ? "null" : obj.ToString()).AppendLine();
            }
        }
    }
}
