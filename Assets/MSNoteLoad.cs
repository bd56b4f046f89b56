/*
 * Parses a binary note chart from a TextAsset into rows of MSNote objects. Both LoadNote overloads
 * reset the counters and the row list, then wrap the asset bytes in a BinaryReader for LoadAndAdd.
 * LoadAndAdd checks the identifier, reads the header into fields and builds one row per record.
 * The header values, counters and rows are read back through the properties, and DestroyAllNote
 * drops the rows between loads.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

public class MSNoteLoad {
    private float _adjSync;

    /// <summary>
    /// Added to every hand hit and release time read from the file, which moves the whole chart 0.2
    /// s earlier.
    /// </summary>
    public readonly float NoteSync = -0.2f;

    private float _adjClientNoteSync; //clinet Sync

    private List<List<MSNote>> _note;

    private int _shortNoteCount;
    private int _longNoteCount;
    private int _noteType;
    private int _version;
    private int _release;
    private float _totalSec;
    private int _totalCount;
    private int _difficulty;
    private float _noteSync;
    private int _noteJudgeCnt;

    private string tmpNotePath = "/ProtoRes/NoteAndMp3/EXILE_TRIBE_Summer_Madness";
                                                                        
    public MSNoteLoad() {
        _shortNoteCount = 0;
        _longNoteCount = 0;
        _adjSync = 0.0f;
        _noteJudgeCnt = 0;
        // The saved user sync defaults to 0 and is only exposed through NoteUserSync; LoadAndAdd
        // doesn't add it to note times.
        _noteSync = PlayerPrefs.GetFloat( "RGameUserNoteSync", 0 );
    }

    public List<List<MSNote>> Note {
        get { return _note; }
    }

    public int NoteType {
        get { return _noteType; }
    }

    public int NoteVersion {
        get { return _version; }
    }

    public int NoteRelease {
        get { return _release; }
    }

    public float NoteTotalSec {
        get { return _totalSec; }
    }

    public int NoteTotalCount {
        get { return _totalCount; }
    }

    public int NoteDifficulty {
        get { return _difficulty; }
    }

    public float NoteUserSync { 
        get { return _noteSync; }
        set { _noteSync = value; }
    }

    public int NoteJudgeCount {
        get { return _noteJudgeCnt; }
    }

    ~MSNoteLoad() {
        _note = null;
    }

    /// <summary>
    /// note data가 이중으로 생기는 걸 방지하기 위해 추가
    /// </summary>
    public void DestroyAllNote()
    {
        // After this call, Note returns null until a LoadNote call builds a new list.
        if(_note != null)
        {
            _note.Clear();
            _note = null;
        }
    }

    public bool LoadNote() {
        _shortNoteCount = 0;
        _longNoteCount = 0;
        _noteJudgeCnt = 0;

        _note = null;//비워주는 것이 최우선
        _note = new List<List<MSNote>>();
        _note.Clear();

        // A missing resource returns false, leaving Note as an empty list and the header fields
        // from any earlier load.
        TextAsset noteAsset = Resources.Load( tmpNotePath ) as TextAsset;

        if (noteAsset == null) {
            return false;
        }

        Stream s = new MemoryStream(noteAsset.bytes);

        BinaryReader br = new BinaryReader( s );


        return LoadAndAdd(br);
    }

    public bool LoadNote(TextAsset noteAsset)
    {
        _shortNoteCount = 0;
        _longNoteCount = 0;
        _noteJudgeCnt = 0;

        if (_note == null)
        {
            _note = new List<List<MSNote>>();
        }
        else
        {
            _note = null;
            _note = new List<List<MSNote>>();
        }
        _note.Clear();

        if (noteAsset == null)
        {
            return false;
        }
        Stream s = new MemoryStream(noteAsset.bytes);
        BinaryReader br = new BinaryReader(s);

        return LoadAndAdd(br);
    }

    /// <summary>
    /// Returns false only for a null reader or a wrong identifier. If the stream ends early,
    /// BinaryReader throws EndOfStreamException, which isn't caught here, so the rows added before
    /// the failure stay in _note.
    /// </summary>
    private bool LoadAndAdd(BinaryReader br)
    {
        if (br == null)
        {
            dLog.Debug("note path error");
            return false;
        }
        string ident = "TAPNSHAKE";
        string boomIdent = "BOOMSHAKE";
        // The first nine bytes must match one of the two identifiers as UTF-8, and both go on to
        // the same layout.
        string readIdent = Encoding.UTF8.GetString(br.ReadBytes(ident.Length));

        if (ident.CompareTo(readIdent) != 0 && boomIdent.CompareTo(readIdent) != 0)
        {
            dLog.Debug("identifier error - " + readIdent);
            return false;
        }

        // Consumes one character after the identifier. With the reader's default UTF-8 encoding an
        // ASCII byte is one character, so the header integers that follow stay aligned.
        br.Read();

        _noteType = br.ReadInt32(); //type
        _version = br.ReadInt32(); //ver
        _release = br.ReadInt32(); //release

        _totalSec = br.ReadSingle(); //totalSec
        _totalCount = br.ReadInt32(); //totalCount
        _difficulty = br.ReadInt32(); //difficulty

        // Each record holds an int mode, two floats, a hand count, and that many 24-byte hand
        // entries; one inner list is built per record, in file order.
        for (int i = 0; i < _totalCount; i++)
        {
            int hitTime = br.ReadInt32();
            float currHitTime;
            float releaseTime;

            currHitTime = br.ReadSingle() + NoteSync + _adjSync;
            releaseTime = br.ReadSingle() + NoteSync + _adjSync;

            int handCount = br.ReadInt32();

            // Integer Random.Range excludes its upper bound, so curRand is 1 or 2, and every note
            // of this record shares it.
            List<MSNote> handNote = new List<MSNote>();
            // 1차 판정시 핸드모션 타입 선택 방식을 램덤으로 바꾸면서 추가됨
            int curRand = Random.Range(1, 3);
            for (int j = 0; j < handCount; j++)
            {
                int handType = br.ReadInt32();
                float handHitTime, handReleaseTime;
                handHitTime = br.ReadSingle() + NoteSync + _adjSync;
                handReleaseTime = br.ReadSingle() + NoteSync + _adjSync;
                // The fourth float of each hand entry is read only to skip it.
                br.ReadSingle();
                int effectType = br.ReadInt32();
                int customType = br.ReadInt32();

                MSNote note = null;

                // A mode of 1 makes one short note per hand, and any other value builds a long
                // note. For example, two short hands give two MSNotes and add 2 to the judge
                // count.
                if (hitTime == 1)
                {
                    _shortNoteCount++;
                    note = new MSNote(effectType, customType, handType, handHitTime, handHitTime, curRand);
                    handNote.Add(note);
                    _noteJudgeCnt++;
                }
                else
                {
                    _longNoteCount++;
                    _noteJudgeCnt += 2;
                    // START is added only before the first hand and END only after the last, with
                    // one MID per hand between them. For example, two hands give START, MID, MID,
                    // END and add 4 to _noteJudgeCnt.
                    if (j == 0)
                    {
                        note = new MSNote(0, customType, handType, handHitTime, handHitTime, MSNote.eCategory.START, curRand);
                        handNote.Add(note);
                    }

                    note = new MSNote(0, customType, handType, handHitTime, handReleaseTime, MSNote.eCategory.MID, curRand);
                    handNote.Add(note);
                        
                    if (j == handCount - 1)
                    {
                        note = new MSNote(0, customType, handType, handReleaseTime, handReleaseTime, MSNote.eCategory.END, curRand);
                        handNote.Add(note);
                    }
                }
            }

            _note.Add(handNote);
        }

        return true;
    }
}
