// Stand-in for the Unity engine's UnityEngine.Object: names, copies (Instantiate), end-of-frame
// destruction, scene persistence and lookups. A destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        int instanceId = ++nextInstanceId;
        internal bool isDestroyed;
        string objectName = string.Empty;

        /// <summary>A component's name is its GameObject's name.</summary>
        public string name
        {
            get
            {
                Component component = this as Component;
                return component != null && component.gameObject != null ? component.gameObject.name : objectName;
            }
            set
            {
                Component component = this as Component;
                if (component != null && component.gameObject != null)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNull(this);
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        // ---------------------------------------------------------------- copies

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, null, null);
        }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceObject == null && sourceComponent != null)
            {
                sourceObject = sourceComponent.gameObject;
            }

            if (sourceObject == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.ReassignId();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CopyHierarchy(sourceObject, map);
            clone.name = sourceObject.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Value is Component component)
                {
                    RemapFields(component, map, 0);
                }
            }

            clone.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                clone.transform.rotation = rotation.Value;
            }

            clone.AttachToScene();
            clone.ActivateHierarchy();

            return sourceComponent != null ? (Object)map[sourceComponent] : clone;
        }

        internal void ReassignId()
        {
            instanceId = ++nextInstanceId;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = GameObject.CreateDetached(source.name, source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;

            foreach (Component c in source.components)
            {
                Component cc;
                if (c is Transform t)
                {
                    if (t is RectTransform)
                    {
                        copy.AddComponent(typeof(RectTransform));
                    }
                    cc = copy.transform;
                    copy.transform.CopyLocalFrom(t);
                }
                else
                {
                    // Every field is copied, serialized or not, and a Dictionary stays shared with
                    // the original; Unity's Instantiate copies serialized fields only and leaves
                    // the rest at their initial values.
                    cc = (Component)c.MemberwiseClone();
                    cc.ReassignId();
                    cc.ResetLifecycle(copy);
                    copy.components.Add(cc);
                }
                map[c] = cc;
            }

            foreach (Transform child in source.transform.children.ToList())
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        static void RemapFields(object target, Dictionary<object, object> map, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly && field.DeclaringType.Namespace == "UnityEngine")
                    {
                        continue;
                    }
                    object value = field.GetValue(target);
                    object remapped = CopyValue(value, map, depth);
                    if (!ReferenceEquals(value, remapped))
                    {
                        field.SetValue(target, remapped);
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || depth > 7)
            {
                return value;
            }
            if (value is Object)
            {
                return map.TryGetValue(value, out object mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Type elementType = type.GetElementType();
                if (elementType.IsPrimitive || elementType == typeof(string))
                {
                    return array.Clone();
                }
                Array copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (type.IsClass && type != typeof(string) && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                RemapFields(copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        // ---------------------------------------------------------------- destruction

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            isDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Any child marks its whole root hierarchy as kept here; Unity keeps only root
                // GameObjects and just warns when given a child.
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        // ---------------------------------------------------------------- lookups

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.isDestroyed)
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
