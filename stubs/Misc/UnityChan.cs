// Stand-in for the Unity-chan SpringBone scripts (hair and cloth bone physics): plain components holding the fields used.
using System.Collections.Generic;
using UnityEngine;

namespace UnityChan
{
    public class SpringBone : MonoBehaviour
    {
        public Transform child;
        public List<SpringCollider> colliders;
    }

    public class SpringCollider : MonoBehaviour { }
}
