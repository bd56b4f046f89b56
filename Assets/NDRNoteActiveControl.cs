/*
 * Activates preloaded note objects as the song plays, so notes are shown only up to a window 1.5
 * seconds ahead of the song time. Start reparents every preloaded object under NotePanel and
 * records whether the tutorial is cleared. FixedUpdate then reads the sound status: STOP hides all
 * notes once, END hides the whole panel, and PLAY (or PAUSE in the tutorial) activates the next
 * window. Note objects and note data share indices, and each activated range is written to the
 * game data's active-note indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class NDRNoteActiveControl : MonoBehaviour
{
    public GameObject   NotePanel;

    List <GameObject>   _noteObj;
    List <List<MSNote>> _notes;

    /// <summary>
    /// Lets onDeactivatNote run its loop only once; nothing here sets it back to true.
    /// </summary>
    bool                deactivateNoteFlag;

    /// <summary>
    /// Exclusive end of the range activated so far, which is where the next activation starts; it
    /// starts at -1.
    /// </summary>
    int                 lastActatedIdx;

    /// <summary>
    /// Look-ahead in seconds added to CUR_TIME to form the window end passed to findNoteLastPos.
    /// </summary>
    float               noteDrawEndTime;

    bool                isTutorialClear;

    void Start()
    {
        lastActatedIdx          =   -1;

        deactivateNoteFlag      =   true;
        _notes                  =   NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;
        _noteObj                =   NDRPreLoadNoteManager.Instance._NOTE_OBJ;
        
        for (int n_idx = 0; n_idx < NDRPreLoadNoteManager.Instance._NOTE_OBJ.Count; n_idx++)
        {
            var _note           =   _noteObj[n_idx];
            _note.transform.SetParent(NotePanel.transform, false);
        }

        // Read once in Start, so the branch FixedUpdate takes does not change if the flag changes
        // during the song.
        isTutorialClear =   NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR;
    }

    void FixedUpdate()
    {
        // The cleared path activates only on PLAY, while the tutorial path also keeps activating
        // during PAUSE.
        if (isTutorialClear)
        {
            //  곡 상태 체크
            if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.STOP)
            {
                onDeactivatNote();
            }
            else if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY)
            {
                //  미리만들어 놨던 비활성화된 note들 불러오기
                onActivteNote();
            }
            else if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.END)
            {
                // 모든노트 비활성화
                NotePanel.SetActive(false);
            }
        }
        else
        {
            //  곡 상태 체크
            if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.STOP)
            {
                onDeactivatNote();
            }
            else if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PLAY || NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.PAUSE)
            {
                //  미리만들어 놨던 비활성화된 note들 불러오기
                onActivteNoteTutorial();
            }
            else if (NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.END)
            {
                // 모든노트 비활성화
                NotePanel.SetActive(false);
            }
        }
    }

    public void onActivteNoteTutorial()
    {
        // Unlike onActivteNote, the start of the range is recomputed from CUR_TIME on every call
        // rather than continuing from lastActatedIdx.
        noteDrawEndTime                     =   1.5f;

        float CURTIME, LASTTIME;

        CURTIME                             =   NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
        LASTTIME                            =   NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME + noteDrawEndTime;

        // 현재 시간의 노트 인덱스값
        int act_note_pos                    =   MSJudgeManager.Instance.findNoteLastPos(CURTIME, true);
        // Marks every note before the current one as destroyed, so other scripts take act_note_pos
        // as the current note, then resets the judge's last checked note.
        NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX = act_note_pos - 1;
        MSJudgeManager.Instance.resetlastCheckedNote();

        // 마지막 노트 인덱스값
        int final_note_pos                  =   MSJudgeManager.Instance.findNoteLastPos(LASTTIME, false);

        // 활성화 될 노트 >= 1 이면
        if (act_note_pos < final_note_pos)
        {
            // Example: with act_note_pos 10 and final_note_pos 13, notes 10, 11 and 12 are
            // activated and LAST_ACTIVE_NOTE_IDX ends as 13.
            for (int noteIdx = act_note_pos; noteIdx < final_note_pos; noteIdx++)
            {
                if (noteIdx < 0)
                    continue;

                _noteObj[noteIdx].SetActive (true);
                var _note                           =   _noteObj[noteIdx];
                if (_note != null)
                {
                    _note.SetActive (true);
                }
                else
                {
                    dLog.Debug("[" + noteIdx + "]" + "note null");
                }
                // 현재 활성화된 노트 인덱스 지정                
                NDRGameDataManager.Instance.R_GAME_DATA.CUR_ACTIVE_NOTE_IDX     =   noteIdx;
                NDRGameDataManager.Instance.R_GAME_DATA.LAST_ACTIVE_NOTE_IDX    =   noteIdx;
            }            
            // This method only activates objects; notes before act_note_pos that are still active
            // are not hidden here.
            lastActatedIdx                          =   final_note_pos;

            // 마지막 노트 인덱스 갱신
            NDRGameDataManager.Instance.R_GAME_DATA.LAST_ACTIVE_NOTE_IDX        =   final_note_pos;
        }
    }

    public void onActivteNote()
    {
        noteDrawEndTime                     =   1.5f;

        float LASTTIME;

        LASTTIME                            =   NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME + noteDrawEndTime;

        // 마지막 노트 인덱스값
        int final_note_pos                  =   MSJudgeManager.Instance.findNoteLastPos(LASTTIME, false);

        // 비활성화된 노트의(게임 시작전) 활성화 될 마지막 노트 >= 1 이면
        if (lastActatedIdx < final_note_pos)
        {
            // The loop resumes at lastActatedIdx, so each note is activated once across calls, and
            // the starting -1 is skipped. Example: lastActatedIdx 5 and final_note_pos 8 activate
            // notes 5, 6 and 7, then store 8.
            for (int noteIdx = lastActatedIdx; noteIdx < final_note_pos; noteIdx++)
            {
                if (noteIdx < 0)
                    continue;

                var _note                           =   _noteObj[noteIdx];
                if (_note != null)
                {
                    _note.SetActive (true);
                }
                else
                {
                    dLog.Debug("[" + noteIdx + "]" + "note null");
                }
                // 현재 활성화된 노트 인덱스 지정
                NDRGameDataManager.Instance.R_GAME_DATA.CUR_ACTIVE_NOTE_IDX         =   noteIdx;
                NDRGameDataManager.Instance.R_GAME_DATA.LAST_ACTIVE_NOTE_IDX        =   noteIdx;
            }

            lastActatedIdx                          =   final_note_pos;

            // 마지막 노트 인덱스 갱신
            NDRGameDataManager.Instance.R_GAME_DATA.LAST_ACTIVE_NOTE_IDX            =   final_note_pos;
        }
    }

    public void onDeactivatNote()
    {
        if (deactivateNoteFlag == true) {
            deactivateNoteFlag  =   false;
            if (_notes != null)
            {
                var _note   =   _noteObj;
                // Counts with _notes but indexes _noteObj, so both lists must have the same
                // length.
                for (int noteIdx = 0; noteIdx < _notes.Count; noteIdx++)
                {
                    _note[noteIdx].SetActive (false);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the panel and each preloaded note object, then nulls every part in the note lists.
    /// Those lists are the same objects held by MS_NOTE_LOAD, so the loaded note data is cleared
    /// too, while list lengths stay unchanged.
    /// </summary>
    void OnDestroy()
    {
        DestroyImmediate(NotePanel);
        NotePanel = null;

        if (_noteObj != null)
        {
            for (int n_idx = 0; n_idx < _noteObj.Count; n_idx++)
            {
                DestroyImmediate(_noteObj[n_idx]);
                _noteObj[n_idx]                 =   null;
            }
        }
        
        if (_notes != null)
        {
            for (int i = 0; i < _notes.Count; i++)
            {
                for (int j = 0; j < _notes[i].Count; j++)
                {
                    _notes[i][j]                =   null;
                }
            }
        }
    }
}
