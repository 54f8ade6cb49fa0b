/*
 * Keeps the listed cameras off at startup, then on demand points each one at a different
 * non-player motorcycle and switches it on. SetCamerasAI, run from the inspector context menu,
 * finds every Motorcycle in the scene and drops the one whose instance ID matches the
 * TrackController's PlayerVehicle. It then pairs the i-th remaining bike with the i-th camera
 * through its C2FollowTransform. The TrackController is resolved lazily from Quavarel and resolved
 * again once it is disposed.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using System.Collections.Generic;
using QuaraVio.Core.Util;
using QuaraVio.Core;

public class AICameraFollower : MonoBehaviour 
{
    #region Fields

    [SerializeField]
    private Camera[] cameras;

    /// <summary>
    /// Cache for the TrackController property; it is cleared or replaced when the held instance
    /// reports IsDisposed.
    /// </summary>
    private TrackController trackController;

    #endregion

    #region Properties

    public TrackController TrackController {
        get {
            // Resolves only when the cache is empty or disposed, and returns null if Quavarel
            // cannot resolve it or hands back a disposed instance. Callers must therefore
            // null-check the result on each access.
            if(this.trackController == null || (this.trackController != null && this.trackController.IsDisposed)) {
                if(Quavarel.CanResolve<TrackController>()) {
                    this.trackController = Quavarel.Resolve<TrackController>();
                    if(this.trackController != null && !this.trackController.IsDisposed) {
                    }
                    else {
                        this.trackController = null; 
                    }
                }
                else {
                    this.trackController = null;
                }
            }

            return this.trackController;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Starting with every camera disabled means only cameras that SetCamerasAI assigns a target to
    /// will render.
    /// </summary>
    void Awake() {
        if(this.cameras != null) {
            for(int i = 0; i < this.cameras.Length; i++) {
                   this.cameras[i].enabled = false;
            }
        }
    }       

    [ContextMenu("Set Cameras AI")]
    void SetCamerasAI() {
        if(this.TrackController != null) {
            Motorcycle[] motorcycles = FindObjectsOfType<Motorcycle>();
            List<Motorcycle> motorcyclesBuffer = new List<Motorcycle>();
            if(motorcycles != null) {
                for(int i = 0; i < motorcycles.Length; i++) {
                    // Instance IDs identify the player's own bike so no camera is assigned to
                    // follow it.
                    if(motorcycles[i].GetInstanceID() != TrackController.PlayerVehicle.GetInstanceID()) {
                        motorcyclesBuffer.Add(motorcycles[i]);

                    }
                }
            }

            C2FollowTransform c2FollowTransform = null;
            
            if(motorcyclesBuffer.Count > 0 && this.cameras != null) {
                for(int i = 0; i < this.cameras.Length; i++) {
                    // Extra cameras get no target and stay disabled. For example, with 3 cameras
                    // and 2 AI bikes, cameras 0 and 1 follow and camera 2 stays off.
                    if(motorcyclesBuffer.Count > i) {
                        c2FollowTransform = this.cameras[i].gameObject.GetComponent<C2FollowTransform>();
                        if(c2FollowTransform != null) {
                            c2FollowTransform.TransformFollow = motorcyclesBuffer[i].Character.MyTransform;
                            this.cameras[i].enabled = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Editor Reset callback that fills the array with every Camera under this object.
    /// </summary>
    void Reset () {
        this.cameras = GetComponentsInChildren<Camera>();
    }

    #endregion
}
