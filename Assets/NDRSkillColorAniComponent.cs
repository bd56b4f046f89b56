/*
 * Runs a three-phase color fade on skill button images and TextMeshPro texts, stepped in
 * FixedUpdate. Each step reads a per-skill trigger flag from the NDRSkillFlagControlComponent
 * singleton. When the flag is set, the targets' alpha drops to zero and phase P1 starts, then P2
 * and P3 follow. Each phase lerps between two 0–255 inspector colors over its SmoothFactor
 * seconds, and afterwards the targets fall back to a transparent idle loop. In roof mode the fade
 * runs only while NDRGameSkillDataManager reports the status matching the button type, and it
 * re-raises its shared flag after P3 so the cycle repeats. The phase flags, isDelay, aniStartTime
 * and objColor carry the state from one step to the next.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// ------------------------------------------------------------------------
/// 기능 : 
///     - Skill button의 컬러 3단 애니메이션 
///     - NDRSkillFlagControlComponent의 플래그에 의해서만 작동한다.
/// ------------------------------------------------------------------------
/// </summary>


public class NDRSkillColorAniComponent : MonoBehaviour 
{
    #region enum ----------------
    public enum NDRSKillAniRootType 
    {
        NDR_SKILL_ANI_TYPE_ON_OFF =  0, //1P의 첫번째와 두번째 사이에 등장해서 3P부분에 정지하는 스킬 패널                          
        NDR_SKILL_ANI_TYPE_ROOF = 1,    //2P애니메이션 속밖에 있는 1개의 패널에 색채를 가하는 스킬 패널
        NDR_SKILL_ANI_GAIN_GAUGE = 2,    //특수스킬 게이지 획득 시 색채를 가하는 스킬 패널
    }
    public enum NDRSkillAniType
    {
        SKILL_READY = 0,
        SKILL_ACTIVE = 1,        
        SKILL_ETC = 2,
    }
    #endregion

    #region Public variable -----------------
    //중요 변수
    public bool                         Flag_init;

    /// <summary>
    /// SKILL_READY selects the ready flag arrays and, in roof mode, the RSS_READY status. Any other
    /// value selects the active arrays and RSS_ACTIVE.
    /// </summary>
    public NDRSkillAniType              curObjAniType;
    public NDRGameSkillData.R_SKILL_TYPE curSkillType;
    /// <summary>
    /// Chooses which routine FixedUpdate runs: OnOffAni, OnRoofAni or OnSkillGaugeGainAni.
    /// </summary>
    public NDRSKillAniRootType          curRoofAniType;


    /// <summary>
    /// Targets recolored together. setColor and initColor write the same color or alpha to every
    /// element.
    /// </summary>
    public Image[]                      _objImg;
    public TextMeshProUGUI[]            _tmTextUGUI;
    public TextMeshPro[]                _tmText;    

    /// <summary>
    /// initColor and setColor overwrite this field as scratch on every element. After initColor it
    /// holds the last target's color with alpha 0.
    /// </summary>
    public Vector4                      initObjColor;       //기본 알파 색상

    /// <summary>
    /// Output of OnCalcColor in the 0–1 range, which setColor then applies to every target.
    /// </summary>
    private Vector4                     objColor;           //오브젝트를 실질적으로 제어하는 색상K;

    // 색상 제어 변수 1P
    public Vector4                      P1_ObjColorStartRGB255; //ARGB값 P1모드 첫번째 부분                    
    /// <summary>
    /// Values are in 0–255 units and are divided by 255 in OnCalcColor. The w component becomes the
    /// alpha.
    /// </summary>
    public Vector4                      P1_ObjColorEndRGB255;   //ARGB값 P1모드 두번째 부분    

    //색상 제어 변수 2P
    public Vector4                      P2_ObjColorStartRGB255; //ARGB값 P2모드 첫번째 부분                    
    public Vector4                      P2_ObjColorEndRGB255;   //ARGB값 P2모드 두번째 부분    

    //색상 제어 변수 3P
    public Vector4                      P3_ObjColorStartRGB255; //ARGB값 P3모드 첫번째 부분                    
    public Vector4                      P3_ObjColorEndRGB255;   //ARGB값 P3모드 두번째 부분    
        
    //시간 제어 변수
    private bool                        isDelay; //애니를 시작하기 전 디레이 타임 만큼 대기한다. 지연을 해야할때 true로 변경
    /// <summary>
    /// Compared against Time.time differences, so it counts seconds. It paces the idle loop and the
    /// first roof cycle, not the start of a triggered fade.
    /// </summary>
    public float                        DelayTime; //만약 지연 시간이 있다할꼉우 그 지정된 시간  // 실시간초 * 60 = delay * FPS     
    
    /// <summary>
    /// At most one of the three phase flags is true at a time. When all are false, the routines
    /// take the idle branch.
    /// </summary>
    private bool                        Flag_P1;
    private bool                        Flag_P2;
    private bool                        Flag_P3;

    
    /// <summary>
    /// Length of each phase in seconds. The lerp fraction is the elapsed time divided by this
    /// value, so 0.5 gives a half-second phase.
    /// </summary>
    public float                        SmoothFactor_P1;    //색상 전환 시간 p1
    public float                        SmoothFactor_P2;    //색상 전환 시간 p2
    public float                        SmoothFactor_P3;    //색상 전환 시간 p3


    /// <summary>
    /// Time.time at which the current phase or delay began. It is reset at each phase change.
    /// </summary>
    private float aniStartTime;

    #endregion

    #region private function -----------------
    void Start()
    {
        // Starts with all phases off and isDelay true. Until the first trigger, the component only
        // waits out DelayTime and then blanks the alpha.
        Flag_P1 = false;
        Flag_P2 = false;
        Flag_P3 = false;
        isDelay = true;
        Flag_init = false;
    }

    /// <summary>
    /// 이니트 시에 디폴트로 설정되는 함수 
    /// </summary>
    void initColor()
    {
        //이미지와 패널                    
        if (_objImg != null)
        {
            for (int i = 0; i < _objImg.Length; i++)
            {
                // Keeps each target's RGB and zeroes only the alpha, so the targets turn invisible
                // without losing their tint.
                initObjColor = _objImg[i].color;
                initObjColor.w = 0.0f;
                _objImg[i].color = initObjColor;
            }
        }
        if (_tmTextUGUI != null)
        {
            for (int i = 0; i < _tmTextUGUI.Length; i++)
            {
                if (_tmTextUGUI[i] != null)
                {
                    initObjColor = _tmTextUGUI[i].color;
                    initObjColor.w = 0.0f;
                    _tmTextUGUI[i].color = initObjColor;
                }
            }
        }
        if (_tmText != null)
        {
            for (int i = 0; i < _tmText.Length; i++)
            {
                if (_tmText[i] != null)
                {
                    initObjColor = _tmText[i].color;
                    initObjColor.w = 0.0f;
                    _tmText[i].color = initObjColor;
                }
            }
        }
    }

    /// <summary>
    /// 실질적으로 색상을 제어하는 메소드
    /// </summary>
    /// <param name="curColor"></param>
    void setColor(Vector4 curColor)
    {
        //이미지와 패널                    
        if (_objImg != null)
        {
            // Writes the field objColor, which OnCalcColor has just filled, to each target. The
            // initObjColor lines only reuse the scratch field.
            for (int i = 0; i < _objImg.Length; i++)
            {
                initObjColor = _objImg[i].color;
                initObjColor.w = 0.0f;
                _objImg[i].color = objColor;
            }
        }
        if (_tmTextUGUI != null)
        {
            for (int i = 0; i < _tmTextUGUI.Length; i++)
            {
                if (_tmTextUGUI[i] != null)
                {
                    initObjColor = _tmTextUGUI[i].color;
                    initObjColor.w = 0.0f;
                    _tmTextUGUI[i].color = objColor;
                }
            }
        }
        if (_tmText != null)
        {
            for (int i = 0; i < _tmText.Length; i++)
            {
                if (_tmText[i] != null)
                {
                    initObjColor = _tmText[i].color;
                    initObjColor.w = 0.0f;
                    _tmText[i].color = objColor;
                }
            }
        }
    }


    /// <summary>
    /// Update에서 계속 컬러를 계산하는 부분 ( 1P, 2P, or 3P에서 )
    /// </summary>
    void OnCalcColor(Vector4 StartColor, Vector4 EndColor, float aniDuration)
    {
        // Mathf.Lerp clamps t to [0,1], so overshoot past 1 holds the end color. For example, a
        // start x of 255, an end x of 0 and t = 0.5 give 0.5 red. With a factor of 0 and positive
        // elapsed time, t becomes infinite, clamps to 1, and the phase ends in that step.
        objColor.x = Mathf.Lerp(StartColor.x / 255f, EndColor.x / 255f, aniDuration);
        objColor.y = Mathf.Lerp(StartColor.y / 255f, EndColor.y / 255f, aniDuration);
        objColor.z = Mathf.Lerp(StartColor.z / 255f, EndColor.z / 255f, aniDuration);
        objColor.w = Mathf.Lerp(StartColor.w / 255f, EndColor.w / 255f, aniDuration);
    }
   
    void FixedUpdate()
    {        
        // Exactly one routine runs per fixed step, chosen by curRoofAniType. Any value outside the
        // three listed runs nothing.
        if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ON_OFF)
        {
            OnOffAni();
        }
        else if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_TYPE_ROOF)
        {
            OnRoofAni();
        }
        else if (curRoofAniType == NDRSKillAniRootType.NDR_SKILL_ANI_GAIN_GAUGE)
        {
            OnSkillGaugeGainAni();
        }
    }


    /*------------------------
     * 
     * 특수스킬 획득 시   
    -----------------------*/
    void OnSkillGaugeGainAni()
    {
        //기본 1P->
        if (curObjAniType == NDRSkillAniType.SKILL_ETC)
        {
            // Slots 0, 1 and 2 of the shared arrays belong to stamina, defence and performance.
            // Any other skill type leaves Flag_init at its previous value.
            if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)           
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[0];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[1];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[2];
            }


            // The shared flag stays true for several fixed steps. This branch therefore restarts
            // P1 and blanks the alpha on each of those steps, and P1 effectively times from the
            // last one.
            if (Flag_init)
            {
                //컬러 
                Flag_P1 = true;
                Flag_P2 = false;
                Flag_P3 = false;

                // A trigger skips the delay, so the fade starts immediately rather than after
                // DelayTime.
                isDelay = false;

                aniStartTime = Time.time;

                initColor();
                Flag_init = false;
            }
            else if (isDelay)
            {
                //최초 디레이 시간
                float aniElapsedTime = Time.time - aniStartTime;

                // This branch is reached only in the idle loop. After DelayTime seconds the next
                // step falls to the final else, which blanks the alpha again and re-enters the
                // delay, so the object stays transparent until the next trigger.
                if (aniElapsedTime >= DelayTime)
                {
                    isDelay = false;
                    aniStartTime = Time.time;
                }
            }
            else if (Flag_P1)
            {
                //1P 시작
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P1;
                OnCalcColor(P1_ObjColorStartRGB255, P1_ObjColorEndRGB255, aniDuration);
                setColor(objColor);
                // Reaching t ≥ 1 hands over to P2 with a fresh start time. For example, with
                // SmoothFactor_P1 = 0.5, the change happens about half a second after P1 began.
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = true;
                    Flag_P3 = false;

                    aniStartTime = Time.time;
                }
            }
            else if (Flag_P2)
            {
                //2P 시작
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P2;
                OnCalcColor(P2_ObjColorStartRGB255, P2_ObjColorEndRGB255, aniDuration);
                setColor(objColor);
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = false;
                    Flag_P3 = true;

                    aniStartTime = Time.time;
                }
            }
            else if (Flag_P3)
            {
                //3P 시작
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P3;
                OnCalcColor(P3_ObjColorStartRGB255, P3_ObjColorEndRGB255, aniDuration);
                setColor(objColor);
                if (aniDuration >= 1.0f)
                {
                    // Turning off all phases sends the next step to the idle branch below.
                    Flag_P1 = false;
                    Flag_P2 = false;
                    Flag_P3 = false;

                    aniStartTime = Time.time;
                }
            }
            else
            {
                // This branch is reached with all phases done and isDelay false. It makes the
                // targets transparent and restarts the delay wait.
                initColor();
                isDelay = true;
            }
        }
    }


    void OnOffAni()
    {
        // READY BUTTON
        if (curObjAniType == NDRSkillAniType.SKILL_READY)
        {            
            //기본 1P->            

            if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
            {
                // Ready buttons read readyInitFlag and active buttons read activeInitFlag, each at
                // the skill's slot.
                Flag_init = NDRSkillFlagControlComponent.Instance.readyInitFlag[0];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.readyInitFlag[1];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.readyInitFlag[2];
            }
        }
        // ACTIVE BUTTON
        else
        {            
            //기본 1P->
            if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.activeInitFlag[0];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.activeInitFlag[1];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.activeInitFlag[2];
            }
        }



        // The state machine below matches OnSkillGaugeGainAni, but it runs for every
        // curObjAniType, not only SKILL_ETC.
        if (Flag_init)
        {
            //컬러 
            Flag_P1 = true;
            Flag_P2 = false;
            Flag_P3 = false;

            isDelay = false;

            aniStartTime = Time.time;

            initColor();
            Flag_init = false;
        }
        else if (isDelay)
        {
            //최초 디레이 시간
            float aniElapsedTime = Time.time - aniStartTime;

            if (aniElapsedTime >= DelayTime)
            {
                isDelay = false;
                aniStartTime = Time.time;
            }
        }
        else if (Flag_P1)
        {
            //1P 시작
            float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P1;
            OnCalcColor(P1_ObjColorStartRGB255, P1_ObjColorEndRGB255, aniDuration);
            setColor(objColor);
            if (aniDuration >= 1.0f)
            {
                Flag_P1 = false;
                Flag_P2 = true;
                Flag_P3 = false;

                aniStartTime = Time.time;
            }
        }
        else if (Flag_P2)
        {
            //2P 시작
            float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P2;
            OnCalcColor(P2_ObjColorStartRGB255, P2_ObjColorEndRGB255, aniDuration);
            setColor(objColor);
            if (aniDuration >= 1.0f)
            {
                Flag_P1 = false;
                Flag_P2 = false;
                Flag_P3 = true;

                aniStartTime = Time.time;
            }
        }
        else if (Flag_P3)
        {
            //3P 시작
            float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P3;
            OnCalcColor(P3_ObjColorStartRGB255, P3_ObjColorEndRGB255, aniDuration);
            setColor(objColor);
            if (aniDuration >= 1.0f)
            {
                Flag_P1 = false;
                Flag_P2 = false;
                Flag_P3 = false;

                aniStartTime = Time.time;
            }
        }
        else
        {
            initColor();
            isDelay = true;
        }
    }

    void OnRoofAni()
    {
        // The status list uses the enum value minus one. A value of 0 stops the routine before any
        // flag is read.
        int skillIndex = (int)curSkillType - 1;

        if (skillIndex < 0)
        {
            return;
        }

        // Both branches below overwrite this value, so it ends up as either RSS_READY or
        // RSS_ACTIVE.
        NDRGameSkillData.R_SKILL_STATUS curAniStatus = NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;

        if (curObjAniType == NDRSkillAniType.SKILL_READY)
        {            
            curAniStatus = NDRGameSkillData.R_SKILL_STATUS.RSS_READY;
        }
        else
        {            
            curAniStatus = NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE;
        }

        // READY BUTTON
        if (curObjAniType == NDRSkillAniType.SKILL_READY)
        {
            //기본 1P->
            if(curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
            {
                // Roof buttons use their own flag arrays. These are the ones this routine raises
                // itself after P3.
                Flag_init = NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[0];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[1];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[2];
            }
        }
        // ACTIVE BUTTON
        else
        {
            //기본 1P->
            if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[0];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[1];
            }
            else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
            {
                Flag_init = NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[2];
            }
        }

        //curSkillType 변수를 통해 어떤 애니메이션을 호출할 것이지 결정
        if (curAniStatus != NDRGameSkillData.R_SKILL_STATUS.RSS_STOP && NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[skillIndex] == curAniStatus)
        {
            if (Flag_init)
            {
                //컬러 
                Flag_P1 = true;
                Flag_P2 = false;
                Flag_P3 = false;

                isDelay = false;

                aniStartTime = Time.time;

                initColor();
                Flag_init = false;
            }
            else if (isDelay)
            {
                //최초 디레이 시간
                float aniElapsedTime = Time.time - aniStartTime;

                // Before the first roof cycle, this waits DelayTime seconds from the start. It
                // then falls to the final else, which raises the flag and begins the loop.
                if (aniElapsedTime >= DelayTime)
                {
                    isDelay = false;
                    aniStartTime = Time.time;
                }
            }
            else if (Flag_P1)
            {
                //1P 시작
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P1;
                OnCalcColor(P1_ObjColorStartRGB255, P1_ObjColorEndRGB255, aniDuration);
                setColor(objColor);
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = true;
                    Flag_P3 = false;

                    aniStartTime = Time.time;
                }
            }
            else if (Flag_P2)
            {
                //2P 시작
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P2;
                OnCalcColor(P2_ObjColorStartRGB255, P2_ObjColorEndRGB255, aniDuration);
                setColor(objColor);
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = false;
                    Flag_P3 = true;

                    aniStartTime = Time.time;
                }
            }
            else if (Flag_P3)
            {
                //3P 시작
                float aniDuration = (Time.time - aniStartTime) / SmoothFactor_P3;
                OnCalcColor(P3_ObjColorStartRGB255, P3_ObjColorEndRGB255, aniDuration);
                setColor(objColor);
                if (aniDuration >= 1.0f)
                {
                    Flag_P1 = false;
                    Flag_P2 = false;
                    Flag_P3 = false;

                    aniStartTime = Time.time;
                }
            }
            else
            {
                // This branch is reached only after the isDelay check has failed, so testFlag is
                // false here and the flag is always raised.
                bool testFlag = isDelay;
                if (testFlag == false)
                {
                    if (curObjAniType == NDRSkillAniType.SKILL_READY)
                    {                        
                        //기본 1P->
                        if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
                        {
                            // Raising the shared roof flag makes every roof component of this
                            // skill and button type restart P1 on the following steps. While the
                            // status holds, the cycle keeps repeating.
                            NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[0] = true;
                        }
                        else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
                        {
                            NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[1] = true;
                        }
                        else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
                        {
                            NDRSkillFlagControlComponent.Instance.readyRoofInitFlag[2] = true;
                        }
                    }
                    else
                    {                        
                        //기본 1P->
                        if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA)
                        {
                            NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[0] = true;                            
                        }
                        else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE)
                        {
                            NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[1] = true;
                        }
                        else if (curSkillType == NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE)
                        {
                            NDRSkillFlagControlComponent.Instance.activeRoofInitFlag[2] = true;                            
                        }                        
                    }
                }
                // Setting isDelay only holds this component in the wait branch until the raised
                // flag restarts it.
                isDelay = true;
            }
        }
        else
        {
            // Runs every step while the status does not match, so a button leaving the state turns
            // transparent right away.
            initColor();
        }
    }


    void OnDestroy()
    {
        if(_objImg != null)
        {
            // Destroys each referenced Image component, not its GameObject, and drops the array
            // references.
            for (int i = 0; i < _objImg.Length; i++)
            {
                Destroy(_objImg[i]);
                _objImg[i] = null;
            }
            _objImg = null;
        }

        if(_tmTextUGUI != null)
        {
            for (int i = 0; i < _tmTextUGUI.Length; i++)
            {
                Destroy(_tmTextUGUI[i]);
                _tmTextUGUI[i] = null;
            }
            _tmTextUGUI = null;
        }

        if (_tmText != null)
        {
            for (int i = 0; i < _tmText.Length; i++)
            {
                Destroy(_tmText[i]);
                _tmText[i] = null;
            }
            _tmText = null;
        }
    }
    #endregion


}
