/*
 * Judges touches against the chart notes and turns each judgement into combo, score, life, skill
 * gauge and event-note counts held by the NDR data managers. Touch input enters through
 * addTouchPoint and delTouchPoint, which keep a per-touch position list and call chkNoteTiming.
 * That method calls findNoteLastPos twice to bound a window of note groups around the sound clock,
 * then walks those groups. Hits go through SuccessAdjudge or FailAdjudge and then onSuccess,
 * onSuccessJudge or onJudgeFail, which set curJudgeType and start the judgement animation flag.
 * Long-note progress is stored on the notes themselves in CurrentStatus and TouchingIndex, and two
 * scan cursors persist between calls until resetlastCheckedNote.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * 노트 와 터치의 판정을 담당하는 클래스.
*/ 
public class MSJudgeManager : MonoBehaviour
{
	/**
	 * 판정 의 종류.
	 */ 
	public enum JudgeType
	{
		JT_PERFECT = 0,	// GREAT의 범위 보다 해당 노트에 근접했을 때.
		JT_GREAT,		// GOOD의 범위 보다 해당 노트에 근접했을 때.
		JT_GOOD,		// 해당 노트에 조금이라도 근접했을 때.
		JT_MISS,		// 해당 노트에 큰차이이거나 실패했을 때.
		JT_NONE = 99,	// 해당 노트에 근접 하지 못했을 때.
	}

	// 터치 이펙트의 effectType (0~2 : curJudgeEffectIdx, 3 : 콤보)
	public enum NDRTouchGradeEffectNumber
	{
		NDR_COMBO = 3,
	}

	#region 필드
	/**
	 * key : 터치의 아이디.
	 * value : 중간 터치 Point.
	 */ 
	Dictionary<int, ArrayList> touchPath;
	/// <summary>
	/// Scan start for the lower-bound search in findNoteLastPos (withCheck true);
	/// resetlastCheckedNote sets it back to 0.
	/// </summary>
	int lastCheckedNote;
	/// <summary>
	/// Scan start for the upper-bound search (withCheck false); it is moved to each result, so
	/// later searches skip groups that have already started.
	/// </summary>
	int lastCheckedLastNote;

	/// <summary>
	/// Time.time of the latest successful judgement, written by onSuccessJudge.
	/// </summary>
	float successTime;

	JudgeType curJudgeType;		// 해당 판정을 나타내는 변수.

	public bool isJudgeAniFlag;	// GOOD, GREAT, PERFECT 애니메이션을 보여줄하는 시간 체크 변수.
	/// <summary>
	/// changeIdx flips this between 0 and 1 on every judgement; init starts it at 1, so the first
	/// judgement uses index 0.
	/// </summary>
	public int curJudgeEffectIdx;
	#endregion

	/// <summary>
	/// Release sets this back to null, so the next Instance access builds a fresh object.
	/// </summary>
	private static MSJudgeManager _instance = null;

	/**
	 * MSJudgeManager 의 싱글톤 객체.
	 *
	 * @remarks
	 * instance가 null 이면 MSJudgeManager 새로 생성하고 아니면 기존 객체를 반환합니다.
	 **/ 
	public static MSJudgeManager Instance
	{
		get
		{
			if ( _instance == null )
			{
				// Builds a new GameObject carrying this component when none exists yet, or when
				// Release has cleared the old one.
				GameObject gameObject = new GameObject();
				_instance = gameObject.AddComponent<MSJudgeManager>();
				_instance.name = "MSJudgeManager";
			}

			return _instance;
		}
	}

	#region 프로퍼티
	public float SUCCESS_JUDGE_TIME
	{
		get
		{
			return this.successTime;
		}
		set
		{
			this.successTime = value;
		}
	}

	public JudgeType CUR_JUDGE_TYPE
	{
		get
		{
			return this.curJudgeType;
		}
		set
		{
			this.curJudgeType = value;
		}
	}
	#endregion

	#region unity 제공 함수
	/**
	 * 생성자.
	 *
	 * @since 2016.10.06
	**/ 
	public MSJudgeManager()
	{
		// Both the constructor and Start reset the fields, so touchPath already exists before
		// Start runs.
		this.init();
	}

	/**
	 * 소멸자.
	 * 
	 * @since 2016.10.06
	**/
	~MSJudgeManager()
	{
	}

	/**
	 * 첫 프레임 업데이트 실행전 호출되는 함수.
	 *
	 * @since 2016.10.06
	**/ 
	void Start()
	{
		this.init();
	}

	/**
	 * 자원 할당 해재.
	 *
	 * @since 2016.10.06
	 */
	public void Release()
	{
		// Once touchPath is null, addTouchPoint and delTouchPoint do nothing until init creates it
		// again.
		this.touchPath = null;
		this._notes = null;
		_instance = null;
	}
	#endregion

