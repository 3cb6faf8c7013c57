// Stand-in for the game engine's UnityEngine.EventSystems API (not the engine): there is no pointer device, so
// nothing is hit unless a test sets the object the pointer is over; ExecuteEvents delivers events for real.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();
        /// <summary>The first enabled event system, or the one set here.</summary>
        public static EventSystem current
        {
            get { return _systems.Count > 0 ? _systems[0] : null; }
            set { _systems.Remove(value); if (value != null) _systems.Insert(0, value); }
        }

        GameObject _selected;
        public GameObject currentSelectedGameObject { get { return _selected; } }
        /// <summary>
        /// This only stores the object. Unity also sends deselect and select events to the old and
        /// new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { _selected = selected; }

        /// <summary>Test hook: the object the (virtual) pointer is over; null means over nothing.</summary>
        public GameObject pointerOverGameObject { get; set; }
        public bool IsPointerOverGameObject() { return pointerOverGameObject != null; }
        /// <summary>
        /// The pointer id is ignored, so a set pointerOverGameObject counts for every pointer.
        /// Unity checks the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject != null; }

        /// <summary>Reports the object set as pointerOverGameObject, if any; nothing else is hit.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (pointerOverGameObject != null)
                raycastResults.Add(new RaycastResult { gameObject = pointerOverGameObject, screenPosition = eventData != null ? eventData.position : Vector2.zero });
        }

        protected override void OnEnable() { if (!_systems.Contains(this)) _systems.Add(this); }
        protected override void OnDisable() { _systems.Remove(this); }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Use() { m_Used = true; }
        public virtual bool used { get { return m_Used; } }
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is dropped, so this data keeps no reference to it, unlike
        /// Unity's BaseEventData.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
    }

    public abstract class BaseRaycaster : UIBehaviour { }
    /// <summary>No pointer device: it hits nothing.</summary>
    public class PhysicsRaycaster : BaseRaycaster { }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    /// <summary>Sends an event to the handlers on a target object's components, as the engine's event system does (the start or a test can drive input through it).</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(d as PointerEventData);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(d as PointerEventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(d as PointerEventData);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(d as PointerEventData);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(d as PointerEventData);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(d as PointerEventData);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(d as PointerEventData);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(d as PointerEventData);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop(d as PointerEventData);

        /// <summary>Calls the handler on every active and enabled component of the target that implements T; true if any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (var h in target.GetComponents<T>())
            {
                var b = h as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                // An exception from a handler escapes here and skips the remaining handlers,
                // whereas Unity logs it and goes on to the next one.
                functor(h, eventData);
                any = true;
            }
            return any;
        }
    }
}
