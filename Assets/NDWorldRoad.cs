/*
 * A road segment in a looping track. It fills its sides with random building dioramas and recycles
 * itself ahead of the last segment once the main doll is far past it. When the doll turns to a
 * side, it flips a building and shows a prefab inside it. Two-way segments hold one building per
 * side, and four-way segments hold two, above and below. _isLightOn and _isSelfie persist so
 * rebuilt buildings keep the current light and vertical flip. NDWorldManager reads ThisWay and the
 * anchor arrays and calls the building methods.
 */
using UnityEngine;

public class NDWorldRoad : NDWorld
{
    [Header("GameObject")]
    public GameObject[] _Diorama;
    public GameObject _LeftBuild;
    public GameObject _RightBuild;
    /// <summary>
    /// Anchor transforms assigned in the inspector, used by NDWorldManager as walking destinations.
    /// They are separate from the spawned instances in _leftBuilding and _rightBuilding.
    /// </summary>
    public Transform[] LeftBuilding;
    public Transform[] RightBuilding;

    GameObject[] _leftBuilding;
    GameObject[] _rightBuilding;

    /// <summary>
    /// The prefab instance currently parented under a flipped building. It stays null until the
    /// first non-forward ReverseBuilding call.
    /// </summary>
    GameObject _showBuilding;

    public enum Way
    {
        TWO,
        FOUR
    }

    public Way ThisWay;
    [Header("Values")]
    public bool CanMove = true;

    bool _isLightOn;
    bool _isSelfie;

    void Awake()
    {
        // Slot count per side: 1 for two-way, 2 for four-way. RandomBuild fills these slots by
        // index.
        int count = ThisWay == Way.TWO ? 1 : 2;

        _leftBuilding = new GameObject[count];
        _rightBuilding = new GameObject[count];

        RandomBuild();
    }

    protected override void reset()
    {
        RandomBuild();
    }

    public void RandomBuild()
    {
        // With no dioramas the existing buildings are kept.
        if (_Diorama.Length == 0)
        {
            return;
        }

        // Iterates backwards while destroying children that have NDWorldBuilding. Destroy takes
        // effect at the end of the frame, so the child count does not shift during the loop.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Transform child = transform.GetChild(i);
            if (child.GetComponent<NDWorldBuilding>())
            {
                Destroy(child.gameObject);
            }
        }

