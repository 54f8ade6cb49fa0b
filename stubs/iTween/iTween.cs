// Stand-in for iTween: each tween is an iTween component added to the object it moves. A tween
// finishes on the first frame after it starts (its duration, delay and easing are not waited
// out): that frame sets the final value, sends "onupdate" with the final value (value tweens) to
// "onupdatetarget" or the object, then sends "oncomplete" to "oncompletetarget" or the object,
// with "oncompleteparams" when given, and removes the component. A looping tween ("looptype"
// other than none) never ends: it stays until stopped, sends nothing, and leaves the object at
// rest. Punch, shake and "From" tweens end where the object started, so they change nothing.
// Stop removes tweens before they finish; Pause and Resume hold and release them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeOutBack,
        linear
    }

    /// <summary>
    /// iTween also has a pingPong loop type, which has no member here.
    /// </summary>
    public enum LoopType
    {
        none,
        loop
    }

    string type;
    Hashtable args;
    Action finish;
    bool stopped;

    // ---------------------------------------------------------------- arguments

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            table.Add(args[i], args[i + 1]);
        }
        return table;
    }

    /// <summary>The target named in the arguments, else the tweened object (null once destroyed).</summary>
    static GameObject Receiver(object named, GameObject tweened)
    {
        GameObject receiver = named as GameObject;
        return ReferenceEquals(receiver, null) ? tweened : receiver;
    }

    static bool Flag(Hashtable args, string key)
    {
        return args.Contains(key) && Convert.ToBoolean(args[key]);
    }

    // ---------------------------------------------------------------- starting and stopping

    public static void Init(GameObject target)
    {
        // iTween prepares itself on the object to avoid a stall on the first tween; nothing to
        // prepare here.
    }

    static void Launch(GameObject target, string type, Hashtable args, Action finish)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.args = args ?? new Hashtable();
        tween.finish = finish;
    }

    public static void Stop()
    {
        foreach (iTween tween in FindObjectsOfType<iTween>())
        {
            tween.Cancel();
        }
    }

    /// <summary>
    /// Matches the whole kind given at launch, ignoring case; iTween compares the start of the kind
    /// joined with the method name, so "moveto" stops MoveTo tweens there but stops none here.
    /// </summary>
    public static void Stop(string type)
    {
        foreach (iTween tween in FindObjectsOfType<iTween>())
        {
            if (string.Equals(tween.type, type, StringComparison.OrdinalIgnoreCase))
            {
                tween.Cancel();
            }
        }
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Cancel();
        }
    }

    public static void Pause(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
        }
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = true;
        }
    }

    void Cancel()
    {
        stopped = true;
        Destroy(this);
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }
        // A looptype given as its name, which iTween parses, makes Convert.ToInt32 throw here.
        if (args.Contains("looptype") && Convert.ToInt32(args["looptype"]) != (int)LoopType.none)
        {
            return;
        }
        // An "onstart" callback is never sent here, though iTween sends one as a tween begins.
        stopped = true;
        if (finish != null)
        {
            finish();
        }
        GameObject receiver = Receiver(args["oncompletetarget"], gameObject);
        if (args.Contains("oncomplete") && receiver != null)
        {
            string method = (string)args["oncomplete"];
            if (args.Contains("oncompleteparams"))
            {
                receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
            }
        }
        Destroy(this);
    }

    // ---------------------------------------------------------------- movement

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, "move", args, () =>
        {
            Transform t = target.transform;
            bool local = Flag(args, "islocal");
            Vector3 end;
            if (args["path"] is Vector3[] path && path.Length > 0)
            {
                end = path[path.Length - 1];
                if (Flag(args, "orienttopath") && path.Length > 1)
                {
                    Vector3 ahead = end + (end - path[path.Length - 2]);
                    t.LookAt(local && t.parent != null ? t.parent.TransformPoint(ahead) : ahead);
                }
            }
            else if (args["position"] is Transform targetTransform)
            {
                end = local ? targetTransform.localPosition : targetTransform.position;
            }
            else if (args["position"] is Vector3 position)
            {
                end = position;
            }
            else
            {
                // Only path and position are read: iTween's per-axis "x", "y" and "z" arguments
                // leave the object unmoved here.
                return;
            }
            if (local)
            {
                t.localPosition = end;
            }
            else
            {
                t.position = end;
            }
        });
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, "move", args, null);
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        MoveBy(target, Hash("amount", amount, "time", time));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, "move", args, () =>
        {
            // A "space" argument is ignored, so the amount always goes along the object's own
            // axes, which iTween does only by default.
            if (args["amount"] is Vector3 amount)
            {
                target.transform.Translate(amount, Space.Self);
            }
        });
    }

    // ---------------------------------------------------------------- scale

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, "scale", args, () =>
        {
            if (args["scale"] is Transform scaleTransform)
            {
                target.transform.localScale = scaleTransform.localScale;
            }
            else if (args["scale"] is Vector3 scale)
            {
                target.transform.localScale = scale;
            }
        });
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Launch(target, "scale", args, null);
    }

    // ---------------------------------------------------------------- rotation

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, "rotate", args, () =>
        {
            Vector3 euler;
            if (args["rotation"] is Transform rotationTransform)
            {
                euler = rotationTransform.eulerAngles;
            }
            else if (args["rotation"] is Vector3 rotation)
            {
                euler = rotation;
            }
            else
            {
                return;
            }
            if (Flag(args, "islocal"))
            {
                target.transform.localEulerAngles = euler;
            }
            else
            {
                target.transform.eulerAngles = euler;
            }
        });
    }

    public static void LookTo(GameObject target, Hashtable args)
    {
        Launch(target, "look", args, () => Look(target, args));
    }

    public static void LookUpdate(GameObject target, Hashtable args)
    {
        // Called every frame by its user: it turns the object at once.
        Look(target, args);
    }

    static void Look(GameObject target, Hashtable args)
    {
        if (args["looktarget"] is Transform lookTransform)
        {
            target.transform.LookAt(lookTransform);
        }
        else if (args["looktarget"] is Vector3 point)
        {
            target.transform.LookAt(point);
        }
    }

    // ---------------------------------------------------------------- punch and shake

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, "punch", args, null);
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        ShakePosition(target, Hash("amount", amount, "time", time));
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, "shake", args, null);
    }

    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        ShakeRotation(target, Hash("amount", amount, "time", time));
    }

    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        Launch(target, "shake", args, null);
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Launch(target, "shake", args, null);
    }

    // ---------------------------------------------------------------- values

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, "value", args, () =>
        {
            // iTween logs an error and starts no tween when onupdate, from or to is missing; here
            // from is never read, and a missing onupdate or to still lets the tween complete.
            if (!args.Contains("onupdate") || !args.Contains("to"))
            {
                return;
            }
            object to = args["to"];
            // A Vector2 "to", which iTween passes on as it is, makes Convert.ToSingle throw here.
            object value = to is Vector3 || to is Color ? to : Convert.ToSingle(to);
            GameObject receiver = Receiver(args["onupdatetarget"], target);
            if (receiver != null)
            {
                receiver.SendMessage((string)args["onupdate"], value, SendMessageOptions.DontRequireReceiver);
            }
        });
    }
}
