using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor helper that widens or narrows, and raises or lowers, a stretch of a race track section.
/// Its keys sit on the track (each on an object kept there by a SnapToTrack); the section builds
/// the loft's cross scale curves from the keys' places along the track, their scales (width) and
/// their heights, from the start key through the middle keys to the end key.
/// </summary>
public class TrackScaleModifier : MonoBehaviour
{
    [Serializable]
    public class ScaleKey
    {
        /// <summary>
        /// The object that places the key on the track.
        /// </summary>
        public SnapToTrack TrackSnap;

        /// <summary>
        /// The width of the track at the key, as a factor of its cross section.
        /// </summary>
        public float scale = 1f;

        /// <summary>
        /// The height of the track at the key, as a factor of its cross section.
        /// </summary>
        public float height = 1f;
    }

    public ScaleKey StartKey;

    public ScaleKey EndKey;

    public List<ScaleKey> Keys = new List<ScaleKey>();
}
