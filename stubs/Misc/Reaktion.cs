// Stand-in for Reaktion's JitterMotion (a component that jitters its object): a plain component, turned on and off.
using UnityEngine;

namespace Reaktion
{
    public class JitterMotion : MonoBehaviour { }
}
