// Stand-in for EZ GUI's ShakeRotation: swings an object's local rotation and fades the swing out.
using UnityEngine;

/// <summary>
/// Shakes an object's local rotation around the rotation it had when the shake started: each
/// axis swings by its magnitude (degrees) times a sine with the given number of oscillations
/// over the shake time, fading out to no swing at the end. A positive time ends the shake by
/// itself; a negative time runs for that many seconds and then keeps the object still at its
/// rest rotation until Stop or End is called. Stop puts the rotation back and halts the shake;
/// End also removes the shake from the object.
/// </summary>
public class ShakeRotation : MonoBehaviour
{
    private Vector3 magnitude;
    private float oscillations;
    private float duration;
    private bool endsByItself;
    private float elapsedTime;
    private Quaternion restRotation;
    private bool shaking;

    /// <summary>
    /// Starts a shake on the target, replacing any shake already on it.
    /// </summary>
    public static ShakeRotation Do(GameObject target, Vector3 magnitude, float oscillations, float time)
    {
        ShakeRotation shake = target.GetComponent<ShakeRotation>();

        if (shake == null)
        {
            shake = target.AddComponent<ShakeRotation>();
        }
        else
        {
            shake.Stop();
        }

        shake.magnitude = magnitude;
        shake.oscillations = oscillations;
        shake.duration = Mathf.Abs(time);
        shake.endsByItself = time >= 0f;
        shake.elapsedTime = 0f;
        shake.restRotation = target.transform.localRotation;
        shake.shaking = true;

        return shake;
    }

    /// <summary>
    /// Halts the shake and puts the rest rotation back.
    /// </summary>
    public void Stop()
    {
        if (shaking)
        {
            shaking = false;
            transform.localRotation = restRotation;
        }
    }

    /// <summary>
    /// Halts the shake and removes it from the object.
    /// </summary>
    public void End()
    {
        Stop();
        Destroy(this);
    }

    private void Update()
    {
        if (!shaking)
        {
            return;
        }

        elapsedTime += Time.deltaTime;
        float progress = duration > 0f ? Mathf.Clamp01(elapsedTime / duration) : 1f;

        if (progress >= 1f)
        {
            if (endsByItself)
            {
                End();
            }
            else
            {
                transform.localRotation = restRotation;
            }

            return;
        }

        float swing = Mathf.Sin(progress * oscillations * 2f * Mathf.PI) * (1f - progress);
        transform.localRotation = restRotation * Quaternion.Euler(magnitude * swing);
    }
}
