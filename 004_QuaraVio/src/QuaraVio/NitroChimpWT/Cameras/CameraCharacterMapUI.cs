using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Cameras
{
    /// <summary>
    /// The camera that films the player's character on the map into a render texture, which the
    /// map's UI shows (see SetImageToCharacterRenderTexture). The latest one woken is the instance
    /// and the registered singleton.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Camera/Character map UI camera")]
    [RequireComponent(typeof(Camera))]
    public class CameraCharacterMapUI : BaseBehaviour
    {
        [SerializeField]
        private int renderTextureWidth = 512;

        [SerializeField]
        private int renderTextureHeight = 512;

        [SerializeField]
        private int renderTextureDepth = 16;

        private static CameraCharacterMapUI instance;

        private Camera myCamera;

        private RenderTexture ownTexture;

        public static CameraCharacterMapUI Instance
        {
            get
            {
                return instance;
            }
        }

        public Camera MyCamera
        {
            get
            {
                if (myCamera == null)
                {
                    myCamera = GetComponent<Camera>();
                }

                return myCamera;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            instance = this;
            Quavarel.RegisterSingleton<CameraCharacterMapUI>(this);

            // A camera set up without a target texture gets one of its own, so the UI always has
            // an image to show.
            if (MyCamera != null && MyCamera.targetTexture == null)
            {
                ownTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth);
                MyCamera.targetTexture = ownTexture;
            }
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed && instance == this)
            {
                instance = null;
                Quavarel.UnregisterSingleton<CameraCharacterMapUI>();
            }

            if (ownTexture != null)
            {
                if (MyCamera != null && MyCamera.targetTexture == ownTexture)
                {
                    MyCamera.targetTexture = null;
                }

                Destroy(ownTexture);
                ownTexture = null;
            }

            base.OnDestroy();
        }
    }
}
