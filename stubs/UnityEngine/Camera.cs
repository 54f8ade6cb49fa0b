// Stand-in for the Unity engine's Camera. Nothing is rendered: Render() leaves the target blank.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public void Render()
        {
        }
    }
}
