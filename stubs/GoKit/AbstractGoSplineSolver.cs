// Stand-in for GoKit (prime31): the base of the spline solvers that the game writes itself. A
// solver holds its control nodes and gives the point at a fraction t (0..1) of the path.
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoSplineSolver
{
    protected List<Vector3> _nodes;

    public abstract void closePath();

    public abstract Vector3 getPoint(float t);

    public virtual void drawGizmos()
    {
    }
}
