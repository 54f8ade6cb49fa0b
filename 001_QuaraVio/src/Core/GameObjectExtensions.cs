using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace QuaraVio.Core
{
    public static class GameObjectExtensions
    {
		
		// getter for the bottom surface
		public static Vector3[] ColliderBottomSurfaceVertices(this Collider colliderToCalculate) {
			// this doesn't need to be handled in a special way, so we just call over
			// to the original version and not the new one
			return ColliderBoundVertices(colliderToCalculate, true, false);
		}

		// get bound vertices
		public static Vector3[] ColliderBoundVertices(this Collider colliderToCalculate, bool onlySurface, bool topSurfaceFirst) {
		    // full set or just the surface
			Vector3[] bounds = null;
			if (onlySurface) {
				bounds = new Vector3[4];
			}
			else {
				bounds = new Vector3[8];
			}
			
			// find center and extents
		    Vector3 center = colliderToCalculate.bounds.center;
		    // The sign of the half-size picks which face comes first: with topSurfaceFirst false
		    // every offset is flipped, so the bit patterns below land on the bottom face.
		    Vector3 extents = colliderToCalculate.bounds.size * (0.5f * ((topSurfaceFirst == false)? -1f : 1f));
			
			// now do the calculations
			for (int i = 0; i < 8; i++) {
				Vector3 trans = extents;
				// Bits 0, 1 and 2 of i choose the sign on x, y and z, so the eight values of i
				// cover every corner once.
				trans.Scale(new Vector3((i & 1) != 0 ? -1 : 1, (i & 2) != 0 ? -1 : 1, (i & 4) != 0 ? -1 : 1));
				Vector3 vertexPos = center + trans;
				
				// if we only care about one surface, only grab its four vertices
				if (onlySurface) {
					// Indices 0, 1, 4 and 5 have bit 1 clear and so share one y offset; they fill
					// slots 0 to 3 of the four-corner surface result.
					if (i < 2) {
						bounds[i] = vertexPos;	
					}
					else if (i > 3 && i < 6) {
						bounds[i-2] = vertexPos;
					}
				}
				else {
					bounds[i] = vertexPos;
				}
			}
			
			return bounds;
		}
		
		// getter for top surface
		public static Vector3[] ColliderTopSurfaceVertices(this Collider colliderToCalculate) {
			return ColliderBoundVertices(colliderToCalculate, true, true);
		}
		
		// returns the forward direction of the transform, but with the y rotation set to 0
		public static Vector3 ForwardYRotation(this Transform transform) {
			// Only the local yaw is kept, so the result lies flat in the XZ plane; pitch and roll
			// of the transform are dropped.
			return (Quaternion.Euler(0, transform.localEulerAngles.y, 0) * Vector3.forward);
		}
		
		// null string extension
		public static bool IsNullOrEqualTo(this string baseString, string compareString) {
			// A null or empty base string counts as a match whatever compareString holds.
			bool resultString = (string.IsNullOrEmpty(baseString)) ? true : false;
			if (!resultString) {
				resultString = baseString.Equals(compareString);
			}
			return resultString;
		}
		
		// get the Relative path for Resource folders
		public static string GetResourcesRelativePath(this string path) {
			// Path Needle to find out where the file comes from
			string sPathNeedle = "Resources/";
			
			// simplePath receives the value and do some magics 
			string simplePath = path;
			
			// detect the position of the PathNeedle text
			int pos = simplePath.IndexOf(sPathNeedle);
			// A needle at position 0 is not stripped, since only a match after the start counts.
			if (pos > 0) {
				// simple
				simplePath = simplePath.Substring(pos + sPathNeedle.Length);
			}
			
			// The last extension is stripped, so "Assets/Resources/Fx/Spark.prefab" becomes
			// "Fx/Spark".
			int dotPos = simplePath.LastIndexOf('.');
			if (dotPos > 0)
					simplePath = simplePath.Substring(0, dotPos);
			return simplePath;
		}
		
		// Loads
		[Obsolete("Use the async method", true)]
		public static GameObject LoadFromResourcePath(string resourcePath) {
			GameObject resultGo = null;
			if (string.IsNullOrEmpty(resourcePath)) {
				Quavarel.LogError(string.Format("Prefab path empty"));
			}
			else {
				resultGo = (GameObject) Resources.Load(resourcePath);
				if (resultGo == null) {
					Quavarel.LogError(string.Format("No prefab found at {0}", resourcePath));
				}
			}	
			return resultGo;	
		}
		
		/// <summary>
		/// Despite the name this loads synchronously; the callback runs before the method returns,
		/// with null if the path is empty or nothing is found.
		/// </summary>
		public static void LoadFromResourcePathAsync(this string resourcePath, Action<Object> actionResult) {
			Object resultObject = null;
			if (string.IsNullOrEmpty(resourcePath)) {
				Quavarel.LogError(string.Format("Prefab path empty"));
			}
			else {
				resultObject = Resources.Load(resourcePath);
				if (resultObject == null) {
					Quavarel.LogError(string.Format("No prefab found at {0}", resourcePath));
				}
				
			}	
			
			if (actionResult != null)
				actionResult(resultObject);
		}
		
		public static void LoadFromResourcePathAsync(this string resourcePath, object data, Action<Object, object> actionResult)
		{
			Object resultObject = null;
			if (string.IsNullOrEmpty(resourcePath))
			{
				Quavarel.LogError(string.Format("Prefab path empty"));
			}
			else
			{
				resultObject = Resources.Load(resourcePath);
				if (resultObject == null)
				{
					Quavarel.LogError(string.Format("No prefab found at {0}", resourcePath));
				}
			}

			if (actionResult != null)
				actionResult(resultObject, data);
		}
		
		/// <summary>
		/// This variant skips the empty-path check and the logging.
		/// </summary>
		public static void LoadLocalCollectionFromResourcePathAsync(this string resourcePath, Action<Object> actionResult) {
			Object resultObject = Resources.Load(resourcePath);
			
			if (actionResult != null)
				actionResult(resultObject);
		}
    }
}
