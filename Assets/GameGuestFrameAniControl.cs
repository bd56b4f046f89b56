/*
 * Tints the assigned material with the current music's RGBA, scaling its 0–255 values to 0–1, or
 * uses a fixed fallback color when no music is set. While the object is enabled, a coroutine swaps
 * the material's main texture between two preloaded frames every imageChangeTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MSSound;

public class NDRGameGuestFrameAniControl : MonoBehaviour
{
    public Material material_set1;

    public float imageChangeTime;

    private float divided255 = 1f / 255f;
    private float curTime;
    private int textIdx;
    private int colorIdx;
    private Vector4 cloud_color;
    private bool gFlag;


    // Use this for initialization
    void Start()
    {
        gFlag = true;

        textIdx = 0;
        // OnEnable runs before Start, so the first wait is created before this 0.15 s value
        // replaces the inspector value.
        imageChangeTime = 0.15f;

        //Color
        if(NDGameManager.Instance.GameMusic !=  null)
        {
            float cloud_r =  (float)NDGameManager.Instance.GameMusic.RGB["R"] * divided255;
            float cloud_g = (float)NDGameManager.Instance.GameMusic.RGB["G"] * divided255;
            float cloud_b = (float)NDGameManager.Instance.GameMusic.RGB["B"] * divided255;
            float cloud_a = (float)NDGameManager.Instance.GameMusic.RGB["A"] * divided255;
            cloud_color = new Vector4(cloud_r, cloud_g, cloud_b, cloud_a);
        }
        else
        {
            cloud_color = new Vector4(1f, 0.075f, 0.55f, 1f);
        }


        material_set1.SetColor("_Color", cloud_color);

    }

    /// <summary>
    /// Loops while gFlag is set; OnDisable clears the flag and stops the coroutine by the same name
    /// it was started with.
    /// </summary>
    IEnumerator ChangeImage()
    {
        while(gFlag)
        {
            yield return new WaitForSeconds(imageChangeTime);
            setImage();
        }
    }

    private void OnEnable()
    {
        gFlag = true;
        StartCoroutine("ChangeImage");
    }

    private void OnDisable()
    {
        gFlag = false;
        StopCoroutine("ChangeImage");
    }

    private void setImage()
    {
        // The index alternates 0, 1, 0, 1, so only the first two gameGuestEffectTexture entries
        // are used.
        textIdx++;
        if(textIdx > 1)
        {
            textIdx = 0;
        }

        
        if (material_set1 != null)
        {
            material_set1.SetTexture("_MainTex", NDRPreLoadGameObjectManager.Instance.gameGuestEffectTexture[textIdx]);
        }       
    }

    private void OnDestroy()
    {
        material_set1 = null;
    }

}
