/*
 * Turns a touch on a UI joystick into a four-way note direction and drives long-note hold scoring.
 * Begin, Move and End are the public entry points. Begin and Move return early while the pause,
 * setting or sync panel is open; otherwise they call CheckDirection. CheckDirection maps the first
 * touch into panel units, moves the stick toward it within radius and writes currentDirection on
 * the game script. Move also counts tutorial swipes and, while a long note is held or skill 0 is
 * active, fires a hold tick every fifth call.
 */
using UnityEngine;

using UnityEngine.UI;

public class NDRJoyStickControl : MonoBehaviour
{
    public RectTransform UIRectTransformPanel = null;

    // 스틱 비주얼
    public Image imgStick       = null;
    public Image imgStickGlass  = null;
    /// <summary>
    /// Colour for imgStick when skill 0 is inactive: white with the image's starting alpha, set in
    /// Start.
    /// </summary>
    Vector4 stickImageColor;
    Vector4 stickImagFullColor;
    /// <summary>
    /// Fully transparent colour applied to both stick images while skill 0 is active.
    /// </summary>
    Vector4 stickImagZeroColor;

    public Transform    Stick               = null;
    public Transform    Stick_Effect        = null;

    /// <summary>
    /// Unit direction from the stick's rest position to the last mapped touch; it is zero at start
    /// and after End.
    /// </summary>
    public Vector3      axis;

    /// <summary>
    /// Half the height of this object's RectTransform, set in Start; this is the farthest the stick
    /// may move from defaultCenter.
    /// </summary>
    float               radius          =   0f;
    Vector3             defaultCenter;
    Vector3             touchPos;
    Vector3             transTouchPos;

    /// <summary>
    /// Ratios of the UI panel size to the main camera's pixel size, used to turn screen pixels into
    /// panel units; they stay zero if no panel is found.
    /// </summary>
    private float       _SC_Diff_W;
    private float       _SC_Diff_H;
    private float       _X_POS;
    private float       _Y_POS;
    private float       _radius         =   80f;

    GUIStyle            style;
    float               moveCnt         =   0f;

    void Start()
    {
        // The stick's initial local position becomes the rest point that every later offset is
        // measured from.
        defaultCenter                   =   Stick.localPosition;
        Stick_Effect.localPosition      =   defaultCenter;

        touchPos                        =   Vector3.zero;
        axis                            =   Vector3.zero;

        radius                          =   this.GetComponent <RectTransform> ().sizeDelta.y / 2f;

        UIRectTransformPanel            =   GameObject.Find ("Layer7Canvas_UI_Front_1").GetComponentInParent <RectTransform> ();

        if (UIRectTransformPanel != null)
        {
            // For example, a panel 1280 units wide on a camera 2560 pixels wide gives _SC_Diff_W =
            // 0.5.
            _SC_Diff_W  =   UIRectTransformPanel.sizeDelta.x / Camera.main.pixelWidth;
            _SC_Diff_H  =   UIRectTransformPanel.sizeDelta.y / Camera.main.pixelHeight;
        }

        // 스틱글로우 알파 상태 초기화
        stickImageColor                 =   Vector4.one;
        stickImagFullColor              =   Vector4.one;
        stickImageColor.w               =   imgStick.color.a;
        stickImagZeroColor              =   Vector4.zero;
    }

