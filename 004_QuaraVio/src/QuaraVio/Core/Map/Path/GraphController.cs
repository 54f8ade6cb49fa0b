using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.Map.Path
{
    /// <summary>
    /// Finds the route between two map points over the map's open paths: the points form a graph
    /// whose edges are the enabled paths to the right, left, up and down neighbours.
    /// </summary>
    [AddComponentMenu("C2/Map/Graph Controller")]
    public class GraphController : MonoBehaviour
    {
        /// <summary>
        /// The points from source to target (both included) along the fewest open paths; empty
        /// when either is missing or no open route joins them, and only the source when they are
        /// the same point.
        /// </summary>
        public List<MapPoint> PathToPoint(MapPoint source, MapPoint target)
        {
            List<MapPoint> route = new List<MapPoint>();

            if (source == null || target == null)
            {
                return route;
            }

            if (source == target)
            {
                route.Add(source);
                return route;
            }

            // Breadth-first search: the first time the target is reached is over the fewest paths.
            Dictionary<MapPoint, MapPoint> cameFrom = new Dictionary<MapPoint, MapPoint>();
            Queue<MapPoint> open = new Queue<MapPoint>();

            cameFrom[source] = null;
            open.Enqueue(source);

            while (open.Count > 0)
            {
                MapPoint current = open.Dequeue();

                if (current == target)
                {
                    for (MapPoint step = target; step != null; step = cameFrom[step])
                    {
                        route.Insert(0, step);
                    }

                    return route;
                }

                Visit(current, current.right, cameFrom, open);
                Visit(current, current.left, cameFrom, open);
                Visit(current, current.up, cameFrom, open);
                Visit(current, current.down, cameFrom, open);
            }

            return route;
        }

        private static void Visit(MapPoint from, MapPoint.MapPath path, Dictionary<MapPoint, MapPoint> cameFrom, Queue<MapPoint> open)
        {
            if (path == null || path.point == null || path.state != MapPathState.Enabled || cameFrom.ContainsKey(path.point))
            {
                return;
            }

            cameFrom[path.point] = from;
            open.Enqueue(path.point);
        }
    }
}
