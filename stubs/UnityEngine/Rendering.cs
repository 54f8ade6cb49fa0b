// Stand-in for the Unity engine's rendering types. Nothing is drawn: renderers, materials,
// sprites and shaders are plain holders of the values the code sets and reads.
namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    public class Sprite : Object
    {
    }
}
