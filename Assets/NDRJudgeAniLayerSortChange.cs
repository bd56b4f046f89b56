/*
 * Keeps one of two judge-effect layers visible according to the judge manager's current effect
 * index, and pushes the hidden layer slightly back in local z. Index 0 shows layer 0 at z 0 with
 * layer 1 at z 0.01, and any other index swaps these. Only z is rewritten, so x and y set
 * elsewhere are kept.
 */
using UnityEngine;

public class NDRJudgeAniLayerSortChange : MonoBehaviour
{
    /// <summary>
    /// Needs at least two entries: 0 for the in-note effect and 1 for the out-note effect.
    /// </summary>
    public Transform[]      judgeEffectLayer;
    
    private Vector3[]       pos;

    void Start()
    {
        // Scratch buffer for the two positions, reused on every physics step instead of
        // allocating.
        pos                     =   new Vector3[2];
    }

    void FixedUpdate()
    {
        if (MSJudgeManager.Instance.curJudgeEffectIdx == 0)
        { // inNote
            judgeEffectLayer[0].gameObject.SetActive(true);
            judgeEffectLayer[1].gameObject.SetActive(false);
            
            pos[0]                                  =   judgeEffectLayer[0].localPosition;
            pos[1]                                  =   judgeEffectLayer[1].localPosition;
            
            pos[0].z                                =   0.0f; // inNote
            pos[1].z                                =   0.01f;
            
            judgeEffectLayer[0].localPosition       =   pos[0];
            judgeEffectLayer[1].localPosition       =   pos[1];
        }
        else
        { // outNote
            judgeEffectLayer[0].gameObject.SetActive(false);
            judgeEffectLayer[1].gameObject.SetActive(true);
            
            pos[0]                                  =   judgeEffectLayer[0].localPosition;
            pos[1]                                  =   judgeEffectLayer[1].localPosition;
            
            pos[0].z                                =   0.01f; // inNote
            pos[1].z                                =   0.0f;
            
            judgeEffectLayer[0].localPosition       =   pos[0];
            judgeEffectLayer[1].localPosition       =   pos[1];
        }
    }

    void OnDestroy()
    {
        for (int layerIdx = 0; layerIdx < judgeEffectLayer.Length; layerIdx++)
        {
            if (judgeEffectLayer[layerIdx] != null)
            {
                Destroy(judgeEffectLayer[layerIdx]);
                judgeEffectLayer[layerIdx] = null;
            }
        }
        judgeEffectLayer = null;
    }
}