	/**
	 * 필드.
	*/ 
	public void init()
	{
		this.successTime	= 0f;
		this.curJudgeEffectIdx	= 1;
		this.isJudgeAniFlag		= false;
		this.touchPath		= new Dictionary<int, ArrayList>();
		this.curJudgeType = MSJudgeManager.JudgeType.JT_NONE;
	}

	public void resetlastCheckedNote()
	{
		lastCheckedNote = 0;
		lastCheckedLastNote = 0;
	}

	/// <summary>
	/// Returns a group index that bounds the judging window. With withCheck true, it returns the
	/// first group whose head is held or ends after curTime. With withCheck false, it returns the
	/// first group whose head starts after curTime. It returns the note count when every group is
	/// past, and -1 when there are no notes.
	/// </summary>
	public int findNoteLastPos( double curTime, bool withCheck )
	{
		// _notes is refreshed on every call; chkNoteTiming reads _notes afterwards, so it depends
		// on this call running first.
		_notes = NDRGameDataManager.Instance.MS_NOTE_LOAD.Note;

		int result = -1;
		int notesCount = ( _notes == null ) ? 0 : _notes.Count;

		// 노트 판정 검색.
		if( notesCount > 0 )
		{
			if( withCheck )
			{
				for( int i = lastCheckedNote; i < notesCount; i++ )
				{
					MSNote note = _notes[ i ][ 0 ];

					// A head note that is TOUCHING or TOUCHED holds the lower bound even after its
					// end time has passed, so a long note in progress stays in the window.
					if( note.CurrentStatus == MSNote.eNoteStatus.TOUCHING ||
						note.CurrentStatus == MSNote.eNoteStatus.TOUCHED )
					{
						result = i;
						break;
					}

					if( note.EndTime > curTime )
					{
						result = i;
						break;
					}
				}

				if( result == -1 )
				{
					// Every group ends before curTime, so the bound is the count and the judging
					// loop runs zero times.
					result = notesCount;
				}
			}
			else
			{
				for( int i = lastCheckedLastNote; i < notesCount; i++ )
				{
					MSNote note = _notes[ i ][ 0 ];

					// Example: heads start at 9.9, 10.2 and 10.4 and curTime is 10.275; the scan
					// stops at 10.4, so the result is 2 and groups 0 and 1 fall inside the window.
					if( note.StartTime > curTime )
					{
						result = i;
						break;
					}
				}

				if( result == -1 )
				{
					result = notesCount;
				}
			}
		}

		if( result != -1 )
		{
			if( withCheck )
			{
				// When the group at the lower cursor holds more than one note and its head is
				// TOUCHING, the result is pinned to that cursor, so the held long note stays in
				// the window.
				if( _notes[ lastCheckedNote ].Count > 1 &&
					_notes[ lastCheckedNote ][ 0 ].CurrentStatus == MSNote.eNoteStatus.TOUCHING )
				{
					if( !( _notes[ lastCheckedNote ].Count > 1 &&
						_notes[ lastCheckedNote ][ 0 ].CurrentStatus == MSNote.eNoteStatus.TOUCHING ) )
					{
						lastCheckedNote = result;
					}
					else
					{
						result = lastCheckedNote;
					}
				}
			}
			else
			{
				// Later upper-bound scans start from here.
				lastCheckedLastNote = result;
			}
		}

		return result;
	}

	/**
	 * 새로운 터치가 추가 될 때 호출하는 함수.
	 *
	 * @since 2016.10.06
	 * @param index			터치의 아이디.
	 * @param touchPos		화면에 터치가 최종적으로 터치된 좌표
	 */
	public void addTouchPoint(TouchPhase phase, int index, int touchPos )
	{
		if( touchPath != null )
		{
			if( !touchPath.ContainsKey( index ) )
			{
				// A new touch id starts with the sentinel -1, so its first reported position
				// always counts as a change.
				ArrayList pathList = new ArrayList ();
				pathList.Add( -1 );
				touchPath.Add( index, pathList );
			}

			ArrayList 	path	= touchPath[ index ];
			int			lastIdx	= path.Count - 1;

			// 이전에 검색한 리스트를 검색.

			int lastPointPos = ( int )path[ lastIdx ];

			// Example: the list is [-1] and touchPos is 3, so -1 is removed and the list becomes
			// [3], then the note is judged. Another 3 adds nothing; a later 5 gives [3, 5] and
			// judges again.
			if( lastPointPos != touchPos )
			{
				if( lastPointPos == -1 )
				{
					touchPath[ index ].RemoveAt( lastIdx );
				}

				touchPath [ index ].Add( touchPos );

				// Judging runs only when the position changes, so repeated reports of the same
				// position do not judge twice.
				chkNoteTiming( phase, index );
			}

			TouchAni( phase, index, touchPos );
		}
	}

