/*
 * Fades one AudioManager clip between minVolume and maxVolume over a given time. iTween
 * interpolates the value and sends each step to VolumeUpdate, which applies it to clipIndex
 * through audioManager.
 */
#region

using QuaraVio.Core.Audio;
using UnityEngine;

#endregion

public class AudioManagerCrossFader : MonoBehaviour
{
    public AudioManager audioManager;
    public float maxVolume = 1f;
    public float minVolume = 0.0f;

    public int clipIndex;

    private float startingVolume;

    private void Start()
    {
        iTween.Init(gameObject);
    }

    /**
     * Crossfade In
     * */

    public void CrossFadeIn(float time)
    {
        // "onupdate" names VolumeUpdate as a string on gameObject, so renaming that method or
        // changing its float parameter breaks both fades.
        iTween.ValueTo(gameObject,
            iTween.Hash("from", minVolume, "to", maxVolume, "time", time, "onupdate", "VolumeUpdate", "onupdatetarget",
                gameObject));
    }

    /**
     * Crossfade Out
     * */

    public void CrossFadeOut(float time)
    {
        iTween.ValueTo(gameObject,
            iTween.Hash("from", maxVolume, "to", minVolume, "time", time, "onupdate", "VolumeUpdate", "onupdatetarget",
                gameObject));
    }

    /// <summary>
    /// Each value is the interpolated volume for the current step, e.g. halfway through a fade-in
    /// from 0 to 1 it is 0.5.
    /// </summary>
    private void VolumeUpdate(float value)
    {
        audioManager.SetVolume(clipIndex, value);
    }
}
