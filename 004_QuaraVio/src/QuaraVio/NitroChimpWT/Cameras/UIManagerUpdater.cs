/*
 * Gathers the scene's UI cameras by tag, sets their orthographic size, registers them with the UI
 * manager and then repositions the screen placements under them. Awake subscribes to
 * scene-loading, scene-loaded and touch-disable events and does a first reload. While a scene
 * loads the manager is disabled; once it has loaded the manager is re-enabled and the cameras are
 * reloaded. The touch-disable flag switches reloads to dialog cameras only. cameraSize and
 * applyPreRaceCameraSize are shared with the size step, so the phone and tablet switches only take
 * effect through the reload that follows them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;

namespace QuaraVio.NitroChimpWT.Cameras
{
    [AddComponentMenu("NitroChimpWT/Camera/UI Manager Updater")]
    public class UIManagerUpdater : MonoBehaviour
    {
        /// <summary>
        /// Orthographic sizes (half the view height in world units) for phone UI, pre-race UI on
        /// phone and tablet UI; editable in the inspector.
        /// </summary>
        [SerializeField]
        private float CAMERA_UI_PHONE = 10f;
        [SerializeField]
        private float CAMERA_PRERACE_UI_PHONE = 12f;
        [SerializeField]
        private float CAMERA_UI_TABLET = 15f;

        /// <summary>
        /// Size given to each registered camera not tagged SecondaryUICamera; set to phone size in
        /// Awake and changed by the two size switches.
        /// </summary>
        private float cameraSize;
        /// <summary>
        /// When true, a reload only gathers objects tagged DialogCamera.
        /// </summary>
        private bool  dialogCamera;
        /// <summary>
        /// Lets PreRaceUI cameras take the pre-race phone size instead of cameraSize; only Awake
        /// sets it.
        /// </summary>
        private bool  applyPreRaceCameraSize;

        [SerializeField]
        private UIManager uiManager;

        /// <summary>
        /// Just process the uiCameraXZ layer in z
        /// </summary>
        private LayerMask uiLayer = 1 << 12;

        public void OnLevelLoaded(int level)
        {
            Quavarel.Log("Reload Level cameras" + level);
            ReloadUICameras();
        }

        [ContextMenu("Reload cameras")]
        public void ReloadUICameras()
        {
            if (uiManager != null)
            {
                List<EZCameraSettings> raycasterCameras = new List<EZCameraSettings>();
				// DialogCamera objects are gathered on every reload; the other tags are added only
				// outside dialog mode.
				var uiCameras = new List<GameObject>(GameObject.FindGameObjectsWithTag("DialogCamera"));

				if (dialogCamera == false)
				{
					uiCameras.AddRange(GameObject.FindGameObjectsWithTag("UICameras"));
					uiCameras.AddRange(GameObject.FindGameObjectsWithTag("SecondaryUICamera"));
					uiCameras.AddRange(GameObject.FindGameObjectsWithTag("PreRaceUI"));
	                uiCameras.AddRange(GameObject.FindGameObjectsWithTag("PreEventCamera"));
	                // Every MainCamera object is still added when there are several; the duplicate
	                // case is only logged as an error.
	                var level_camera = GameObject.FindGameObjectsWithTag("MainCamera");
	                if (level_camera.Length > 1){
						Quavarel.LogError("More than one game camera");
					}

	                uiCameras.AddRange(level_camera);
	                // Store cameras are found under StoreRoot objects, inactive ones included, and
	                // cameras already in the list are skipped.
	                AddRangeCameraGameObjectsFromTag(ref uiCameras , "StoreRoot", true);
				}

                Camera camera = null;
                EZScreenPlacement[] screen_placements;
                // Starting from an empty array keeps cameras from an earlier reload, such as ones
                // left out in dialog mode, from being carried over.
                uiManager.uiCameras = new EZCameraSettings[0];
				if (uiCameras != null)
				{
	                for (int i = 0; i < uiCameras.Count; i++)
	                {
	                    // Objects without a Camera are not registered, but their screen placements
	                    // are still refreshed below.
	                    camera = uiCameras[i].GetComponent<Camera>();
	                    if (camera != null)
	                    {
	                        UpdateUICameraOrthographicSize(camera);
	                        uiManager.AddCamera(camera, uiLayer, float.PositiveInfinity, uiManager.uiCameras.Length);
	                    }

	                    //Get screenPlacement scripts an refresh this
	                    screen_placements = uiCameras[i].GetComponentsInChildren<EZScreenPlacement>(true);
	                    // The lookup includes inactive children, and it runs after the size update
	                    // in the same iteration, so the placements are repositioned against the
	                    // camera's new orthographic size.
	                    if (screen_placements != null)
	                    {
	                        for (int j = 0; j < screen_placements.Length; j++)
	                        {
	                            screen_placements[j].PositionOnScreen();
	                        }
	                    }
	                }
				}

                if (raycasterCameras.Count > 0)
                {
                    uiManager.rayCamera = raycasterCameras[0].camera;
                }
            }
        }

        /// <summary>
        /// Both switches change only cameraSize and reload. PreRaceUI cameras keep the pre-race
        /// size while applyPreRaceCameraSize is set, even after switching to tablet.
        /// </summary>
        [ContextMenu("Switch to phone size")]
        public void SwitchPhoneSize()
        {
            cameraSize = CAMERA_UI_PHONE;
            ReloadUICameras();
        }

        [ContextMenu("Switch to tablet size")]
        public void SwitchTabletSize()
        {
            cameraSize = CAMERA_UI_TABLET;
            ReloadUICameras();
        }
 
        /// <summary>
        /// For each object carrying the tag, appends the cameras below it whose GameObjects are not
        /// already listed; a null list returns without adding anything.
        /// </summary>
        private void AddRangeCameraGameObjectsFromTag(ref List<GameObject> gameObjects, string tag, bool includeInactive)
        {
            if (gameObjects == null) return;

            var roots = GameObject.FindGameObjectsWithTag(tag);
            if (roots != null)
            {
                // If i found the root i make sure the camera is linked, make more sense that getting every camera in the world
                Camera[] cameras = null;
                for (int o = 0; o < roots.Length; o++)
                {
                    cameras = roots[o].GetComponentsInChildren<Camera>(includeInactive);
                    if (cameras != null)
                    {
                        for (int i = 0; i < cameras.Length; i++)
                        {
                            // Keeps a camera that was already gathered by its own tag, for example
                            // a MainCamera under StoreRoot, from being registered twice.
                            if (gameObjects.Contains(cameras[i].gameObject) == false)
                            {
                                gameObjects.Add(cameras[i].gameObject);
                                Quavarel.Log(
                                    string.Format(
                                        "Camera added {0}",
                                        cameras[i].gameObject.name));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subscriptions are made before the first reload, and cameraSize starts at phone size, so
        /// tablet size comes only from SwitchTabletSize.
        /// </summary>
        private void Awake()
        {
            //When you load the level finished, Calls OnLeveLoaded method
            Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Subscribe(SceneLoading);
            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(SceneLoaded);
            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnLevelLoaded);
            Quavarel.EventAggregator.GetEvent<DisableTouchEvent>().Subscribe(EnableDialogCamera);
            Quavarel.Log("Load cameras");
            cameraSize = CAMERA_UI_PHONE;
            applyPreRaceCameraSize = true;
            ReloadUICameras();
        }

        /// <summary>
        /// A true status limits this reload and later ones to DialogCamera objects until a false
        /// status arrives.
        /// </summary>
        private void EnableDialogCamera(bool cameraStatus)
        {
            dialogCamera = cameraStatus;
            ReloadUICameras();
        }

        /// <summary>
        /// Removes the four subscriptions made in Awake so the aggregator holds no handlers for a
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnLevelLoaded);
            Quavarel.EventAggregator.GetEvent<DisableTouchEvent>().Unsubscribe(EnableDialogCamera);
            Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Unsubscribe(SceneLoading);
            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(SceneLoaded);
        }

        /// <summary>
        /// Editor Reset callback that picks up a UIManager on the same GameObject.
        /// </summary>
        private void Reset()
        {
            uiManager = GetComponent<UIManager>();
        }

        private void SceneLoaded(int value)
        {
            if (uiManager != null)
            {
                uiManager.enabled = true;
            }
        }

        /// <summary>
        /// Keeps the UI manager off while a scene loads; SceneLoaded turns it back on.
        /// </summary>
        private void SceneLoading(int value)
        {
            if (uiManager != null)
            {
                uiManager.enabled = false;
            }
        }

        /// <summary>
        /// SecondaryUICamera cameras keep their own size; PreRaceUI cameras get the pre-race size
        /// while applyPreRaceCameraSize is set; all others get cameraSize. For example, after
        /// SwitchTabletSize a UICameras camera gets 15 and a PreRaceUI camera still gets 12.
        /// </summary>
        private void UpdateUICameraOrthographicSize(Camera guiCamera)
        {
            if (guiCamera != null && !guiCamera.CompareTag("SecondaryUICamera"))
            {
                float defaultCameraSize = cameraSize;
                if (applyPreRaceCameraSize)
                {
                    if (guiCamera.CompareTag("PreRaceUI"))
                    {
                        defaultCameraSize = CAMERA_PRERACE_UI_PHONE;
                    }
                }

                guiCamera.orthographicSize = defaultCameraSize;
            }
        }

    	
    }
}
