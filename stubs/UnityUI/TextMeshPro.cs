// Stands in for TextMesh Pro (TMPro): the UI text component keeps its text and colour; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        string m_text = string.Empty;
        public string text { get => m_text; set => m_text = value ?? string.Empty; }
    }
}
