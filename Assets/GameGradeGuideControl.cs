/*
 * Drives an in-game grade progress bar and percentage label from the running judgement counts.
 * Start takes the judgement weights and grade thresholds from the current music, or keeps the
 * defaults when there is none. It then places the C, B and A markers along the bar relative to the
 * S threshold and caches the total judged note count. Each physics step, calc weights the perfect,
 * great and good counts and scales the result against the S threshold. It sets the shared F-grade
 * flag and updates the label and bar width when the whole-number percent changes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MSSound;

public class NDRGameGradeGuideControl : MonoBehaviour
{

    /// <summary>
    /// Full bar width, used to place the grade markers; the fill itself is capped at the shorter
    /// PROGRESS_WIDTH.
    /// </summary>
    private const float PROGRESS_BAR_WIDTH = 620f;
    private const float PROGRESS_WIDTH = 612f;

    public RectTransform rectTransformProgressBar;
    public TextMeshProUGUI txt_score_percent;

    public RectTransform[] gradeGroup;

    private Vector2 progressSize;
    /// <summary>
    /// Grade thresholds as fractions of a perfect score; Start replaces them with the music's
    /// percentage values times 0.01.
    /// </summary>
    private float S_Min = 0.9f;
    private float A_Min = 0.8f;
    private float B_Min = 0.7f;
    private float C_Min = 0.45f;

    private NDGameMusic selectMusic;

    /// <summary>
    /// Score weight per judgement; misses have no weight and add nothing.
    /// </summary>
    private float perfectGauge = 1.0f;
    private float greatGauge = 0.7f;
    private float goodGauge = 0.4f;

    private float totalNoteCount;

    private int prvVal;
    private StringBuilder _sb;
    private int curVal;
    private string strCnt;

    // Use this for initialization
    void Start()
    {
        progressSize = new Vector2(0, 20);
        rectTransformProgressBar.sizeDelta = progressSize;

        selectMusic = NDGameManager.Instance.GameMusic;
       if (selectMusic != null)
        {
            perfectGauge = selectMusic.GradeGageInfo[NDGame.NoteGageType.PERFECT];
            greatGauge = selectMusic.GradeGageInfo[NDGame.NoteGageType.GREAT];
            goodGauge = selectMusic.GradeGageInfo[NDGame.NoteGageType.GOOD];
        }

        if(selectMusic != null)
        {
            S_Min = selectMusic.GradeInfo[NDGame.GradeType.S] * 0.01f;
            A_Min = selectMusic.GradeInfo[NDGame.GradeType.A] * 0.01f;
            B_Min = selectMusic.GradeInfo[NDGame.GradeType.B] * 0.01f;
            C_Min = selectMusic.GradeInfo[NDGame.GradeType.C] * 0.01f;
        }

        // Each marker sits at threshold/S along the bar, so S is the right end. With the defaults,
        // A lands at 620 * 0.8/0.9 ≈ 551, B at ≈ 482 and C at 310. gradeGroup needs at least three
        // entries.
        gradeGroup[2].anchoredPosition = new Vector2(PROGRESS_BAR_WIDTH *(A_Min/S_Min), 0f);
        gradeGroup[1].anchoredPosition = new Vector2(PROGRESS_BAR_WIDTH *(B_Min/S_Min), 0f);
        gradeGroup[0].anchoredPosition = new Vector2(PROGRESS_BAR_WIDTH *(C_Min/S_Min), 0f);


        //노트로드 카운트
        totalNoteCount = NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteJudgeCount;
        _sb = new StringBuilder("0");
        txt_score_percent.text = _sb.ToString();

        prvVal = 0;       
    }

    void FixedUpdate()
    {
        calc();
    }

    private void calc()
    {
        // 계산식 : (perfect개수 * 1) + ( great개수 * 0.7) + ( good개수 * 0.4) + (miss개수 * 0);  
        float PerfectCnt = NDRGameDataManager.Instance.R_GAME_DATA.PERFECT_CNT;
        float GreatCnt = NDRGameDataManager.Instance.R_GAME_DATA.GREAT_CNT;
        float GoodCnt = NDRGameDataManager.Instance.R_GAME_DATA.GOOD_CNT;
        // Example: 80 perfect, 10 great and 10 good with the default weights give 80 + 7 + 4 = 91
        // points; over 100 notes, goalPoint is 0.91.
        float judgePoint = PerfectCnt * perfectGauge + GreatCnt * greatGauge + GoodCnt * goodGauge;

        float goalPoint = 0f;
        if(totalNoteCount != 0f)
        {
            goalPoint = judgePoint / totalNoteCount;//배당 퍼센티지
        }
        else
        {
            goalPoint = 0f;
        }
        // This is a percent of the S threshold, not of a perfect score: 0.91 / 0.9 gives about
        // 101, while 0.45 / 0.9 gives 50.
        float S_percent = (goalPoint / S_Min ) * 100f;
        // At or above S the value is clamped to 100 and the F flag is cleared; below C's position
        // on the same scale (50 with the defaults), the F flag is set.
        if (S_percent >= 100)
        {
            S_percent = 100f;
            NDRGameDataManager.Instance.R_GAME_DATA.IS_GRADE_F = false;
        }
        else if(S_percent < (C_Min / S_Min) * 100)
        {
            NDRGameDataManager.Instance.R_GAME_DATA.IS_GRADE_F = true;
        }
        else if(S_percent < 0)
        {
            NDRGameDataManager.Instance.R_GAME_DATA.IS_GRADE_F = true;
            S_percent = 0;
        }
        else
        {
            NDRGameDataManager.Instance.R_GAME_DATA.IS_GRADE_F = false;
        }

        // Truncated to a whole percent, so the label and bar refresh only when this integer
        // changes.
        int S_per100 = (int)S_percent;

        #region 퍼센테이지 턴수 표시
        if (txt_score_percent != null)
        {
            curVal = S_per100;
            if (prvVal != curVal)
            {
                prvVal = curVal;
                strCnt = System.Convert.ToString(curVal);
                if (_sb != null)
                {
                    _sb.Remove(0, _sb.Length);
                    _sb.Append(strCnt);
                    _sb.Append("%");
                    txt_score_percent.text = _sb.ToString();
                }

                //프로그레스 바 움직여주기.
                float progress_width = PROGRESS_WIDTH * (S_percent * 0.01f);
                // The fill is that percent of PROGRESS_WIDTH, so 100 gives 612 and the cap holds
                // it there.
                if (progress_width >= PROGRESS_WIDTH)
                {
                    progress_width = PROGRESS_WIDTH;
                }
                progressSize.x = progress_width;
                rectTransformProgressBar.sizeDelta = progressSize;
            }
        }
        #endregion
    }

    private void OnDestory()
    {
        _sb = null;
        UnityEngine.Object.DestroyImmediate(rectTransformProgressBar);
        rectTransformProgressBar = null;
        txt_score_percent = null;

        for(int i = 0; i < gradeGroup.Length; i++)
        {
            UnityEngine.Object.DestroyImmediate(gradeGroup[i]);
            gradeGroup[i] = null;
        }
    }

}
