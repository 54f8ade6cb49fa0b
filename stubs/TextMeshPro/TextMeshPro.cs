// Stand-in for TextMeshPro (TMPro): the world-space text label. Nothing is drawn; it holds its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }
}
