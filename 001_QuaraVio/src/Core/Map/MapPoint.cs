using System;
using QuaraVio.Core.Interfaces;
using UnityEngine;

namespace QuaraVio.Core.Map
{
    /// <summary>
    /// A point of the map with its state and its four paths to neighbouring points.
    /// </summary>
    [AddComponentMenu("C2/Map/Map Point")]
    public class MapPoint : MonoBehaviour
    {
        /// <summary>
        /// A path from this point to another one along a spline.
        /// </summary>
        [Serializable]
        public class MapPath
        {
            public MapPoint point;
            public MapPathState state;
            /// <summary>
            /// Points that must all be unlocked before this path opens.
            /// </summary>
            public MapPoint[] successPoints = new MapPoint[0];
            public MonoBehaviour Spline;
            /// <summary>
            /// False when the path runs along its spline backwards.
            /// </summary>
            public bool ForwardDirection = true;
            public float FollowSplineSpeed = 1f;
        }

        public string pointId;
        public string pointName;
        public MapPointState state;
        public bool endGame;

        public MapPath right = new MapPath();
        public MapPath left = new MapPath();
        public MapPath up = new MapPath();
        public MapPath down = new MapPath();

        private Transform myTransform;

        public Transform MyTransform
        {
            get
            {
                if (myTransform == null)
                {
                    myTransform = transform;
                }
                return myTransform;
            }
        }

        /// <summary>
        /// Shows the named effect of the effects controller on this point.
        /// </summary>
        public void PlayEffect(string effectName)
        {
            IEffectController effects = Quavarel.Resolve<IEffectController>();
            if (effects != null)
            {
                effects.ShowEffect(effectName, MyTransform);
            }
        }

        /// <summary>
        /// Gives each path that has a target but no spline the spline of the target's path back
        /// to this point, run the other way.
        /// </summary>
        public void Upgradepoints()
        {
            foreach (MapPath path in new[] { right, left, up, down })
            {
                if (path.point == null || path.Spline != null)
                {
                    continue;
                }

                foreach (MapPath back in new[] { path.point.right, path.point.left, path.point.up, path.point.down })
                {
                    if (back.point == this && back.Spline != null)
                    {
                        path.Spline = back.Spline;
                        path.ForwardDirection = !back.ForwardDirection;
                        break;
                    }
                }
            }
        }
    }
}
