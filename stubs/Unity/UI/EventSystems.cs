// Stand-in for UnityEngine.EventSystems: the selected object and the pointer handlers that the
// console's "click" sends.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_Selected;
        /// <summary>Unity's scene holds one; the stand-in makes one when asked.</summary>
        public static EventSystem current
        {
            get
            {
                // Makes a persistent EventSystem the first time it is read; Unity gives null when
                // the scene has none.
                if (s_Current == null) { var go = new GameObject("EventSystem"); DontDestroyOnLoad(go); s_Current = go.AddComponent<EventSystem>(); }
                return s_Current;
            }
            set => s_Current = value;
        }
        public GameObject currentSelectedGameObject => m_Selected != null ? m_Selected : null;
        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, null);
        /// <summary>
        /// The data argument is ignored: handlers get a new BaseEventData, where Unity passes on
        /// the data it was given.
        /// </summary>
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            if (m_Selected == go) return;
            var old = m_Selected;
            m_Selected = go;
            if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
            if (go != null) foreach (var h in go.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
        }
    }

    public class AbstractEventData { public bool used { get; private set; } public void Use() => used = true; }
    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is not kept.
        /// </summary>
        public BaseEventData(EventSystem es) { }
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem es) : base(es) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        /// <summary>
        /// Always null; Unity gives the camera from the press raycast.
        /// </summary>
        public Camera pressEventCamera => null;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Only the five pointer triggers run; entries for drag, drop, scroll, select, submit and the
    /// other types are kept but never invoked.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        [System.NonSerialized] public List<Entry> triggers = new List<Entry>();
        void Execute(EventTriggerType id, BaseEventData e) { foreach (var t in triggers.Where(t => t.eventID == id).ToList()) t.callback.Invoke(e); }
        public void OnPointerClick(PointerEventData e) => Execute(EventTriggerType.PointerClick, e);
        public void OnPointerDown(PointerEventData e) => Execute(EventTriggerType.PointerDown, e);
        public void OnPointerUp(PointerEventData e) => Execute(EventTriggerType.PointerUp, e);
        public void OnPointerEnter(PointerEventData e) => Execute(EventTriggerType.PointerEnter, e);
        public void OnPointerExit(PointerEventData e) => Execute(EventTriggerType.PointerExit, e);
    }
}
