/*
 * Holds a lane spline reference that can be set in the inspector and read or replaced through a
 * property.
 */
using UnityEngine;

public class ComplexLane : MonoBehaviour
{
    [SerializeField]
    MegaShape laneSpline;
    public MegaShape LaneSpline
    {
        get{ return laneSpline; }
        set{ laneSpline = value; }
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
