/*
 * Draws a number as a row of sprite images, one child per character, and can animate from the old
 * value to a new one. initNumberFinal rebuilds the children at once, loading each sprite by type
 * prefix and character from Resources or from a sprite sheet. The Sprite[] overload draws only
 * digits, taken from a supplied array. startAnimation walks the new string from its last character
 * and rolls each place's digit one step per 0.03 seconds until it matches. It then drops leftover
 * places and calls the callback.
 */
using UnityEngine;

public class dNumber : MonoBehaviour
{	
    public delegate void CallBackFunc();
	
	public double	_number;		// 그리는 숫자
	public bool		_isComma;		// , 출력 여부
	public bool		_isAnimation;	// 에니메이션 여부
	public bool		_isDrawGizmos;	// 에디터일때 갱신을 위한 체크용.
	public string	_type = string.Empty;	// 어떤 숫자인지..
	
    float _totalWidth = 0;
    string _numberString = "0";
    string _preNumberString = "0";

    double _preNumber = 0;
    int _curPosition = 0;
    int _curPositionStep = 0;

    protected CallBackFunc _callBack = null;

	public string NumberString { get { return _numberString; } }
	public string Type { get { return _type; } }
	
    /// <summary>
    /// Children are named from the rightmost character (0 is the units digit), and each is moved to
    /// the front so the hierarchy reads left to right. runAnimation and remainPosDelete find
    /// children by these names.
    /// </summary>
    void initNumberFinal(ulong numberInt, string type, bool isComma, bool isAnimation)
    {
		// 이전거 삭제.
		for(int i=transform.childCount-1; i >=0 ; --i)
		{
			// DestroyImmediate covers the editor-refresh case the gizmo flag marks. Otherwise
			// Destroy defers removal to the end of the frame.
			if(_isDrawGizmos)
			{
				DestroyImmediate(transform.GetChild(i).gameObject);
			}
			else
			{
				Destroy (transform.GetChild(i).gameObject);
			}
		}
		
		_type = type;
		_totalWidth = 0;
		_isComma = isComma;
		_isAnimation = isAnimation;
        _number = numberInt;
		
        if (_isComma == true)
        {
            _numberString = getComma(numberInt);
        }
        else
        {
            _numberString = numberInt.ToString();
        }
		
		// In animation mode the old children are removed and the string stored, but nothing is
		// drawn. runAnimation creates the images as it goes.
		if(_isAnimation)
		{
			return;
		}
		
        float height = 0;
		for(int i=0; i < _numberString.Length; ++i)
		{
			char szStr = _numberString[_numberString.Length-1 - i];
			
			GameObject obj = new GameObject(i.ToString());
			UnityEngine.UI.Image image = obj.AddComponent<UnityEngine.UI.Image>();
			Sprite loadSprite = Resources.Load<Sprite>(string.Format("Number/{0}_{1}", type, szStr));
            if (loadSprite == null)
            {
                loadSprite = dUtils.GetSpriteFindInTexture("Number/tex_"+type, type + "_" + szStr);
            }
			
			image.sprite = loadSprite;
			image.SetNativeSize();
			image.transform.SetParent(transform, false);
			image.transform.SetAsFirstSibling();
			
			UnityEngine.UI.LayoutElement layoutEle = obj.AddComponent<UnityEngine.UI.LayoutElement>();
			layoutEle.preferredHeight = image.preferredHeight;
			
			_totalWidth += image.preferredWidth;
			if(image.preferredHeight > height)
				height = image.preferredHeight;
		}

        GetComponent<RectTransform>().sizeDelta = new Vector2(_totalWidth, height);
    }

    bool testEnd = true;

    /// <summary>
    /// Takes digit sprites indexed 0 to 9 and skips commas without drawing them. Children are added
    /// left to right and named by their string index, so a comma still uses up an index. A digit
    /// beyond the array's length gets a null sprite.
    /// </summary>
    public void initNumber(ulong numberInt, Sprite[] sprites, bool isComma)
    {
        testEnd = true;
        _totalWidth = 0;

        // 이전거 삭제.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            if (_isDrawGizmos)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
            else
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
		
        if (isComma == true)
        {
            _numberString = getComma(numberInt);
        }
        else
        {
            _numberString = numberInt.ToString();
        }

        float height = 0;
        for (int i = 0; i < _numberString.Length; ++i)
        {
            char szStr = _numberString[i];
            if (!char.IsDigit(szStr))
                continue;

            GameObject obj = new GameObject(i.ToString());
            UnityEngine.UI.Image image = obj.AddComponent<UnityEngine.UI.Image>();
            int number = int.Parse(szStr.ToString());

            Sprite loadSprite = null;
            if (number < sprites.Length)
                loadSprite = sprites[number];

            image.sprite = loadSprite;
            image.SetNativeSize();
            image.transform.SetParent(transform, false);

            UnityEngine.UI.LayoutElement layoutEle = obj.AddComponent<UnityEngine.UI.LayoutElement>();
            layoutEle.preferredHeight = image.preferredHeight;

            _totalWidth += image.preferredWidth;
            if (image.preferredHeight > height)
                height = image.preferredHeight;
        }

        GetComponent<RectTransform>().sizeDelta = new Vector2(_totalWidth, height);
    }

