// Stand-in for UnityEngine.UI controls (Selectable, Button, InputField, ScrollRect): they hold their state; Button.onClick runs its listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        Graphic _targetGraphic;

        // the target graphic a UI control is made with: the Image on its own object
        public Image image
        {
            get
            {
                if (_targetGraphic == null)
                {
                    var img = GetComponent<Image>();
                    _targetGraphic = img != null ? img : gameObject.AddComponent<Image>();
                }
                return _targetGraphic as Image;
            }
            set { _targetGraphic = value; }
        }

        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        // a tap on the button (the start's touch screen calls it); taps reach it only through an enabled event system
        public void OnPointerClick(PointerEventData eventData)
        {
            if (EventSystem.current != null && isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber }

        protected TouchScreenKeyboard m_Keyboard;
        public string text { get; set; } = "";
        public ContentType contentType { get; set; }
        Graphic _placeholder;

        // the "Placeholder" text child a UI input field is made with
        public Graphic placeholder
        {
            get
            {
                if (_placeholder == null)
                {
                    var go = new GameObject("Placeholder");
                    go.transform.SetParent(transform, false);
                    _placeholder = go.AddComponent<Text>();
                }
                return _placeholder;
            }
            set { _placeholder = value; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic }

        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        public bool inertia { get; set; } = true;
        public bool vertical { get; set; } = true;
        RectTransform _content;

        // the "Content" child a UI scroll view is made with
        public RectTransform content
        {
            get
            {
                if (_content == null)
                {
                    var go = new GameObject("Content");
                    go.transform.SetParent(transform, false);
                    _content = go.AddComponent<RectTransform>();
                }
                return _content;
            }
            set { _content = value; }
        }
        public float decelerationRate { get; set; } = 0.135f;
    }
}
