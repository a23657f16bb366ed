// Stand-in for TextMesh Pro (TMPro): texts keep their strings; the input field edits, focuses and
// submits as the console types into it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Midline = 4098, Justified = 520, Capline = 8194, MidlineLeft = 4097, MidlineRight = 4100, CaplineLeft = 8193, Flush = 544 }
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] string m_Text = "";
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public bool readOnly;
        public char asteriskChar = '*';
        public OnValidateInput onValidateInput;
        [NonSerialized] public OnChangeEvent onValueChanged = new OnChangeEvent();
        [NonSerialized] public SubmitEvent onSubmit = new SubmitEvent();

        internal override void OnAddedInternal()
        {
            base.OnAddedInternal();
            var area = new GameObject("Text Area");
            area.transform.SetParent(transform, false);
            var ph = new GameObject("Placeholder");
            ph.transform.SetParent(area.transform, false);
            placeholder = ph.AddComponent<TextMeshProUGUI>();
            var tx = new GameObject("Text");
            tx.transform.SetParent(area.transform, false);
            textComponent = tx.AddComponent<TextMeshProUGUI>();
        }

        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                SetTextWithoutNotify(v);
                onValueChanged.Invoke(m_Text);
            }
        }

        public void SetTextWithoutNotify(string value)
        {
            m_Text = value ?? "";
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        public bool isFocused => EventSystem.current.currentSelectedGameObject == gameObject;
        /// <summary>
        /// Only selects the field; TMP would also start editing, with a caret and, on mobile, the
        /// on-screen keyboard.
        /// </summary>
        public void ActivateInputField() => Select();

        /// <summary>
        /// Any button selects the field; Unity's input field reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) Select(); }

        /// <summary>Enter in a focused single-line field: onSubmit, as Unity sends it.</summary>
        public virtual void OnSubmit(BaseEventData e)
        {
            if (!IsActive() || !IsInteractable()) return;
            onSubmit.Invoke(m_Text);
        }
    }
}
