using UnityEngine;

/**
 * 노트에 대한 정보를 가진 클래스.
*/
public class MSNote
{
	#region 노트의 종류

	/**
	 * 방향성 노트일 때.
	 */ 
	public enum NoteDirection {

		/// <summary>
		/// NORMAL and LANE_n are aliases with the same numbers as ND_*, so a stored value cannot
		/// tell a direction from a lane.
		/// </summary>
		ND_NONE = 0,
		ND_UP,
		ND_RIGHT,
		ND_DOWN,
		ND_LEFT,

		NORMAL = ND_NONE,
		LANE_1 = ND_UP,
		LANE_2 = ND_RIGHT,
		LANE_3 = ND_DOWN,
		LANE_4 = ND_LEFT
	};

	/**
	 * Type 의 값 (탭 1, 롱 2). 점수 계산은 탭 노트를 NT_ROLLING, 롱 노트를 NT_HOLD 로 부른다.
	 */
	public enum NoteType {

		/// <summary>
		/// The short constructor always sets 1 and the long constructor always sets 2. The
		/// six-argument constructor with type first stores its argument as given.
		/// </summary>
		SHORT = 1,
		LONG = 2,
		NT_HOLD = LONG,
		NT_ROLLING = SHORT
	};

	/**
	 * 탭 노트의 NOTE_DIRECTION (0 은 일반, 그 밖은 방향 노트).
	 */
	public enum Direction {

		BEGIN = 0
	};

	/**
	 * 노트 프리팹(eNoteType) 과 방향별 텍스쳐(NOTE_DIRECTION) 의 첨자.
	 */
	public enum NoteTextureIdx {

		/// <summary>
		/// Values come from two separate enums, so members may share a number. Compare members, not
		/// raw numbers.
		/// </summary>
		S_NOTE = (int)GameDataEnums.eNoteType.SHORT,
		L_B_NOTE = (int)GameDataEnums.eNoteType.LONG_START,
		M_NOTE = (int)GameDataEnums.eNoteType.LONG_MID,
		L_E_NOTE = (int)GameDataEnums.eNoteType.LONG_END,
		EVENT_NOTE = (int)GameDataEnums.eNoteType.DIRECTION,
		NORMAL = (int)NoteDirection.NORMAL,
		LINE_1 = (int)NoteDirection.LANE_1,
		LINE_2 = (int)NoteDirection.LANE_2,
		LINE_3 = (int)NoteDirection.LANE_3,
		LINE_4 = (int)NoteDirection.LANE_4,
	};

	/**
	 * 노트의 줄 (Line).
	 */
	public enum eLine {

		NORMAL_LEFT = 1,
		NORMAL_RIGHT = 2
	};

	/**
	 * 이벤트 노트일 때.
	 */ 
	public enum NoteEventType : int {

		NONE = 0,
		HEAL,
		GIFT,
		COIN
	};

	#endregion

	#region 판정에 필요한 변수들
	/**
	 * 터치 판정 종류들
	 */ 
	public enum eCategory
	{
		START,		// 시작
		MID,		// 중간
		END,		// 끝
		TR,			// 트라이앵글 Right
		TL,			// 트라이앵글 Left
		LB,			// Long Back
		RB,			// Rectangle Back
    }

	/**
	 * 현화면에서 각각의 노트의 상태를 나타냄.
	 */ 
	public enum eNoteStatus
	{
		NORMAL,			// 일반 적인 상태.
		TOUCHING,		// 아직 완전히 끝나지 않음.
		TOUCHED,		// 이미 해당 노트에 대한 판정이 끝났다.
		SUCCESS,		// 완전히 끝났다.
		FAIL			// 실패.
	}
    
    public enum noteDirection
    {
        
        NONE = 0,
        ND_UP,
        ND_RIGHT,
        ND_DOWN,
        ND_LEFT
    }

	/**
	 * 노트의 스킬 애니상태를 나타냄.
	 */ 
	public enum skillAniStatus
	{
		NORMAL = 0,		// 일반 상태.
		BOOST,			// 스킬 - 부스트.
		HEAL,			// 스킬 - 힐.
		CHANGE			// 스킬 - 체인지.
	}
	
	NoteEventType		_noteEventType;		// 노트 이벤트 타입 최초로 설정하여 카운팅해주기 위함.
	int			_type;			// 탭노트인지 롱 노트인지 판단하는 것
	float		_startTime;		// 노트가 시작될때 시간.
	float		_endTime;		// 노트가 끝날때 시간.
	/// <summary>
	/// Set to endTime - startTime in the constructors. The time setters do not recompute it; only
	/// setDuration changes it.
	/// </summary>
	float		_duration;		// 아마도 long Note의 끝과 시작 시간의 차이.
	int			_line;			// 노트 칸.