	/**
	 * 터치 경로에 따른 애니메이션 처리 함수.
	 *
	 * @since 2016.10.06
	 * @param index			터치의 아이디.
	 * @param touchPos		화면에 터치가 최종적으로 터치된 좌표
	 */
	public void TouchAni(TouchPhase phase, int index, int touchPos )
	{
		if( touchPath.Count > 0 )
		{
			foreach( KeyValuePair<int, ArrayList> pair in touchPath )
			{
				ArrayList pathList = pair.Value;
				
				int lastIdx = pathList.Count - 1;
				
				int pathPos = ( int )( pathList[ lastIdx ] );
			}
		}
	}

	/**
	 * 터치 가 끝났을때 호출하는 함수.
	 *
	 * @since 2016.10.06
 	 * @param index			터치의 아이디.
	 * @param touchPos		화면에 터치가 최종적으로 터치된 좌표 
	 */
	public void delTouchPoint( int index, int touchPos )
	{
		if( touchPath != null )
		{
			if( touchPath.ContainsKey( index ) )
			{
				// The touch is judged with Ended before its entry is removed, so the release of a
				// held long note is checked against its end.
				chkNoteTiming( TouchPhase.Ended, index );
				
				touchPath.Remove( index );
				TouchAni (TouchPhase.Ended, index, touchPos );
			}
		}
	}

	/// <summary>
	/// Absolute difference of the two values; for example, abs(10.2f, 10.0f) is about 0.2.
	/// </summary>
	public float abs( float arg1, float arg2 )
	{	
		float result = arg1 - arg2;

		if( result < 0 ) result = -result;

		return result;
	}

	/// <summary>
	/// Note groups of the loaded chart. A group of one is judged as a tap; a larger group as a long
	/// note, with the head at index 0.
	/// </summary>
	List<List<MSNote>>	_notes;

