/*
 * Shows the collected coin-note count from NDRJudgeDataCheckManager in a text label. Start writes
 * the number once, and each physics step polls it again and rewrites the label only when it
 * differs from the last value shown.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;

public class NDRCoinNoticeControl : MonoBehaviour
{
    public TextMeshProUGUI _txtCoinCnt;

    private int prvVal;
    private StringBuilder _sb;
    private int curVal;
    private string strCnt;
    void Start()
    {        
        _sb = new StringBuilder(string.Empty);
        curVal = NDRJudgeDataCheckManager.Instance.COIN_NOTE_GET_CNT;
        strCnt = System.Convert.ToString(curVal);
        _sb.Append(strCnt);
        _txtCoinCnt.text = _sb.ToString();
        // prvVal starts at 0 rather than the shown count, so a nonzero starting count is written
        // once more on the first physics step.
        prvVal = 0;
    }

    void FixedUpdate()
    {
        curVal = NDRJudgeDataCheckManager.Instance.COIN_NOTE_GET_CNT;
        if (prvVal != curVal)
        {
            prvVal = curVal;
            strCnt = System.Convert.ToString(curVal);
            _sb.Remove(0, _sb.Length);
            _sb.Append(strCnt);
            _txtCoinCnt.text = _sb.ToString();            
        }
    }

    private void OnDestroy()
    {
        _sb = null;
        UnityEngine.Object.DestroyImmediate(_txtCoinCnt);
        _txtCoinCnt = null;
    }
}
