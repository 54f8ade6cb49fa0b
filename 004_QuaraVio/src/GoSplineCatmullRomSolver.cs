using UnityEngine;
using System.Collections.Generic;

/* Description: This class represents a Catmull-Rom spline.  Being a cardinal spline, the path goes
 *      through each control point.
 */

public class GoSplineCatmullRomSolver : AbstractGoSplineSolver
{
	/// <summary>
	/// The list is stored by reference, not copied, so closePath changes the caller's list as well.
	/// </summary>
	public GoSplineCatmullRomSolver( List<Vector3> nodes )
	{
		_nodes = nodes;
	}
	
	public override void closePath()
	{
		// To close a catmull rom spline, we need to remove the first and last nodes, and
		// add in 2 new nodes.

		_nodes.RemoveAt( 0 );
		_nodes.RemoveAt( _nodes.Count - 1 );

		// First make sure that '_nodes[ 0 ] == _nodes[ _nodes.Count - 1 ]', then we'll
		// start the algorithm
		if( _nodes[ 0 ] != _nodes[ _nodes.Count - 1 ] )
			_nodes.Add( _nodes[ 0 ] );

		// Now ready to start the algorithm
		// Find x - the result of walking the first segment backwards and distance away from 0
		float firstDist = Vector3.Distance( _nodes[ 0 ], _nodes[ 1 ] );
		float secondDist = Vector3.Distance( _nodes[ 0 ], _nodes[ _nodes.Count - 2 ] );
		float tempVal = secondDist / Vector3.Distance( _nodes[ 1 ], _nodes[ 0 ] );
		Vector3 firstPoint = _nodes[ 0 ] + ( _nodes[ 1 ] - _nodes[ 0 ] ) * tempVal;
		
		float thirdHalfDist = firstDist / Vector3.Distance( _nodes[ _nodes.Count - 2 ], _nodes[ 0 ] );
		Vector3 lastPoint = _nodes[ 0 ] + ( _nodes[ _nodes.Count - 2 ] - _nodes[ 0 ] ) * thirdHalfDist;
		
		// Two extra control nodes go at each end. The one before the start lies toward the
		// second-to-last node, and the one after the end lies toward node 1. This lets the join on
		// the closed loop get its tangents from both neighbours.
		_nodes.Insert( 0, lastPoint );
		_nodes.Add( firstPoint );
	}
	
	/* Note: This solver assumes that the _nodes field is not null or an empty list! */
	public override Vector3 getPoint( float t )
	{
		// The actual t value will be scaled to the number of segments
		int numSections = _nodes.Count - 3;
		// Each section needs four nodes, so there are Count - 3 sections. The clamp keeps t = 1
		// inside the last section with u = 1 instead of indexing past the end. Example: with 6
		// nodes there are 3 sections; t = 0.5 gives currPt 1 and u 0.5, and t = 1 gives currPt 2
		// and u 1.
		int currPt = Mathf.Min( Mathf.FloorToInt( t * (float)numSections ), numSections - 1);
		float u = t * (float)numSections - (float)currPt;
		
		Vector3 a = _nodes[ currPt ];
		Vector3 b = _nodes[ currPt + 1 ];
		Vector3 c = _nodes[ currPt + 2 ];
		Vector3 d = _nodes[ currPt + 3 ];
		
		return .5f * ( ( -a + 3f * b - 3f * c + d ) * ( u * u * u )
		              + ( 2f * a - 5f * b + 4f * c - d ) * ( u * u )
		              + ( -a + c ) * u
		              + 2f * b );
		
	}
		
	public override void drawGizmos()
	{
		// With fewer than 2 nodes there is no end segment to draw.
		if( _nodes.Count < 2 )
			return;
		
		Color oldColor = Gizmos.color;
		Gizmos.color = new Color( 1f, 1f, 1f, .3f );
		// Only the two outer segments are drawn, faded. The outer nodes only shape the tangents,
		// and the curve does not run through them.
		Gizmos.DrawLine( _nodes[ 0 ], _nodes[ 1 ] );
		Gizmos.DrawLine( _nodes[ _nodes.Count - 1 ], _nodes[ _nodes.Count - 2] );
		Gizmos.color = oldColor;
	}
}
