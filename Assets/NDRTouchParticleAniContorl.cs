/*
 * Plays a short growing burst on a legacy ellipsoid particle emitter after each touch. A touch
 * resets the particle size to 1 and shows the object, and each later step grows the size until it
 * passes 3, at which point the object is hidden.
 */
using UnityEngine;

public class NDRTouchParticleAniContorl : MonoBehaviour
{
    public GameObject _objTouchParticleAni;

    private EllipsoidParticleEmitter obj;
    
    void Start()
    {
        obj = _objTouchParticleAni.GetComponent<EllipsoidParticleEmitter>();
        obj.maxSize = 3.0f;
        obj.minSize = 3.0f;
        _objTouchParticleAni.SetActive(false);
    }
    
    void FixedUpdate()
    {
        // -> First tab about targetObj.
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TOUCHED_BEGIN)
        {
            _objTouchParticleAni.SetActive(true);
            obj.maxSize = 1.0f;
            obj.minSize = 1.0f;
        }
        else
        {
            // Do Nothing. -> Oppositely progress.
        }

        // From a touch, maxSize goes 1.3, 1.6 and so on up to 3.1 over seven steps, and the eighth
        // step hides the object; by then minSize has reached 1.7.
        if (obj.maxSize > 3.0f)
        {
            _objTouchParticleAni.SetActive(false);
        }
        else
        {
            obj.maxSize = obj.maxSize + 0.3f;
            obj.minSize = obj.minSize + 0.1f;
        }
    }
    
    public void OnDestroy()
    {
        GameObject.DestroyImmediate(_objTouchParticleAni);
        _objTouchParticleAni = null;
        GameObject.DestroyImmediate(obj);
        obj = null;
    }
}
