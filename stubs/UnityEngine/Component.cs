// Stand-in for the Unity engine's Component: a part of a GameObject, with the lookups and messages
// that forward to its GameObject, and the lifecycle the player loop drives (Awake, OnEnable, ...).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        internal bool awoken;
        internal bool started;
        internal bool enableNotified;

        internal void Attach(GameObject gameObject)
        {
            owner = gameObject;
        }

        internal void ResetLifecycle(GameObject gameObject)
        {
            owner = gameObject;
            awoken = false;
            started = false;
            enableNotified = false;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner == null ? null : owner.transform; }
        }

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        internal virtual bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>Awake once, then OnEnable when enabled; called when the object turns active.</summary>
        internal void Activate()
        {
            if (isDestroyed)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Send(this, "Awake");
            }
            if (IsEnabled && !enableNotified && !isDestroyed && owner.activeInHierarchy)
            {
                enableNotified = true;
                EngineLoop.Send(this, "OnEnable");
            }
        }

        /// <summary>OnDisable when OnEnable was sent; coroutines stop with the object.</summary>
        internal void Deactivate()
        {
            if (enableNotified)
            {
                enableNotified = false;
                EngineLoop.Send(this, "OnDisable");
            }
            EngineLoop.StopCoroutines(this);
        }

        internal void Dispose()
        {
            EngineLoop.StopCoroutines(this);
            EngineLoop.CancelInvokes(this, null);
            if (awoken)
            {
                EngineLoop.Send(this, "OnDestroy");
            }
            owner.components.Remove(this);
            isDestroyed = true;
        }

        internal override void DestroyNow()
        {
            if (isDestroyed)
            {
                return;
            }
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform and logs an error instead.
            if (this is Transform)
            {
                owner.DestroyNow();
                return;
            }
            Deactivate();
            Dispose();
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            owner.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            owner.SendMessageUpwards(methodName, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessageUpwards(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            owner.BroadcastMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.BroadcastMessage(methodName, parameter, options);
        }
    }
}
