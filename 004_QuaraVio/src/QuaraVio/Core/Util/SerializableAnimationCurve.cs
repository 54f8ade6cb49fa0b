using System;
using UnityEngine;

namespace QuaraVio.Core.Util
{
    /// <summary>
    /// An animation curve in a form the data serializers can write: the keys of the curve.
    /// </summary>
    [Serializable]
    public class SerializableAnimationCurve
    {
        [SerializeField]
        private Keyframe[] keys = new Keyframe[0];

        public SerializableAnimationCurve()
        {
        }

        /// <summary>
        /// The keys of the curve; never null.
        /// </summary>
        public Keyframe[] Keys
        {
            get { return keys; }
            set { keys = value ?? new Keyframe[0]; }
        }
    }
}
