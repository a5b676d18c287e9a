// Stands in for Unity UI's interactive widgets (UnityEngine.UI: Selectable, Button, Toggle, Slider, Scrollbar,
// ScrollRect, InputField, Dropdown). They hold their state and raise their events as Unity does.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnDown { get; set; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] MaskableGraphic m_TargetGraphic;
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; }
        public SpriteState spriteState { get; set; }

        // Unity's Awake falls back to the Graphic on the same object; looked up late here since scenes add it after.
        public Image image
        {
            get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<MaskableGraphic>(); return m_TargetGraphic as Image; }
            set => m_TargetGraphic = value;
        }

        // As Unity: not interactable when it or an enabled CanvasGroup above it says so.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        // Explicit navigation only; Unity's automatic spatial search is not rebuilt.
        public Selectable FindSelectableOnDown() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnDown : null;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        // Kept as set: with no layout there are no content bounds to derive it from.
        public float verticalNormalizedPosition { get; set; }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = string.Empty;
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();
        public Text captionText { get; set; }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public int value
        {
            get => m_Value;
            set
            {
                // As Unity: an unchanged value or an empty list does nothing; otherwise clamped to the options.
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        public void AddOptions(List<string> list) { foreach (string s in list) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        // A clone (Instantiate) gets its own option list, as Unity copies serialized data.
        internal override void ResetState() { base.ResetState(); m_Options = new List<OptionData>(m_Options); }
    }
}
