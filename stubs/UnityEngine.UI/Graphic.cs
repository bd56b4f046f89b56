// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text): they hold their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// An unset material gives null in this stub, while UnityEngine.UI gives the default
        /// graphic material.
        /// </summary>
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
        float _fillAmount = 1f;
        public float preferredWidth => sprite == null ? 0f : sprite.rect.width;
        public float preferredHeight => sprite == null ? 0f : sprite.rect.height;
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    // no font is loaded, so laid-out text has no size
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float preferredWidth => 0f;
        public float preferredHeight => 0f;
    }
}
