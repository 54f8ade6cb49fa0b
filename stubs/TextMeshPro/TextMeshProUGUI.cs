// Stand-in for TextMeshPro (TMPro): the UI text label. Nothing is drawn; it holds its text and
// colour. CrossFadeColor reaches its target colour at once.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;

        public Color color { get; set; } = Color.white;

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        }
    }
}