    void FixedUpdate()
    {
        // Only skill 0 is checked here: while it is active both stick images turn transparent,
        // otherwise they are restored.
        int maxSkillCount = 0;
        if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[maxSkillCount] == true)
        {
            imgStick.color      =   stickImagZeroColor;
            imgStickGlass.color =   stickImagZeroColor;
        }
        else
        {
            imgStick.color      =   stickImageColor;
            imgStickGlass.color =   stickImagFullColor;
        }
    }

    public void Begin()
    {
        // Input is ignored while any of the three overlay panels is open, so the stick does not
        // move and currentDirection keeps its last value.
        if (NDRGameScript.Instance._gamePausePanel.activeSelf || 
            NDRGameScript.Instance._gameSettingPanel.activeSelf || 
            NDRGameScript.Instance._gameSyncPanel.activeSelf)
        {
            // Nothig!
            return;
        }             
        CheckDirection();
    }
    
    public void Move()
    {
        if (NDRGameScript.Instance._gamePausePanel.activeSelf || 
            NDRGameScript.Instance._gameSettingPanel.activeSelf || 
            NDRGameScript.Instance._gameSyncPanel.activeSelf)
        {
            // Nothig!
            return;
        }

        // During the tutorial, each Move call at step 3 counts as one swipe for the tutorial
        // manager.
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR == false)
        {
            if (NDRGameTutorialManager.Instance.TUTO_STEP == 3)
            {
                NDRGameTutorialManager.Instance.tuto3StepSwipeCnt++;
            }
        }

        // The direction effect is shown only when quality is not 0; End hides it again.
        if (NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY != 0)
        {
            // 상하좌우 이펙트 표시
            Stick_Effect.gameObject.SetActive(true);            
        }
        
        // The note after the last destroyed one is taken as the current note; a negative result is
        // clamped to 0 so the list index stays valid.
        int CUR_NOTE_IDX    =   NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX + 1;

        if (CUR_NOTE_IDX < 0)
        {
            CUR_NOTE_IDX    =   0;
        }

        float CUR_SONG_POS  =   NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;

        var _notes          =   NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;
        if (_notes != null)
        {
            int maxSkillCount = 0;

            // 롱노트 입력중
            if ((NDRGameDataManager.Instance.R_GAME_DATA.IS_LONG_NOTE_TOUCHING) || (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[maxSkillCount]))
            {
                // 노트가 롱노트일시 && 노트 구간일시
                if (CUR_NOTE_IDX < _notes.Count)
                {
                    // A note entry is a list of parts. Part 0 gives the type and start time and
                    // part 2 gives the end time, so a Type 2 entry needs at least three parts. The
                    // hold counts only while the song time lies between those two times.
                    if ((_notes[CUR_NOTE_IDX][0].Type == 2) && (_notes[CUR_NOTE_IDX][0].StartTime <= CUR_SONG_POS && CUR_SONG_POS <= (_notes[CUR_NOTE_IDX][2].EndTime)))
                    { 
                        moveCnt++;
                        // moveCnt goes 1 to 5 and fires when it passes 4, so every fifth
                        // qualifying Move call plays the hold sound. It then adds one combo for
                        // Perfect or Great, or resets combo to 0 otherwise, and clears the
                        // counter. The counter is not cleared when the condition fails.
                        if (moveCnt > 4)
                        {
                            // 롱노트 연출
                            NDRGameScript.Instance.longNoteHoldSound(MSJudgeManager.Instance.CUR_JUDGE_TYPE);
                            
                            if ((MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_PERFECT) || (MSJudgeManager.Instance.CUR_JUDGE_TYPE == MSJudgeManager.JudgeType.JT_GREAT))
                            {
                                NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO++;
                            } 
                            else
                            { // 다른판정
                                NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO = 0;
                            }
                            
                            MSJudgeManager.Instance.initJudgeAni(null);
                            
                            moveCnt = 0f;
                        }
                    }
                }
            }
        }
        
        CheckDirection();
    }
    
    public void CheckDirection()
    {
        var CONTENT_WIDTH       =   Screen.width;

        if (Input.touches.Length > 0)
        {
            touchPos            =   Input.touches[0].position;
            dLog.Debug("Input.touches position: " + Input.touches[0].position);
        }
        else
        {
            // With no touch the position falls back to the screen origin, which still yields a
            // non-zero direction; only End returns the stick to rest.
            touchPos            =   Vector3.zero;
        }

        // x is centred on the screen, and y reduces to touch.y * _SC_Diff_H - 180. For example,
        // with a screen 2560 wide and a ratio of 0.5, a touch at x 1500 gives (1500 - 1280) * 0.5
        // = 110.
        _X_POS                  =   (touchPos.x - (CONTENT_WIDTH / 2f)) * _SC_Diff_W;
        _Y_POS                  =   (touchPos.y - (180 / _SC_Diff_H)) * _SC_Diff_H;

        transTouchPos           =   new Vector3 (_X_POS, _Y_POS, 0);
        // Because axis is normalised, the stick offset below is axis times the touch distance,
        // capped at radius.
        axis                    =   (transTouchPos - defaultCenter).normalized;

        float length            =   Vector3.Distance (transTouchPos, defaultCenter);

        if (length > radius)
        {
            Stick.localPosition                 =   defaultCenter + axis * radius;            
            Stick_Effect.localPosition          =   defaultCenter + axis * radius;
        }        
        else
        {
            Stick.localPosition                 =   defaultCenter + axis * length;            
            Stick_Effect.localPosition          =   defaultCenter + axis * length;
        }

        // The components of a normalised vector lie within -1..1, so only the 0.7 bounds matter.
        // The checks run in the order up, right, down, left, so a diagonal such as (0.707, 0.707)
        // resolves to up. If nothing matches and IS_DIRECTION_NOTE_TOUCH is false,
        // currentDirection keeps its previous value.
        if (((0.7f <= axis.y) && (axis.y <= 1.1f)))
            NDRGameScript.Instance.currentDirection =   MSNote.NoteDirection.ND_UP;

        else if (((0.7f <= axis.x) && (axis.x <= 1.1f)))
            NDRGameScript.Instance.currentDirection =   MSNote.NoteDirection.ND_RIGHT;

        else if (((-1.1f <= axis.y) && (axis.y <= -0.7f)))
            NDRGameScript.Instance.currentDirection =   MSNote.NoteDirection.ND_DOWN;

        else if (((-1.1f <= axis.x) && (axis.x <= -0.7f)))
            NDRGameScript.Instance.currentDirection =   MSNote.NoteDirection.ND_LEFT;

        else if (NDRGameDataManager.Instance.R_GAME_DATA.IS_DIRECTION_NOTE_TOUCH) 
        {
            NDRGameScript.Instance.currentDirection =   MSNote.NoteDirection.ND_NONE;
        }
    }
    
    public void CheckCommand()
    {
    }
    
    public void onCommandUp()
    {
    }

    public void onCommandUpRight()
    {
        dLog.Debug ("UP RIHGT");
    }
    
    public void onCommandRight()
    {
    }

    public void onCommandDownRight()
    {
        dLog.Debug ("DOWN RIGHT");
    }
    
    public void onCommandDown()
    {
    }

    public void onCommandDownLeft()
    {
        dLog.Debug ("DOWN LEFT");
    }
    
    public void onCommandLeft()
    {
    }

    public void onCommandUpLeft()
    {
        dLog.Debug ("UP LEFT");
    }
    
    /// <summary>
    /// Hides the direction effect and returns the stick, the effect and axis to rest;
    /// currentDirection is left unchanged.
    /// </summary>
    public void End()
    {
        // 상하좌우 이펙트 숨김
        Stick_Effect.gameObject.SetActive(false);
        
        Stick.localPosition         =   defaultCenter;
        Stick_Effect.localPosition  =   defaultCenter;
        axis                        =   Vector3.zero;
    }

    /// <summary>
    /// Destroys the panel's RectTransform and both image components; the stick transforms are only
    /// cleared, not destroyed.
    /// </summary>
    void OnDestroy()
    {
        Destroy(UIRectTransformPanel);
        UIRectTransformPanel = null;

        DestroyImmediate(imgStick);
        imgStick = null;
        DestroyImmediate(imgStickGlass);
        imgStickGlass = null;

        Stick               = null;
        Stick_Effect        = null;

    }
}
