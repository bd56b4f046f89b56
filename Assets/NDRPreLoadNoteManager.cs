/*
 * Loads note assets from Resources once, in the constructor of a lazily created singleton:
 * textures for note kinds, event notes and arrow directions, note prefabs, and three guide
 * materials. Textures and prefabs are stored at the index of their eNoteType or eNoteDirection
 * value, so callers read them by casting the same enum. _noteObj starts empty and is not filled
 * here. Release nulls every reference and clears the singleton without destroying any asset, so
 * the next Instance access loads them all again.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEnums;

/**
* @brief  : 게임씬 로딩중 프리로딩
*/

public class NDRPreLoadNoteManager {

    /// <summary>
    /// Empty list created with the object; nothing here adds to it, and Release sets it to null.
    /// </summary>
    List<GameObject>    _noteObj    = new List<GameObject>();
    public List<GameObject> _NOTE_OBJ   { get { return _noteObj; } set { _noteObj = value; } }
    public Texture2D[]          NoteTexture;
    public Texture2D            GiftNoteTexture;
    public Texture2D            HealNoteTexture;
    public Texture2D            CoinNoteTexture;
    public Texture2D[]          DirectionNote;

    /// <summary>
    /// Five slots against seven in NoteTexture, and only five eNoteType values get a prefab here.
    /// </summary>
    public GameObject[]         NotePrefabs;

    /// <summary>
    /// Indexed by position, not by enum: 0 heal, 1 coin, 2 gift, following the asset paths.
    /// </summary>
    public Material[]           EventNoteGuideMaterial;

    /// <summary>
    /// Each Resources.Load result is cast with as, so a missing asset or one of another type leaves
    /// its slot null rather than throwing.
    /// </summary>
    public NDRPreLoadNoteManager()
    {
        // Seven slots; each texture below goes to the index of its eNoteType value, so those
        // values must stay within 0 to 6.
        NoteTexture             = new Texture2D[7];
        NoteTexture[(int)eNoteType.SHORT]    = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note0") as Texture2D;
        NoteTexture[(int)eNoteType.LONG_START]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note3") as Texture2D;
        NoteTexture[(int)eNoteType.LONG_MID]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note2") as Texture2D;
        NoteTexture[(int)eNoteType.LONG_END]  = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note1") as Texture2D;
        NoteTexture[(int)eNoteType.DIRECTION]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note4") as Texture2D;
        NoteTexture[(int)eNoteType.LONG_GUIDE_START]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_long_1") as Texture2D;
        NoteTexture[(int)eNoteType.LONG_GUIDE]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_long_2") as Texture2D;

        GiftNoteTexture         = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_gift") as Texture2D;
        HealNoteTexture         = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_heal") as Texture2D;
        CoinNoteTexture         = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_coin") as Texture2D;

        // Four slots, one per eNoteDirection value used below.
        DirectionNote           = new Texture2D[4];
        DirectionNote[(int)eNoteDirection.UP]   = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_arrow_up") as Texture2D;
        DirectionNote[(int)eNoteDirection.RIGHT]     = Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_arrow_right") as Texture2D;
        DirectionNote[(int)eNoteDirection.DOWN]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_arrow_down") as Texture2D;
        DirectionNote[(int)eNoteDirection.LEFT]= Resources.Load("NRDGameRes/GameCommon/GameImage/0_GameNoteImage/game_ui_note_arrow_left") as Texture2D;

        NotePrefabs = new GameObject[5];
        NotePrefabs[(int)eNoteType.SHORT] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Prefabs/ndr_start_note_pref") as GameObject;
        NotePrefabs[(int)eNoteType.LONG_START] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Prefabs/ndr_l_start_note_pref") as GameObject;
        NotePrefabs[(int)eNoteType.LONG_MID] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Prefabs/ndr_l_note_mid_pref") as GameObject;
        NotePrefabs[(int)eNoteType.LONG_END] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Prefabs/ndr_l_end_note_pref") as GameObject;
        NotePrefabs[(int)eNoteType.DIRECTION] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Prefabs/ndr_event_note_pref") as GameObject;

        EventNoteGuideMaterial = new Material[3];
        EventNoteGuideMaterial[0] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Material/ndr_start_note_t_guide_heal") as Material;
        EventNoteGuideMaterial[1] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Material/ndr_start_note_t_guide_coin") as Material;
        EventNoteGuideMaterial[2] = Resources.Load("NRDGameRes/GameNoteMatAndPrefabs/Material/ndr_start_note_t_guide_gift") as Material;
    }

    static NDRPreLoadNoteManager _instance = null;
    /// <summary>
    /// Created on first access, which runs every load in the constructor at that moment.
    /// </summary>
    public static NDRPreLoadNoteManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NDRPreLoadNoteManager();
            }

            return _instance;
        }
    }

    ~NDRPreLoadNoteManager()
    {

    }

    /// <summary>
    /// Only references are dropped here; the assets are not destroyed, unlike in
    /// NDRPreLoadGameObjectManager.Release. NoteTexture itself stays allocated, while the other
    /// arrays become null.
    /// </summary>
    public void Release()
    {
        for (int i = 0; i < NoteTexture.Length; i++)
        {
            NoteTexture[i] = null;
        }
        HealNoteTexture = null;
        CoinNoteTexture = null;
        GiftNoteTexture = null;

        for (int i = 0; i < NotePrefabs.Length; i++)
        {
            NotePrefabs[i] = null;
        }
        NotePrefabs = null;

        for (int i = 0; i < DirectionNote.Length; i++)
        {
            DirectionNote[i] = null;
        }
        DirectionNote = null;

        for (int i = 0; i < _noteObj.Count; i++)
        {
            _noteObj.RemoveAt(i);
        }
        _noteObj = null;

        for (int i = 0; i < EventNoteGuideMaterial.Length;i++)
        {
            EventNoteGuideMaterial[i] = null;
        }
        EventNoteGuideMaterial = null;

        _noteObj = null;

        _instance = null;
    }
}
