/*
 * Shows a countdown gauge on this object's Image. Each time the object is re-enabled after Start,
 * a cooldown animation restarts and the fill falls from 1 toward 0 over RemainTime seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NDGameDanceFeverButton : MonoBehaviour
{
    // 変数 ==============================

    // パブリック ------------

    public float RemainTime;

    // プライベート ----------

    float _deltaTime;
    Image _feverImage;
    bool _init;


    // イベント ==============================

    void Start()
    {
        _feverImage = GetComponent<Image>();
        _feverImage.fillAmount = 0.0f;
        gameObject.SetActive(false);

        _init = true;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on first activation, when _feverImage is still unassigned, so
        // _init skips the reset then.
        if (_init == true)
        {
            GetComponent<Animation>().Play("minigame_ui_button_fever_cooltime", PlayMode.StopAll);
            _feverImage.fillAmount = 0.0f;
            _deltaTime = 0.0f;
        }
    }

    void OnDestroy()
    {
		_feverImage = null;
	}

    void Update()
    {
        _feverImage.fillAmount = 1.0f - (_deltaTime / RemainTime);
        _deltaTime += Time.smoothDeltaTime;
    }
}
