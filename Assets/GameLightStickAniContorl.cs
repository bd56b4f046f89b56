/*
 * Swings a transform back and forth around its x axis. Start gives it a random z tilt between −20
 * and 20 degrees and a random speed between 1 and 6 degrees per physics step. FixedUpdate adds or
 * subtracts that speed and reverses direction once x passes maxAngle or −maxAngle.
 */
using UnityEngine;

public class NDRGameLightStickAniContorl : MonoBehaviour
{
    public Transform objtrans;
    public float maxAngle;
    public Vector3 initVector;
    public Vector3 rotVector;
    public float speed;
    public bool Flag;


    // Use this for initialization
    void Start()
    {
        float randomz = Random.Range(-20f, 20f);
        initVector = new Vector3(0, 0, randomz);
        rotVector = new Vector3(0, 0, randomz);
        objtrans.eulerAngles = initVector;
        speed =  Random.Range(1f, 6f);
        Flag = false;
    }

    private void FixedUpdate()
    {
        if(!Flag)
        {
            // The new angle is applied even on the step that crosses the limit, so x can overshoot
            // maxAngle by up to one speed step before turning back.
            rotVector.x += speed;
            if(rotVector.x > maxAngle)
            {
                Flag = true;
                objtrans.eulerAngles = rotVector;
            }
            else
            {
                objtrans.eulerAngles = rotVector;
            }
        }
        else
        {
            rotVector.x -= speed;
            if (rotVector.x < -maxAngle)
            {
                Flag = false;
                objtrans.eulerAngles = rotVector;
            }
            else
            {
                objtrans.eulerAngles = rotVector;
            }
        }
        
    }

    private void OnDestroy()
    {
        if (objtrans != null)
        {
            objtrans = null;
        }
    }

}
