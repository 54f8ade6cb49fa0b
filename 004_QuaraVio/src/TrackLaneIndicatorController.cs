/*
 * Places indicator objects along the sub-lanes of each track lane, one pair per sub-lane on either
 * side of the lane path, at fixed distance steps. CreateLaneIndicators destroys the previous
 * instances and then walks each lane of TrackConfig.Instance. AddLaneIndicators computes the side
 * positions and can drop them onto the track by raycast. AddIndicator creates, parents, orients
 * and records each object.
 */
using QuaraVio.Core;
using UnityEngine;
using System.Collections.Generic;
using UnityToolbag;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;

public class TrackLaneIndicatorController : CacheBehaviour
{
    public GameObject indicatorObject;
    public bool raycastToTrack;
    public LayerMask trackMask;

    [SerializeField]
    List<GameObject> indicatorInstances;

    public float stepAmount = 5f;
    public float rayCastHeightOffset = 1f;
    public float rayLength = 100f;

    [ContextMenu("CreateLaneIndicators")]
    public void CreateLaneIndicators()
    {
        for (int i = 0; i < indicatorInstances.Count; i++)
        {
            // DestroyImmediate lets the context-menu rebuild clear old indicators in edit mode,
            // where Destroy cannot be used.
            DestroyImmediate(indicatorInstances[i]);
        }

        indicatorInstances = new List<GameObject>();

        for (int i = 0; i < TrackConfig.Instance.Lanes.Count; i++)
        {

            float distance = 0f;
            float step = stepAmount;

            TrackLaneBase lane = TrackConfig.Instance.Lanes[i];

            // Samples at 0, step, 2·step and so on, up to and including Length; a 12-unit lane
            // with step 5 is sampled at 0, 5 and 10. stepAmount must be greater than zero for the
            // loop to end.
            while (distance <= lane.Length)
            {
                AddLaneIndicators(lane, distance);

                distance += step;
            }
        }
    }

    private void AddLaneIndicators(TrackLaneBase trackLane, float distance)
    {
        //Cantidad de sub lanes en la sección que nos encontramos de la lane
        float radius = trackLane.GetScaledRadius(distance);

        // The cast truncates toward zero, and the loop below runs subLaneCount + 1 times. For
        // example, radius 10 with separation 4 gives 2, so the offsets are 2, 6 and 10 on each
        // side, for six indicators.
        int subLaneCount = (int)(radius / trackLane.SubLaneSeparation);

        float offset = trackLane.SubLaneSeparation / 2f;

        for (int i = 0; i <= subLaneCount; i++)
        {

            Vector3 pos = trackLane.DistanceToMapPoint(distance);
            Vector3 secondPos = trackLane.DistanceToMapPoint(distance + 0.01f);

            // The direction comes from a second point 0.01 further along the lane; crossing it
            // with world up gives the sideways axis.
            Vector3 direction = (secondPos - pos).normalized;
            Vector3 crossProduct = Vector3.Cross(direction, Vector3.up);

            Vector3 leftPos = pos + (-crossProduct * offset);
            Vector3 rightPos = pos + (crossProduct * offset);

            if (raycastToTrack)
            {
                RaycastHit hitInfo;
                // Casts down from rayCastHeightOffset above the point. A side with no hit within
                // rayLength gets no indicator.
                if (Physics.Raycast(leftPos + Vector3.up * rayCastHeightOffset,
                Vector3.down, out hitInfo, rayLength, trackMask.value))
                {
                    leftPos = hitInfo.point;

                    AddIndicator(leftPos, direction, hitInfo.normal);
                }

                if (Physics.Raycast(rightPos + Vector3.up * rayCastHeightOffset,
                Vector3.down, out hitInfo, rayLength, trackMask.value))
                {
                    rightPos = hitInfo.point;

                    AddIndicator(rightPos, direction, hitInfo.normal);
                }
            }
            else
            {

                AddIndicator(leftPos, direction, Vector3.up);
                AddIndicator(rightPos, direction, Vector3.up);
            }

            offset += trackLane.SubLaneSeparation;
        }
    }

    private void AddIndicator(Vector3 position, Vector3 direction, Vector3 normal)
    {
        GameObject instance = Instantiate(indicatorObject, position, Quaternion.identity) as GameObject;

        instance.transform.parent = transform;

        Quaternion rotation = Quaternion.LookRotation(direction, normal);
        instance.transform.rotation = rotation;

        // Recorded so that the next CreateLaneIndicators call destroys it.
        indicatorInstances.Add(instance);
    }
}
