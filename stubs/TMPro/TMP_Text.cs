// Stand-in for TextMeshPro (TMPro): the text components hold their state; nothing is drawn. TMPro.FastAction is the game's own.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// TextMeshPro defines many more alignments than these two.
    /// </summary>
    public enum TextAlignmentOptions { Left, Right }

    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
        {
            this.topLeft = topLeft; this.topRight = topRight; this.bottomLeft = bottomLeft; this.bottomRight = bottomRight;
        }
    }

    // no font asset is loaded, so laid-out text has no size
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
        public VertexGradient colorGradient { get; set; }
        public bool enableVertexGradient { get; set; }
        public float preferredWidth => 0f;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        Material _fontSharedMaterial;
        public Material fontSharedMaterial
        {
            get => _fontSharedMaterial ??= new Material(Shader.Find("TextMeshPro/Distance Field"));
            set => _fontSharedMaterial = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
