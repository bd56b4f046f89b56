/*
 * Shows one background camera object only while any skill is active, checking the shared skill
 * data on each physics step, and destroys that object when this component is destroyed.
 */
using UnityEngine;

public class NDRGameSkillBGCameraControl : MonoBehaviour
{
    public GameObject       camera;
    
    void FixedUpdate()
    {
        if (NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_ANY_SKILL_ACTIVE == true)
        {
            if (camera != null)
            {
                camera.SetActive(true);
            }
        }
        else
        {
            if (camera != null)
            {
                camera.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        DestroyImmediate(camera);
        camera = null;
    }
}
