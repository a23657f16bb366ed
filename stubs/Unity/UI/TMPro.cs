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
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    public class TMP_FontAsset : UnityEngine.Object { }
    public class TMP_SpriteAsset : UnityEngine.Object { }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize = 36;
        public float fontSizeMin, fontSizeMax;
        public bool enableAutoSizing;
        public TMP_FontAsset font;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool richText = true;
        public bool enableWordWrapping = true;
        public TextOverflowModes overflowMode;
        public Color32 faceColor { get; set; }
        public Color outlineColor { get; set; }
        public float outlineWidth { get; set; }
        public float characterSpacing { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public float preferredWidth => m_text.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize;
        public Material fontMaterial { get; set; }
        public void SetText(string t) => text = t;
        public void SetText(string format, float a) => text = format.Replace("{0}", a.ToString());
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActive, bool forceTextReparsing = false) { }
        public string GetParsedText() => m_text;
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] string m_Text = "";
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public LineType lineType;
        public InputType inputType;
        public CharacterValidation characterValidation;
        public bool readOnly;
        public bool richText = true;
        public char asteriskChar = '*';
        public OnValidateInput onValidateInput;
        public int caretPosition { get; set; }
        public int stringPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public TMP_FontAsset fontAsset { get; set; }
        public float pointSize { get; set; }
        [NonSerialized] public OnChangeEvent onValueChanged = new OnChangeEvent();
        [NonSerialized] public SubmitEvent onSubmit = new SubmitEvent();
        [NonSerialized] public SubmitEvent onEndEdit = new SubmitEvent();
        [NonSerialized] public SelectionEvent onSelect = new SelectionEvent();
        [NonSerialized] public SelectionEvent onDeselect = new SelectionEvent();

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
                textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin || inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        public bool isFocused => EventSystem.current.currentSelectedGameObject == gameObject;
        public void ActivateInputField() => Select();
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (isFocused) EventSystem.current.SetSelectedGameObject(null);
        }
        public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
        public void MoveTextStart(bool shift) { caretPosition = 0; }
        public void ForceLabelUpdate() { }

        public override void OnSelect(BaseEventData e) => onSelect.Invoke(m_Text);
        public override void OnDeselect(BaseEventData e) { onEndEdit.Invoke(m_Text); onDeselect.Invoke(m_Text); }
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) Select(); }

        /// <summary>Enter in a focused single-line field: onSubmit and onEndEdit, as Unity sends them.</summary>
        public virtual void OnSubmit(BaseEventData e)
        {
            if (!IsActive() || !IsInteractable()) return;
            onEndEdit.Invoke(m_Text);
            onSubmit.Invoke(m_Text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string t) { text = t; } }
        public System.Collections.Generic.List<OptionData> options = new System.Collections.Generic.List<OptionData>();
        [SerializeField] int m_Value;
        [NonSerialized] public DropdownEvent onValueChanged = new DropdownEvent();
        public int value { get => m_Value; set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); } }
        public void ClearOptions() => options.Clear();
        public void AddOptions(System.Collections.Generic.List<string> o) { foreach (var s in o) options.Add(new OptionData(s)); }
        public void RefreshShownValue() { }
        public void SetValueWithoutNotify(int v) => m_Value = v;
    }
}