	int			_checkedIdx;
	float		_lastCheckedTime;

	#endregion

	#region 스킬 발동에 필요한 변수들

	/**
	 * 이벤트 노트 여부.
	 */ 
	bool		_isEventNote;

	#endregion

	/**
	 * 현재 터치 위치.
	 */ 
	int				_curTouch;
	
	eNoteStatus		_noteStatus;	// 노트의 상태.
	eCategory		_category;		// 노트의 판정등에 필요한 카테고리.
	skillAniStatus	_skillAniStatus;// 스킬 애니 상태.
	int				_noteDirection;
	int				_cameraIdx;
	int				_motionIdx;
	MSJudgeManager.JudgeType		curNoteJudge;	// 해당 노트에 대한 판정

	#region 생성자 , 소멸자.
	/**
	 * 생성자.
	 *
	 * @since 2016.10.06
	 * @param type 롱 판정.
	 * @param noteDirection 방향 노트.
	 * @param cameraIdx 카메라 인덱스.
	 * @param motionIdx 모션 인덱스.
	 * @param startTime 시작 시간.
	 * @param endTime 끝 시간.
	*/ 
	public MSNote( int type, int noteDirection, int cameraIdx, int motionIdx, float startTime, float endTime )
	{
		// init runs first, and the values assigned after it take precedence. This constructor
		// leaves the category at its default START, the line at 0 and TouchingIndex at -1.
		init ();

		this._type = type;
		this._startTime = startTime;
		this._endTime = endTime;
		this._duration = endTime - startTime;
		this._noteDirection	= noteDirection;
		this._cameraIdx		= cameraIdx;
		this._motionIdx = motionIdx;
		this._isEventNote = false;
	}

	/**
	 * 생성자.
	 *
	 * @since 2016.10.06
	 * @param noteDirection
	 * @param cameraIdx
	 * @param motionIdx
	 * @param line 노트의 라인.
	 * @param startTime
	 * @param endTime
	*/ 
	public MSNote( int noteDirection, int cameraIdx, int motionIdx , float startTime, float endTime, int line )
	{
		init ();

		// Short note: always Type 1 and category START.
		this._type = 1;
		this._startTime = startTime;
		this._endTime = endTime;
		this._duration = endTime - startTime;
		
		this._checkedIdx = -1;
		this._lastCheckedTime = 0 ;
		
		this._noteDirection	= noteDirection;
		this._cameraIdx		= cameraIdx;
		this._motionIdx		= motionIdx;
		this._category = MSNote.eCategory.START;
		this._skillAniStatus = MSNote.skillAniStatus.NORMAL;
		this._isEventNote = false;
		this._line = line;
	}
	
	/**
	 * 생성자.
	 *
	 * @remarks
	 * 롱노트일 경우 생성자.
	 * @since 2016.10.06
	 * @param noteDirection
	 * @param cameraIdx
	 * @param motionIdx
	 * @param startTime 시작 시간.
	 * @param endTime 끝 시간.
	 * @param category 노트의 종류.
	 * @param line 노트의 라인.
	*/
	public MSNote( int noteDirection, int cameraIdx, int motionIdx, float startTime, float endTime, eCategory category, int line )
	{
		init ();

		// Long note: always Type 2, and the caller supplies the category (START, MID or END).
		this._type = 2;
		this._startTime = startTime;
		this._endTime = endTime;
		this._duration = endTime - startTime;

		this._noteDirection	= noteDirection;
		this._cameraIdx		= cameraIdx;
		this._motionIdx		= motionIdx;
		
		this._checkedIdx = -1;
		this._lastCheckedTime = 0 ;
			
		this._category = category;
		this._skillAniStatus = MSNote.skillAniStatus.NORMAL;
		this._isEventNote = false;
		this._line = line;
	}
	#endregion

	#region 프로퍼티 선언부.
	/**
	 * 노트의 종류 (탭 노트, 롱 노트).
	 */ 
	public int Type
	{
		get
		{
			return _type;
		}
	}
	
	/**
	 * 모션 인덱스를 나타냄.
	 */ 
	public int MOTION_IDX
	{
		get
		{
			return _motionIdx;
		}
	}
    
	/**
	 * 노트의 줄.
	 */ 
	public int Line
	{
		get
		{
			return this._line;
		}
		set
		{
			this._line = value;
		}
	}
	
	/**
	 * 노트의 시작 시간을 나타냄.
	 */ 
	public float StartTime
	{
		get
		{
			// Adds the user sync offset on every read; GUI_StartTime returns the raw time. For
			// example, a raw 10.0 with a sync of 0.05 gives 10.05. Judging uses this value.
			return _startTime + NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync;
		}
	}
	
