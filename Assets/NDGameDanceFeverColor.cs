/*
 * Each frame tints this mesh's first material through _TintColor with the BaseColor light's color
 * at half strength.
 */
using UnityEngine;

public class NDGameDanceFeverColor : MonoBehaviour
{
    // 変数 ==============================

    // プライベート ------------

    Material _material;
    Color _color;

    // シリアライズ ------------

    public Light BaseColor;


    // イベント ==============================

    void Start()
    {
        _material = GetComponent<MeshRenderer>().materials[0];
    }

    void OnDestroy()
    {
		_material = null;
		BaseColor = null;
	}

    void Update()
    {
        _color = BaseColor.color;
        // Dividing a Color scales alpha too, so alpha is set afterwards; white light gives (0.5,
        // 0.5, 0.5, 0.3).
        _color /= 2.0f;
        _color.a = 0.3f;
        _material.SetColor("_TintColor", _color);
    }
}
