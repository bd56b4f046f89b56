using UnityEngine;


/// <summary>
/// Decoration class used for the artworks built into the maze.
/// </summary>
public class NDWorld : MonoBehaviour
{
	private void Start()
    {
        // NOP.
	}

    /// <summary>
    /// Resets this artwork's transform and color.
    /// </summary>
    protected virtual void reset ()
    {
        // NOP.
    }
}
