using UnityEngine;

/// <summary>
/// A box in the scene where the light probe layout uses its own settings: how high the ground
/// ray starts, how high the upper probe sits, and whether and on which layers the probes snap to
/// the track collider. The box is centred on this object and sized by its size times the object's
/// scale.
/// </summary>
public class ProbeWizardOverrideArea : MonoBehaviour
{
    public float rayHeightOffset = 10f;
    public float heightProbeOffset = 10f;
    public bool snapToTrackCollider;
    public LayerMask trackColliderLayers;

    [SerializeField]
    private Vector3 size = Vector3.one * 10f;

    /// <summary>
    /// The world centre of the box.
    /// </summary>
    public Vector3 Center
    {
        get { return transform.position; }
    }

    /// <summary>
    /// The world size of the box.
    /// </summary>
    public Vector3 Size
    {
        get { return Vector3.Scale(size, transform.lossyScale); }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.2f, 0.8f, 1f, 0.3f);
        Gizmos.DrawCube(Center, Size);
    }
}
