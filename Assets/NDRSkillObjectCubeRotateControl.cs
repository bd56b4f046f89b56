/*
 * Spins a transform each fixed step by adding x, y and z degrees to an accumulated rotation. The
 * result is applied on top of a fixed 45-degree tilt on every axis, and the added amounts are
 * never reset.
 */
using UnityEngine;

/// <summary>
/// ------------------------------------------------------------------------
/// 기능 : 
///  	- 금화 스킬 오브젝트 회전 제어
/// ------------------------------------------------------------------------
/// </summary>

public class NDRSkillObjectCubeRotateControl : MonoBehaviour 
{
    #region Public variable -----------------

    public Transform                        _trans;
    public float x;
    public float y;
    public float z;
    #endregion
    #region Private variable ----------------
    private Vector3 amountRot;
    private Vector3 defalutVec;
    #endregion

    #region private function ----------------
    void Start()
    {
        _trans.eulerAngles = Vector3.zero;
        defalutVec = new Vector3(45f, 45f, 45f);
        // amountRot starts at zero, so this keeps the zero rotation. The 45-degree offset appears
        // from the first FixedUpdate.
        _trans.eulerAngles = amountRot;
    }

    void FixedUpdate()
    {
        amountRot.x += x;
        amountRot.y += y;
        amountRot.z += z;

        // For example, with x = 1 and y = z = 0, the angles after three steps are (48, 45, 45).
        _trans.eulerAngles = defalutVec + amountRot;
    }
 
    void OnDestory()
    {
        _trans = null;
    }
    #endregion

}
