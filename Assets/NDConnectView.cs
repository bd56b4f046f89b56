/*
 * Connection indicator with three images. OnCreate sets the inherited _aniEnable flag to false.
 * Each OnResume resets all three images to zero scale on x and y, and OnDestroy clears the
 * references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDConnectView : NDView
{
    [Space(10)]
    public RectTransform _trsImg;
    public RectTransform _trsImg2;
    public RectTransform _trsImg3;

    public override void OnCreate()
    {
        _aniEnable = false;
    }

    public override void OnResume()
    {
        _trsImg.localScale = new Vector3(0f, 0f, 1f);
        _trsImg2.localScale = new Vector3(0f, 0f, 1f);
        _trsImg3.localScale = new Vector3(0f, 0f, 1f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _trsImg = null;
        _trsImg2 = null;
        _trsImg3 = null;
    }
}
