/*
 * Declares a MonoBehaviour component that has no fields or methods.
 */
using QuaraVio.NitroChimpWTCore;
using UnityEngine;


public class ResourcesPathManager : MonoBehaviour 
{
}
