/*
 * Data-only component that holds the sky camera and its hue, saturation and lightness values.
 */
using UnityEngine;

/// <summary>
/// 空（スカイボックス）を描くカメラと、その色相・彩度・明度（時間帯の色）
/// </summary>
public class skybox : MonoBehaviour
{
    public Camera SkyboxCamera;
    public float HueValue;
    public float SaturationValue;
    public float LightnessValue;
}
