using System;
using System.Collections.Generic;
using System.Reflection;

namespace QuaraVio.Core
{
    /// <summary>
    /// Reflection helpers: types found by name once and then kept, and assembly versions.
    /// </summary>
    public static class Reflection
    {
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>
        /// The type with this name: a full name ("QuaraVio.NitroChimpWT.UI.StoreMainView") or an
        /// assembly-qualified one, looked for in every loaded assembly when the named assembly is
        /// not there. Found types are kept for the next call; null when there is none.
        /// </summary>
        public static Type GetTypeFromCache(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            Type type;
            if (typeCache.TryGetValue(typeName, out type))
            {
                return type;
            }

            type = Type.GetType(typeName, false);
            if (type == null)
            {
                // The assembly part of a qualified name is dropped, so "X, Assembly-CSharp" also
                // finds X in whatever assembly holds it.
                int comma = typeName.IndexOf(',');
                string fullName = (comma >= 0 ? typeName.Substring(0, comma) : typeName).Trim();
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < assemblies.Length && type == null; i++)
                {
                    type = assemblies[i].GetType(fullName, false);
                }
            }

            if (type != null)
            {
                typeCache[typeName] = type;
            }
            else
            {
                Quavarel.LogWarning(string.Format("Type '{0}' not found", typeName));
            }

            return type;
        }

        /// <summary>
        /// The version ("1.2.0.0") of the loaded assembly with this name, or of the assembly that
        /// holds the game's code when no name is given; empty when no such assembly is loaded.
        /// </summary>
        public static string GetAssemblyVersion(string assemblyName)
        {
            Assembly assembly = null;
            if (string.IsNullOrEmpty(assemblyName))
            {
                assembly = typeof(Reflection).Assembly;
            }
            else
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < assemblies.Length && assembly == null; i++)
                {
                    if (string.Equals(assemblies[i].GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                    {
                        assembly = assemblies[i];
                    }
                }
            }

            if (assembly == null)
            {
                return string.Empty;
            }

            return assembly.GetName().Version.ToString();
        }
    }
}
