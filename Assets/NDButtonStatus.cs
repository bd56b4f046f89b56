/*
 * Switches a button between enabled and disabled, swapping its label color and image material
 * between a gray look and the originals captured at startup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDButtonStatus : MonoBehaviour
{
    public Material _matEnable;

    private Button _btn;
    private Image _img;
    private TextMeshProUGUI _txt;
    private Color _oriColor;
    private Material _oriMat;

	/// <summary>
	/// The originals are captured once here, and SetBtnEnable(true) restores these values rather
	/// than any changed later.
	/// </summary>
	private void Awake ()
    {
        _btn = gameObject.GetComponent<Button>();
        _img = gameObject.GetComponent<Image>();
        _txt = gameObject.GetComponentInChildren<TextMeshProUGUI>();

        if(_txt != null) _oriColor = _txt.color;

        if(_img != null) _oriMat = _img.material;
	}

    public void SetBtnEnable (bool enable)
    {
        if(enable) {
            _btn.interactable = true;
            if(_txt != null) _txt.color = _oriColor;
            if(_img != null) _img.material = _oriMat;
        } else {
            _btn.interactable = false;
            if(_txt != null) _txt.color = new Color32(100, 100, 100, 255);
            if(_img != null) _img.material = _matEnable;
        }

        // Rebind resets the Animator, which must be on this same GameObject.
        gameObject.GetComponent<Animator>().Rebind();
    }
}
