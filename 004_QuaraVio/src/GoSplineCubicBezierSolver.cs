using UnityEngine;
using System.Collections.Generic;

/* Description: This class represents a cubic Bezier spline, which uses four control points.
 *      The path will not actually go through the middle two points.  It is guaranteed to
 *      start at the first node and end at the fourth node.
 */

public class GoSplineCubicBezierSolver : AbstractGoSplineSolver
{
	public GoSplineCubicBezierSolver( List<Vector3> nodes )
	{
		_nodes = nodes;
	}
	
	// Closing the path is not supported for cubic bezier splines.
	public override void closePath() { }
		
	/// <summary>
	/// t is expected in 0..1: t = 0 gives node 0 and t = 1 gives node 3. Only the first four nodes
	/// are read.
	/// </summary>
	public override Vector3 getPoint( float t )
	{
		// Just follow the equation.
		float uMinusT = 1f - t;
		return uMinusT * uMinusT * uMinusT * _nodes[ 0 ] +
			3f * uMinusT * uMinusT * t * _nodes[ 1 ] +
				3f * uMinusT * t * t * _nodes[ 2 ] +
				t * t * t * _nodes[ 3 ];
		
	}
	
	public override void drawGizmos()
	{
		Color oldColor = Gizmos.color;
		Gizmos.color = Color.red;
		// Handle lines run from each end point to its control point.
		Gizmos.DrawLine( _nodes[ 0 ], _nodes[ 1 ] );
		Gizmos.DrawLine( _nodes[ 2 ], _nodes[ 3 ] );
		Gizmos.color = oldColor;
	}
}