	public void chkNoteTiming(TouchPhase phase, int index )
	{
		// The window is curTime ± 0.275. For curTime 10.0, groups range from the first one ending
		// after 9.725 to the last one starting by 10.275.
		float curTime = NDRGameDataManager.Instance.R_SOUND_DATA.CUR_TIME;
		int curNoteIdx = 0;
		int notesCount = 0;

		curNoteIdx = findNoteLastPos( curTime - 0.275f, true );
		notesCount = findNoteLastPos( curTime + 0.275f, false );

		float startTime;
		float selTime;

		for( int i = curNoteIdx; i < notesCount; i++ )
		{
			if( i == -1 )
			{
				break;
			}

			bool isFail = false;
			List<MSNote> childNote	= _notes[ i ];

			for( int j = 0; j < childNote.Count; j++ )
			{
				MSNote curNote = childNote[ j ];
				
				MSNote.eNoteStatus touchState = curNote.CurrentStatus;

				// A finished note stops the walk of this group, but the outer loop moves on to the
				// next group.
				if(( touchState == MSNote.eNoteStatus.SUCCESS ) ||
					( touchState == MSNote.eNoteStatus.FAIL )){

					break;
				}

				if( touchState == MSNote.eNoteStatus.NORMAL )
				{
					// Only a new or moving touch can start a note. Any other phase stops at the
					// first untouched note of the group.
					if( phase != TouchPhase.Moved && phase != TouchPhase.Began )
					{
						break;
					}

					startTime = curNote.StartTime;
					selTime = this.abs( startTime, curTime );

					// This check is strict, so exactly 0.275 is outside. The END checks below
					// accept exactly 0.275.
					if( selTime < 0.275f )
					{
						if( childNote.Count == 1 )
						{
							SuccessAdjudge( childNote, j, selTime );
						}
						else // 시작일때.
						{
							// The note and the two after it must exist. They become TOUCHING and
							// carry this touch id, so later events from the same finger are
							// recognised.
							if( j + 2 < childNote.Count )
							{
								StartAdjudge( childNote, index );
								NDRGameDataManager.Instance.R_GAME_DATA.IS_LONG_NOTE_TOUCHING = true;

								childNote[ j ].CurrentStatus			= MSNote.eNoteStatus.TOUCHING;
								childNote[ j + 1 ].CurrentStatus	= MSNote.eNoteStatus.TOUCHING;
								childNote[ j + 2 ].CurrentStatus	= MSNote.eNoteStatus.TOUCHING;
							}

							// The head of a long note is scored at once, without the group
							// becoming SUCCESS.
							if( childNote[ j ].CurrentCategory == MSNote.eCategory.START )
							{
								this.onSuccessJudge( childNote, j, selTime );
							}
						}

						// The flag ends the outer loop, so one call judges at most one group.
						isFail = true;
						break;
					}
				}

				// Only the touch stamped by StartAdjudge can finish or fail a long note.
				if( curNote.TouchingIndex == index )
				{
					if( curNote.CurrentCategory == MSNote.eCategory.END &&
					    touchState == MSNote.eNoteStatus.TOUCHING )
					{
						startTime   = curNote.StartTime;
						selTime		= this.abs( startTime, curTime );

						// Reaching END within 0.275 of its start time, on any phase except Began
						// or Canceled, finishes the long note and clears the global holding flag.
						if(( selTime <= 0.275f ) &&
						    ( phase != TouchPhase.Began ) &&
						    ( phase != TouchPhase.Canceled ))
						{
							SuccessAdjudge( childNote, j, selTime );
							NDRGameDataManager.Instance.R_GAME_DATA.IS_LONG_NOTE_TOUCHING = false;

							isFail = true;
							break;
						}
						else if(( selTime > 0.275f ) &&
						        ( phase != TouchPhase.Began ) &&
						        ( touchState != MSNote.eNoteStatus.SUCCESS ))
						{
							// Reaching END more than 0.275 away, on any phase except Began, fails
							// the whole group.
							this.FailAdjudge( childNote, curNote.CurrentCategory, false );
							isFail = true;
							break;
						}
					}
					else
					{
						// Lifting the finger on any unfinished note is judged against the start
						// time of the group's last note; a gap of more than 0.275 is a miss.
						if( touchState != MSNote.eNoteStatus.SUCCESS &&
						    touchState != MSNote.eNoteStatus.TOUCHED && 
						    touchState != MSNote.eNoteStatus.FAIL &&
						    phase == TouchPhase.Ended )
						{
							MSNote END_NOTE = childNote[ childNote.Count - 1 ];

							startTime = END_NOTE.StartTime;
							selTime		= this.abs( startTime, curTime );
							
							if( selTime > 0.275f )
							{
								this.FailAdjudge( childNote, curNote.CurrentCategory, false );
								isFail = true;
								break;
							}
						}
					}

					startTime	= curNote.StartTime;
					selTime		= this.abs( startTime, curTime );

					// A held TR, TL or END note within the window marks itself and the two notes
					// before it TOUCHED; this needs j to be at least 2.
					if(( selTime <= 0.275f ) &&
						    childNote[ j ].CurrentStatus == MSNote.eNoteStatus.TOUCHING )
					{
						if( curNote.CurrentCategory == MSNote.eCategory.TR ||
						    curNote.CurrentCategory == MSNote.eCategory.TL || 
						    curNote.CurrentCategory == MSNote.eCategory.END )
						{
							childNote[ j ].CurrentStatus			= MSNote.eNoteStatus.TOUCHED;
							childNote[ j - 1 ].CurrentStatus	= MSNote.eNoteStatus.TOUCHED;
							childNote[ j - 2 ].CurrentStatus	= MSNote.eNoteStatus.TOUCHED;
						}
					}
				}
			}

			if( isFail )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Plays a long note with no touch input. START scores the head as a perfect hit and marks the
	/// group TOUCHING; END marks every note SUCCESS and scores index 2.
	/// </summary>
	public void skillAutoPlayLongNote( List<MSNote> notes, MSNote.eCategory curCategory ){

		if( curCategory == MSNote.eCategory.START ){

			this.onSuccessJudge( notes, 0, 0 );

			for( int i = 0; i < notes.Count; i++ ){

				notes[ i ].CurrentStatus = MSNote.eNoteStatus.TOUCHING;
			}
		}
		else if( curCategory == MSNote.eCategory.END ){

			for( int i = 0; i < notes.Count; i++ ){
				
				notes[ i ].CurrentStatus = MSNote.eNoteStatus.SUCCESS;
			}
			this.onSuccessJudge( notes, 2, 0 );
		}
	}


	/**
	 * 노트의 실패에 대한 설정.
	 *
	 * @since 2016.10.06
	 * @param notes 노트.
	 * @param curCategory 노트의 카테고리.
	 * @param isDouble 동시에 쳤는지의 여부.
	 */
	public void FailAdjudge( List<MSNote> notes, MSNote.eCategory curCategory, bool isDouble )
	{
		// Skill slot 0 decides the result. If it is inactive, every note FAILs and onJudgeFail
		// scores a miss. If it is active, a long note (Type 2) is scored as a perfect hit at its
		// start or last note, and a tap note is left unchanged.
		int skillIdx = 0;

		// 스킬을 사용하지 않았을 때만 판정 처리 후 미스 처리.
		if(( !NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[ skillIdx ] )){
		
			for( int i = 0; i < notes.Count; i++ )
			{
				notes[ i ].CurrentStatus = MSNote.eNoteStatus.FAIL;
			}

			this.onJudgeFail( notes, curCategory, isDouble );
		}
		else if( notes[ 0 ].Type == 2 ){

			if( curCategory == MSNote.eCategory.START ){

				this.onSuccess( notes, 0, 0 );
			}
			else if( curCategory == MSNote.eCategory.END ){
				
				this.onSuccess( notes, notes.Count - 1, 0 );
			}
		}
	}

	/**
	 *  노트의 판정등에 대한 설정
	 *  @since 2016.10.06
	 *  @param  notes			노트.
	 *  @param	curNoteIdx		몇번째 노트인지를 표시.
	 *  @param	selTime		600개 미디의 기준. 어느정도 판정 범위 안인가.
	*/
	public void SuccessAdjudge( List<MSNote> notes, int curNoteIdx, float selTime )
	{
		// The perfect sound plays immediately, before the grade is known.
		NDRGameScript.Instance.noteTouchSound( MSJudgeManager.JudgeType.JT_PERFECT );

		// 방향성 노트 처리.
		if( notes[0].IsEventNote )
		{
			this.onSuccess( notes, curNoteIdx, selTime );
		}
		else if( notes[ 0 ].NOTE_DIRECTION == 0 )
		{
			this.onSuccess( notes, curNoteIdx, selTime );
		}
		else
		{
			// A directional note is graded after dTimer.Start with 0.1f, comparing
			// NDRGameScript.currentDirection with the note's direction.
			StartCoroutine( dTimer.Start( 0.1f, false, delegate( int repeatCount, dTimer runTimer )
			{
				if( notes[0].NOTE_DIRECTION == (int)NDRGameScript.Instance.currentDirection )
				{
					// The delay is subtracted from the timing gap. Example: a gap of 0.03 gives
					// abs(0.03, 0.1) = 0.07, which is at most 0.0825, so the grade is PERFECT.
					this.onSuccess( notes, curNoteIdx, abs( selTime, 0.1f ));
					// Resetting to ND_NONE means the next directional note needs a new direction
					// input.
					NDRGameScript.Instance.currentDirection = MSNote.NoteDirection.ND_NONE;
				}
				else
				{
					// A wrong or missing direction is graded as 0.275, which the directional
					// thresholds in onSuccessJudge rate GOOD.
					this.onSuccess( notes, curNoteIdx, 0.275f );
					NDRGameScript.Instance.currentDirection = MSNote.NoteDirection.ND_NONE;
				}
			} ) );
		}
	}

	/**
	 *  스킬 여부에 따라 노트의 설정 방법 달라지는 로직을 처리할 메서드.
	 *  @since 2016.10.06
	 *  @param  notes				: 노트.
	 *  @param	curNoteIdx		: 몇번째 노트인지를 표시.
	 *  @param	selTime			: 600개 미디의 기준. 어느정도 판정 범위 안인가.
	*/
	public void onSuccess( List<MSNote> notes, int curNoteIdx, float selTime )
	{
		// Marks every note in the group SUCCESS before scoring; while skill slot 0 is active, an
		// extra perfect sound also plays.
		int skillIdx = 0;

		// 스킬을 사용했을대.
		if(( NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[ skillIdx ] )){
            
			NDRGameScript.Instance.noteTouchSound( MSJudgeManager.JudgeType.JT_PERFECT );
		}

		for( int i = 0; i < notes.Count; i++ )
		{
			notes[ i ].CurrentStatus = MSNote.eNoteStatus.SUCCESS;
		}

		this.onSuccessJudge( notes, curNoteIdx, selTime );
	}

	/**
	 *  노트들에 터치 아이디를 설정.
	 *  @since 2016.10.06
	 *  @param  notes			노트.
	 *  @param	index			터치의 아이디.
	*/
	public void StartAdjudge( List<MSNote> notes, int index )
	{
		// Stamps the touch id on every note of the group so chkNoteTiming can match later events
		// from the same touch.
		for( int i = 0; i < notes.Count; i++ )
		{
			notes[ i ].TouchingIndex = index;
		}
	}

	/**
	 *  노트를 터치된 상태로 설정.
	 *  @since 2016.10.06
	 *  @param  note	노트.
	*/
	public void TouchedAdjudge( MSNote note )
	{
		note.CurrentStatus = MSNote.eNoteStatus.TOUCHED;
	}

	/**
	 * 노트의 성공에 필요한 설정.
	 * @since 2016.10.06
	 * @param	childNote 자식 노트.
	 * @param	curNoteIdx 몇번째 노트인지를 표시.
	 * @param	selTime There times ago of the standard at 600PPI. 어느정도 판정 범위 안인가.
	 */
	public void onSuccessJudge( List<MSNote> childNote, int curNoteIdx, float selTime )
	{
		// Only the group's head note decides direction, camera, event type and skill effects;
		// curNoteIdx is used only for calcScore.
		MSNote startNote = childNote[ 0 ];
		successTime = Time.time;
		this.initJudgeAni( startNote );
		NDRGameDataManager.Instance.R_GAME_DATA.ANI_START_TIME = Time.time;

		// 방향성 노트에 대한 플래그를 변경.
		if( startNote.NOTE_DIRECTION != 0 )
		{
			// Directions 1, 2 and 4 map to gauge slots 0, 1 and 2. Any other nonzero direction
			// only sets the direction-touch flag, and only for a non-event note while the skill is
			// inactive.
			int skillIdx = 0;

			if( !startNote.IsEventNote && !NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[ skillIdx ] ){

				NDRGameDataManager.Instance.R_GAME_DATA.IS_DIRECTION_NOTE_TOUCH = true;
				
				if( startNote.NOTE_DIRECTION == 1 )
				{
					NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[ 0 ] = true;

					NDRGameScript.Instance.skillGaugeGetAnim[ 0 ].SetTrigger( "skill_gauge_get" );
				}
				else if( startNote.NOTE_DIRECTION == 2 )
				{
					NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[ 1 ] = true;

					NDRGameScript.Instance.skillGaugeGetAnim[ 1 ].SetTrigger( "skill_gauge_get" );
				}
				else if( startNote.NOTE_DIRECTION == 4 )
				{
					NDRSkillFlagControlComponent.Instance.skillGaugeGainInitFlag[ 2 ] = true;
					NDRGameScript.Instance.skillGaugeGetAnim[ 2 ].SetTrigger( "skill_gauge_get" );
				}
			}
		}
		else
		{
			NDRGameDataManager.Instance.R_GAME_DATA.IS_DIRECTION_NOTE_TOUCH = false;
		}

		// A nonzero CAMERA_INDEX marks the hit as a special-note touch.
		if( startNote.CAMERA_INDEX == 0 && startNote.CAMERA_INDEX == 0 )
		{
			NDRGameDataManager.Instance.R_GAME_DATA.IS_SPECIAL_NOTE_TOUCH = false;
		}
		else
		{
			NDRGameDataManager.Instance.R_GAME_DATA.IS_SPECIAL_NOTE_TOUCH = true;
		}



		if( startNote.NOTE_DIRECTION == 0 )
		{
			// Normal note thresholds are 0.055 PERFECT, 0.1375 GREAT and 0.275 GOOD. For example,
			// a gap of 0.1 gives GREAT and adds 1 to the combo.
			if( selTime <= 0.055000003f )
			{
				NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO++;
				curJudgeType = JudgeType.JT_PERFECT;

				this.lifeCalc( curJudgeType, childNote );
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( childNote, curNoteIdx, curJudgeType, false );
			} else if( selTime <= 0.1375f ){
				NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO++;
				curJudgeType = JudgeType.JT_GREAT;

				this.lifeCalc( curJudgeType, childNote );
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( childNote, curNoteIdx, curJudgeType, false );
			} else if( selTime <= 0.275f ){
				// GOOD still scores and affects life, but it resets the combo to 0.
				NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO = 0;
				curJudgeType = JudgeType.JT_GOOD;

				this.lifeCalc( curJudgeType, childNote );
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( childNote, curNoteIdx, curJudgeType, false );
			}
		}
		else
		{
			// Directional thresholds are wider: 0.0825, 0.1375 × 1.5 = 0.20625 and 0.1375 × 3 =
			// 0.4125. Only these hits feed the skill gauge through skillCalc.
			if( selTime <= 0.0825f )
			{
				NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO++;
				curJudgeType = JudgeType.JT_PERFECT;
				
				this.lifeCalc( curJudgeType, childNote );
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( childNote, curNoteIdx, curJudgeType, false );
				this.skillCalc( startNote, curJudgeType );
			} else if( selTime <= 0.1375f * 1.5f )
			{
				NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO++;
				curJudgeType = JudgeType.JT_GREAT;
				
				this.lifeCalc( curJudgeType, childNote );
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( childNote, curNoteIdx, curJudgeType, false );
				this.skillCalc( startNote, curJudgeType );
			} else if( selTime <= 0.1375f * 3 )
			{
				NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO = 0;
				curJudgeType = JudgeType.JT_GOOD;
				
				this.lifeCalc( curJudgeType, childNote );
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( childNote, curNoteIdx, curJudgeType, false );
				this.skillCalc( startNote, curJudgeType );
			}
		}

		this.countGetEventNote( startNote, selTime );
	}

	/**
	 * 노트 획득 조건 세기.
	 *
	 * @since 2016.10.06
	 * @param startNote 시작 노트.
	 * @param selTime 선택한 시간.
	 */
	public void countGetEventNote( MSNote startNote, float selTime ){

		// Only PERFECT event notes count; any other grade collects nothing.
		if( curJudgeType == JudgeType.JT_PERFECT && startNote.IsEventNote )
		{
			// 노트 이벤트에 대하여 추가 포인트 얻기.
			if( startNote.NOTE_EVENT_TYPE == MSNote.NoteEventType.GIFT )
			{
				NDRGameScript.Instance.giftTextAnim.SetTrigger( "game_gift_get" );

				NDRJudgeDataCheckManager.Instance.GIFT_NOTE_GET_CNT++;
				NDRGameScript.Instance.playGetGiftSound();

				// In tutorial step 6, PERFECT gift and coin notes also add to that step's counter.
				if( NDRGameTutorialManager.Instance.TUTO_STEP == 6 ){

					NDRGameTutorialManager.Instance.tuto6StepPerfectCnt += 1;
				}
			}
			else if( startNote.NOTE_EVENT_TYPE == MSNote.NoteEventType.COIN )
			{
				NDRGameScript.Instance.coinTextAnim.SetTrigger( "game_coin_get" );

				NDRJudgeDataCheckManager.Instance.COIN_NOTE_GET_CNT++;
				NDRGameScript.Instance.playGetCoinSound();
                
                if( NDRGameTutorialManager.Instance.TUTO_STEP == 6 ){
                    
                    NDRGameTutorialManager.Instance.tuto6StepPerfectCnt += 1;
                }
            }else if( startNote.NOTE_EVENT_TYPE == MSNote.NoteEventType.HEAL ){

				NDRJudgeDataCheckManager.Instance.HEAL_NOTE_GET_CNT++;
			}
		}
	}

	/**
	 * 판정 종류에 따른 라이프 계산.
	 *
	 * @since 2016.10.06
	 * @param JudgeType 판정종류.
	 */
	public void lifeCalc( JudgeType curJudgeType, List<MSNote> childNote )
	{
		int skillIdx = 0;

		// While skill slot 0 is active, life recovers through recoverySkillLife with the
		// stamina-critical flag. Otherwise a HEAL event note uses recoveryHealNote and every other
		// note uses calcLife.
		if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[ skillIdx ] ){

			if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[ skillIdx ] ){

				if( NDRGameSkillDataManager.Instance.R_SKILL_DATA.checkStaminaCritical() ){

					NDRGameDataManager.Instance.R_GAME_DATA.recoverySkillLife( curJudgeType, NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_STAMINA_CRITICAL );
				}
				else{

					NDRGameDataManager.Instance.R_GAME_DATA.recoverySkillLife( curJudgeType, NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_STAMINA_CRITICAL );
				}
			}
		}
		else{

			if( childNote[ 0 ].NOTE_EVENT_TYPE == MSNote.NoteEventType.HEAL ){

				NDRGameDataManager.Instance.R_GAME_DATA.recoveryHealNote( curJudgeType );
			}
			else{

				NDRGameDataManager.Instance.R_GAME_DATA.calcLife( curJudgeType );
			}
		}
	}

