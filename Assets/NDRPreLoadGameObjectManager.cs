/*
 * Loads shared stage assets from Resources into a lazily created singleton: two textures and ten
 * layer prefabs. The constructor sizes the arrays and calls init, which loads only the slots that
 * are still null, so calling init again reloads just what is missing. Slots 10 and 11 of
 * layerPrefab and albumCoverSprite are not set here. Release destroys every held object with
 * DestroyImmediate, nulls the arrays and clears the singleton.
 */
using UnityEngine;

/**
* @brief  : 공연중 계속 필요한 프리로드 관리
*/

public class NDRPreLoadGameObjectManager
{
    /// <summary>
    /// Slot numbers are fixed by init: each layerPrefab index follows the order of the layer paths
    /// loaded there.
    /// </summary>
    public Texture2D[]          gameGuestEffectTexture;
    public Sprite               albumCoverSprite;
    public GameObject[]         layerPrefab;

    /// <summary>
    /// The arrays must exist before init, which indexes them directly.
    /// </summary>
    public NDRPreLoadGameObjectManager()
    {
        gameGuestEffectTexture    = new Texture2D[2];
        layerPrefab               = new GameObject[12];

        init();
    }


    /// <summary>
    /// Constructed on first access, which loads all the assets at once; after Release, the next
    /// access loads them again.
    /// </summary>
    static NDRPreLoadGameObjectManager  _instance = null;
    public  static NDRPreLoadGameObjectManager  Instance
    {
        get {
            if (_instance == null)
            {
                _instance = new NDRPreLoadGameObjectManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// A load that finds no asset, or finds one of another type, leaves its slot null, so the next
    /// init call tries it again.
    /// </summary>
    public void init()
    {
        if (gameGuestEffectTexture[0] == null)
        {
            gameGuestEffectTexture[0] = Resources.Load("NRDGameRes/GameCommon/GameImage/game_stage_texture/gamemode_bg_people_new_1") as Texture2D;
        }

        if (gameGuestEffectTexture[1] == null)
        {
            gameGuestEffectTexture[1] = Resources.Load("NRDGameRes/GameCommon/GameImage/game_stage_texture/gamemode_bg_people_new_2") as Texture2D;
        }

        if (layerPrefab[0] == null)
        {
            layerPrefab[0] = Resources.Load("NRDGameRes/GameLayerPrefab/layer00_stage_normal_concert_prefab") as GameObject;
        }
        if (layerPrefab[1] == null)
        {
            layerPrefab[1] = Resources.Load("NRDGameRes/GameLayerPrefab/layer000_skill_bg_prefab") as GameObject;
        }
        if (layerPrefab[2] == null)
        {
            layerPrefab[2] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_1_character_prefab") as GameObject;
        }
        if (layerPrefab[3] == null)
        {
            layerPrefab[3] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_2_canvas_ui_back_prefab") as GameObject;
        }
        if (layerPrefab[4] == null)
        {
            layerPrefab[4] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_3_note_path_prefab") as GameObject;
        }
        if (layerPrefab[5] == null)
        {
            layerPrefab[5] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_6_canvas_ui_front_0_prefab") as GameObject;
        }
        if (layerPrefab[6] == null)
        {
            layerPrefab[6] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_7_canvas_ui_front_1_prefab") as GameObject;
        }
        if (layerPrefab[7] == null)
        {
            layerPrefab[7] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_8_canvas_ui_dialog_prefab") as GameObject;
        }
        if (layerPrefab[8] == null)
        {
            layerPrefab[8] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_9_front_judge_effect_prefab") as GameObject;
        }
        if (layerPrefab[9] == null)
        {
            layerPrefab[9] = Resources.Load("NRDGameRes/GameLayerPrefab/layer_10_front_combo_effect_prefab") as GameObject;
        }
     }

    ~NDRPreLoadGameObjectManager()
    {

    }

    /// <summary>
    /// After Release the arrays are null, so init on this object would throw; a new manager must
    /// come from Instance.
    /// </summary>
    public void Release()
    {
        for (int i = 0; i < gameGuestEffectTexture.Length; i++)
        {
            Object.DestroyImmediate(gameGuestEffectTexture[i], false);
            gameGuestEffectTexture[i] = null;
        }
        gameGuestEffectTexture = null;

        for (int i = 0; i < layerPrefab.Length; i++)
        {
            Object.DestroyImmediate(layerPrefab[i]);
            layerPrefab[i] = null;
        }
        layerPrefab = null;

        Object.DestroyImmediate(albumCoverSprite, false);
        albumCoverSprite = null;

        _instance = null;
    }
}
