/*
 * Makes this object's material alternate forever between two textures, switching every 0.1 to 0.15
 * seconds. The textures sit in a static array, so they are loaded only once and then shared by
 * every instance.
 */
using System.Collections;
using UnityEngine;


public class NDStorySwapSprite : MonoBehaviour
{
    static private Texture[] _tex = new Texture[2];
    IEnumerator Start()
    {
        if (_tex[0] == null)
            _tex[0] = Resources.Load<Texture>("NRDGameRes/GameCommon/GameImage/game_stage_texture/gamemode_bg_people_new_1");
        if (_tex[1] == null)
            _tex[1] = Resources.Load<Texture>("NRDGameRes/GameCommon/GameImage/game_stage_texture/gamemode_bg_people_new_2");

        var mat = GetComponent<Renderer>().material;
        var index = 0;
        
        while (true)
        {
            {
                mat.SetTexture("_MainTex", _tex[index]);
                yield return new WaitForSeconds(Random.Range(0.1f, 0.15f));
                // Wraps back to the first texture after the last.
                if (++index >= _tex.Length)
                    index = 0;
            }
        }
        
    }
}
