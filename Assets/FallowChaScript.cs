/*
 * Keeps this object at the target transform's x and z while pinning y to the fixed diff_Y height.
 * Start places it once and each physics step repeats the copy.
 */
using UnityEngine;

public class NDRFallowChaScript : MonoBehaviour
{
    public Transform chaTrans;
    public float diff_Y;
    private Vector3 transVector;

    void Start()
    {        
        transVector = new Vector3();
        transVector.x = chaTrans.position.x;
        transVector.y = diff_Y;
        transVector.z = chaTrans.position.z;        
        this.gameObject.transform.position = transVector;
    }

    void FixedUpdate()
    {
        transVector.x = chaTrans.position.x;
        transVector.y = diff_Y;
        transVector.z = chaTrans.position.z;
        this.gameObject.transform.position = transVector;
    }


    private void OnDestroy()
    {
        chaTrans = null;
    }


}
