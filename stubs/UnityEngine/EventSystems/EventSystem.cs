// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, PointerEventData and the handler interfaces the game implements.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void OnDestroy() { }
        public bool IsDestroyed() { return this == null; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();

        // the input lock of the game: null while no event system is active and enabled
        public static EventSystem current
        {
            // Unlike Unity's current, this cannot be set. It is the first registered system that
            // is now active and enabled.
            get
            {
                _systems.RemoveAll(e => e == null);
                return _systems.Find(e => e.isActiveAndEnabled);
            }
        }

        /// <summary>
        /// Nothing here sets this, so it stays null, where Unity's follows the selected UI object.
        /// </summary>
        public GameObject currentSelectedGameObject { get; private set; }

        protected override void Awake() { _systems.Add(this); }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
