/*
 * Switches a UI element's RectTransform between two layouts set in the inspector, one for portrait
 * and one for landscape. Awake subscribes ChangeWidthHeight to
 * OrientationCheck.OnOrientationChange and OnDestroy removes it. Start caches the RectTransform
 * and applies the first layout. Every layout write sets anchors and pivot first, then a local
 * position, edge offsets or a world position, then rotation and scale, and last sizeDelta unless
 * offsets are in use. ChangeToPortrait, ChangeToLandscape and both branches of ChangeWidthHeight
 * repeat the same steps, so a change to one path has to be copied to the others.
 */
using System;

using UnityEngine;

using QuaraVio.Core;

/// <summary>
/// change position according to device rotation,
/// 
/// </summary>

public class ChangePositionOnOrientationChange : MonoBehaviour
{
    /// <summary>
    /// Layout applied in portrait. It is read field by field at each switch, so edits made at
    /// runtime take effect at the next orientation change.
    /// </summary>
    public PortraitData portraitData;


    public LandsScapeData landsScapeData;

    public UIPanel UIPanel;

    /// <summary>
    /// When true, ChangeToPortrait, ChangeToLandscape and orientation events all return at once and
    /// leave the RectTransform as it is.
    /// </summary>
    public bool ignoreOrientationChange;

    /// <summary>
    /// When true and the active layout's localPosition flag is set, offsetMin and offsetMax are
    /// written in place of localPosition. It also skips the sizeDelta write in every case, so size
    /// comes from the offsets or stays as it was.
    /// </summary>
    public bool useOffsets;

    /// <summary>
    /// Set in Start and null until then. Every layout method checks it, so an orientation event
    /// that arrives between Awake and Start does nothing.
    /// </summary>
    private RectTransform rectTransform;


    /// <summary>
    /// Portrait is chosen only if OrientationCheck allows portrait and the screen is in Portrait.
    /// Every other case falls back to the landscape layout, including PortraitUpsideDown and
    /// portrait being disabled.
    /// </summary>
    private void Start()
    {

        rectTransform = gameObject.GetComponent<RectTransform>();

        // initially set the orientation
        if (OrientationCheck.IsPortraitEnabled && Screen.orientation == ScreenOrientation.Portrait)
        {
            ChangeToPortrait();
        }
        else
        {
            ChangeToLandscape();
        }

    }


    /// <summary>
    /// Subscribing in Awake, before Start, means events can arrive before rectTransform is cached;
    /// the null checks in ChangeWidthHeight cover that.
    /// </summary>
    private void Awake()
    {
        OrientationCheck.OnOrientationChange += ChangeWidthHeight;

    }

    /// <summary>
    /// Public, so other code can force the portrait layout. Unlike Start, it does not check
    /// OrientationCheck.IsPortraitEnabled.
    /// </summary>
    public void ChangeToPortrait()
    {

        if (ignoreOrientationChange)
        {
            return;
        }

        if (rectTransform != null)
        {
              
            Quavarel.Log("-->> portrait");

            // Anchors and pivot come first, so the offsets and position below count from them.
            rectTransform.anchorMin = portraitData.anchorsMin;
            rectTransform.anchorMax = portraitData.anchorsMax;
            rectTransform.pivot = portraitData.pivot;

            if (portraitData.localPosition == true)
            {

                if (useOffsets == false)
                {

                    rectTransform.localPosition = Vector3.zero;
                    rectTransform.localPosition = portraitData.position;
                }
                else
                {


                    Quavarel.Log("-->> set offset max!!! " + portraitData.offsetMax.ToString());
                    Quavarel.Log("-->> set offset min!!! " + portraitData.offsetMin.ToString());

                    // The y of offsetMax is negated here, so a stored offsetMax of (10, 20)
                    // becomes (10, -20), while offsetMin is copied as stored.
                    rectTransform.offsetMax = new Vector2(portraitData.offsetMax.x, -portraitData.offsetMax.y);
                    rectTransform.offsetMin = new Vector2(portraitData.offsetMin.x, portraitData.offsetMin.y);

                }

              
            }
            else
            {
                // With localPosition false, position is applied in world space and no offsets are
                // written, even when useOffsets is true.
                rectTransform.position = portraitData.position;
            }
              
            rectTransform.rotation = portraitData.rotation;
            rectTransform.localScale = portraitData.scale;

            if (useOffsets == false)
            {
                rectTransform.sizeDelta = portraitData.widthHeight;
            }

              


        }

    }

    public void ChangeToLandscape()
    {

        if (ignoreOrientationChange)
        {
            return;
        }


        if (rectTransform != null)
        {

            rectTransform.anchorMin = landsScapeData.anchorsMin;
            rectTransform.anchorMax = landsScapeData.anchorsMax;
            rectTransform.pivot = landsScapeData.pivot;

            if (landsScapeData.localPosition == true)
            {

                if (useOffsets == false)
                {

                    rectTransform.localPosition = Vector3.zero;
                    rectTransform.localPosition = landsScapeData.position;
                }
                else
                {
                    // On the landscape side offsetMin's y is negated and offsetMax is copied as
                    // stored, so a stored offsetMin of (0, 30) becomes (0, -30).
                    rectTransform.offsetMin = new Vector2(landsScapeData.offsetMin.x, -landsScapeData.offsetMin.y);
                    rectTransform.offsetMax = new Vector2(landsScapeData.offsetMax.x, landsScapeData.offsetMax.y);

                }

             
            }
            else
            {
                rectTransform.position = landsScapeData.position;
            }

            rectTransform.rotation = landsScapeData.rotation;
            rectTransform.localScale = landsScapeData.scale;

            if (useOffsets == false)
            {
                rectTransform.sizeDelta = landsScapeData.widthHeight;
            }

        }

    }

