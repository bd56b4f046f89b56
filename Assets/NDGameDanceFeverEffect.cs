/*
 * Pulses this Image's alpha up from 0 to 1 and back down as a triangle wave. With Speed 1, one
 * full cycle takes two seconds of game time.
 */
using UnityEngine;
using UnityEngine.UI;

public class NDGameDanceFeverEffect : MonoBehaviour
{
    // 変数 ==============================

    // プライベート ------------

    Image _image;
    Color _color;

    // シリアライズ ------------

    public float Speed = 1.0f;


    // イベント ==============================

    void Start()
    {
        _image = GetComponent<Image>();
        _color = Color.white;
    }

    void OnDestroy()
    {
		_image = null;
	}

    void Update()
    {
        _color.a = Mathf.PingPong(Time.time * Speed, 1.0f);
        _image.color = _color;
    }
}
