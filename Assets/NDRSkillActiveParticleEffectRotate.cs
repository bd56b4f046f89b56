/*
 * Spins a UI particle holder around its Z axis while one skill is in its active state. Each
 * FixedUpdate looks up this object's skill type in the status list of NDRGameSkillDataManager.
 * While that status is RSS_ACTIVE, it shows the particle object and advances the angle; otherwise
 * it hides the particle object and holds the angle.
 */
using UnityEngine;

/// <summary>
/// ------------------------------------------------------------------------
/// 기능 : 
///    - 맥시멈 버프 상태일 때 파티클 오브젝트 회전 로직
/// ------------------------------------------------------------------------
/// </summary>



public class NDRSkillActiveParticleEffectRotate : MonoBehaviour 
{
    #region Public variable -----------------

    public RectTransform                _objRect;

    public GameObject                   _objParcticle;

    public float speed;
    #endregion
    #region Private variable ----------------
    private Vector3 rotVector;
    /// <summary>
    /// Accumulated Z angle in degrees. It is not reset when the skill leaves the active state, so
    /// the spin resumes from the last angle.
    /// </summary>
    private float _rotZ;

    public NDRGameSkillData.R_SKILL_TYPE curSkillType;    
    #endregion

    #region 함수 ---------------
    void Start()
    {
        _rotZ = 0.0f;
        rotVector = Vector3.zero;
    }

    void FixedUpdate()
    {
        // The status list is indexed by the enum value minus one. For example, a type value of 1
        // reads slot 0. A value of 0 gives -1, and the component then does nothing, not even
        // hiding the particle.
        int skillIndex = (int)curSkillType - 1;
        if (skillIndex >= 0)
        {
            if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.EACH_SKILL_STATUS[skillIndex] == NDRGameSkillData.R_SKILL_STATUS.RSS_ACTIVE)
            {
                _objParcticle.gameObject.SetActive(true);
                // Adds speed once per fixed step. For example, with speed 2, the angle reaches 180
                // degrees after 90 steps.
                _rotZ += (speed * 1);
                rotVector.z = _rotZ;
                _objRect.eulerAngles = rotVector;
            }
            else
            {
                _objParcticle.gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        if(_objRect != null)
        {
            Destroy(_objRect);
            _objRect = null;
        }

        if(_objParcticle != null)
        {
            Destroy(_objParcticle);
            _objParcticle = null;
        }
    }
    #endregion

}