    /// <summary>
    /// Handler for OrientationCheck.OnOrientationChange. Portrait gets the portrait layout, and
    /// LandscapeLeft and LandscapeRight get the landscape one. Any other value, such as FaceUp,
    /// FaceDown or PortraitUpsideDown, only logs and leaves the layout unchanged. It does not check
    /// IsPortraitEnabled.
    /// </summary>
    private void ChangeWidthHeight(DeviceOrientation orientation)
    {

        if (ignoreOrientationChange)
        {
            return;
        }

        Quavarel.Log("-->> orientation " + orientation.ToString());

        if (orientation == DeviceOrientation.Portrait)
        {

            if (rectTransform != null)
            {

                Quavarel.Log("-->> portrait");

                rectTransform.anchorMin = portraitData.anchorsMin;
                rectTransform.anchorMax = portraitData.anchorsMax;
                rectTransform.pivot = portraitData.pivot;

                if (portraitData.localPosition == true)
                {

                    if (useOffsets == false)
                    {

                        rectTransform.localPosition = Vector3.zero;
                        rectTransform.localPosition = portraitData.position;
                    }
                    else
                    {


                        Quavarel.Log("-->> set offset max!!! " + portraitData.offsetMax.ToString());
                        Quavarel.Log("-->> set offset min!!! " + portraitData.offsetMin.ToString());

                        rectTransform.offsetMax = new Vector2(portraitData.offsetMax.x, -portraitData.offsetMax.y);
                        rectTransform.offsetMin = new Vector2(portraitData.offsetMin.x, portraitData.offsetMin.y);

                    }
                   

                }
                else
                {
                    rectTransform.position = portraitData.position;
                }
              
                rectTransform.rotation = portraitData.rotation;
                rectTransform.localScale = portraitData.scale;

                if (useOffsets == false)
                {
                    rectTransform.sizeDelta = portraitData.widthHeight;
                }


            }
        }

        else if (orientation == DeviceOrientation.LandscapeLeft ||
                 orientation == DeviceOrientation.LandscapeRight)
        {

            Quavarel.Log("-->> landscape");

            if (rectTransform != null)
            {

                rectTransform.anchorMin = landsScapeData.anchorsMin;
                rectTransform.anchorMax = landsScapeData.anchorsMax;
                rectTransform.pivot = landsScapeData.pivot;

                if (landsScapeData.localPosition == true)
                {

                    if (useOffsets == false)
                    {

                        rectTransform.localPosition = Vector3.zero;
                        rectTransform.localPosition = landsScapeData.position;
                    }
                    else
                    {
                        rectTransform.offsetMin = new Vector2(landsScapeData.offsetMin.x, -landsScapeData.offsetMin.y);
                        rectTransform.offsetMax = new Vector2(landsScapeData.offsetMax.x, landsScapeData.offsetMax.y);

                    }
                   
                }
                else
                {
                    rectTransform.position = landsScapeData.position;
                }

                rectTransform.rotation = landsScapeData.rotation;
                rectTransform.localScale = landsScapeData.scale;

                if (useOffsets == false)
                {
                    rectTransform.sizeDelta = landsScapeData.widthHeight;
                }



            }

        }

    }

    /// <summary>
    /// Keys P and L call ChangeWidthHeight the same way a real orientation event would, so
    /// ignoreOrientationChange still applies.
    /// </summary>
    private void Update()
    {
        // for debugging
        if (Input.GetKeyDown(KeyCode.P))
        {
            Quavarel.Log("-->> key code p ");
            ChangeWidthHeight(DeviceOrientation.Portrait);
        }

        // for debugging
        if (Input.GetKeyDown(KeyCode.L))
        {
            Quavarel.Log("-->> key code l ");
            ChangeWidthHeight(DeviceOrientation.LandscapeRight);
        
        }


    }


    /// <summary>
    /// Unsubscribing stops the OrientationCheck event from calling into this component after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        OrientationCheck.OnOrientationChange -= ChangeWidthHeight;

    }

    /// <summary>
    /// Serialized portrait layout. position is local or world depending on localPosition; offsetMin
    /// and offsetMax are used only when useOffsets is set and localPosition is true.
    /// </summary>
    [Serializable]
    public class PortraitData
    {
        /// <summary>
        /// Chooses between localPosition and world position; when useOffsets is also set, it
        /// chooses the offset path instead.
        /// </summary>
        public bool localPosition;

        public Vector3 position;

        public Vector2 widthHeight;

        public Vector2 anchorsMin;

        public Vector2 anchorsMax;

        public Vector2 offsetMax;

        public Vector2 offsetMin;

        public Vector2 pivot;

        public Quaternion rotation;

        public Vector3 scale;
    }

    /// <summary>
    /// Same fields as PortraitData, read for the landscape layout. The two are separate types, so a
    /// field added to one has to be added to the other and read in the landscape steps.
    /// </summary>
    [Serializable]
    public class LandsScapeData
    {
        public bool localPosition;

        public Vector3 position;

        public Vector2 widthHeight;

        public Vector2 anchorsMin;

        public Vector2 anchorsMax;

        public Vector2 offsetMax;

        public Vector2 offsetMin;

        public Vector2 pivot;

        public Quaternion rotation;

        public Vector3 scale;
    }


}
