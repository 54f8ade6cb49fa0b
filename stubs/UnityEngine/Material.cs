// Stand-in for the Unity engine's Material. Nothing is rendered; a material is a named holder.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
