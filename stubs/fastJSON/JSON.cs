// Stand-in for fastJSON's JSON: a small replacement that hands the work to the Newtonsoft.Json
// package. As fastJSON does by default, it writes public fields and the properties that can be
// read and set, enum values by name, and the object's type ("$type") so that ToObject can rebuild
// it without being told the type; a member holding a subclass of its declared type carries its
// type too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace fastJSON
{
    public sealed class JSON
    {
        public static readonly JSON Instance = new JSON();

        readonly JsonSerializerSettings settings;

        JSON()
        {
            settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                // Collections are read into new instances, not added to the ones a constructor made.
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ContractResolver = new ReadWriteMembersResolver()
            };
            settings.Converters.Add(new StringEnumConverter());
        }

        public string ToJSON(object obj)
        {
            return ToJSON(obj, null);
        }

        public string ToJSON(object obj, JSONParameters param)
        {
            if (obj == null)
            {
                return "null";
            }
            // A collection is written plainly (its readers pass the type); an object names its type.
            Type declared = obj is IEnumerable && !(obj is string) ? obj.GetType() : typeof(object);
            return JsonConvert.SerializeObject(obj, declared, settings);
        }

        public object ToObject(string json)
        {
            return ToObject(json, null, null);
        }

        public object ToObject(string json, Type type)
        {
            return ToObject(json, type, null);
        }

        /// <summary>Reads the JSON as the given type, or as the type it names when type is null.</summary>
        public object ToObject(string json, Type type, JSONParameters param)
        {
            return type == null ? JsonConvert.DeserializeObject(json, settings) : JsonConvert.DeserializeObject(json, type, settings);
        }

        public object DeepCopy(object obj)
        {
            return obj == null ? null : ToObject(ToJSON(obj), obj.GetType());
        }

        /// <summary>Public fields, and public properties with both a getter and a setter.</summary>
        internal sealed class ReadWriteMembersResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = base.GetSerializableMembers(objectType);
                members.RemoveAll(m => m is PropertyInfo p && (p.GetSetMethod() == null || p.GetGetMethod() == null || p.GetIndexParameters().Length > 0));
                return members;
            }
        }
    }
}
