// Stand-in for Unity's event system (UnityEngine.EventSystems): the UI raycast with the plainest
// geometry (an active UI object is hit where its RectTransform contains the screen point) and the
// pointer events (down, drag, up, click) sent to the handlers of the object hit or its parents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Imitates Unity's pointer handling. Each frame DispatchPointer reads the mouse and finds the
    /// topmost active UI object under a Canvas whose screen rect holds the point. It sends down,
    /// drag, up and click events to the nearest enabled handler on that object or its parents, and
    /// keeps the press in static fields until release.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        /// <summary>
        /// This is a GameObject here, where Unity's field is a RaycastResult.
        /// </summary>
        public GameObject pointerCurrentRaycast;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector2 screenPosition;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Only six handler interfaces are implemented, so entries for other types such as PointerEnter
    /// or Scroll never run, unlike Unity's EventTrigger.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToList()) if (e.eventID == id) e.callback.Invoke(data);
        }

        public void OnPointerDown(PointerEventData d) { Run(EventTriggerType.PointerDown, d); }
        public void OnPointerUp(PointerEventData d) { Run(EventTriggerType.PointerUp, d); }
        public void OnPointerClick(PointerEventData d) { Run(EventTriggerType.PointerClick, d); }
        public void OnBeginDrag(PointerEventData d) { Run(EventTriggerType.BeginDrag, d); }
        public void OnDrag(PointerEventData d) { Run(EventTriggerType.Drag, d); }
        public void OnEndDrag(PointerEventData d) { Run(EventTriggerType.EndDrag, d); }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        static PointerEventData press;
        static GameObject pressTarget, dragTarget, clickTarget;
        static bool dragging;
        static Vector2 lastPosition;

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>The scene's event system, or one made for the player when no scene has one.</summary>
        public static EventSystem current
        {
            get
            {
                // Unlike Unity, which returns null when the scene has no event system, this
                // creates one that survives scene loads.
                if (currentSystem == null)
                {
                    currentSystem = (EventSystem)Object.FindObjectOfType(typeof(EventSystem));
                    if (currentSystem == null)
                    {
                        var g = new GameObject("EventSystem");
                        Object.DontDestroyOnLoad(g);
                        currentSystem = g.AddComponent<EventSystem>();
                    }
                }
                return currentSystem;
            }
            set { currentSystem = value; }
        }

        void OnEnable() { currentSystem = this; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>The active UI objects (those under a Canvas) whose rect contains the position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(Hits(eventData.position).Select(g => new RaycastResult { gameObject = g, screenPosition = eventData.position }));
        }

        internal static List<GameObject> Hits(Vector2 p)
        {
            var hits = new List<GameObject>();
            foreach (var r in Engine.roots.ToList()) Collect(r, false, p, hits);
            // Later objects in hierarchy order come first, with no sorting by canvas order,
            // sorting layer or depth as in Unity.
            hits.Reverse();
            return hits;
        }

        static void Collect(GameObject g, bool underCanvas, Vector2 p, List<GameObject> hits)
        {
            if (!g.activeInHierarchy) return;
            var group = g.GetComponent<CanvasGroup>();
            if (group != null && group.isActiveAndEnabled && !group.blocksRaycasts) return;
            var graphic = g.GetComponent<UI.Graphic>();
            // An object with no Graphic still counts as a target, unlike Unity's GraphicRaycaster,
            // which hits only Graphics.
            bool target = graphic == null || graphic.raycastTarget;
            if (underCanvas && target && ScreenRect(g).Contains(p)) hits.Add(g);
            bool canvas = underCanvas || g.GetComponent<Canvas>() != null;
            foreach (var c in g.transform.children.ToList()) Collect(c.gameObject, canvas, p, hits);
        }

        static Camera CanvasCamera(GameObject g)
        {
            var canvas = g.GetComponentInParent<Canvas>();
            return canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        }

        static Vector2 ToScreen(Camera cam, Vector3 world)
        {
            return cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);
        }

        /// <summary>A UI object's rect on the screen: world units are pixels on an overlay canvas,
        /// else the canvas camera maps them.</summary>
        internal static Rect ScreenRect(GameObject g)
        {
            var rt = (RectTransform)g.transform;
            var cam = CanvasCamera(g);
            Rect r = rt.rect;
            Vector2 a = ToScreen(cam, rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0)));
            Vector2 b = ToScreen(cam, rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0)));
            return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }

        internal static Vector2 ScreenPoint(GameObject g)
        {
            if (g.GetComponentInParent<Canvas>() != null) return ScreenRect(g).center;
            var cam = Camera.main;
            return cam == null ? (Vector2)g.transform.position : (Vector2)cam.WorldToScreenPoint(g.transform.position);
        }

        static T Handler<T>(GameObject g) where T : class
        {
            for (var t = g == null ? null : g.transform; t != null; t = t.parent)
            {
                var h = t.gameObject.components.OfType<T>().FirstOrDefault(c => !(c is Behaviour) || ((Behaviour)(object)c).isActiveAndEnabled);
                if (h != null) return h;
            }
            return null;
        }

        static GameObject HandlerObject<T>(GameObject hit) where T : class
        {
            var h = Handler<T>(hit) as Component;
            return h == null ? null : h.gameObject;
        }

        /// <summary>Sends this frame's pointer input to the UI, as Unity's input module does.</summary>
        internal static void DispatchPointer()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                var hit = Hits(pos).FirstOrDefault();
                press = new PointerEventData(current) { position = pos, pressPosition = pos, pointerCurrentRaycast = hit };
                pressTarget = HandlerObject<IPointerDownHandler>(hit);
                clickTarget = HandlerObject<IPointerClickHandler>(hit);
                dragTarget = HandlerObject<IDragHandler>(hit) ?? HandlerObject<IBeginDragHandler>(hit);
                press.pointerPress = pressTarget ?? clickTarget;
                press.pointerDrag = dragTarget;
                dragging = false;
                lastPosition = pos;
                if (pressTarget != null) foreach (var h in pressTarget.GetComponents<IPointerDownHandler>()) h.OnPointerDown(press);
                return;
            }
            if (press == null) return;
            press.delta = pos - lastPosition;
            press.position = pos;
            // Any movement starts a drag, with no pixel drag threshold as in Unity.
            if (Input.GetMouseButton(0) && press.delta.magnitude > 0 && dragTarget != null)
            {
                if (!dragging)
                {
                    dragging = true;
                    foreach (var h in dragTarget.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(press);
                }
                foreach (var h in dragTarget.GetComponents<IDragHandler>()) h.OnDrag(press);
            }
            lastPosition = pos;
            if (Input.GetMouseButtonUp(0))
            {
                var data = press;
                press = null;
                if (pressTarget != null) foreach (var h in pressTarget.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                if (dragging && dragTarget != null) foreach (var h in dragTarget.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
                var upClick = HandlerObject<IPointerClickHandler>(Hits(pos).FirstOrDefault());
                if (!dragging && clickTarget != null && upClick == clickTarget)
                    foreach (var h in clickTarget.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            }
        }

        internal static void Reset()
        {
            currentSystem = null;
            press = null;
        }
    }
}