	/**
	 * 판정 종류에 따른 스킬 게이지 계산.
	 *
	 * @since 2016.10.06
	 * @param JudgeType 판정종류.
	 */
	public void skillCalc( MSNote _notes, JudgeType curJudgeType )
	{
		int skillIdx = 0;

		// Event notes, and any note hit while the skill is active, add no gauge. Directions 1, 2
		// and 4 feed STAMINA, DEFENCE and PERFORMANCE.
		if( !_notes.IsEventNote && !NDRGameSkillDataManager.Instance.R_SKILL_DATA.IS_SKILL_ACTIVE[ skillIdx ] ){

			if( _notes.NOTE_DIRECTION == 1 )
			{
				NDRGameSkillDataManager.Instance.R_SKILL_DATA.calcGauge( NDRGameSkillData.R_SKILL_TYPE.RST_STAMINA, curJudgeType );
			}
			else if( _notes.NOTE_DIRECTION == 2 )
			{
				NDRGameSkillDataManager.Instance.R_SKILL_DATA.calcGauge( NDRGameSkillData.R_SKILL_TYPE.RST_DEFENCE, curJudgeType );
			}
			else if( _notes.NOTE_DIRECTION == 4 )
			{
				NDRGameSkillDataManager.Instance.R_SKILL_DATA.calcGauge(NDRGameSkillData.R_SKILL_TYPE.RST_PERFORMANCE, curJudgeType );
			}
		}
	}

