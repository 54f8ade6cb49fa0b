using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor helper that twists (banks) a stretch of a race track section. Its keys sit on the
/// track (each on an object kept there by a SnapToTrack); the section builds the loft's twist
/// curve from the keys' places along the track and their angles, from the start key through the
/// middle keys to the end key. The start and end keys are made when the component is added.
/// </summary>
[ExecuteInEditMode]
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

    /// <summary>
    /// Makes the start and end keys, as prop clusters below this object, when they are missing.
    /// </summary>
    private void Reset()
    {
        if (StartKey == null || StartKey.TrackSnap == null)
        {
            StartKey = new TwistKey { TrackSnap = CreateKeySnap(name + "_Start") };
        }

        if (EndKey == null || EndKey.TrackSnap == null)
        {
            EndKey = new TwistKey { TrackSnap = CreateKeySnap(name + "_End") };
        }
    }

    private SnapToTrack CreateKeySnap(string keyName)
    {
        PropCluster cluster = PropCluster.CreatePropCluster(keyName);
        cluster.transform.parent = transform;
        cluster.transform.localPosition = Vector3.zero;

        // A key is moved along the track by dragging it, but stays on the track's centre line.
        SnapToTrack snap = cluster.MySnapTrack;
        snap.EnablePositionChange = true;
        return snap;
    }
}