	/**
	 * 노트의 끝 시간 대한 get.
	 */ 
	public float EndTime
	{
		get
		{

            // Same offset as StartTime, applied on every read.
            return _endTime + NDRGameDataManager.Instance.MS_NOTE_LOAD.NoteUserSync;
		}
	}

	/**
	 * 노트의 시작 시간을 나타냄.
	 */ 
	public float GUI_StartTime
	{
		get
		{
			return _startTime;
		}
		set
		{
			this._startTime = value;
		}
	}
	
	/**
	 * 노트의 끝 시간 대한 get.
	 */ 
	public float GUI_EndTime
	{
		get
		{
			return _endTime;
		}
		set
		{
			this._endTime = value;
		}
	}
	
	/**
	 * 시간차.
	 */ 
	public float Duration
	{
		get
		{
			return _duration;
		}
	}
	
	/**
	 * 노트의 카테고리.
	 */ 
	public eCategory CurrentCategory
	{
		get
		{
			return _category;
		}
	}
	
	/**
	 * 노트의 터치 위치.
	 */ 
	public int TouchPoint
	{
		get
		{
			return _curTouch;
		}
		set
		{
			_curTouch = value;
		}
	}
	
	/**
	 * 노트의 현재 상태.
	 */ 
	public eNoteStatus CurrentStatus
	{
		get
		{
			return _noteStatus;
		}
		set
		{
			_noteStatus = value;
		}
	}
	
	/**
	 * 터치의 인덱스
	 */ 
	public int TouchingIndex
	{
		get
		{
			// -1 means no touch holds this note. chkNoteTiming compares it with the touch id.
			return _checkedIdx;
		}
		set
		{
			_checkedIdx = value;
		}
	}
	
	/**
	 * 마지막으로 체크한 시간.
	 */ 
	public float LastCheckedTime
	{
		get
		{
			return _lastCheckedTime;
		}
		set
		{
			_lastCheckedTime = value;
		}
	}
	
	/**
	 * 이벤트 노트인지를 검사한다.
	 */ 
	public bool IsEventNote
	{
		get
		{
			return this._isEventNote;
		}
		set
		{
			this._isEventNote = value;
		}
	}
	
	/**
	 * 각 노트에 대한 판정을 가진다.
	 */ 
	public MSJudgeManager.JudgeType CUR_NOTE_JUDGE
	{
		get
		{
			return this.curNoteJudge;
		}
		set
		{
			this.curNoteJudge = value;
		}
	}
	
	/**
	 * 스킬에 대한 노트의 상태.
	 */ 
	public skillAniStatus SkillAniStatus
	{
		get
		{
			return this._skillAniStatus;
		}
		set
		{
			this._skillAniStatus = value;
		}
	}
	
	/**
	 * 노트 이벤트 타입.<br>
	 * 말그대로 노트이벤트 타입.
	 */ 
	public NoteEventType NOTE_EVENT_TYPE {
		get {
			return this._noteEventType;
		}
		set {
			this._noteEventType = value;
		}
	}
	
	/**
	 * 노트의 방향.
	 */ 
	public int NOTE_DIRECTION {
		get {
			
			return this._noteDirection;
		}
		set {
			
			this._noteDirection = value;
		}
	}
	
	/**
	 * 카메라 인덱스.
	 */ 
	public int CAMERA_INDEX {
		
		get {
			
			return this._cameraIdx;
		}
		set {
			
			this._cameraIdx = value;
		}
	}
	#endregion
    
    #region api
	/**
	 * 끝 시간 설정 함수
	 */ 
	public void setEndTime (float endTime) {
		
		this._endTime = endTime;
	}
	
	/**
	 * 시작 시간 설정 함수
	 */ 
	public void setStartTime (float startTime) {
		
		this._startTime = startTime;
	}
	
	/**
	 * 시간차 설정 함수
	 */ 
	public void setDuration (float duration) {
		
		this._duration = duration;
	}
	
	/**
	 * 객체 초기화 함수.
	 */ 
	public void init()
	{
		// Status, category, type and line are not reset here. A new note starts NORMAL, with
		// category START as the enum default.
		this._noteEventType = NoteEventType.NONE;
		this._checkedIdx = -1;
		this._lastCheckedTime = 0;
		this._skillAniStatus = skillAniStatus.NORMAL;
		this._isEventNote = false;
		this._noteDirection	= 0;
		this._cameraIdx		= 0;
		this.curNoteJudge = MSJudgeManager.JudgeType.JT_NONE;
	}
	#endregion
}
