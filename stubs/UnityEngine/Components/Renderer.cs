// Stand-in for UnityEngine's renderers, meshes and legacy particles: plain holders for the renderer's things; nothing is drawn or emitted.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get; set; }

        // as in Unity, reading material gives the renderer its own copy of the shared one
        Material _material;
        public Material material
        {
            get
            {
                if (_material == null) _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard"));
                return _material;
            }
            set { _material = sharedMaterial = value; }
        }
        /// <summary>
        /// Only one material is returned, while Unity gives one entry for each material slot of the
        /// renderer.
        /// </summary>
        public Material[] materials => new[] { material };

        // no mesh is loaded: the bounds sit at the object's position
        public Bounds bounds => new Bounds { center = transform.position };
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class ParticleRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get => _system._emissionEnabled; set => _system._emissionEnabled = value; }
        }

        bool _emissionEnabled = true;
        public float startSpeed { get; set; }
        public EmissionModule emission => new EmissionModule(this);
        public void Emit(int count) { }
    }

    public class ParticleEmitter : Component
    {
        public float minSize { get; set; }
        public float maxSize { get; set; }
        public void Emit() { }
        public void Emit(int count) { }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter { }
}
