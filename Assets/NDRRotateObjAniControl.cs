/*
 * While enabled, and only when game quality is above 1, adds rotSpeedVector to this object's Euler
 * angles every 0.04 seconds, starting from the angles it had in Start. The loop starts on enable
 * and stops on disable or destroy.
 */
using UnityEngine;
using System.Collections;

public class NDRRotateObjAniControl : MonoBehaviour
{
    public Vector3          rotSpeedVector;

    Vector3                 RotVector;

    private bool            isBaseOn            =   true;

    // Use this for initialization
    void Start ()
    {
        RotVector = this.transform.eulerAngles;
    }

    IEnumerator ObjRotate()
    {
        while (isBaseOn == true)
        {
            yield return new WaitForSeconds(0.04f);
            setRotate();
        }
    }

    void OnEnable()
    {
        isBaseOn        =   true;
        StartCoroutine ("ObjRotate");
    }

    void OnDisable()
    {
        isBaseOn        =   false;
        StopCoroutine ("ObjRotate");
    }

    void setRotate ()
    {
        if (NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_QUALITY > 1)
        {
            // RotVector keeps accumulating; for example, rotSpeedVector (0, 0, 2) gives about 50
            // degrees per second.
            RotVector +=  rotSpeedVector;
            this.transform.eulerAngles = RotVector;
        }
    }

    void OnDestroy()
    {
        isBaseOn        =   false;
        StopCoroutine ("ObjRotate");
    }
}
