/*
 * Shows a number on a TextMeshPro label, with optional thousands commas, and can animate it like
 * an odometer. InitNumber formats the target into _strNumber. It either shows that string at once
 * or, in animated mode, shows the raw value. StartAnimation then runs runAni, which starts at the
 * rightmost character and steps the shown digit up by one every 0.03 seconds until it matches the
 * target, then moves one place left. When every position matches, extra leading characters are
 * trimmed and the optional handler is called.
 */
using System;
using UnityEngine;
using TMPro;
public class dTMNum : MonoBehaviour
{
    public delegate void ResponseHandler();

    private TextMeshProUGUI _txtNum = null;

    private string _strNumber = "0";
    private string _strNumberAni = "0";
    private long _number = 0;
    private long _numberAni = 0;
    private int _curPos = 0;

    public bool _isAni = false;
    public bool _isComma = false;

    protected ResponseHandler _responseHandler = null;

    public long Number { get { return _number; } set { _number = value; } }
    public bool IsAni { get { return _isAni; } set { _isAni = value; } }

    void Awake()
    {
        _txtNum = GetComponent<TextMeshProUGUI>();
    }

    public void InitNumber(int number)
    {
        InitNumber(number, _isAni, _isComma);
    }

    public void InitNumber(long number)
    {
        InitNumber(number, _isAni, _isComma);
    }

    public void InitNumber(long number, bool animation, bool comma)
    {
        StopAllCoroutines();
        _txtNum = GetComponent<TextMeshProUGUI>();
        _number = number;
        _numberAni = number;

        _isAni = animation;
        _isComma = comma;

        if (_isComma)
        {
            _strNumber = getComma(number);
        }
        else
        {
            _strNumber = number.ToString();
        }

        // In animated mode _strNumberAni keeps the previously shown string, which becomes the
        // starting point of the next animation.
        if (_isAni)
        {
            _txtNum.text = _numberAni.ToString();
        }
        else
        {
            _txtNum.text = _strNumber;
            _strNumberAni = _strNumber;
        }
    }

    public void StartAnimation(long number, ResponseHandler handler)
    {
        _responseHandler = handler;
        // _curPos counts characters from the right, with 1 meaning the last character.
        _curPos = 1;
        InitNumber(number, true, _isComma);

        runAni();
    }

    public void StartAnimation(int number)
    {
        StartAnimation(number, null);
    }


    private void runAni()
    {
        string curNumber = _strNumber.Substring(_strNumber.Length - _curPos, 1);
        int numberIndex = _strNumberAni.Length - _curPos;
        // When the target is longer than the shown string, the shown string is left-padded with a
        // "0" or "," to give the current position a slot.
        if (numberIndex < 0)
        {
            if (curNumber == ",")
            {
                _strNumberAni = "," + _strNumberAni;
            }
            else
            {
                _strNumberAni = "0" + _strNumberAni;
            }

            numberIndex = 0;
        }

        if (curNumber != ",")
        {
            try
            {
                int number = 0;
                if (!int.TryParse(curNumber, out number))
                {
                    number = 0;
                }

                int numberAni = 0;
                if (!int.TryParse(_strNumberAni.Substring(numberIndex, 1), out numberAni))
                {
                    numberAni = 0;
                }

                // Digits only roll upward and wrap from 9 to 0, so moving 8 to 2 shows 9, 0, 1, 2
                // over four ticks before advancing.
                if (number != numberAni)
                {
                    numberAni += 1;
                    if (numberAni > 9)
                    {
                        numberAni = 0;
                    }

                    _strNumberAni = _strNumberAni.Remove(numberIndex, 1);
                    _strNumberAni = _strNumberAni.Insert(numberIndex, numberAni.ToString());
                }
                else
                {
                    _curPos += 1;
                }
            }
            catch (Exception e)
            {
                dLog.Debug(e);
            }
        }
        else
        {
            _strNumberAni = _strNumberAni.Remove(numberIndex, 1);
            _strNumberAni = _strNumberAni.Insert(numberIndex, ",");
            _curPos += 1;
        }

        _txtNum.text = _strNumberAni;

        // Finished once _curPos passes the target's length. For example, a shown "1,234" with
        // target "56" becomes "1,256" after the walk, and trimming the 3 extra leading characters
        // leaves "56".
        if (_strNumber.Length < _curPos)
        {
            if (_strNumber.Length < _strNumberAni.Length)
            {
                int upperCount = _strNumberAni.Length - _strNumber.Length;
                _strNumberAni = _strNumberAni.Remove(0, upperCount);
                _txtNum.text = _strNumberAni;
            }

            if (_responseHandler != null)
            {
                _responseHandler();
            }
        }
        else
        {
            StartCoroutine(dTimer.Start(0.03f, false, (int repeatCount, dTimer runTimer) =>
            {
                runAni();
            }));
        }
    }

    private string getComma(long number)
    {
        // Zero and negative numbers both format as "0".
        if (number <= 0)
        {
            return "0";
        }

        String toStr = number.ToString();
        String retStr = string.Empty;
        long num = number;
        // Emits one digit per power of ten from the highest, plus a comma whenever the remaining
        // digit count is a multiple of three, so 1234567 becomes "1,234,567".
        for (int i = 1, cnt = toStr.Length; i < cnt + 1; i++)
        {
            long pos = (long)power(cnt - i);
            String ns = (num / pos).ToString();
            retStr += ns;
            if (i < cnt && ((cnt - i) % 3) == 0)
            {
                retStr += ",";
            }
            num = num % pos;
        }

        return retStr;
    }

    private ulong power(int y)
    {
        // Computes 10^y by recursion; for a long's digit count y is at most 18, which fits in
        // ulong.
        return (ulong)((y == 0) ? 1 : 10 * power(y - 1));
    }
}
