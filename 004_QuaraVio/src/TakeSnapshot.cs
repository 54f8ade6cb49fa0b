using UnityEngine;
using System.Collections;

/// <summary>
/// This class grab a snapshot of screen when instructed by another class. The snapshot
/// will be converted to texture and cached for future use.
/// 
/// Note: It is not a good practice to take Screenshot and then add delegates to it. 
/// It will create memory overloads while JIT compilation of MONO is done on runtime
/// </summary>
public class TakeSnapshot : MonoBehaviour
{
    public delegate void TakePictureHandler();
    public static event TakePictureHandler onPictureTaken;

    #region public variables
    private static TakeSnapshot instance;

    public Camera snapshotCamera;
    public GameObject watermarks;
    #endregion

    #region private vriabels
    Texture2D snapshot;
    #endregion

    #region Get Instance
    public static TakeSnapshot Instance
    {
        get
        {
            if (instance == null)
                instance = (TakeSnapshot)FindObjectOfType(typeof(TakeSnapshot));
            return instance;
        }
    }
    #endregion

    #region Enable watermark
    void Awake()
    {
        if(watermarks)
        {
            watermarks.SetActive(false);
        }
    }
    #endregion

    #region OnDestroy
    void OnDestroy()
    {
        CleanUp();
    }
    #endregion

    #region Clean up
    void CleanUp()
    {
        instance = null;
        snapshotCamera = null;
        watermarks = null;
    }
    #endregion

    #region Enable watermark
    void EnablePlatformWatermark()
    {

    }
    #endregion

    #region Shoot
    public void Shoot ()
	{
		StartCoroutine (ShootCR ());
	}
    #endregion

    #region ShootCR
    public IEnumerator ShootCR ()
	{
		if(watermarks)
        {
            // Watermarks are shown only during the captured frame, then hidden again.
            watermarks.SetActive(true);
        }

		// ReadPixels needs the frame fully rendered, so the read waits until the end of the frame.
		yield return new WaitForEndOfFrame ();

		// Each shot makes a new texture sized to the current screen, replacing the reference held
		// before.
		snapshot = new Texture2D (Screen.width, Screen.height);
		snapshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		snapshot.Apply();

		// The earlier texture is only dropped, so unloading unused assets here frees it.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();

		if(watermarks)
        {
            watermarks.SetActive(false);
        }

		// Listeners run after the texture is ready and the watermarks are hidden again.
		if (onPictureTaken != null)
		{
			onPictureTaken ();
		} 
	}
    #endregion

    #region Get Snapshot
    public Texture2D Snapshot
    {
        get { return snapshot; }
    }
    #endregion

    #region Clean Snapshot
    public void CleanSnapshot()
    {
        // Drops the reference only; the texture memory is freed by a later unload of unused
        // assets.
        snapshot = null;
    }
    #endregion
}
