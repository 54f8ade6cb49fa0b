// Stand-in for the Unity engine's renderers. Nothing is drawn: a renderer holds its material and
// visibility; a skinned mesh renderer also its skin quality.
namespace UnityEngine
{
    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible { get; set; } = true;
        public Material material { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
    }
}
