/*
 * Shows the game score as text. The score is written once in Start, then rewritten only on physics
 * steps where the integer score differs from the last value compared.
 */
using UnityEngine;
using System.Text;
using System;

using TMPro;

public class NDRSetScoreScript : MonoBehaviour
{
    public TextMeshProUGUI score;

    int         prvVal;

    private StringBuilder _sb;

    int         curVal;
    string      strCnt;

    void Start()
    {
        _sb = new StringBuilder (string.Empty);
        // StringBuilder 로 point값을 출력한다.
        curVal          =   (int)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE;
        strCnt          =   Convert.ToString(curVal);
        _sb.Append(strCnt);
        score.text      =   _sb.ToString();

        // prvVal starts at 0, not at the value just shown, so a nonzero starting score is written
        // once more on the first physics step.
        prvVal          =   0;
    }
    
    void FixedUpdate()
    {
        // TEXT가 있으면
        if (score != null)
        {
             // 스코어 체크
            curVal      =   (int)NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SCORE;
            if (prvVal != curVal) {
                prvVal          =   curVal;
                strCnt          =   Convert.ToString(curVal);
                // The builder is emptied and reused to hold the new text.
                _sb.Remove (0, _sb.Length);
                _sb.Append(strCnt);
                score.text      =   _sb.ToString();
            }
        }
    }

    void OnDestroy()
    {
        _sb                     =   null;

        DestroyImmediate(score);
        score = null;
    }
}
