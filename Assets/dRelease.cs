/*
 * When destroyed, clears the sprite of each component whose type is exactly Image.
 */
using UnityEngine;

public class dRelease : MonoBehaviour {
	void OnDestroy()
	{
		Component[] components = GetComponents<Component>();
		foreach(Component comp in components)
		{
			if(comp.GetType() == typeof(UnityEngine.UI.Image))
			{
				(comp as UnityEngine.UI.Image).sprite = null;
			}
		}
    }
}
