// Stands in for Unity UI's graphics (UnityEngine.UI: MaskableGraphic, Text, Image, RawImage, Outline, GraphicRaycaster,
// LayoutRebuilder) and the canvas components of UnityEngine (Canvas, CanvasGroup). They keep the values set on
// them; nothing is drawn or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int targetDisplay { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        [SerializeField] float m_Alpha = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        // Unity tweens the CanvasRenderer's tint, never the color property; with no renderer there is nothing to tween.
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public int fontSize { get; set; } = 14;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        [SerializeField] float m_FillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class GraphicRaycaster : UIBehaviour { }

    // With no layout engine there is nothing to rebuild.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
