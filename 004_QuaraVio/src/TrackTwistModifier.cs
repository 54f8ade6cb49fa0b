using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor helper that twists (banks) a stretch of a race track section. Its keys sit on the
/// track (each on an object kept there by a SnapToTrack); the section builds the loft's twist
/// curve from the keys' places along the track and their angles, from the start key through the
/// middle keys to the end key.
/// </summary>
public class TrackTwistModifier : MonoBehaviour
{
    [Serializable]
    public class TwistKey
    {
        /// <summary>
        /// The object that places the key on the track.
        /// </summary>
        public SnapToTrack TrackSnap;

        /// <summary>
        /// The twist of the track at the key, in degrees.
        /// </summary>
        public float twistAngle;
    }

    public TwistKey StartKey;

    public TwistKey EndKey;

    public List<TwistKey> Keys = new List<TwistKey>();
}
