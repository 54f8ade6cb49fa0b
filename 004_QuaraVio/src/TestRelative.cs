/*
 * Draws a green gizmo ray from the world origin pointing to the target as seen from the player,
 * with height dropped.
 */
using UnityEngine;

public class TestRelative : MonoBehaviour {

  public Transform player;
  public Transform target;

  void OnDrawGizmos()
  {
    Vector3 relativePos = player.InverseTransformPoint(target.position);
    relativePos.y = 0;

    // Local x and z become the gizmo's x and y, scaled by 1000.
    Vector3 relativePointPos = new Vector3(relativePos.x*1000, relativePos.z*1000, 0);

    Gizmos.color = Color.green;
    Gizmos.DrawRay(Vector3.zero, relativePointPos); 
  }
}