    /// <summary>
    /// A negative int is converted unchecked, so -1 becomes 18446744073709551615.
    /// </summary>
    public void initNumber(int numberInt)
    {
        initNumber((ulong)numberInt, _type, _isComma, _isAnimation);
    }

    public void initNumber(ulong numberInt)
    {
        initNumber(numberInt, _type, _isComma, _isAnimation);
    }

    public void initNumber(int numberInt, bool isAnimation)
    {
		// 라이프 같은 경우 에니메이션을 돌릴 필요가 없다.
        initNumber((ulong)numberInt, _type, _isComma, isAnimation);
    }

    public void initNumber(ulong numberInt, string type, bool isComma, bool isAnimation)
    {
        testEnd = true;
		initNumberFinal(numberInt, type, isComma, isAnimation);
    }

    /// <summary>
    /// The string currently drawn becomes the starting point, and each place rolls from its digit
    /// there.
    /// </summary>
    public void startAnimation(double number, CallBackFunc func)
    {
        _preNumberString = _numberString;
        _preNumber = _number;
        _number = number;
        _callBack = func;

        if(_isComma)
        {
            // The comma form truncates the double to ulong. The plain form uses the double's own
            // ToString.
            _numberString = getComma((ulong)_number);
        }
        else
        {
            _numberString = number.ToString();
        }


        _curPosition = _numberString.ToString().Length - 1;
        _curPositionStep = 0;
        _objIndex = 0;
        runAnimation();
    }

    public void startAnimation(int number, CallBackFunc func)
    {
        startAnimation((double)number, func);
    }

    /// <summary>
    /// _prePosNumber is the digit currently shown at the active place. _objIndex is the child name
    /// for that place, counting from the right.
    /// </summary>
    int _prePosNumber = 0;
    int _objIndex = 0;
    private void runAnimation()
    {
        bool isComplate = false;

        // All places are done: remove images left over from a longer previous number, then report
        // completion.
        if(_curPosition < 0)
        {
            remainPosDelete();

            if( _callBack != null )
            {
                _callBack();
            }
            return;
        }

        string szStr = _numberString[_curPosition].ToString();
        string showNumber = string.Empty;

        if (szStr != ",")
        {
            // After the first tick, each step rolls the shown digit, and the place completes once
            // it reaches the target. Example, 128 to 135: units show 8, then 9, 0, 1, 2, 3, 4, 5
            // over seven timed steps. Tens then go from 2 to 3, and hundreds already match and are
            // skipped.
            if (_curPositionStep > 0)
            {
                chkNumberIncrease();
                int intNum = System.Convert.ToInt32(szStr);
                if (_prePosNumber == intNum)
                {
                    showNumber = szStr;
                    isComplate = true;
                }
                else
                {
                    showNumber = _prePosNumber.ToString();
                    isComplate = false;
                }
            }
            else
            {
                // First tick for this place: show the old number's digit at the same place value,
                // and finish at once if it already equals the new digit.
                _prePosNumber = getPreNumberByPos(_curPosition);
                showNumber = _prePosNumber.ToString();
                isComplate = isSkipNumber(_curPosition);
            }
        }
        else
        {
            showNumber = ",";
            isComplate = true;
        }

        // The child for this place is reused when it exists. A new place gets a fresh image placed
        // first, which widens the row.
        Transform child = transform.FindChild(_objIndex.ToString());
        Sprite loadSprite = Resources.Load<Sprite>(string.Format("Number/{0}_{1}", _type, showNumber));
        if (loadSprite == null)
        {
            loadSprite = dUtils.GetSpriteFindInTexture("Number/tex_" + _type, _type + "_" + showNumber);
        }

        if (child != null)
        {
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            image.sprite = loadSprite;
            image.SetNativeSize();
        }
        else
        {
            GameObject obj = new GameObject(_objIndex.ToString());
            UnityEngine.UI.Image image = obj.AddComponent<UnityEngine.UI.Image>();
            image.sprite = loadSprite;
            image.SetNativeSize();
            image.transform.SetParent(transform, false);
            image.transform.SetAsFirstSibling();

            UnityEngine.UI.LayoutElement layoutEle = obj.AddComponent<UnityEngine.UI.LayoutElement>();
            layoutEle.preferredHeight = image.preferredHeight;

            _totalWidth += image.preferredWidth;
            GetComponent<RectTransform>().sizeDelta = new Vector2(_totalWidth, image.preferredHeight);
        }

        // Completed places advance at once, through recursion in the same frame. An unfinished
        // place resumes after a 0.03-second timer.
        if (isComplate)
        {
            _curPosition--;
            _curPositionStep = 0;
            _prePosNumber = 0;
            _objIndex++;
            runAnimation();
        }
        else
        {
            _curPositionStep++;

            StartCoroutine(dTimer.Start(0.03f, false, delegate(int repeatCount, dTimer runTimer)
            {
                runAnimation();
            }));
        }
    }
	
