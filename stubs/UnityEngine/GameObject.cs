// Stand-in for the Unity engine's GameObject: a named holder of components in a transform
// hierarchy, with activation, component lookups and SendMessage/BroadcastMessage by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool detached;
        bool activeSelfValue = true;
        Transform transformValue;

        /// <summary>
        /// Any string is kept as the tag in this stub. Unity raises an error when a tag that is not
        /// defined in the project's tag list is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, false)
        {
        }

        GameObject(string name, bool active, bool isDetached)
        {
            this.name = name;
            activeSelfValue = active;
            detached = isDetached;
            transformValue = new Transform();
            transformValue.Attach(this);
            components.Add(transformValue);
            if (!detached)
            {
                EngineLoop.SceneObjects.Add(this);
            }
        }

        internal static GameObject CreateDetached(string name, bool active)
        {
            return new GameObject(name, active, true);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue)
                {
                    return false;
                }
                Transform parent = transformValue.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string value)
        {
            // This stub only compares strings, so a tag that is not defined simply gives false.
            // Unity reports an error for a tag that is not defined.
            return tag == value;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            ApplyActivationChange(wasActive);
        }

        internal void ApplyActivationChange(bool wasActive)
        {
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive)
            {
                ActivateHierarchy();
            }
            else if (wasActive && !nowActive)
            {
                DeactivateHierarchy();
            }
        }

        internal void AttachToScene()
        {
            if (detached)
            {
                detached = false;
                EngineLoop.SceneObjects.Add(this);
            }
            foreach (Transform child in transformValue.children)
            {
                child.gameObject.AttachToScene();
            }
        }

        /// <summary>Takes the object and its children out of the scene, as a prefab asset is.</summary>
        internal void DetachFromScene()
        {
            detached = true;
            EngineLoop.SceneObjects.Remove(this);
            foreach (Transform child in transformValue.children)
            {
                child.gameObject.DetachFromScene();
            }
        }

        internal void ActivateHierarchy()
        {
            if (detached || isDestroyed || !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToList())
            {
                c.Activate();
            }
            foreach (Transform child in transformValue.children.ToList())
            {
                child.gameObject.ActivateHierarchy();
            }
        }

        void DeactivateHierarchy()
        {
            foreach (Component c in components.ToList())
            {
                c.Deactivate();
            }
            foreach (Transform child in transformValue.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.DeactivateHierarchy();
                }
            }
        }

        internal override void DestroyNow()
        {
            if (isDestroyed)
            {
                return;
            }
            foreach (Transform child in transformValue.children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in components.ToList())
            {
                c.Deactivate();
            }
            foreach (Component c in components.ToList())
            {
                c.Dispose();
            }
            transformValue.SetParent(null, false);
            EngineLoop.SceneObjects.Remove(this);
            isDestroyed = true;
        }

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return MakeRectTransform();
            }
            if (componentType == typeof(Transform) || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + componentType);
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            FillSerializedFields(component, 0);
            component.Attach(this);
            components.Add(component);
            if (!detached && activeInHierarchy)
            {
                component.Activate();
            }
            return component;
        }

        /// <summary>A UI object's RectTransform replaces its Transform, keeping its place in the hierarchy.</summary>
        RectTransform MakeRectTransform()
        {
            if (transformValue is RectTransform existing)
            {
                return existing;
            }
            RectTransform rect = new RectTransform();
            rect.Attach(this);
            rect.TakePlaceOf(transformValue);
            components[components.IndexOf(transformValue)] = rect;
            transformValue = rect;
            return rect;
        }

        /// <summary>
        /// As Unity's serializer does for a component in a scene: serialized fields of strings,
        /// arrays, lists and [Serializable] classes are never null.
        /// </summary>
        static void FillSerializedFields(object target, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!JsonUtility.IsSerialized(field) || field.IsInitOnly || field.GetValue(target) != null)
                    {
                        continue;
                    }
                    object value = NewSerializedValue(field.FieldType, depth);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        static object NewSerializedValue(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            // Nested serializable classes are filled only to seven levels here. Unity's serializer
            // stops at ten levels of nesting.
            if (depth < 7 && type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                object value = Activator.CreateInstance(type);
                FillSerializedFields(value, depth + 1);
                return value;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.isDestroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (Component c in GetComponents(type))
                {
                    yield return c;
                }
            }
            foreach (Transform child in transformValue.children.ToList())
            {
                foreach (Component c in child.gameObject.ComponentsInChildren(type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            return ComponentsInParent(type).FirstOrDefault();
        }

        IEnumerable<Component> ComponentsInParent(Type type)
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    foreach (Component c in t.gameObject.GetComponents(type))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---------------------------------------------------------------- messages

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                received |= t.gameObject.Deliver(methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        bool Broadcast(string methodName, object parameter)
        {
            bool received = Deliver(methodName, parameter);
            foreach (Transform child in transformValue.children.ToList())
            {
                received |= child.gameObject.Broadcast(methodName, parameter);
            }
            return received;
        }

        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour && !c.isDestroyed)
                {
                    received |= EngineLoop.SendWithArgument(c, methodName, value);
                }
            }
            return received;
        }

        // ---------------------------------------------------------------- lookups

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool matches = true;
                for (int i = path.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = t != null && t.name == path[i];
                }
                if (matches && (!name.StartsWith("/") || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, and null from
            // FindGameObjectWithTag. Unity throws a UnityException for such a tag.
            return EngineLoop.SceneObjects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }
}
