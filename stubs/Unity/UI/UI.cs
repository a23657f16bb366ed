// Stand-in for UnityEngine.UI (uGUI) and the engine's UI parts (Canvas, CanvasGroup): graphics
// keep their values, selectables answer clicks as Unity's do.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        /// <summary>
        /// Does nothing in this stub; in Unity it brings the layout of every canvas up to date at
        /// once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
        /// <summary>The outermost canvas above this one (this one when it has none above).</summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }

    /// <summary>Screen points on a screen-space canvas: the screen is the canvas's plane.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect != null ? (Vector2)rect.InverseTransformPoint(screenPoint) : screenPoint;
            // This stub ignores the camera, takes the screen point as a world point and always
            // returns true. In Unity a camera turns the point into a ray, and the method returns
            // false when that ray misses the rect's plane.
            return true;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Texture : Object
    {
        public int width { get; protected set; } = 64;
        public int height { get; protected set; } = 64;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r, pivot = pivot, name = t?.name ?? "" };
        /// <summary>
        /// This stub drops the pixels-per-unit argument, which Unity uses to size the sprite.
        /// </summary>
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) => Create(t, r, pivot);
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    public class Font : Object { }
    /// <summary>
    /// Always null in this stub; Unity gives the first enabled camera tagged MainCamera.
    /// </summary>
    public sealed class Camera : Behaviour { public static Camera main => null; }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount = 1f;
        public Type type = Type.Simple;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font;
        public TextAnchor alignment;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, selectedColor;
        public float fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, selectedColor = Color.white, fadeDuration = 0.1f };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        internal override void OnAddedInternal()
        {
            // In this stub, adding a selectable also gives it a target graphic, adding an Image
            // when there is none. Unity's AddComponent adds no Image.
            m_TargetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
        }

        public bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData e) { }
        public virtual void OnPointerUp(PointerEventData e) { }
        public virtual void OnPointerEnter(PointerEventData e) { }
        public virtual void OnPointerExit(PointerEventData e) { }
        public virtual void OnSelect(BaseEventData e) { }
        public virtual void OnDeselect(BaseEventData e) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        internal override void OnAddedInternal()
        {
            base.OnAddedInternal();
            // In this stub, a button with no text under it gets a TextMeshProUGUI child named
            // "Text (TMP)". Unity's AddComponent creates no child.
            if (GetComponentInChildren<TMPro.TMP_Text>(true) == null && GetComponentInChildren<Text>(true) == null)
            {
                var label = new GameObject("Text (TMP)");
                label.transform.SetParent(transform, false);
                label.AddComponent<TMPro.TextMeshProUGUI>();
            }
        }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData e) { if (e.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData e) => Press();
    }

    public class ToggleGroup : UIBehaviour
    {
        public void NotifyToggleOn(Toggle t)
        {
            foreach (var o in FindObjectsOfType<Toggle>().Where(x => x.group == this && x != t)) o.isOn = false;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        public ToggleGroup group { get => m_Group; set => m_Group = value; }
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Any pointer button toggles in this stub; Unity's Toggle reacts only to the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public float verticalNormalizedPosition { get; set; } = 1f;
        public Vector2 velocity { get; set; }
    }

    public class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
}

namespace UnityEngine
{
    public class RectOffset { public int left, right, top, bottom; }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
