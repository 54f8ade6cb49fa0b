/*
 * Holds a reference to a main light, assigned in the inspector.
 */
using UnityEngine;

public class LightingController : MonoBehaviour 
{	
	public Light mainLight;
}
