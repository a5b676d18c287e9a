// Stands in for TextMesh Pro (TMPro): the UI text component keeps its text and colour; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text = string.Empty;
        public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
