namespace QuaraVio.NitroChimpWTCore.Controllers
{
    using System;
    using QuaraVio.Core;

    using UnityEngine;

    /// <summary>
    /// Character snapshot controller.
    /// </summary>
    public class CharacterSnapshotController : BaseBehaviour
    {
        private RenderTexture renderTexture;

        /// <summary>
        /// Target character transform.
        /// </summary>
        [SerializeField]
        private Transform characterTransform;

        /// <summary>
        /// Snapshot camera.
        /// </summary>
        [SerializeField]
        private Camera snapshotCamera;

        /// <summary>
        /// Use a percentage of the screen size for the render texture.
        /// </summary>
        [SerializeField]
        private bool useCameraAspect;

        /// <summary>
        /// Render tecture configuration.
        /// </summary>
        [SerializeField]
        private int renderDepth = 10, renderHeight = 200, renderWidth = 200;

        /// <summary>
        /// The screen treshold.
        /// </summary>
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float screenPercent = 0.35f;

        /// <summary>
        /// Gets the height of the render.
        /// </summary>
        /// <value>The height of the render.</value>
        public int RenderHeight
        {
            get
            {
                // With useCameraAspect the size follows the screen; for example, a 1080 px high
                // screen with screenPercent 0.35 gives 378.
                return !useCameraAspect
                    ? renderHeight
                    : System.Convert.ToInt32(Screen.height * screenPercent);
            }
        }

        /// <summary>
        /// Gets the width of the render.
        /// </summary>
        /// <value>The width of the render.</value>
        public int RenderWidth
        {
            get
            {
                return !useCameraAspect
                    ? renderWidth
                    : System.Convert.ToInt32(Screen.width * screenPercent);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CharacterSnapshotController"/> is menu loading.
        /// </summary>
        /// <value><c>true</c> if is menu loading; otherwise, <c>false</c>.</value>
        public bool IsLoadingPreRace { get; set; }

        /// <summary>
        /// This method retrieves the character snapshot.
        /// </summary>
        /// <param name="character">Character.</param>
        /// <param name="actionResult">Action result.</param>
        public void LoadRacersSnapshotsAsync(Transform character, Action<Texture> actionResult)
        {
            this.IsLoadingPreRace = true;

            // The texture is created once, at the size at that moment, and is reused afterwards
            // even if the screen size changes.
            if (renderTexture == null)
            {
                renderTexture = new RenderTexture(RenderWidth, RenderHeight, renderDepth);
            }

            if (snapshotCamera != null)
            {
                snapshotCamera.targetTexture = renderTexture;
            }

            // The character is posed at once and the callback runs in the same call, so
            // IsLoadingPreRace is true only during this method.
            this.ShowCharacter(character);
            this.IsLoadingPreRace = false;

            if (!IsDisposed && actionResult != null)
            {
                actionResult(renderTexture);
            }
        }

        /// <summary>
        /// Ons the destroy.
        /// </summary>
        protected override void OnDestroy()
        {
            // The render texture is released here, since it is not owned by the scene.
            if (!IsDisposed && renderTexture != null)
            {
                Destroy(renderTexture);
                renderTexture = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        private void Reset()
        {
            snapshotCamera = GetComponentInChildren<Camera>();
        }

        /// <summary>
        /// Shows the character.
        /// </summary>
        /// <param name="character">Character.</param>
        private void ShowCharacter(Transform character)
        {
            // Unity's implicit bool conversion also treats a destroyed Transform as false.
            if (character ? true : false)
            {
                character.parent = characterTransform;
                character.localPosition = Vector3.zero;
                character.localRotation = Quaternion.identity;
            }
        }
    }
}
