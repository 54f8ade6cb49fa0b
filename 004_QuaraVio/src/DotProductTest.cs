/*
 * Each frame, logs the signed distance of b from the plane through a whose normal is a.right,
 * which is positive on a's right side.
 */
using UnityEngine;

public class DotProductTest : MonoBehaviour
{
    public Transform a;
    public Transform b;

    void Update()
    { 

        Vector3 vectorToTarget = a.position - b.position;
        vectorToTarget.Normalize();

        // d is minus the dot product of the plane normal with a's position.
        float d = -a.right.x * a.position.x - a.right.y * a.position.y - a.right.z * a.position.z;
        float resultado = (a.right.x * b.position.x) + (a.right.y * b.position.y) + (a.right.z * b.position.z) + d;
        Debug.Log(resultado);
    }
}
