// Stand-in for the Unity engine's JsonUtility: JSON of the fields Unity serializes (public
// fields and [SerializeField] private ones; no properties), through System.Text.Json.
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } }
        };

        /// <summary>Whether Unity serializes the field: a public one not [NonSerialized], or a [SerializeField] one.</summary>
        internal static bool IsSerialized(FieldInfo field)
        {
            return field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute)) : field.IsDefined(typeof(SerializeField));
        }

        static void SerializedFieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            for (Type type = info.Type; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || field.IsInitOnly)
                    {
                        continue;
                    }
                    JsonPropertyInfo property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                    property.Get = field.GetValue;
                    property.Set = field.SetValue;
                    info.Properties.Add(property);
                }
            }
        }

        public static string ToJson(object obj)
        {
            return obj == null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        /// <summary>
        /// A data asset from its data file: "m_Script" names its class (full name, in any loaded
        /// assembly), the other members are its serialized fields.
        /// </summary>
        internal static ScriptableObject FromDataFile(string json)
        {
            string className = JsonDocument.Parse(json).RootElement.GetProperty("m_Script").GetString();
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                throw new ArgumentException("No data asset class " + className);
            }
            return (ScriptableObject)JsonSerializer.Deserialize(json, type, options);
        }

        /// <summary>Text that is not JSON of the type throws ArgumentException, as in Unity.</summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