	private void chkNumberIncrease()
	{
		// The direction follows the whole value. If the new number is at least the old one, every
		// digit counts up with 9 wrapping to 0; otherwise every digit counts down with 0 wrapping
		// to 9.
		if(_number >= _preNumber)
		{
			_prePosNumber++;
			if(_prePosNumber > 9)
				_prePosNumber = 0;
		}
		else
		{
			_prePosNumber--;
			if(_prePosNumber < 0)
				_prePosNumber = 9;
		}
	}

    /// <summary>
    /// Children are numbered from the right, so names nowLength to preLength-1 are the old number's
    /// leftmost places, which the new one lacks. For example, going from "1234" to "99" removes
    /// children 2 and 3.
    /// </summary>
    private void remainPosDelete()
    {
        int preLength = _preNumberString.Length;
        int nowLength = _numberString.Length;
        if (nowLength < preLength)
        {
            for (int i = nowLength; i < preLength; ++i)
            {
                Transform child = transform.FindChild(i.ToString());
                if (child != null)
                {
                    float width = child.GetComponent<UnityEngine.UI.Image>().preferredWidth;
                    _totalWidth -= width;
                    GetComponent<RectTransform>().sizeDelta = new Vector2(_totalWidth, child.GetComponent<UnityEngine.UI.Image>().preferredHeight);
                    Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Aligns places by value from the right. With new "135" and old "28", position 0 has realIndex
    /// 2 and preNumPos -1, so that place starts from 0. An old value of "0" also starts every place
    /// from 0.
    /// </summary>
    private int getPreNumberByPos(int position)
    {
        /// 현재 자릿수로 되돌려준다.
        int realIndex = _numberString.Length - 1 - position;
        int preNumPos = _preNumberString.Length - 1 - realIndex;
        if (preNumPos < 0)
            return 0;

        if (_preNumberString == "0")
            return 0;

        int outNumber = System.Convert.ToInt32(_preNumberString[preNumPos].ToString());
        return outNumber;
    }
	
	/// <summary>
	/// Uses the same alignment as getPreNumberByPos. A place the old number lacks is never skipped,
	/// so it rolls up from 0.
	/// </summary>
	private bool isSkipNumber(int position)
	{
		int realIndex = _numberString.Length - 1 - position;
        int preNumPos = _preNumberString.Length - 1 - realIndex;
        if (preNumPos < 0)
            return false;
		
		string szStr = _preNumberString[preNumPos].ToString();
		string szStr2 = _numberString[position].ToString();
		if(szStr == szStr2)
		{
			return true;
		}
		
		return false;
	}

    /// <summary>
    /// Emits one digit per place from the highest down, adding a comma after any place whose
    /// remaining count is a multiple of three. For example, 1234567 gives "1", a comma with 6
    /// places left, "234", a comma with 3 left, then "567": "1,234,567".
    /// </summary>
    private string getComma(ulong numberInt)
    {
        if (numberInt <= 0)
            return "0";

        string numberString = numberInt.ToString();
        string outString = string.Empty;
        ulong subNumberInt = numberInt;
        {
            // 3 - 2 - 1 - 0
            int posMax = numberString.Length;
            for (int pos = 1; pos < posMax + 1; ++pos)
            {
                ulong pow = power(posMax - pos);
                string str = (subNumberInt / pow).ToString();
                outString += str;

                if (pos < posMax && (posMax - pos) % 3 == 0)
                    outString += ",";

                subNumberInt = subNumberInt % pow;
            }
        }
        return outString;
    }

    /// <summary>
    /// Returns 10 to the power y by recursion. A ulong holds up to y = 19, which covers the 20
    /// digits of the largest ulong.
    /// </summary>
    private ulong power(int y)
    {
        return y == 0 ? 1 : 10 * power(y - 1);
    } 
}
