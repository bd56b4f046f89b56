/*
 * Spins a rotation effect image while the current note is Type 2, and hides it for other notes,
 * past the end of the list, or when no note list is loaded. The current note is the one after
 * LAST_DESTROY_NOTE_IDX, clamped at 0.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

public class NDRLongNoteEffectAni : MonoBehaviour
{
    public Image        imgLongNoteRotEffect;

    Vector3             posRot              =   Vector3.zero;
    
    void FixedUpdate()
    {
        int CUR_NOTE_IDX                =   NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX + 1;

        if (CUR_NOTE_IDX < 0)
        {
            CUR_NOTE_IDX                =   0;
        }        

        var _notes                      =   NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;
        if (_notes != null)
        {
            if (CUR_NOTE_IDX < _notes.Count)
            {
                if (_notes[CUR_NOTE_IDX][0].Type == 2)
                {
                    imgLongNoteRotEffect.gameObject.SetActive (true);

                    // Each physics step adds -5 degrees about z. posRot keeps the angle between
                    // steps, so the spin resumes where it stopped; for example, after 18 steps the
                    // z angle is -90.
                    posRot.z        -=  5f;
                    Vector3 vecTemp =   posRot;
                    Quaternion objRotation      = Quaternion.identity;

                    objRotation.eulerAngles     = vecTemp;
                    imgLongNoteRotEffect.transform.localRotation = objRotation;
                }
                else
                {
                    imgLongNoteRotEffect.gameObject.SetActive (false);
                }
            }
            else
            {
                imgLongNoteRotEffect.gameObject.SetActive (false);
            }
        }
        else
        {
            imgLongNoteRotEffect.gameObject.SetActive (false);
        }
    }

    void OnDestroy()
    {
        DestroyImmediate(imgLongNoteRotEffect);
        imgLongNoteRotEffect = null;
    }
}
