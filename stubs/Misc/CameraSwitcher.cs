// Stand-in for CameraSwitcher (the Unity-chan "Candy Rock Star" demo script that cuts between camera points): a plain
// component; there are no camera points here, so StartAutoChange has nothing to switch.
using UnityEngine;

public class CameraSwitcher : MonoBehaviour
{
    public void StartAutoChange() { }
}
