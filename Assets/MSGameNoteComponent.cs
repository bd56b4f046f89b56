/*
 * Builds and animates one note group for a lane (a single short note, or a long note made of
 * start, middle and end pieces), placing each piece along the lane by time and sliding the group
 * as the sound clock runs. Create makes a persistent holder object, and GetObj parents it. Start
 * then clones one prefab per MSNote piece, attaches a nested MSNoteChildComponent to each, and
 * keeps the clones in _noteObjList in the same order as _note when every piece yields an object.
 * Update moves the whole group from the first piece's StartTime and the current time. FixedUpdate
 * toggles visibility and shortens a held middle bar, while each child sets its own texture, timing
 * guide, colour and miss check, calling FailAdjudge on the parent. The prefab references are
 * statics shared by all groups, loaded lazily in Start and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MSGameNoteComponent : MonoBehaviour
{
	/// <summary>
	/// Divisor for posOfaSecUnit; at 1.0, posOfaSecUnit always equals posOfaSec.
	/// </summary>
	private const float defaultPosOfSec = 1.0f;
	/// <summary>
	/// Shared prefab references, filled only while null, so the first Start to run loads them. Any
	/// instance's OnDestroy sets them back to null, and the next Start reloads them from
	/// NDRPreLoadNoteManager.
	/// </summary>
	static GameObject EventNote = null;
	static GameObject ShortNote;
	static GameObject LongNote;
	static GameObject MidNote;
	static GameObject EndNote;

	[HideInInspector]
	public List<MSNote> _note 					= null;		// 해당 노트 정보
	/// <summary>
	/// Clones in forward order, so _noteObjList[i] is the object of _note[i] as long as no piece
	/// was skipped; ChangeMidStartTime relies on that index match.
	/// </summary>
	private List<GameObject> _noteObjList 		= null;		// 해당 노트 정보의 오브젝트
	/// <summary>
	/// Filled in reverse order during Start, then copied backwards into _noteObjList and cleared.
	/// </summary>
	private List<GameObject> _tmpNoteObjList=null;		// 롱 노트 전용 임시 오브젝트
	private List<MSNoteChildComponent> noteChildComp = null;	// 해당 노트 정보의 컴포넌트
	private MSNoteChildComponent child;
	/// <summary>
	/// Effect children on the long start and end prefabs. They are switched on in the prefab
	/// itself, so every later clone starts with them active; they are set only by the instance that
	/// loaded the prefab.
	/// </summary>
	private GameObject LongNoteLongG_B_L;
	private GameObject LongNoteLongG_E;
	/// <summary>
	/// Index of this group, compared with LAST_DESTROY_NOTE_IDX so that shared value only ever
	/// increases.
	/// </summary>
	private int noteIndex;
	
	private Vector3 pos = Vector3.zero;
	private Vector3 localPos = Vector3.zero;
	/// <summary>
	/// posOfaSec is lane distance per second of song time; the 4.5 default is replaced in Start by
	/// the game speed once notes exist.
	/// </summary>
	private float duration = 0, posOfaSec = 4.5f;
	private float angle;
	/// <summary>
	/// Degrees-to-radians factor (pi / 180) for the Mathf.Cos and Mathf.Sin calls in
	/// OnNotSuccessNoteMove.
	/// </summary>
	public float C_PI = 0.017453292f;
	private Vector3 rotateLongNoteVect = Vector3.zero;

	/// <summary>
	/// Converts a length in seconds into the y scale of a middle bar; with the 1.0 divisor, 1 s at
	/// speed 4.5 gives scale 4.5.
	/// </summary>
	public float posOfaSecUnit;

	private bool _isEventNote;

	/// <summary>
	/// Builds a bare root object holding this component and its piece list. DontDestroyOnLoad keeps
	/// it across scene loads until something destroys it. Start, which builds the piece clones,
	/// runs later, so Create returns before any clone exists.
	/// </summary>
	public static GameObject Create (List<MSNote> note, int idx, bool isEventNote)
	{
		GameObject obj = new GameObject();
		obj.transform.localScale = Vector3.one;
		MSGameNoteComponent nt = obj.AddComponent<MSGameNoteComponent>();
		nt._note = note;
		nt.noteIndex = idx;
		nt._isEventNote = isEventNote;
		DontDestroyOnLoad(obj);
		return obj;
	}

	/// <summary>
	/// SetParent keeps world scale by default, so the local scale is reset to one afterwards to
	/// make the group take its parent's scale.
	/// </summary>
	public GameObject GetObj(GameObject parent)
	{
		GameObject obj = this.gameObject;
		this.gameObject.transform.SetParent(parent.transform);
		this.gameObject.transform.localScale = Vector3.one;
		return obj;
	}
	void Start ()
	{
		// Set before the null check so posOfaSecUnit is valid even for a group with no notes.
		posOfaSecUnit = posOfaSec / defaultPosOfSec;

		if(_note == null)
		{
			return;
		}
			
		// Game speed replaces the default distance per second; every later position and bar length
		// scales with it.
		posOfaSec = NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_SPEED;
		posOfaSecUnit = posOfaSec / defaultPosOfSec;

#region (1)preset note & init
		if(EventNote == null)
		{
			EventNote = NDRPreLoadNoteManager.Instance.NotePrefabs[(int)MSNote.NoteTextureIdx.EVENT_NOTE];
		}
		if(ShortNote == null)
		{
			ShortNote = NDRPreLoadNoteManager.Instance.NotePrefabs[(int)MSNote.NoteTextureIdx.S_NOTE];
		}
		if(LongNote == null)
		{
			LongNote = NDRPreLoadNoteManager.Instance.NotePrefabs[(int)MSNote.NoteTextureIdx.L_B_NOTE];
			// The named child must exist on the prefab, since FindChild returns null and
			// .gameObject on it would throw.
			LongNoteLongG_B_L = LongNote.transform.FindChild("ndrLongEffectS").gameObject;
			LongNoteLongG_B_L.SetActive(true);
		}
		if(MidNote == null)
		{
			MidNote = NDRPreLoadNoteManager.Instance.NotePrefabs[(int)MSNote.NoteTextureIdx.M_NOTE];
		}
		if(EndNote == null)
		{
			EndNote = NDRPreLoadNoteManager.Instance.NotePrefabs[(int)MSNote.NoteTextureIdx.L_E_NOTE];
			LongNoteLongG_E = EndNote.transform.FindChild("ndrLongEffectE").gameObject;
			LongNoteLongG_E.SetActive(true);
		}
#endregion

#region (3) init position
		// Parks the group far off to the side until the first Update computes its real lane
		// position.
		pos = new Vector3(500f,0,0);
		transform.localPosition = pos;
#endregion

#region (4) make item
		_noteObjList = new List<GameObject>();
		_tmpNoteObjList = new List<GameObject>();
		noteChildComp = new List<MSNoteChildComponent>();
		// Walks from the last piece to the first, so for a long note the end and middle clones are
		// made before the start clone.
		for(int i=_note.Count-1; i>=0; i--)
		{
			MSNote piece = _note[i];
			GameObject obj = null;
			// 중간
			if(piece.CurrentCategory == MSNote.eCategory.MID)
			{
				if(MidNote != null)
				{
					Vector3 modelRotation = new Vector3(0, 0, 0);
					Quaternion modelQuaternion = Quaternion.identity;
					modelQuaternion.eulerAngles = modelRotation;

					// Zero euler angles give the identity rotation, so the clone starts at the
					// origin with no rotation before it is parented.
					obj =  Instantiate(MidNote, Vector3.zero, modelQuaternion) as GameObject;
					// Only the bar's width is fixed here; initPosition replaces y with the piece's
					// duration times posOfaSecUnit.
					Vector3 tempScale = new Vector3(0.4f,1f,1f);
					obj.transform.localScale = tempScale;
					obj.transform.SetParent(transform);
					// Renderer.material gives this clone its own material copy, and a lower render
					// queue makes the bar draw before objects left in the prefab's queue.
					obj.GetComponent<Renderer>().material.renderQueue--;
					
					_tmpNoteObjList.Add(obj);
				}
			}	
			// 끝
			else if(piece.CurrentCategory == MSNote.eCategory.END)
			{
				if(EndNote != null)
				{
					Vector3 modelRotation = new Vector3(0, 0, 0);
					Quaternion modelQuaternion = Quaternion.identity;
					modelQuaternion.eulerAngles = modelRotation;

					obj =  Instantiate(EndNote, Vector3.zero, modelQuaternion) as GameObject;
					Vector3 tempScale = new Vector3(0.5f,0.5f,1);
					obj.transform.localScale = tempScale;
					obj.transform.SetParent(transform);

					_tmpNoteObjList.Add(obj);
				}
			}
			// 시작
			else if(piece.CurrentCategory == MSNote.eCategory.START)
			{
				if( (piece.Type != 2) && (_noteObjList != null) && (_noteObjList.Count > 0) && (_noteObjList[0].transform.FindChild("ndrLongEffectS")) != null )
				{
					GameObject effS = _noteObjList[0].transform.FindChild("ndrLongEffectS").gameObject;
					effS.SetActive(false);
				}

				// Ordinary start piece: a one-piece group is a short note and uses ShortNote; any
				// longer group uses the long-start prefab.
				if(!_isEventNote)
				{
					Vector3 modelRotation = new Vector3(0, 0, 0);
					Quaternion modelQuaternion = Quaternion.identity;
					modelQuaternion.eulerAngles = modelRotation;

					// short note
					if(_note.Count == 1)
					{
						if(ShortNote != null)
						{
							obj =  Instantiate(ShortNote, Vector3.zero, modelQuaternion) as GameObject;
							// resize
							obj.GetComponent<Transform>().localScale = new Vector3(0.65f, 0.65f, 1);
							obj.transform.SetParent(transform);

							_tmpNoteObjList.Add(obj);
						}
					}
					// long note
					else
					{
						if(LongNote != null)
						{
							// Unlike the other clones, this one keeps the prefab's own position
							// and rotation until initPosition moves it.
							obj =  Instantiate(LongNote);
							// resize
							obj.GetComponent<Transform>().localScale = new Vector3(0.5f, 0.5f, 1);
							obj.transform.SetParent(transform);
							
							_tmpNoteObjList.Add(obj);
						}
					}
				}
				else
				{
					// Marks the piece so the child's setNoteTexture picks the event textures;
					// event groups use the same prefab and scale whatever their piece count.
					_note[i].IsEventNote = true;

					Vector3 modelRotation = new Vector3(0, 0, 0);
					Quaternion modelQuaternion = Quaternion.identity;
					modelQuaternion.eulerAngles = modelRotation;

					// short note
					if(_note.Count == 1)
					{
						if(EventNote != null)
						{
							obj =  Instantiate(EventNote, Vector3.zero, modelQuaternion) as GameObject;
							// resize
							obj.GetComponent<Transform>().localScale = new Vector3(0.65f, 0.65f, 1);
							obj.transform.SetParent(transform);
							
							_tmpNoteObjList.Add(obj);
						}
					}
					else
					{
						if(EventNote != null)
						{
							obj =  Instantiate(EventNote, Vector3.zero, modelQuaternion) as GameObject;
							// resize
							obj.GetComponent<Transform>().localScale = new Vector3(0.65f, 0.65f, 1);
							obj.transform.SetParent(transform);
							
							_tmpNoteObjList.Add(obj);
						}
					}
				}
			}

			// obj stays null for a category other than MID, END or START, or when the matching
			// prefab is missing; such a piece gets no clone or child, which shifts later indices
			// in _noteObjList.
			if(obj != null)
			{
				// Positions are measured from the first piece's StartTime, so the start piece sits
				// at offset 0 and later pieces further along.
				initPosition(obj,piece,_note[0].StartTime);
				// The nested child component is attached to each clone, and Init runs before the
				// child's Start, which reads the piece.
				child = obj.AddComponent<MSGameNoteComponent.MSNoteChildComponent>();
				child.Init(this,piece);
				noteChildComp.Add(child);
			}
		}

		// Reversing the reverse-built list makes _noteObjList[0] the start piece's clone.
		for(int i=_tmpNoteObjList.Count-1; i>=0; i--)
		{
			_noteObjList.Add(_tmpNoteObjList[i]);
		}
		_tmpNoteObjList.Clear();
#endregion
	}

	/// <summary>
	/// Places a clone relative to the group start. For a MID piece, with speed 4.5, StartTime 10.2,
	/// group start 10.0 and Duration 1.0: scale.y = 4.5, y = (0.2 + 0.5) * 4.5 = 3.15 and z = 0.2 *
	/// 4.5 = 0.9, so the bar is centred halfway along its length. END pieces get only y, and other
	/// pieces only z.
	/// </summary>
	private void initPosition (GameObject obj,MSNote piece, float startTime)
	{
		float yPos = piece.StartTime - startTime;
		yPos = getYPos(yPos);
		localPos = new Vector3(0,0,yPos);

		if( piece != null && obj != null)
		{
			if(piece.CurrentCategory == MSNote.eCategory.MID)
			{
				Vector3 scale = obj.transform.localScale;
				scale.y = piece.Duration * posOfaSecUnit;
				obj.transform.localScale = scale;
				yPos = piece.StartTime - startTime;
				yPos += piece.Duration * 0.5f;
				yPos = getYPos(yPos);
				localPos.y = yPos;
			}
			else if(piece.CurrentCategory == MSNote.eCategory.END)
			{
				// 롱 노트의 종점
				localPos.x = 0;
				localPos.y = yPos;
				localPos.z = 0;
			}
			
			obj.transform.localPosition = localPos;
		}
	}

	/// <summary>
	/// Turns a time offset into lane distance; 0.5 s at speed 4.5 gives 2.25.
	/// </summary>
	private float getYPos(float delta)
	{
		return (delta * posOfaSec);
	}

	/// <summary>
	/// Runs only for groups whose first piece has Type 2. Scanning from the last piece back, the
	/// first MID piece in TOUCHING status gets its bar shortened to the time left and recentred,
	/// and the scan stops there. While IS_TUTO_CLEAR is false, NORMAL pieces met before that point
	/// are shown again and their bars recomputed the same way.
	/// </summary>
	public void ChangeMidStartTime()		// 이펙트 움직이지 않게 처리
	{
		if(_note != null && _note[0].Type == 2)
		{
			float yPos=0;
			// Example with group start 10.0, EndTime 11.0, now 10.4 and speed 4.5: scale.y = 0.6 *
			// 4.5 = 2.7 and y = (0.4 + 0.3) * 4.5 = 3.15. The far end stays at 1.0 * 4.5 = 4.5, so
			// only the near end follows the clock.
			float curTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
			for(int i=_note.Count-1; i>=0; i--)
			{
				// 마지막 종점 먼저 검사
				if(_note[i].CurrentStatus == MSNote.eNoteStatus.TOUCHING && (_note[i].CurrentCategory == MSNote.eCategory.MID) )
				{
					if(_noteObjList != null)
					{
						// Indexes the object list with the piece index, so this needs the
						// one-clone-per-piece alignment from Start.
						GameObject obj = _noteObjList[i];
						if(obj != null)
						{
							// Remaining time is clamped at zero so a passed end never moves the
							// centre backwards; the scale is clamped separately below.
							float dur = (_note[i].EndTime-curTime) > 0 ? (_note[i].EndTime-curTime) : 0;
							Vector3 scale = obj.transform.localScale;
							scale.y = (_note[i].EndTime-curTime) * posOfaSecUnit;
							if(scale.y <= 0)
							{
								scale.y = 0;
							}
							obj.transform.localScale = scale;
							// Before the group start is reached, a small fixed offset of -0.015 s
							// is used in place of the elapsed time.
							yPos = (curTime-_note[0].StartTime) > 0 ? (curTime-_note[0].StartTime) : (-0.015f);
							yPos += dur * 0.5f;
							yPos = getYPos(yPos);
							localPos.y = yPos;
							float xPos = 0;
							localPos.x = xPos;
							obj.transform.localPosition = localPos;
						}
						break;
					}
				}
				if(!NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR && _note[i].CurrentStatus == MSNote.eNoteStatus.NORMAL)
				{
					_noteObjList[i].SetActive(true);
					GameObject obj = _noteObjList[i];
					if(_note[i].CurrentCategory == MSNote.eCategory.MID)
					{
						float dur = (_note[i].EndTime-curTime) > 0 ? (_note[i].EndTime-curTime) : 0;
				
						Vector3 scale = obj.transform.localScale;
						scale.y = (_note[i].EndTime-curTime) * posOfaSecUnit;
						if(scale.y <= 0)
						{
							scale.y = 0;
						}
						obj.transform.localScale = scale;
						// 현재 시간에 맞추어 yPos 조정

						yPos = (curTime-_note[0].StartTime) > 0 ? (curTime-_note[0].StartTime) : (-0.015f);

						yPos += dur * 0.5f;

						yPos = getYPos(yPos);
						localPos.y = yPos;
						
						float xPos = 0;							

						localPos.x = xPos;
						
						obj.transform.localPosition = localPos;
					}
				}
			}
		}
	}

	/// <summary>
	/// Visibility is handled first, then middle bars are adjusted every fixed step until the start
	/// piece reaches SUCCESS.
	/// </summary>
	void FixedUpdate()
	{
		NoteOnOff();
		if(_note != null && _note[0].CurrentStatus != MSNote.eNoteStatus.SUCCESS)
		{
			ChangeMidStartTime();
		}
	}

	/// <summary>
	/// One-shot flags. readyFlag hides every clone on the first step the sound is READY and is not
	/// set back to true in this class. normalFlag re-arms the single reactivation done later, once
	/// IS_TUTO_CLEAR is true.
	/// </summary>
	private bool readyFlag				= true;
	private bool normalFlag				= true;
	private void NoteOnOff()
	{
		if(NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.READY)
		{
			if(readyFlag)
			{
				readyFlag = false;
				if(_noteObjList != null)
				{
					for(int i=0; i<_noteObjList.Count; i++)
					{
						_noteObjList[i].SetActive(false);
					}
				}
				normalFlag = true;
			}
		}
		else if(_note[0].CurrentStatus == MSNote.eNoteStatus.NORMAL)
		{
			// While IS_TUTO_CLEAR is false, any inactive clone is switched back on at every step.
			// Otherwise this happens only once, through normalFlag.
			if(!NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
			{
				if(_noteObjList != null)
				{
					if(_noteObjList.Count > 0)
					{
						for(int i=0; i<_noteObjList.Count; i++)
						{
							if( (_noteObjList[i] != null) && (_noteObjList[i].activeSelf == false) )
							{
								_noteObjList[i].SetActive(true);
							}
						}
					}
				}
			}
			else
			{
				if(normalFlag)
				{
					normalFlag = false;
					if(_noteObjList != null)
					{
						if(_noteObjList.Count > 0)
						{
							for(int i=0; i<_noteObjList.Count; i++)
							{
								if( (_noteObjList[i] != null) && (_noteObjList[i].activeSelf == false) )
								{
									_noteObjList[i].SetActive(true);
								}
							}
						}
					}
				}
			}
		}
	}

	void Update ()
	{
		UpdateNoteData();
	}
	
	/// <summary>
	/// Only the start piece's status is checked: until SUCCESS the group follows the lane, and
	/// after that OnSuccessNoteMove takes over.
	/// </summary>
	private void UpdateNoteData()
	{
		if(_note != null)
		{
			if(_note[0].CurrentStatus != MSNote.eNoteStatus.SUCCESS)
			{
				OnNotSuccessNoteMove();
			}
			else
			{
				OnSuccessNoteMove();
			}
		}
	}

	//성공못한 포지션 이동
	private void OnNotSuccessNoteMove ()
	{
		// Despite its name, duration holds the current song time here.
		duration = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
		if(_note == null)
		{
			return;
		}

		// Lane tilt in degrees: -19.5 by default, and -22 or 22 for the NORMAL_LEFT and
		// NORMAL_RIGHT lines.
		angle = -19.5f;	// 각도

		float xOffSet = 0;

		switch(_note[0].Line)
		{
		case (int)MSNote.eLine.NORMAL_LEFT:
			angle = -22f;	// 각도
			break;
		case (int)MSNote.eLine.NORMAL_RIGHT:
			angle = 22f;
			break;
		}

		// X and Z axis must be replaced
		
		float tempPos = getYPos(_note[0].StartTime - duration);
		
		// tempPos is the lane distance still to travel, positive before the note is due. For
		// StartTime 12, time 11 and speed 4.5, tempPos is 4.5; at -19.5 degrees this gives y ≈ 4.5
		// * 0.943 ≈ 4.24 and x ≈ 4.5 * -0.334 ≈ -1.50.
		float _posX = tempPos * Mathf.Cos(C_PI * angle);
		float _posZ = tempPos * Mathf.Sin(C_PI * angle) + xOffSet;
		
		pos.x = _posZ;	// vector.x
		pos.y = _posX;	// vector.y
		pos.z = 0;	// vector.z

		int tmpIdx;

		// While the SKILL_TYPE.HP skill is active, the group plays itself. A short note is judged
		// a success once y falls to 0.2. A long note is started once its StartTime passes, and
		// ended once _note[2].EndTime passes while it is held, which requires at least three
		// pieces.
		tmpIdx = (int)NDRGameSkillData.SKILL_TYPE.HP;
		// hp
		if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[tmpIdx])
		{
			if(pos.y <= 0.2f && _note[0].Type == (int)MSNote.NoteType.SHORT)
			{
				MSJudgeManager.Instance.onSuccess(_note,0,0);
			}
			if(_note[0].Type == (int)MSNote.NoteType.LONG)
			{
				if(_note[0].StartTime <= duration && _note[0].CurrentStatus != MSNote.eNoteStatus.TOUCHING )
				{
					MSJudgeManager.Instance.skillAutoPlayLongNote(_note, MSNote.eCategory.START);
				}
				if(_note[2].EndTime <= duration && _note[0].CurrentStatus == MSNote.eNoteStatus.TOUCHING )
				{
					MSJudgeManager.Instance.skillAutoPlayLongNote(_note, MSNote.eCategory.END);
				}
			}
		}
		// 포지션 조정
		transform.localPosition = pos;
		// Long notes rotate their whole group by -angle on z, so start, bar and end line up along
		// the tilted lane.
		if(_note[0].Type == (int)MSNote.NoteType.LONG)
		{
			rotateLongNoteVect.z = -angle;
			Vector3 rotate = rotateLongNoteVect;
			Quaternion rotation = Quaternion.identity;
			rotation.eulerAngles = rotate;
			this.transform.eulerAngles = rotate;
		}
		// The group is hidden 0.375 s after its last piece ends: the 0.275 s miss window used by
		// the children plus 0.1 s. An end at 20.0 hides once the time passes 20.375.
		float lastEndTime = _note[_note.Count-1].EndTime;
		float lastIdx = NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX;
		// 노트 소멸..
		if(duration > lastEndTime + 0.275f + 0.1f)
		{
			if(lastIdx < noteIndex)
			{
				NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX = noteIndex;
			}
			this.gameObject.SetActive(false);
		}
	}
	
	//성공한 포지션 이동
	private void OnSuccessNoteMove ()
	{
		// Records this group as passed by raising the shared LAST_DESTROY_NOTE_IDX, never lowering
		// it.
		float lastIdx = NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX;
		if(lastIdx < noteIndex)
		{
			NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX = noteIndex;
		}
		// Only short notes move after success; a successful long group is left where it stopped.
		if( _note[0].Type == (int)MSNote.NoteType.SHORT )
		{
			if(!_isEventNote)
			{
				if(_note == null)
				{
					return;
				}
				float newPosZ= pos.y;
				float newPosX = pos.x;

				// LANE_1, LANE_2 and LANE_4 check skill slots 0, 1 and 2. With that slot's
				// SKILL_TIME non-zero, the note slides 0.2 per Update (up, right, or left) and
				// hides past ±1.2; otherwise it hides at once. LANE_3 and any other direction hide
				// at once. Starting at y 0.1, it reaches 1.3 on the sixth update and hides.
				if( _note[0].NOTE_DIRECTION == (int)MSNote.NoteDirection.LANE_1)
				{
					int tmpIdx = 0;
					if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_TIME[tmpIdx] != 0 )
					{
						newPosX = 0;
						newPosZ = newPosZ + 0.2f;
						if ( newPosZ > 1.2f )
						{
							transform.gameObject.SetActive(false);
						}
					}
					else
					{
						transform.gameObject.SetActive(false);
					}
				}
				else if( _note[0].NOTE_DIRECTION == (int)MSNote.NoteDirection.LANE_2)
				{
					int tmpIdx = 1;
					if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_TIME[tmpIdx] != 0 )
					{
						newPosX = newPosX + 0.2f;
						newPosZ = 0;
						if ( newPosX > 1.2f )
						{
							gameObject.SetActive(false);
						}
					}
					else
					{
						gameObject.SetActive(false);
					}
				}
				else if( _note[0].NOTE_DIRECTION == (int)MSNote.NoteDirection.LANE_3)
				{
					gameObject.SetActive(false);
				}
				else if( _note[0].NOTE_DIRECTION == (int)MSNote.NoteDirection.LANE_4)
				{
					int tmpIdx = 2;
					if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.SKILL_TIME[tmpIdx] != 0 )
					{
						newPosX = newPosX - 0.2f;
						newPosZ = 0;
						if ( newPosX < -1.2f )
						{
							transform.gameObject.SetActive(false);
						}
					}
					else
					{
						transform.gameObject.SetActive(false);
					}
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				
				// Runs even on the update that deactivates the object; after that Update stops
				// being called.
				pos.x = newPosX;
				pos.y = newPosZ;
				pos.z = 0;
				transform.localPosition = pos;
			}
			else
			{
				transform.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clearing the statics affects every group, and only groups that run Start afterwards reload
	/// them. Destroying each child component also destroys its clone through the child's OnDestroy,
	/// and the clone lists are then destroyed directly.
	/// </summary>
	void OnDestroy()
	{
		if(LongNoteLongG_B_L != null)
		{
			LongNoteLongG_B_L = null;
		}
		if(LongNoteLongG_E != null)
		{
			LongNoteLongG_E = null;
		}
		if(EventNote != null)
		{
			EventNote = null;
		}
		if(ShortNote != null)
		{
			ShortNote = null;
		}
		if(LongNote != null)
		{
			LongNote = null;
		}
		if(MidNote != null)
		{
			MidNote = null;
		}
		if(EndNote != null)
		{
			EndNote = null;
		}
		_note = null;
		child = null;
		if(noteChildComp != null)
		{
			for(int i=0; i<noteChildComp.Count; i++)
			{
				Destroy(noteChildComp[i]);
				noteChildComp[i] = null;
			}
			noteChildComp = null;
		}
		// Normally empty, since Start clears it after copying into _noteObjList.
		if(_tmpNoteObjList != null)
		{
			for(int i=0; i<_tmpNoteObjList.Count; i++)
			{
				Destroy(_tmpNoteObjList[i]);
				_tmpNoteObjList[i] = null;
			}
			_tmpNoteObjList = null;
		}
		if(_noteObjList != null)
		{
			for(int i=0; i<_noteObjList.Count; i++)
			{
				Destroy(_noteObjList[i]);
				_noteObjList[i] = null;
			}
			_noteObjList = null;
		}
	}

	/// <summary>
	/// Called by a child when its piece misses: marks this group as passed, then reports the whole
	/// group with the failed piece's category to MSJudgeManager.
	/// </summary>
	public void FailAdjudge (MSNote.eCategory curCategory )
	{
		int lastIdx = NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX;
		if(lastIdx < noteIndex)
		{
			NDRGameDataManager.Instance.R_GAME_DATA.LAST_DESTROY_NOTE_IDX = noteIndex;
		}
		MSJudgeManager.Instance.FailAdjudge(_note, curCategory, true);
	}

	/// <summary>
	/// Per-piece behaviour on each clone: picks textures by direction and event type, animates the
	/// timing guide, sets colour by status and reports misses to the owning group through comp.
	/// </summary>
	private class MSNoteChildComponent : MonoBehaviour
	{
		private MSGameNoteComponent 	comp;
		private MSNote 					piece;
		private Material 				material;

		private float 					tempComboTime;
		private bool 					successStart;

		private GameObject				noteLongNoteEffectS;
		private GameObject				noteLongNoteEffectE;
		private GameObject				noteTimmingEffectS;
		private GameObject				noteEventNoteTimingS;	// event note guid
		private GameObject				noteDirectionImg;

		private Renderer 				noteDirectionImageRender;
		private Material 				NoteDirectionMat;

		/// <summary>
		/// FailColor is a dark grey; TouchedColor is white with zero alpha, so touched pieces turn
		/// invisible. Start assigns all of these values again.
		/// </summary>
		private Color 					FailColor 				= new Color(0.09803922f,0.09803922f,0.09803922f);
		private Color 					TouchedColor 			= new Color(1, 1, 1, 0);
		private Color 					InitColor 				= Vector4.one;


		private Vector3 				vec3LongEffRot 			= Vector3.zero;
		private Vector3 				vec3NoteGuideScaleS 	= Vector3.one;
		private Vector3 				vec3NoteGuideScaleE 	= Vector3.one;

		private Vector4 				vec4NoteGuideAlpha 		= Vector4.one;
		private Vector4 				vec4DirectionNoteAlpha 	= Vector4.one;
		/// <summary>
		/// Event guide tints for HEAL, COIN and GIFT; at runtime only their alpha (w) changes.
		/// </summary>
		private Vector4 				vec4HealNoteGuidAlpha 	= new Vector4(1, 120.0f/255.0f, 210.0f/255.0f, 1);
		private Vector4 				vec4CoinNoteGuidAlpha 	= new Vector4(1, 200.0f/255.0f, 120.0f/255.0f, 1);
		private Vector4 				vec4GiftNoteGuidAlpha 	= new Vector4(120.0f/255.0f, 1, 243.0f/255.0f, 1);

		private float rotateAngle = 0;

		private Renderer mat_noteTimming_render;
		private Material eventGuideMat;

		/// <summary>
		/// Must be called before this component's Start, which reads piece; MSGameNoteComponent
		/// does this right after AddComponent.
		/// </summary>
		public void Init(MSGameNoteComponent parent, MSNote piece)
		{
			comp = parent;
			this.piece 	= piece;
		}

		/// <summary>
		/// Centres the piece sideways and keeps its y and z, which carry its time offset.
		/// </summary>
		public void resetPosition()
		{
			// 포지션은 0이 가장 중심
			float xPos = 0;
			Vector3 localPos = transform.localPosition;
			localPos.x = xPos;
			transform.localPosition = localPos;
		}

		void Start()
		{
			FailColor				= new Color(0.09803922f,0.09803922f,0.09803922f);
			TouchedColor			= new Color(1, 1, 1, 0);
			InitColor				= Vector4.one;
			vec4DirectionNoteAlpha 	= Vector4.one;
			vec3NoteGuideScaleS		= Vector3.one;
			vec3NoteGuideScaleE		= Vector3.one;
			vec4NoteGuideAlpha		= Vector4.one;
			vec4HealNoteGuidAlpha 	= new Vector4(1,120.0f/255.0f,210.0f/255.0f,1);	//  255 120 210
			vec4CoinNoteGuidAlpha 	= new Vector4(1,200.0f/255.0f,120.0f/255.0f,1);
			vec4GiftNoteGuidAlpha 	= new Vector4(120.0f/255.0f,1,243.0f/255.0f,1);
			vec3LongEffRot			= Vector3.zero;

			// 포지션은 0이 가장 중심
			float xPos = 0;
			Vector3 localPos = transform.localPosition;
			localPos.x = xPos;
			transform.localPosition = localPos;
			
			// Renderer.material gives this piece its own material copy, so colour and texture
			// changes never touch the shared prefab material.
			material = GetComponent<MeshRenderer>().material;
			material.SetColor("_Color", InitColor);

			noteLongNoteEffectS 	= null;
			noteLongNoteEffectE 	= null;
			noteTimmingEffectS 		= null;
			noteDirectionImg 		= null;
			// 쇼트나 롱(시작)일때 방향값에 따라 텍스쳐 교체
			if( (piece.CurrentCategory == MSNote.eCategory.START) || ( piece.CurrentCategory == MSNote.eCategory.END ) )
			{
				switch(piece.NOTE_DIRECTION)
				{
				case (int)MSNote.NoteTextureIdx.NORMAL:
					setNoteTexture(piece.NOTE_DIRECTION);
					break;
				case (int)MSNote.NoteTextureIdx.LINE_1 :
					setNoteTexture(piece.NOTE_DIRECTION);
					NoteDirectionMat = noteDirectionImg.GetComponent<Renderer>().material;
					break;
				case (int)MSNote.NoteTextureIdx.LINE_2 :
					setNoteTexture(piece.NOTE_DIRECTION);
					NoteDirectionMat = noteDirectionImg.GetComponent<Renderer>().material;
					break;
				case (int)MSNote.NoteTextureIdx.LINE_3 :
					setNoteTexture(piece.NOTE_DIRECTION);
					NoteDirectionMat = noteDirectionImg.GetComponent<Renderer>().material;
					break;
				case (int)MSNote.NoteTextureIdx.LINE_4 :
					setNoteTexture(piece.NOTE_DIRECTION);
					NoteDirectionMat = noteDirectionImg.GetComponent<Renderer>().material;
					break;
				default :
					setNoteTexture(piece.NOTE_DIRECTION);
					break;
				}
			}
			successStart = false;
		}


		void FixedUpdate ()
		{
			onChildNoteUpdateData();
		}

		/// <summary>
		/// Runs each fixed step and reacts to the piece's current status.
		/// </summary>
		private void onChildNoteUpdateData ()
		{
			switch (piece.CurrentStatus)
			{
			case MSNote.eNoteStatus.NORMAL :

				// Keeps the piece visible, swaps in the heal texture when the skill window covers
				// it, animates the guide and restores the normal colour.
				gameObject.SetActive(true);
				// [왕보노트 코인]
				changeHealNoteTexture();
				setTimmingAni();
				material.SetColor("_Color", InitColor);
				// 실패판정
				float nowTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
				// Miss check: a short start piece or any long piece in NORMAL status more than
				// 0.275 s past its EndTime is reported, so an EndTime of 5.0 fails once the time
				// passes 5.275.
				if(nowTime > piece.EndTime + 0.275f)
				{
					// Short Note의 CurrentCategory는 Start
					if ( (piece.Type == (int)MSNote.NoteType.SHORT) && (piece.CurrentCategory == MSNote.eCategory.START) )
					{
						comp.FailAdjudge(piece.CurrentCategory);
					}
					else if (piece.Type == (int)MSNote.NoteType.LONG)
					{
						comp.FailAdjudge(piece.CurrentCategory);
					}
				}
				break;

			case MSNote.eNoteStatus.TOUCHING :
				if(piece.CurrentCategory == MSNote.eCategory.END)
				{
					setTimmingAni();
				}
				// [왕보노트 코인]
				setTimmingAni();
				// A held long start piece hides itself, leaving the bar and end to show the hold;
				// RB and LB pieces turn transparent.
				if((piece.CurrentCategory == MSNote.eCategory.START))
				{
					if(piece.Type == (int)MSNote.NoteType.LONG)
					{
						gameObject.SetActive(false);
					}					
				}
				else if ( (piece.CurrentCategory == MSNote.eCategory.RB) ||
				         (piece.CurrentCategory == MSNote.eCategory.LB))
				{
					material.SetColor("_Color", TouchedColor);
				}
				break;

			case MSNote.eNoteStatus.SUCCESS :
				// Short start pieces stay for a fade. The successStart flag makes the first pass
				// show the object once, and hides it right away for a NORMAL direction.
				if((piece.CurrentCategory == MSNote.eCategory.START) &&
				   (piece.Type == (int)MSNote.NoteType.SHORT) )
				{
					if(!successStart)
					{
						gameObject.SetActive(true);
						successStart = true;
						if(piece.NOTE_DIRECTION == (int)MSNote.NoteDirection.NORMAL)
						{
							gameObject.SetActive(false);
						}
					}
					if(piece.NOTE_DIRECTION != (int)MSNote.NoteDirection.NORMAL)
					{
						// Fades over 2 s from the success time: alpha = 1 - gap * 0.5, clamped to
						// [0, 1], so 0.5 s after success gives 0.75. The direction arrow fades
						// with it, and the timing ring is hidden.
						float gap = Time.time - MSJudgeManager.Instance.SUCCESS_JUDGE_TIME;
						float newAlpha = ( 1.0f-(gap * 0.5f) ) * 1.0f;
						if(newAlpha < (0))
						{
							newAlpha = 0.0f;
						}
						else if(newAlpha > (1))
						{
							newAlpha = 1.0f;
						}
						vec4DirectionNoteAlpha.w = newAlpha;
						material.color = vec4DirectionNoteAlpha;
						if(piece.NOTE_DIRECTION != (int)MSNote.NoteDirection.NORMAL)
						{
							NoteDirectionMat.color = vec4DirectionNoteAlpha;
						}
						noteTimmingEffectS.SetActive(false);
					}
				}
				else
				{
					// Every other successful piece, including all long pieces, disappears at once.
					gameObject.SetActive(false);
				}
				break;
				
			case MSNote.eNoteStatus.FAIL :
				// A failed piece is darkened and hidden in the same step.
				material.SetColor("_Color", FailColor);
				gameObject.SetActive(false);
				break;
			
			case MSNote.eNoteStatus.TOUCHED :
				material.SetColor("_Color", TouchedColor);
				break;
			}
		}
		// 쇼트 노트,롱노트(시작) 각 방향에 따라 텍스쳐 교체
		private void setNoteTexture(int direction)
		{
			// Short notes: both timing guides are looked up, and only the one matching IsEventNote
			// is shown. NORMAL or event notes hide the direction arrow and use the normal texture
			// or their event-type texture. LINE_1 to LINE_4 use the matching note texture and
			// arrow DirectionNote[0] to [3].
			if(piece.Type == (int)MSNote.NoteType.SHORT)
			{
				noteTimmingEffectS = transform.FindChild("ndrTimingGEffectS").gameObject;
				noteEventNoteTimingS = transform.FindChild("ndrTimingGEffectES").gameObject;

				if(piece.IsEventNote)
				{
					noteTimmingEffectS.SetActive(false);
					noteEventNoteTimingS.SetActive(true);
				}
				else
				{
					noteTimmingEffectS.SetActive(true);
					noteEventNoteTimingS.SetActive(false);
				}

				noteDirectionImg = transform.FindChild("ndrNoteDirection").gameObject;
				noteDirectionImageRender = noteDirectionImg.GetComponent<Renderer>();
				if( (direction == (int)MSNote.NoteTextureIdx.NORMAL) || (piece.IsEventNote) )
				{
					noteDirectionImg.SetActive(false);
					if(!piece.IsEventNote)
					{
						material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[(int)MSNote.NoteTextureIdx.NORMAL]);
					}
					else
					{
						if(piece.NOTE_EVENT_TYPE == MSNote.NoteEventType.HEAL)
						{
							material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
						}
						else if(piece.NOTE_EVENT_TYPE == MSNote.NoteEventType.COIN)
						{
							material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.CoinNoteTexture);
						}
						else if(piece.NOTE_EVENT_TYPE == MSNote.NoteEventType.GIFT)
						{
							material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.GiftNoteTexture);
						}
					}
				}
				else if(direction == ((int)MSNote.NoteTextureIdx.LINE_1))
				{
					material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[(int)MSNote.NoteTextureIdx.LINE_1]);
					noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[0]);
				}
				else if(direction == ((int)MSNote.NoteTextureIdx.LINE_2))
				{
					material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[(int)MSNote.NoteTextureIdx.LINE_2]);
					noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[1]);
				}
				else if(direction == ((int)MSNote.NoteTextureIdx.LINE_3))
				{
					material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[(int)MSNote.NoteTextureIdx.LINE_3]);
					noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[2]);
				}
				else if(direction == ((int)MSNote.NoteTextureIdx.LINE_4))
				{
					material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[(int)MSNote.NoteTextureIdx.LINE_4]);
					noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[3]);
				}
			}
			// 롱노트(시작)
			else if( (piece.CurrentCategory == MSNote.eCategory.START) )
			{
				// A long start piece keeps its rotating effect and takes note texture index 5; an
				// END piece keeps its effect and takes index 6.
				noteLongNoteEffectS = transform.FindChild("ndrLongEffectS").gameObject;

				material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[5]);

			}
			// 롱노트(끝)
			else if( piece.CurrentCategory == MSNote.eCategory.END )
			{
				noteLongNoteEffectE = transform.FindChild("ndrLongEffectE").gameObject;
				material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.NoteTexture[6]);
			}
		}
		// [왕보노트 코인]
		// 쇼트 노트,롱노트(시작) 각 방향에 따라 텍스쳐 교체
		private void changeNoteTextureToHeal(int direction)
		{
			// Event notes keep their own texture. Other short notes get the heal texture while
			// keeping the arrow for their direction, and long pieces only get the heal texture.
			if(!piece.IsEventNote)
			{
				if(piece.Type == (int)MSNote.NoteType.SHORT)
				{
					// 타입이 쇼트라면 방향 이미지를 조정한다
					if(direction == ((int)MSNote.NoteTextureIdx.NORMAL))
					{
						noteDirectionImg.SetActive(false);
						material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
					}
					else if(direction == ((int)MSNote.NoteTextureIdx.LINE_1))
					{
						material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
						noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[0]);
					}
					else if(direction == ((int)MSNote.NoteTextureIdx.LINE_2))
					{
						material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
						noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[1]);
					}
					else if(direction == ((int)MSNote.NoteTextureIdx.LINE_3))
					{
						material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
						noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[2]);
					}
					else if(direction == ((int)MSNote.NoteTextureIdx.LINE_4))
					{
						material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
						noteDirectionImageRender.material.SetTexture("_MainTex",NDRPreLoadNoteManager.Instance.DirectionNote[3]);
					}
				}
				// 롱노트
				else
				{
					material.SetTexture("_MainTex", NDRPreLoadNoteManager.Instance.HealNoteTexture);
				}
			}
		}

		private void setTimmingAni()
		{
			// Short start pieces shrink a ring toward the hit time.
			if( (piece.Type == (int)MSNote.NoteType.SHORT) && (piece.CurrentCategory == MSNote.eCategory.START) )
			{
				if(noteTimmingEffectS != null)
				{
					float nowTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
					
					float newTime = piece.StartTime;
					
					float newScale = 1.0f;
					
					float gap = newTime - nowTime;
					
					// With gap = StartTime - now, scale = 0.9 + 2 * gap: 1 s ahead gives 2.9 and
					// the hit time gives 0.9. Above 10 (more than 4.55 s ahead) the ring is scaled
					// to zero.
					newScale = 0.9f + gap * 2.0f;
					if(newScale <= 10.0f)
					{
						vec3NoteGuideScaleS.x = newScale;
						vec3NoteGuideScaleS.y = newScale;
					}
					else
					{
						vec3NoteGuideScaleS.x = 0;
						vec3NoteGuideScaleS.y = 0;
					}
					// Event notes show and scale the event guide, and both HP skill branches do
					// this the same way; other notes scale the normal timing ring.
					if(piece.IsEventNote)
					{
						// [왕보노트 코인]
						if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[(int)NDRGameSkillData.SKILL_TYPE.HP])
						{
							if(!noteEventNoteTimingS.activeSelf)
							{
								noteEventNoteTimingS.SetActive(true);
							}
							noteEventNoteTimingS.transform.localScale = vec3NoteGuideScaleS;
						}
						else
						{
							if(!noteEventNoteTimingS.activeSelf)
							{
								noteEventNoteTimingS.SetActive(true);
							}
							noteEventNoteTimingS.transform.localScale = vec3NoteGuideScaleS;
						}
					}
					else
					{
						noteTimmingEffectS.SetActive(true);
						noteTimmingEffectS.transform.localScale = vec3NoteGuideScaleS;
					}
					// Alpha = (1 - gap / 2) * 0.8: 0.8 at the hit time, 0.4 one second ahead, and
					// 0 from two seconds ahead. A result above 1 is set to 0.8.
					float newAlpha = (1.0f-(gap / 2.0f)) * 0.8f;
					if(newAlpha < 0)
					{
						newAlpha = 0.0f;
					}
					else if(newAlpha > 1)
					{
						newAlpha = 0.8f;
					}
					vec4NoteGuideAlpha.w = newAlpha;
					noteTimmingEffectS.GetComponent<Renderer>().material.color = vec4NoteGuideAlpha;

					if(piece.IsEventNote)
					{
						mat_noteTimming_render = noteEventNoteTimingS.GetComponent<Renderer>();
						// [왕보노트 코인]
						// 노트의 이벤트 타입에 따라 타이밍 노트 교체
						if(piece.NOTE_EVENT_TYPE == MSNote.NoteEventType.HEAL)
						{
							// eventGuideMat is set the first time through, so the event-type guide
							// material is assigned only once per piece; after that only its tint
							// alpha is updated.
							if(eventGuideMat == null)
							{
								mat_noteTimming_render.material = NDRPreLoadNoteManager.Instance.EventNoteGuideMaterial[0];
								eventGuideMat = mat_noteTimming_render.material;
							}
							vec4HealNoteGuidAlpha.w = newAlpha;
							mat_noteTimming_render.material.color = vec4HealNoteGuidAlpha;
						}
						else if(piece.NOTE_EVENT_TYPE == MSNote.NoteEventType.COIN)
						{
							if(eventGuideMat == null)
							{
								mat_noteTimming_render.material = NDRPreLoadNoteManager.Instance.EventNoteGuideMaterial[1];
								eventGuideMat = mat_noteTimming_render.material;
							}
							vec4CoinNoteGuidAlpha.w = newAlpha;
							mat_noteTimming_render.material.color = vec4CoinNoteGuidAlpha;
						}
						else if(piece.NOTE_EVENT_TYPE == MSNote.NoteEventType.GIFT)
						{
							if(eventGuideMat == null)
							{
								mat_noteTimming_render.material = NDRPreLoadNoteManager.Instance.EventNoteGuideMaterial[2];
								eventGuideMat = mat_noteTimming_render.material;
							}
							vec4GiftNoteGuidAlpha.w = newAlpha;
							mat_noteTimming_render.material.color = vec4GiftNoteGuidAlpha;
						}
					}
				}
			}
			else if( (piece.Type == (int)MSNote.NoteType.LONG) && (piece.CurrentCategory == MSNote.eCategory.START) )
			{
				if(noteLongNoteEffectS != null)
				{
					float nowTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
					
					float newTime = piece.StartTime;
					
					float newScale = 1.0f;
					
					// Long start effect: scale = 1 + seconds until StartTime, so 2 s ahead gives
					// 3. It is cut to zero above 10 when IS_TUTO_CLEAR is true, and above 4
					// otherwise.
					newScale = 1.0f + (newTime-nowTime);
					if(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
					{
						if(newScale <= 10.0f)
						{
							vec3NoteGuideScaleS.x = newScale;
							vec3NoteGuideScaleS.y = newScale;
						}
						else
						{
							vec3NoteGuideScaleS.x = 0;
							vec3NoteGuideScaleS.y = 0;
						}
					}
					else
					{
						if(newScale <= 4.0f)
						{
							vec3NoteGuideScaleS.x = newScale;
							vec3NoteGuideScaleS.y = newScale;
						}
						else
						{
							vec3NoteGuideScaleS.x = 0;
							vec3NoteGuideScaleS.y = 0;
						}
					}
					noteLongNoteEffectS.transform.localScale = vec3NoteGuideScaleS;
					// Turns the effect 5 degrees further on every call, so it spins while the
					// piece waits.
					vec3LongEffRot.z -= 5.0f;
					Quaternion modelQuaternion = Quaternion.identity;
					modelQuaternion.eulerAngles = vec3LongEffRot;
					noteLongNoteEffectS.transform.localRotation = modelQuaternion;
				}
			}
			else if( piece.Type == (int)MSNote.NoteType.LONG && piece.CurrentCategory == MSNote.eCategory.END )
			{
				if(noteLongNoteEffectE != null)
				{
					float nowTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
					
					float newTime = piece.StartTime;
					
					float newScale = 1.0f;
					
					// Same scaling as the start effect, timed from the end piece's own StartTime;
					// the end and start effects use the same rotation field.
					newScale = 1.0f + (newTime-nowTime);
					if(NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
					{
						if(newScale <= 10.0f)
						{
							vec3NoteGuideScaleE.x = newScale;
							vec3NoteGuideScaleE.y = newScale;
						}
						else
						{
							vec3NoteGuideScaleE.x = 0;
							vec3NoteGuideScaleE.y = 0;
						}
					}
					else
					{
						if(newScale <= 4.0f)
						{
							vec3NoteGuideScaleE.x = newScale;
							vec3NoteGuideScaleE.y = newScale;
						}
						else
						{
							vec3NoteGuideScaleE.x = 0;
							vec3NoteGuideScaleE.y = 0;
						}
					}
					noteLongNoteEffectE.transform.localScale = vec3NoteGuideScaleE;
					vec3LongEffRot.z -= 5.0f;
					Quaternion modelQuaternion = Quaternion.identity;
					modelQuaternion.eulerAngles = vec3LongEffRot;
					noteLongNoteEffectE.transform.localRotation = modelQuaternion;
				}
			}
		}

		// [왕보노트 코인]
		private void changeHealNoteTexture()
		{
			int tmpIdx;

			// 스킬 발동중일때
			tmpIdx = (int)NDRGameSkillData.SKILL_TYPE.HP;
			// While the SKILL_TYPE.HP skill is active, a piece switches to the heal texture only
			// if it lies inside the skill window. With activation at 30 and SKILL_TIME 10, it must
			// start after 30 and end before 40.
			if(NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[tmpIdx])
			{
				NDRGameSkillData skillPia = NDRGameSkillDataManager.Instance.R_SKILL_DATA;
				// 스킬이 종료되는 시간
				float endSkillTime = skillPia.SKILL_ACTIVE_TIME_STAMP[tmpIdx] + skillPia.SKILL_TIME[tmpIdx];
				// 스킬의 발동시간이 idx의 시작시간보다 이전이고, idx 종료시간이 끝보다 뒤일시
				if(skillPia.SKILL_ACTIVE_TIME_STAMP[tmpIdx] < piece.StartTime && piece.EndTime < endSkillTime)
				{
					// 쇼트 노트일때
					if(piece.Type == (int)MSNote.NoteType.SHORT)
					{
						// Short start pieces hide the direction arrow before the texture swap;
						// long start and end pieces only swap the texture.
						if(piece.CurrentCategory == MSNote.eCategory.START)
						{
							noteDirectionImg.gameObject.SetActive(false);
							
							changeNoteTextureToHeal(piece.NOTE_DIRECTION);
						}
					}
					// 롱노트일때
					else
					{
						if(piece.CurrentCategory == MSNote.eCategory.START)
						{
							changeNoteTextureToHeal(piece.NOTE_DIRECTION);
						}
						else if(piece.CurrentCategory == MSNote.eCategory.END)
						{
							changeNoteTextureToHeal(piece.NOTE_DIRECTION);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Destroys the material cached in eventGuideMat and then this piece's own GameObject, so
		/// destroying just this component removes the whole clone.
		/// </summary>
		void OnDestroy()
		{
			comp = null;
			piece = null;
			material = null;
			noteLongNoteEffectS = null;
			noteLongNoteEffectE = null;
			noteTimmingEffectS = null;
			noteEventNoteTimingS = null;
			noteDirectionImg = null;
			noteDirectionImageRender = null;
			NoteDirectionMat = null;
			if(eventGuideMat != null)
			{
				Destroy(eventGuideMat);
				eventGuideMat = null;
			}
			Destroy(gameObject);
		}
	}
}
