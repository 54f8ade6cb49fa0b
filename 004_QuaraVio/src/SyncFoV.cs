/*
 * Copies the source camera's field of view onto the destination every frame.
 */
using UnityEngine;

public class SyncFoV : MonoBehaviour
{
    public Camera source;
    public Camera destination;

    void Update ()
    {
        destination.fieldOfView = source.fieldOfView;
    }  
}
