// Stand-in for UnityEngine.Shader, Material and Graphics: plain holders; there is no renderer, so Blit draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // No shader files ship with the code: a shader is a blank placeholder named after its path.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; shaderKeywords = (string[])source.shaderKeywords.Clone(); color = source.color;
            renderQueue = source.renderQueue; _properties = new Dictionary<string, object>(source._properties); name = source.name;
        }

        public Shader shader { get; set; }
        public string[] shaderKeywords { get; set; } = new string[0];
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;

        public void SetFloat(string name, float value) => _properties[name] = value;
        public void SetColor(string name, Color value) => _properties[name] = value;
        public void SetVector(string name, Vector4 value) => _properties[name] = value;
        public void SetTexture(string name, Texture value) => _properties[name] = value;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }
}
