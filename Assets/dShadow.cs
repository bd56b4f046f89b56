/*
 * Outlines a UI graphic by adding four Shadow effects of one color, offset by the given distance
 * along each axis in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class dShadow : MonoBehaviour {
	
	public float _distance = -1;
	public Color _color = Color.black;
	
	float preDistance = -1;
	Color preColor = Color.black;
	
   /// <summary>
   /// Each call adds four more Shadow components without removing earlier ones, so repeated calls
   /// stack outlines.
   /// </summary>
   public void setShadow(Color color, float distance)
	{
		// left
		Shadow shadow = gameObject.AddComponent<Shadow>();
        shadow.effectColor = color;
		shadow.effectDistance = new Vector2(distance, 0);
		
		// up
		shadow = gameObject.AddComponent<Shadow>();
        shadow.effectColor = color;
		shadow.effectDistance = new Vector2(0, distance);
		
		// right
		shadow = gameObject.AddComponent<Shadow>();
        shadow.effectColor = color;
		shadow.effectDistance = new Vector2(-distance, 0);
		
		// down
		shadow = gameObject.AddComponent<Shadow>();
        shadow.effectColor = color;
		shadow.effectDistance = new Vector2(0, -distance);
	}
}
