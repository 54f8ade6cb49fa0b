/*
 * An edit-mode component that only stores a reference to one Light.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableLightWhileBakingLightmap : MonoBehaviour
{
    public Light light;
}
