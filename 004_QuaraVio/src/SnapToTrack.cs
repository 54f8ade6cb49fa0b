using UnityEngine;

/// <summary>
/// Editor helper that keeps an object on the track: it holds the object's place along the
/// track's first curve (alpha, 0..1) and its sideways offset from it, and puts the object there
/// whenever it or the track moves while editing. With EnablePositionChange the place along the
/// track follows the object when it is dragged; with EnableCrossPositionChange so does the
/// sideways offset. Listeners of onSnapUpdate run after every snap. The track is the shape set
/// here, or else the track shape of the race track section the object is in.
/// </summary>
[ExecuteInEditMode]
public class SnapToTrack : MonoBehaviour
{
    public delegate void SnapUpdateDelegate();

    public SnapUpdateDelegate onSnapUpdate;

    public MegaShape track;

    /// <summary>
    /// Place along the track, as a fraction of its length.
    /// </summary>
    [Range(0f, 1f)]
    public float alpha;

    /// <summary>
    /// Distance to the right of the track curve.
    /// </summary>
    public float crossOffset;

    /// <summary>
    /// Height above the track curve.
    /// </summary>
    public float heightOffset;

    /// <summary>
    /// Turns the object along the track direction.
    /// </summary>
    public bool alignToTrack = true;

    [SerializeField]
    private bool enablePositionChange = true;

    [SerializeField]
    private bool enableCrossPositionChange = true;

    private Vector3 lastTrackPosition;
    private bool snapped;

    public bool EnablePositionChange
    {
        get { return enablePositionChange; }
        set { enablePositionChange = value; }
    }

    public bool EnableCrossPositionChange
    {
        get { return enableCrossPositionChange; }
        set { enableCrossPositionChange = value; }
    }

    private MegaShape Track
    {
        get
        {
            if (track == null)
            {
                RaceTrackSubSection section = GetComponentInParent<RaceTrackSubSection>();

                if (section != null)
                {
                    track = section.trackShape;
                }
            }

            return track;
        }
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            MegaShape shape = Track;

            // Only when the object or the track has moved since the last snap.
            if (shape != null && (!snapped || transform.hasChanged || shape.transform.position != lastTrackPosition))
            {
                Snap();
            }
        }
    }

    /// <summary>
    /// Takes the place along the track (and the sideways offset) from where the object is, as
    /// allowed, then puts the object on the track there and tells the listeners.
    /// </summary>
    [ContextMenu("Snap to track")]
    private void Snap()
    {
        MegaShape shape = Track;

        if (shape == null || shape.splines.Count == 0)
        {
            return;
        }

        Vector3 position = transform.position;

        if (enablePositionChange || enableCrossPositionChange)
        {
            int knot;
            Vector3 tangent;
            float nearestAlpha;
            Vector3 nearest = shape.FindNearestPointWorld(position, 1, out knot, out tangent, out nearestAlpha);

            if (enablePositionChange)
            {
                alpha = nearestAlpha;
            }

            if (enableCrossPositionChange)
            {
                Vector3 nearestRight = Vector3.Cross(Vector3.up, tangent).normalized;
                crossOffset = Vector3.Dot(position - nearest, nearestRight);
            }
        }

        Vector3 point = shape.transform.TransformPoint(shape.InterpCurve3D(0, alpha, true));
        float aheadAlpha = alpha < 0.999f ? alpha + 0.001f : alpha - 0.001f;
        Vector3 aheadPoint = shape.transform.TransformPoint(shape.InterpCurve3D(0, aheadAlpha, true));
        Vector3 forward = (aheadAlpha > alpha ? aheadPoint - point : point - aheadPoint).normalized;
        Vector3 right = Vector3.Cross(Vector3.up, forward).normalized;

        transform.position = point + right * crossOffset + Vector3.up * heightOffset;

        if (alignToTrack && forward != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }

        transform.hasChanged = false;
        lastTrackPosition = shape.transform.position;
        snapped = true;

        if (onSnapUpdate != null)
        {
            onSnapUpdate();
        }
    }
}
