// Stand-in for UnityEngine physics (colliders, rigidbodies, raycasts): plain holders; no physics runs, so a raycast hits nothing.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        /// <summary>
        /// This stub stores the direction as given, while UnityEngine's Ray normalizes it.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }
}
