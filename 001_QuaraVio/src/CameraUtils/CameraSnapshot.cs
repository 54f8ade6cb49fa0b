/*
 * Renders the attached camera off-screen into a temporary render texture at the configured
 * resolution, reads the pixels back into a texture of the chosen format, and writes them as a PNG
 * file; both public overloads set the target path and then capture straight away.
 */
using System;
using System.IO;
using UnityEngine;

namespace QuaraVio.CameraUtils
{
    [AddComponentMenu("EVVEREL/Camera/Camera Snapshot")]
    public class CameraSnapshot :MonoBehaviour {
        public string path;
        private Camera camera;
        bool takeHiResShot = false;

        //by default use this resultion
        public Vector2 resolution = new Vector2(1024, 1024);

        public TextureFormat format = TextureFormat.ARGB32;

        public void Awake () {
            camera = GetComponent<Camera>();
        }


        /// <summary>
        /// Overwrites the stored resolution, format and path, so later calls to the single-argument
        /// overload reuse these values.
        /// </summary>
        public void TakeSnapshot(Vector2 pictureRes, TextureFormat pictureFormat, string picturePath) {
                
            resolution = pictureRes;
            format = pictureFormat;
            path = picturePath;
            takeHiResShot = true;
            
            path = picturePath;
            CaptureImage();

        }

        public void TakeSnapshot(string imagePath) {

            takeHiResShot = true;
            
            path = imagePath;
            CaptureImage();
            
        }

        /// <summary>
        /// The camera is fetched again here when Awake has not yet cached it.
        /// </summary>
        void CaptureImage() {
            if (camera == null)
                camera = GetComponent<Camera>();

            // The float components are truncated, so a resolution of 1023.9 gives 1023 pixels.
            int resWidth = (int)resolution.x;
            int resHeight = (int)resolution.y;
            RenderTexture rt;
            RenderTexture oldTarget = camera.targetTexture;

            bool destroyRenderTarget = false;
            

            // A camera that already had a target gets it back afterwards; otherwise the temporary
            // texture is destroyed.
            if (camera.targetTexture) {
                destroyRenderTarget = false;
            } else {
                destroyRenderTarget = true;
            }
            rt = new RenderTexture(resWidth, resHeight, 24);
            camera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, format, false);
            camera.Render();
            // ReadPixels copies from the active render texture, so rt must be made active first.
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
        
            camera.targetTexture = null;
            RenderTexture.active = null;
            if (destroyRenderTarget) {
                // Destroy is meant for play mode, while edit mode needs DestroyImmediate.
                if (Application.isPlaying)
                    UnityEngine.Object.Destroy(rt);
                else
                    UnityEngine.Object.DestroyImmediate(rt);
            } else {
                camera.targetTexture = oldTarget;
            }
            byte[] bytes = screenShot.EncodeToPNG();
            string filename = path;
            System.IO.File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
        }
    }
}
