/*
 * Shows the collected gift-note count from NDRJudgeDataCheckManager in a text label. Start sets
 * the label once, and FixedUpdate rewrites it only when the polled count differs from the last
 * value shown.
 */
using System;
using System.Text;
using static MSSound;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class NDRGiftNoticeAniControl : MonoBehaviour
{
    public TextMeshProUGUI _txtGiftCnt;

    private int prvVal;
    private StringBuilder _sb;
    private int curVal;
    private string strCnt;
    void Start()
    {
        _sb = new StringBuilder(string.Empty);
        curVal = NDRJudgeDataCheckManager.Instance.GIFT_NOTE_GET_CNT;
        strCnt = System.Convert.ToString(curVal);
        _sb.Append(strCnt);      
        _txtGiftCnt.text = string.Empty + _sb.ToString();
        // prvVal starts at 0 rather than the shown count, so a nonzero starting count is written
        // once more on the first physics step.
        prvVal = 0;
    }

    void FixedUpdate()
    {
        curVal = NDRJudgeDataCheckManager.Instance.GIFT_NOTE_GET_CNT;
        if (prvVal != curVal)
        {
            prvVal = curVal;
            strCnt = System.Convert.ToString(curVal);
            _sb.Remove(0, _sb.Length);
            _sb.Append(strCnt);
            _txtGiftCnt.text = _sb.ToString();           
        }
    }


    private void OnDestory()
    {
        _sb = null;
        UnityEngine.Object.DestroyImmediate(_txtGiftCnt);
        _txtGiftCnt = null;
    }
}
