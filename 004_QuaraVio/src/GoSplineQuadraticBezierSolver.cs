using UnityEngine;
using System.Collections.Generic;

/* Description: The Quadratic implementation of a Bezier spline is a very simple spline, and not very
 *      useful.
 */

public class GoSplineQuadraticBezierSolver : AbstractGoSplineSolver
{
	/// <summary>
	/// This is the closed-form arc length of the curve from start to end.
	/// </summary>
	protected float quadBezierLength( Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint )
	{
		// First, follow the formula
		Vector3[] a = new Vector3[ 2 ];

		a[ 0 ] = controlPoint - startPoint;
		a[ 1 ] = ( startPoint - 2f * controlPoint + endPoint );
		
		float result;
		// When a[1] is zero, the control point is the midpoint of start and end, so the curve is a
		// straight line. A would then be 0 and k0 would divide by it. Example: start 0, control
		// (1,0,0), end (2,0,0) gives 2 * 1 = 2.
		if( a[ 1 ] != Vector3.zero )
		{
			float A = 4f * Vector3.Dot( a[ 1 ], a[ 1 ] );
			float B = 8f * Vector3.Dot( a[ 0 ], a[ 1 ] );
			float C = 4f * Vector3.Dot( a[ 0 ], a[ 0 ] );
			
			float s = 4f * C * A - B * B;
			
			float u = 2f * A + B;
			float v = A + B + C;
			
			float k0 = 0.25f / A;
			float k1 = ( s / ( 8f * Mathf.Pow( A, 1.5f ) ) );
			
			result = k0 * ( u * Mathf.Sqrt( v ) - B * Mathf.Sqrt( C ) ) +
				k1 * ( Mathf.Log( 2f * Mathf.Sqrt( A * v ) + u ) - Mathf.Log( 2 * Mathf.Sqrt( A * C ) + B ) );
		}
		else
			result = 2f * a[ 0 ].magnitude;
		
		return result;
	}
	
	public GoSplineQuadraticBezierSolver( List<Vector3> nodes )
	{
		_nodes = nodes;
	}
		
	// Closing this kind of path would be weird.  Not gonna bother.
	public override void closePath() { }
	
	public override Vector3 getPoint( float t )
	{
		// Just follow the equation.
		float uMinusT = 1f - t;
		// t is expected in 0..1. Only the first three nodes are read.
		return uMinusT * uMinusT * _nodes[ 0 ] + 2f * uMinusT * t * _nodes[ 1 ] + t * t * _nodes[ 2 ];
	
	}
	
	public override void drawGizmos()
	{
		Color oldColor = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawLine( _nodes[ 0 ], _nodes[ 1 ] );
		Gizmos.DrawLine( _nodes[ 1 ], _nodes[ 2 ] );
		Gizmos.color = oldColor;
	}
}