	public void changeIdx(){

		if( curJudgeEffectIdx == 0 ){
			curJudgeEffectIdx = 1;
		}else{
			curJudgeEffectIdx = 0;
		}
	}
    
	/// <summary>
	/// Each judgement flips the effect index and raises isJudgeAniFlag, which is cleared through
	/// dTimer.Start with 0.05f.
	/// </summary>
	public void initJudgeAni( MSNote startNote )
	{
		this.changeIdx ();
		this.isJudgeAniFlag = true;
  
		StartCoroutine( dTimer.Start( 0.05f, false, delegate( int repeatCount, dTimer runTimer )
		{
			isJudgeAniFlag = false;
		}));
	}

	/**
	 * 판정에 대한 액숀 설정.
	 *
	 * @since 2016.10.06
	 * @param notes 노트.
	 * @param curCategory 현제 노트의 카테고리.
	 * @param isDouble 두개 이상을 쳐야할 경우.
	 */
	public void onJudgeFail( List<MSNote> notes, MSNote.eCategory curCategory, bool isDouble )
	{
		// Tutorial steps 0 to 4 each keep their own miss count; other steps count nothing here.
		switch(NDRGameTutorialManager.Instance.TUTO_STEP){

		case 0:

			NDRGameTutorialManager.Instance.tuto0StepMissCnt++;

			break;

		case 1:

			NDRGameTutorialManager.Instance.tuto1StepMissCnt++;

			break;

		case 2:

			NDRGameTutorialManager.Instance.tuto2StepMissCnt++;

			break;

		case 3:

			NDRGameTutorialManager.Instance.tuto3StepMissCnt++;

			break;

		case 4:

			NDRGameTutorialManager.Instance.tuto4StepMissCnt++;

			break;
		}
        
        // GetInt returns 0 for a missing key, so vibration is on unless the preference holds a
        // nonzero value.
        int isOnVibe = PlayerPrefs.GetInt( "RGameVibeOnOff" );
        
        if( isOnVibe == 0 ){
            
            Handheld.Vibrate();
        }
        
        
		curJudgeType = MSJudgeManager.JudgeType.JT_MISS;

		// The miss is scored on index 0 for Type 0. Otherwise it is scored on index 0 for START or
		// on the last index for END, and a MID category scores nothing.
		if( notes[ 0 ].Type == 0 )
		{
			NDRGameDataManager.Instance.R_GAME_DATA.calcScore( notes, 0, curJudgeType, isDouble );
		}
		else
		{
			if( curCategory == MSNote.eCategory.START )
			{
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( notes, 0, curJudgeType, isDouble );
			}
			else if( curCategory == MSNote.eCategory.END )
			{
				NDRGameDataManager.Instance.R_GAME_DATA.calcScore( notes, notes.Count - 1, curJudgeType, isDouble );
			}
		}

		NDRGameDataManager.Instance.R_GAME_DATA.calcLife( curJudgeType );
		NDRGameDataManager.Instance.R_GAME_DATA.IS_SPECIAL_NOTE_TOUCH = false;
		NDRGameDataManager.Instance.R_GAME_DATA.IS_DIRECTION_NOTE_TOUCH = false;

		if( notes[ 0 ].Type == 2 )
		{
			NDRGameDataManager.Instance.R_GAME_DATA.IS_LONG_NOTE_TOUCHING = false;
		}

		// Every miss resets the combo and restarts the judgement animation.
		NDRGameDataManager.Instance.R_GAME_DATA.R_GAME_COMBO = 0;

		this.initJudgeAni ( notes[ 0 ] );
	}

	/// <summary>
	/// Only setMotionStart sets this, and nothing here clears it, so the dance triggers fire at
	/// most once per instance.
	/// </summary>
	bool startMotionflag;

	public void setMotionStart()
	{
		if( !startMotionflag )
		{
			startMotionflag = true;

			if( NDRGameScript.Instance.chaAnim != null &&
				NDRGameScript.Instance.chaAnim[ 0 ] != null )
			{
       			NDRGameScript.Instance.chaAnim[ 0 ].SetTrigger( "danceStart" );

        		// Characters 1 and 2 are triggered through dTimer.Start with 0.1f, after character
        		// 0.
        		StartCoroutine( dTimer.Start( 0.1f, false, delegate( int repeatCount, dTimer runTimer )
       			{
		            NDRGameScript.Instance.chaAnim[ 1 ].SetTrigger( "danceStart" );
		            NDRGameScript.Instance.chaAnim[ 2 ].SetTrigger( "danceStart" );
		        } ) );
        	}
		}
	}

	public void OnDestroy()
	{
		// Release clears the static instance, so Instance builds a new object on its next access.
		this.Release();
	}
}
