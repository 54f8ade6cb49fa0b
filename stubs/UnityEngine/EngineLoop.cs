// Stand-in for the Unity engine's player loop, which Unity runs and the project never calls. The
// host and the tests drive it: Step() runs one frame, Run(n) runs n frames. Each frame advances
// Time by a fixed step, sends Start to new scripts, then FixedUpdate, Update, Invoke calls,
// coroutines, LateUpdate, end-of-frame coroutines, destroys what Destroy scheduled, and last does
// the scene loads that were asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Unscaled seconds that one frame lasts.</summary>
        public const float FrameSeconds = 0.02f;

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Rate;
        }

        /// <summary>Runs frames until the count is reached or Application.Quit is called.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Every frame advances the clock by exactly FrameSeconds, unlike Unity, where a frame
            // lasts as long as it really takes.
            Time.BeginFrame(FrameSeconds);

            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (!behaviour.started && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    object result = Call(behaviour, "Start");
                    if (result is IEnumerator routine)
                    {
                        StartCoroutine(behaviour, routine, null);
                    }
                }
            }

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 0.00001f)
            {
                Time.BeginFixedStep();
                SendToRunning("FixedUpdate");
                Time.EndFixedStep();
            }

            SendToRunning("Update");
            RunInvokes();
            RunCoroutines(false);
            SendToRunning("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            SceneManagement.SceneManager.RunPending();
        }

        /// <summary>Destroys every object at once, drops pending scene loads, input, the assets tests placed, a reachability set and the download cache, and sets the clock back to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects.ToList())
            {
                if (go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            SceneObjects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            SceneManagement.SceneManager.Reset();
            Input.Reset();
            Resources.ClearPlaced();
            Application.quitRequested = false;
            Application.reachability = null;
            Caching.downloads.Clear();
            Time.Restart();
        }

        static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (GameObject go in SceneObjects.ToList())
            {
                if (go.isDestroyed || go.detached)
                {
                    continue;
                }
                foreach (Component c in go.components.ToList())
                {
                    if (c is T t && !c.isDestroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        static void SendToRunning(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.enabled && !behaviour.isDestroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message);
                }
            }
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            if (methodCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Sends a Unity message with no argument; returns whether the script has it.</summary>
        internal static bool Send(Component target, string methodName)
        {
            if (!(target is MonoBehaviour))
            {
                return false;
            }
            MethodInfo method = FindMethod(target.GetType(), methodName, 0);
            if (method == null)
            {
                return false;
            }
            Invoke(target, method, null);
            return true;
        }

        /// <summary>Sends a message with one argument, or with none where the method takes none.</summary>
        internal static bool SendWithArgument(Component target, string methodName, object argument)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, 1);
            if (method != null)
            {
                object result = Invoke(target, method, new[] { argument });
                if (result is IEnumerator routine)
                {
                    StartCoroutine((MonoBehaviour)target, routine, null);
                }
                return true;
            }
            method = FindMethod(target.GetType(), methodName, 0);
            if (method != null)
            {
                object result = Invoke(target, method, null);
                if (result is IEnumerator routine)
                {
                    StartCoroutine((MonoBehaviour)target, routine, null);
                }
                return true;
            }
            return false;
        }

        /// <summary>Sends OnApplicationFocus/OnApplicationPause/OnApplicationQuit style messages to every script.</summary>
        public static void Broadcast(string methodName, object argument = null)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (argument == null)
                {
                    Send(behaviour, methodName);
                }
                else
                {
                    SendWithArgument(behaviour, methodName, argument);
                }
            }
        }

        static object Call(Component target, string methodName)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, 0);
            return method == null ? null : Invoke(target, method, null);
        }

        static object Invoke(Component target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string methodName, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(target.GetType(), methodName, 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] arguments = method.GetParameters().Length == 0 ? null : new[] { value };
            return Invoke(target, method, arguments) as IEnumerator;
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var pending in pendingDestroy.ToList())
            {
                if (pending.Value <= Time.time + 0.00001f)
                {
                    pendingDestroy.Remove(pending);
                    if (!pending.Key.isDestroyed)
                    {
                        pending.Key.DestroyNow();
                    }
                }
            }
        }

        // ---------------------------------------------------------------- invoke

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate)
        {
            invokes.Add(new InvokeCall { Owner = owner, Method = methodName, At = Time.time + delay, Rate = rate });
        }

        internal static void CancelInvokes(Component owner, string methodName)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (methodName == null || i.Method == methodName));
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.OrderBy(i => i.At).ToList())
            {
                if (!invokes.Contains(call) || call.At > Time.time + 0.00001f)
                {
                    continue;
                }
                if (call.Owner.isDestroyed)
                {
                    invokes.Remove(call);
                    continue;
                }
                if (call.Rate > 0f)
                {
                    call.At += call.Rate;
                }
                else
                {
                    invokes.Remove(call);
                }
                // A method name with no matching parameterless method is skipped silently here,
                // whereas Unity logs an error that the invoked method couldn't be called.
                Call(call.Owner, call.Method);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && ReferenceEquals(coroutine.Owner, owner))
            {
                Finish(coroutine, false);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.Owner, owner) && ReferenceEquals(c.Routine, routine)).ToList())
            {
                Finish(c, false);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.Owner, owner) && c.MethodName == methodName).ToList())
            {
                Finish(c, false);
            }
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.Owner, owner)).ToList())
            {
                Finish(c, false);
            }
        }

        static void Finish(Coroutine coroutine, bool resumeParent)
        {
            coroutine.Done = true;
            coroutines.Remove(coroutine);
            if (resumeParent && coroutine.Parent != null && !coroutine.Parent.Done)
            {
                Coroutine parent = coroutine.Parent;
                coroutine.Parent = null;
                parent.Waiting = null;
                Advance(parent);
            }
        }

        static void Advance(Coroutine coroutine)
        {
            bool moved;
            try
            {
                moved = coroutine.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
            }
            if (!moved || coroutine.Done)
            {
                Finish(coroutine, true);
                return;
            }

            object yielded = coroutine.Routine.Current;
            coroutine.YieldFrame = Time.frameCount;
            coroutine.Waiting = yielded;
            coroutine.ResumeAt = 0f;
            coroutine.AtEndOfFrame = false;

            if (yielded is WaitForSeconds wait)
            {
                coroutine.ResumeAt = Time.time + wait.Seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                coroutine.AtEndOfFrame = true;
            }
            else if (yielded is IEnumerator nested)
            {
                Coroutine child = StartCoroutine(coroutine.Owner, nested, null);
                if (child == null || child.Done)
                {
                    coroutine.Waiting = null;
                    if (child != null && child.Done)
                    {
                        Advance(coroutine);
                    }
                }
                else
                {
                    child.Parent = coroutine;
                    coroutine.Waiting = child;
                }
            }
            else if (yielded is Coroutine other && !other.Done)
            {
                other.Parent ??= coroutine;
            }
        }

        static bool IsReady(Coroutine c, bool endOfFrame)
        {
            if (c.Done)
            {
                return false;
            }
            if (endOfFrame)
            {
                return c.AtEndOfFrame;
            }
            if (c.AtEndOfFrame || c.YieldFrame >= Time.frameCount)
            {
                return false;
            }
            switch (c.Waiting)
            {
                case WaitForSeconds _:
                    return Time.time + 0.00001f >= c.ResumeAt;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.Owner.isDestroyed || !c.Owner.gameObject.activeInHierarchy)
                {
                    Finish(c, false);
                    continue;
                }
                if (c.Waiting is Coroutine child && !child.Done && ReferenceEquals(child.Parent, c))
                {
                    continue;
                }
                if (IsReady(c, endOfFrame))
                {
                    Advance(c);
                }
            }
        }
    }
}
