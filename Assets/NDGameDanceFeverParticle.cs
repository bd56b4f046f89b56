/*
 * Moves this UI element back and forth along one axis of the Parent image's rect. Its other
 * coordinate follows the parent's fill level. Child particle systems emit only while that fill is
 * above zero. The parent's size is read once in Start, so later resizing is not followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NDGameDanceFeverParticle : MonoBehaviour
{
    // 変数 ==============================

    // プライベート ------------

    Vector3 _pos = Vector3.zero;
    bool _flag;

    ParticleSystem[] _child;
    Vector2 _delta;
    RectTransform _rect;

    // シリアライズ ------------

    public Image Parent;
    public float Speed;
    public bool isVertical;

    // イベント ==============================

    void Start()
    {
        _rect = GetComponent<RectTransform>();
        _child = GetComponentsInChildren<ParticleSystem>();
        _delta = Parent.GetComponent<RectTransform>().rect.size;
    }

    void OnDestroy()
    {
		Parent = null;

        if (_child != null)
        {
			for (int i=0; i<_child.Length; i++)
            {
                _child[i] = null;
            }
		}

		_rect = null;
	}

    void Update()
    {
        for (int i=0; i < _child.Length; i++)
        {
            ParticleSystem.EmissionModule module = _child[i].emission;
            module.enabled = (Parent.fillAmount > 0.0f);
        }

        _pos = _rect.anchoredPosition3D;
        float speed = Speed * Time.deltaTime;


        if (isVertical == false)
        {
            if (_flag == false)
            {
                _pos.x -= speed;
                // _flag reverses direction at the rect's edges. For example, with width 200, x
                // bounces between -100 and 100 and may overshoot by up to one frame's step.
                if (_pos.x <= (-_delta.x / 2.0f)) _flag = true;
            }
            else
            {
                _pos.x += speed;
                if (_pos.x >= (_delta.x / 2.0f)) _flag = false;
            }

            // Maps fill 0..1 onto -height/2..+height/2. For example, fill 0.25 on a height of 200
            // gives y = -50.
            _pos.y = Parent.fillAmount * _delta.y - (_delta.y / 2.0f);
        }
        else
        {
            if (_flag == false)
            {
                _pos.y -= speed;
                if (_pos.y <= (-_delta.y / 2.0f)) _flag = true;
            }
            else
            {
                _pos.y += speed;
                if (_pos.y >= (_delta.y / 2.0f)) _flag = false;
            }

            _pos.x = Parent.fillAmount * _delta.x - (_delta.x / 2.0f);
        }
        
        _rect.anchoredPosition3D = _pos;
    }
}
