using UnityEngine;

namespace QuaraVio.AssetSystem
{
    /// <summary>
    /// Sits on a character prefab and points at its eyes, which a suit without eyes hides.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Assets/Eye controller")]
    public class EyeController : MonoBehaviour
    {
        /// <summary>
        /// The object holding the eyes.
        /// </summary>
        public GameObject eyesObject;

        /// <summary>
        /// The renderer that draws the eyes.
        /// </summary>
        public Renderer eyesRenderer;
    }
}
