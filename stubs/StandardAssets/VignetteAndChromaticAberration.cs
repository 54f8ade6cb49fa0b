// Stand-in for Unity Standard Assets' image effect UnityStandardAssets.ImageEffects.
// VignetteAndChromaticAberration. Nothing is rendered; it holds the blur settings the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float blur;
        public float blurSpread;
        public float blurDistance;
    }
}
