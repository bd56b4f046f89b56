/*
 * Declares an empty Unity component that holds no state and does nothing.
 */
using UnityEngine;


public class NDRCommandManager : MonoBehaviour
{
}