        if (ThisWay == Way.TWO)
        {
            for (int i = 0; i < 2; ++i)
            {
                int index = Random.Range(0, _Diorama.Length);

                // Even i is the left building at x = -5, and odd i is the right building at x =
                // +5.
                Vector3 pos = new Vector3(i % 2 == 0 ? -5 : 5, 0, 0);

                GameObject obj = Instantiate(_Diorama[index]) as GameObject;
                // Set before SetParent(..., false), which keeps the value as the local offset
                // under this segment.
                obj.transform.localPosition = pos;
                Vector3 scale = new Vector3(1.25f, 1.25f, 1.25f);

                if (i % 2 != 0)
                {
                    _rightBuilding[0] = obj;
                    // The right side is mirrored by negating x, giving a scale of (-1.25, 1.25,
                    // 1.25).
                    scale.x *= -1.0f;
                }
                else
                {
                    _leftBuilding[0] = obj;
                }

                if (_isSelfie == true)
                {
                    scale.y *= -1.0f;
                }

                obj.transform.localScale = scale;
                obj.transform.SetParent(transform, false);

                // New buildings start with the segment's current light state, so each diorama
                // prefab needs an NDWorldBuilding.
                obj.GetComponent<NDWorldBuilding>().TurnLight(_isLightOn);
            }
        }
        else if (ThisWay == Way.FOUR)
        {
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 2; ++j)
                {
                    int index = Random.Range(0, _Diorama.Length);

                    Vector3 pos = Vector3.zero;
                    pos.x = i % 2 == 0 ? -5 : 5;
                    // j = 0 sits at y = +5 and j = 1 at y = -5, and both are stored at slot j.
                    pos.y = j % 2 == 0 ? 5 : -5;

                    GameObject obj = Instantiate(_Diorama[index])as GameObject;
                    obj.transform.localPosition = pos;
                    Vector3 scale = new Vector3(1.25f, 1.25f, 1.25f);

                    if (i % 2 != 0)
                    {
                        _rightBuilding[j] = obj;
                        scale.x *= -1.0f;
                    }
                    else
                    {
                        _leftBuilding[j] = obj;
                    }

                    if (_isSelfie == true)
                    {
                        scale.y *= -1.0f;
                    }

                    obj.transform.localScale = scale;
                    obj.transform.SetParent(transform, false);

                    obj.GetComponent<NDWorldBuilding>().TurnLight(_isLightOn);
                }
            }
        }
    }

    /// <summary>
    /// First tweens any previously shown building's parent back to normal scale over one second,
    /// then destroys the shown instance. For LEFT or RIGHT, it flips the opposite-side building at
    /// index by negating its z scale and attaches a fresh prefab to it. index must be 0 for two-way
    /// segments and 0 or 1 for four-way segments.
    /// </summary>
    public void ReverseBuilding(NDDoll.LookAt look, int index = 0)
    {
        if (_showBuilding != null)
        {
            Vector3 hideScale = new Vector3(1.25f, 1.25f, 1.25f);
            foreach (GameObject obj in _rightBuilding)
            {
                // The shown instance's parent tells which side it is on. A right-side parent needs
                // the mirrored x scale to restore.
                if (obj.transform == _showBuilding.transform.parent)
                {
                    hideScale = new Vector3(-1.25f, 1.25f, 1.25f);
                    break;
                }
            }

            // oncompleteparams holds the current instance even though _showBuilding is reassigned
            // below, so the callback destroys the old one.
            iTween.ScaleTo(_showBuilding.transform.parent.gameObject, iTween.Hash("islocal", true, "scale", hideScale, "time", 1.0f, "easetype", iTween.EaseType.easeInOutBack, "oncomplete", "reverseFinished", "oncompletetarget", gameObject, "oncompleteparams", _showBuilding));
        }

        if (look != NDDoll.LookAt.FORWARD)
        {
            GameObject obj = look == NDDoll.LookAt.LEFT ? _rightBuilding[index] : _leftBuilding[index];
            GameObject prefab = look == NDDoll.LookAt.LEFT ? _RightBuild : _LeftBuild;

            // A negative z scale flips the building toward the road. The x sign keeps the right
            // side mirrored.
            Vector3 showScale = look == NDDoll.LookAt.LEFT ? new Vector3(-1.25f, 1.25f, -1.25f) : new Vector3(1.25f, 1.25f, -1.25f);

            iTween.ScaleTo(obj, iTween.Hash("islocal", true, "scale", showScale, "time", 1.0f, "easetype", iTween.EaseType.easeInOutBack));

            _showBuilding = Instantiate(prefab) as GameObject;
            _showBuilding.transform.SetParent(obj.transform, false);
        }
    }
    void reverseFinished(GameObject hideBuilding)
    {
        Destroy(hideBuilding);
    }

    /// <summary>
    /// Stores the state for future RandomBuild calls and skips empty slots.
    /// </summary>
    public void TurnLightBuilding(bool isOn)
    {
        _isLightOn = isOn;

        for (int i = 0; i < _leftBuilding.Length; ++i)
        {
            if (_leftBuilding[i] != null)
            {
                _leftBuilding[i].GetComponent<NDWorldBuilding>().TurnLight(isOn);
            }
        }

        for (int i = 0; i < _rightBuilding.Length; ++i)
        {
            if (_rightBuilding[i] != null)
            {
                _rightBuilding[i].GetComponent<NDWorldBuilding>().TurnLight(isOn);
            }
        }
    }

    /// <summary>
    /// Changes only the y scale, so side mirroring and any z flip are kept.
    /// </summary>
    public void RotateBuilding(bool isSelfie)
    {
        _isSelfie = isSelfie;

        for (int i = 0; i < _leftBuilding.Length; ++i)
        {
            if (_leftBuilding[i] != null)
            {
                Vector3 scale = _leftBuilding[i].transform.localScale;

                scale.y = isSelfie ? -1.25f : 1.25f;

                _leftBuilding[i].transform.localScale = scale;
            }
        }

        for (int i = 0; i < _rightBuilding.Length; ++i)
        {
            if (_rightBuilding[i] != null)
            {
                Vector3 scale = _rightBuilding[i].transform.localScale;
                scale.y = isSelfie ? -1.25f : 1.25f;

                _rightBuilding[i].transform.localScale = scale;
            }
        }
    }

    /// <summary>
    /// Recycling: when the doll is level with or ahead of this segment on z and more than 50 units
    /// away, the segment jumps ahead of LoopLastObject and rebuilds.
    /// </summary>
    void Update()
    {
        if (CanMove)
        {
            NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;

            if (doll == null)
            {
                return;
            }

            Vector3 targetPos = doll.transform.position;
            Vector3 thisPos = transform.position;

            Vector3 dir = (targetPos - thisPos).normalized;

            float dist = Vector3.Distance(targetPos, thisPos);

            if (dir.z >= 0)
            {
                if (dist > 50)
                {
                    Transform lastObj = NDDataManager<NDWorldManager>.Instance.LoopLastObject.transform;

                    // Gap to the previous front segment: 5 for two-way and 15 for four-way, plus 5
                    // if the front segment is four-way. A two-way segment after a four-way one at
                    // z = 100 goes to z = 110.
                    int zPos = transform.GetComponent<NDWorldRoad>().ThisWay == NDWorldRoad.Way.TWO ? 5 : 15;

                    if (lastObj.GetComponent<NDWorldRoad>().ThisWay == NDWorldRoad.Way.FOUR)
                    {
                        zPos += 5;
                    }

                    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, lastObj.localPosition.z + zPos);
                    NDDataManager<NDWorldManager>.Instance.LoopLastObject = gameObject;

                    reset();
                }
            }
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
		// Matches only the exact name, so the cloned friend dolls do not change the current
		// segment.
		if (other.name == "MainDoll")
		{
			NDDataManager<NDWorldManager>.Instance.ColliderLastObject = this;
		}
    }
}
