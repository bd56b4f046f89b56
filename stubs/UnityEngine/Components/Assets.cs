// Stand-in for UnityEngine's Sprite, GUIStyle and TouchScreenKeyboard: plain holders.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D _texture;
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        // a blank sprite has a blank texture of its size
        public Texture2D texture => _texture ??= new Texture2D((int)rect.width, (int)rect.height);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { _texture = texture, rect = rect };
        }
    }

    public class GUIStyle { }

    public class TouchScreenKeyboard { }
}
