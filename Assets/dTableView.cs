/*
 * Builds a scrolling list or grid on a Unity ScrollRect. A delegate supplies the cell count, sizes
 * and cell objects, and cells are added to the content a few per frame by a coroutine hosted on a
 * shared "Tbl Coroutine" GameObject. Assigning Delegate runs Setup, which reads the ScrollRect,
 * its content and the layout group on the content to pick vertical, horizontal or grid mode;
 * invalidate then clears state and starts AddTable, which keeps creating cells only while the
 * content extent falls short of the visible area plus the scroll offset. Optional flip mode snaps
 * the content one cell per page and shows page indicator images. A single sub-cell can slide open
 * under a chosen cell, and a drag-item mode moves an image with the pointer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Implementing the three drag interfaces makes Unity's event system call OnBeginDrag, OnDrag and
/// OnEndDrag on this component while the view is dragged.
/// </summary>
public class dTableView : dView, IDragHandler,IEndDragHandler,IBeginDragHandler
{
	/// <summary>
	/// Callback type taking a cell index; the property below only stores it.
	/// </summary>
	public delegate void didSubCellChange(int index);
	public didSubCellChange CellChange { get; set; }

	/// <summary>
	/// When set before Setup runs, Setup turns off deceleration, makes movement unrestricted and
	/// computes _flipPosX, and the drag handlers then snap to pages.
	/// </summary>
	public bool _isFlip = false;
	/// <summary>
	/// Setup overwrites this with the vertical or horizontal layout group's spacing; flip target
	/// positions and manually placed vertical cells read it.
	/// </summary>
	public float _cellSpace = 0f;
	/// <summary>
	/// Indicator settings are read by addIndicate and RunFlip; _indicateMaxCount of 0 means "as
	/// many as fit in the mask width".
	/// </summary>
	public Sprite _indicate;
	public Sprite _indicateSelect;
	public Color _indicateSelectColor;
	public float _indicateSpacing;
	public float _indicatePosY;
	public int _indicateMaxCount;
	public INDICATE_OPTIONS _indicateOption;


	// 顯示的集合
	List<dTableViewCell> _arrCellData = new List<dTableViewCell>();

	// 委託
	dTableViewDelegate _deleagte = null;
	/// <summary>
	/// The setter runs Setup at once, so the ScrollRect, its content and any layout group must
	/// already exist when the delegate is assigned; assigning null leaves the old state untouched.
	/// </summary>
	public dTableViewDelegate Delegate { get { return _deleagte; } set { _deleagte = value; Setup(); } }

	GameObject _content = null;
	public GameObject Content { get { return _content; } }

	RectTransform _contentRectTrans = null;
	TableViewType _tableType = TableViewType.NONE;

	/// <summary>
	/// _maskRect is this object's own rect, used as the visible area; _createdRect grows as cells
	/// are added and serves as the content size in manual layout.
	/// </summary>
	Rect _maskRect;
	Rect _createdRect;
	/// <summary>
	/// Default cell size from the delegate, used whenever a per-index height is not positive and
	/// for all widths.
	/// </summary>
	Rect _cellRect;

	ScrollRect _scrollRect;
	ContentSizeFitter _contentSizeFitter;

	bool _isVertical = true;
	/// <summary>
	/// -1 means no page focused yet.
	/// </summary>
	int _focusIndex = -1;	
	/// <summary>
	/// Set by RunFlip when the requested page's cell has not been created yet, so AddTable reports
	/// the focus once that index is reached.
	/// </summary>
	bool _isFlipFocus = false;

	/**	目前累積的數量 */
	int _curAddCount = 0;

	/**	cell 最大數量 */
	int _maxCellCount = 0;
	/// <summary>
	/// GridLayoutGroup constraint count; the grid loops use index % this value to detect the first
	/// cell of each row or column.
	/// </summary>
	int _gridCellCount = 0;

	public List<dTableViewCell> Cells {get{ return _arrCellData; }}

	/**	換頁模式後左方固定空間 */
	float _flipPosX = 0;

	/// <summary>
	/// While true, Update eases the content toward _targetH.
	/// </summary>
	bool _lerpH = false;
	/// <summary>
	/// Page index computed once at the start of a flip drag, compared against the page at drag end.
	/// </summary>
	int _dragStartNearest;
	Vector2 _targetH;
	List<GameObject> _arrIndicate;
	/// <summary>
	/// Each pair holds a created cell and the y value the sub-cell animations move it to.
	/// </summary>
	List<Pair<GameObject, float>> _arrCell;

	/// <summary>
	/// Captured in Setup so the entry animation can move the content back to where it began.
	/// </summary>
	Vector3 _contentPosOri;

	/// <summary>
	/// Passed as isFirst to FinishCallBack and cleared after the first call.
	/// </summary>
	bool _isFinishFirsth = true;

	/**	是否需要啟動動畫 */
	bool _enableAni = false;
	/// <summary>
	/// Armed by invalidate and consumed on the first AddTable pass that creates a cell, so the
	/// entry animation runs once per refill.
	/// </summary>
	bool _runAnifirst; 
	public bool EnableAni { get {return _enableAni;} set { _enableAni = value; } }

	/// <summary>
	/// Returns early with no delegate; otherwise it creates the lists that Init and the sub-cell
	/// code expect, so Init must not run before a delegate is set.
	/// </summary>
	void Setup()
	{
		if (_deleagte == null)
			return;

		_arrIndicate = new List<GameObject>();
		_arrCell = new List<Pair<GameObject, float>>();

		// The delegate's default cell rect is read here, once per delegate assignment.
		_cellRect = _deleagte.GetCellRect();
		_createdRect = new Rect(0f, 0f, 0f, 0f);

		_maskRect = gameObject.GetComponent<RectTransform>().rect;

		_scrollRect = gameObject.GetComponent<ScrollRect>();
		_scrollRect.inertia = true;
		// Grid mode uses this to choose between row filling and column filling.
		_isVertical = _scrollRect.vertical;

		_content = _scrollRect.content.gameObject;
		_contentRectTrans = _content.GetComponent<RectTransform>();
		_contentSizeFitter = _content.GetComponent<ContentSizeFitter>();

		_contentPosOri = _contentRectTrans.localPosition;

		// Flip mode relies on Update's easing and the drag handlers for snapping instead of
		// ScrollRect inertia or clamping.
		if (_isFlip)
		{
			_scrollRect.decelerationRate = 0f;
			_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;

			// Left offset that centres one cell in the mask: mask width 720 and cell width 600
			// give 60; a cell wider than the mask clamps it to 0.
			_flipPosX = (_maskRect.width - _cellRect.width) / 2;
			if (_flipPosX < 0)
				_flipPosX = 0;
		}

		// The checks run in a fixed order, so if the content has several layout groups the last
		// match wins: grid over horizontal over vertical. Grid does not change _cellSpace.
		_tableType = TableViewType.NONE;

		var vlg = _content.GetComponent<VerticalLayoutGroup>();
		if (vlg != null)
		{
			_tableType = TableViewType.VERTICAL_ONE;
			_cellSpace = vlg.spacing;
		}

		var hlg = _content.GetComponent<HorizontalLayoutGroup>();
		if (hlg != null)
		{
			_tableType = TableViewType.HORIZONTAL_ONE;
			_cellSpace = hlg.spacing;
		}

		var glg = _content.GetComponent<GridLayoutGroup>();
		if (glg != null)
		{
			_gridCellCount =	glg.constraintCount;
			_tableType = TableViewType.GRID;
		}
	}

	/**	初始化 */
	public void Init()
	{
		// Resets the creation counters and offsets, destroys every content child (including any
		// sub-cell instance) and the indicators, and stops this table's running coroutine.
		_curAddCount = 0;
		_arrCell.Clear();
		_createdRect = new Rect(0f, 0f, 0f, 0f);

		if(_content != null)
		{
			// Object.Destroy is deferred to the end of the frame, so the children still exist for
			// the rest of this frame.
			foreach(Transform trans in _content.transform)
				GameObject.Destroy(trans.gameObject);
		}

		if(_arrIndicate.Count>0)
		{
			foreach(GameObject obj in _arrIndicate)
				GameObject.Destroy(obj);
			_arrIndicate.Clear();
		}

		// The coroutine runs on the shared runner object, so it is found by name; only the handle
		// this table started is stopped.
		GameObject obj1 = GameObject.Find("Tbl Coroutine");
		if(obj1!=null)
		{
			CoroutineBehaviour runner = obj1.GetComponent<CoroutineBehaviour>();
			if(_tblCoroutine!=null)
			{
				runner.StopCoroutine(_tblCoroutine);
				_tblCoroutine = null;
			}
		}
	}

	/**	重製 */
	public virtual void invalidate()
	{
		// Clearing _arrCellData before Init and resetting the sub-cell fields lets AddTable
		// rebuild from index 0 with the sub-cell closed.
		_arrCellData.Clear();
		_runAnifirst = true;

		Init();

		_subCell = null;
		_selectSubIndex = -1;
		_isOpen = false;
		_isRun = false;

		// Reuses the shared runner if present, otherwise creates it, then starts AddTable there
		// and keeps the handle so Init or OnDestroy can stop it.
		GameObject obj = GameObject.Find("Tbl Coroutine");
		if(obj == null)
		{
			obj = new GameObject();
			obj.name = "Tbl Coroutine";
			_tblCoroutine = obj.AddComponent<CoroutineBehaviour>().StartCoroutine(AddTable());
		}
		else
		{
			CoroutineBehaviour runner = obj.GetComponent<CoroutineBehaviour>();
			_tblCoroutine = runner.StartCoroutine(AddTable());
		}
	}

	Coroutine _tblCoroutine = null;

	/// <summary>
	/// The coroutine lives on another GameObject, so it would keep running after this table is
	/// destroyed unless stopped here.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameObject obj = GameObject.Find("Tbl Coroutine");
		if(obj!=null && _tblCoroutine!=null)
			obj.GetComponent<CoroutineBehaviour>().StopCoroutine(_tblCoroutine);
		_tblCoroutine = null;
	}

	/**	設定 */
	IEnumerator AddTable()
	{
		// The cell count is read one frame late, and addIndicate must follow it because it sizes
		// the indicators from _maxCellCount.
		yield return new WaitForEndOfFrame();
		_maxCellCount = _deleagte.GetCellCount();

		/**	建置 indiate  */
		addIndicate();
	
		yield return null;

		// Each outer pass fills until the content covers the visible area, then yields a frame and
		// checks again, so scrolling further lets more cells be added until _maxCellCount is
		// reached. With no layout group found, a pass only logs.
		while(true)
		{
			if (_curAddCount >= _maxCellCount )
				break;

			bool createdCell = false;

			switch(_tableType)
			{
				case TableViewType.VERTICAL_ONE:
				{
					// Adds cells while the content height is below the scroll offset plus mask
					// height: with a mask of 800, a 0 offset and 0 height it adds; at height 800
					// it stops until the user scrolls, for example by 100, making the limit 900.
					while(_contentRectTrans.sizeDelta.y < _contentRectTrans.anchoredPosition.y + _maskRect.height)
					{
						var cell = _deleagte.GetCell(_curAddCount);

						float space = 0f;

						Vector2 anchor = new Vector2(0.5f, 0.5f);

						var layoutElemnt = cell.GetComponent<LayoutElement>();
						
						// Cells whose LayoutElement ignores layout are placed by hand: the size
						// fitter stops sizing vertically, every cell after the first gets
						// _cellSpace above it, and the anchor moves to top-centre.
						if (layoutElemnt!=null && layoutElemnt.ignoreLayout)
						{
							_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;

							if (_curAddCount != 0)
								space = _cellSpace;

							if (anchor.x != 0.5f || anchor.y != 1.0f)
								anchor = new Vector2(0.5f, 1.0f);
						}
						
						// A positive per-index height from the delegate wins; otherwise the
						// default cell height is used.
						var cellHeight = _deleagte.GetCellHeight(_curAddCount);
						if (cellHeight > 0f)
							_createdRect.height += cellHeight + space;
						else
							_createdRect.height += _cellRect.height + space;

						//新增子Cell的高度
						float subOffset = 0f;
						// An open sub-cell pushes newly created cells down by its height.
						if (_isOpen && _subCell!=null)
						{
							subOffset = _subCell.rect.height;
						}

						// Delivers a focus that RunFlip deferred because this cell did not exist
						// yet.
						if(_isFlipFocus && _curAddCount == _focusIndex)
						{
							_isFlipFocus = false;
							_deleagte.FocusCellIndex(_focusIndex);
						}
						
						// Index 0 is reported as focused as soon as the first cell is counted.
						_curAddCount ++;
						if(_curAddCount==1){
							_deleagte.FocusCellIndex(0);
						}
							
						// The y value is the negated accumulated height plus the sub-cell offset,
						// minus half the default height. Default and first height 100 with no
						// space gives -50; a second cell of 100 with spacing 10 makes the height
						// 210 and gives -160.
						createdCell = setCell(cell, anchor, new Vector2(0f, -(_createdRect.height + subOffset - _cellRect.height / 2)));
						
						if (layoutElemnt!=null && layoutElemnt.ignoreLayout)
						{
							// In manual layout the content size is driven from _createdRect
							// because the fitter was turned off.
							_contentRectTrans.sizeDelta = new Vector2(_createdRect.width, _createdRect.height + subOffset);
						}
						

						// Yielding after each cell spreads creation over frames.
						yield return null;

						// Reaching the last cell fires FinishCallBack and leaves the fill loop.
						if (_curAddCount >= _maxCellCount )
						{
							if(FinishCallBack != null)
							{
								FinishCallBack(_isFinishFirsth, _curAddCount);
								if(_isFinishFirsth)
									_isFinishFirsth = false;
							}
							break;
						}
					}
					break;
				}
				
				case TableViewType.HORIZONTAL_ONE:
				{
					// Scrolling left makes the anchored x negative, which raises the width limit
					// and lets more cells be created; the layout group positions them, so the
					// position passed is zero.
					while (_contentRectTrans.sizeDelta.x < _maskRect.width - _contentRectTrans.anchoredPosition.x)
					{
						Vector2 anchor = new Vector2(0.5f, 0.5f);

						var cell = _deleagte.GetCell(_curAddCount);
						createdCell = setCell(cell, anchor, new Vector2(0f, 0f));

						if(_isFlipFocus && _curAddCount == _focusIndex)
						{
							_isFlipFocus = false;
							_deleagte.FocusCellIndex(_focusIndex);
						}

						_curAddCount ++;
						if(_curAddCount==1){
							_deleagte.FocusCellIndex(0);
						}
						
						_createdRect.width += _cellRect.width;

						yield return null;

						if (_curAddCount >= _maxCellCount )
						{
							if(FinishCallBack != null)
							{
								FinishCallBack(_isFinishFirsth, _curAddCount);
								if(_isFinishFirsth)
									_isFinishFirsth = false;
							}

							// With exactly one cell, focus on index 0 is reported again here.
							if(_curAddCount-1 == 0)
								_deleagte.FocusCellIndex(0);

							break;
						}
					}
					break;
				}
				case TableViewType.GRID:
				{
					if(_isVertical){

						// Vertical grid fills row by row; only the first cell of a row (index %
						// constraint == 0) adds a row height, so a constraint of 3 grows the
						// height at indices 0, 3 and 6.
						while(_contentRectTrans.sizeDelta.y - _cellRect.height < _contentRectTrans.anchoredPosition.y + _maskRect.height)
						{
							//出現buffer時候停止
							if(_curAddCount % _gridCellCount == 0 && _createdRect.height > (_contentRectTrans.anchoredPosition.y + _maskRect.height))
								break;
							Vector2 anchor = new Vector2(0.5f, 0.5f);
							
							var cell = _deleagte.GetCell(_curAddCount);
							createdCell = setCell(cell, anchor, new Vector2(0f, 0f));

							// Stops at a row boundary once the created height already goes past
							// the bottom of the visible area, leaving the rest for later passes.
							if(_curAddCount % _gridCellCount == 0){

								//出現buffer時候停止
								if(_createdRect.height > (_contentRectTrans.anchoredPosition.y + _maskRect.height)){
									break;
								}
				
								var cellHeight = _deleagte.GetCellHeight(_curAddCount);
								if (cellHeight > 0f)
									_createdRect.height += cellHeight;
								else
									_createdRect.height += _cellRect.height;
							}


							_curAddCount ++;
							if(_curAddCount==1){
								_deleagte.FocusCellIndex(0);
							}
							
							yield return null;

							if (_curAddCount >= _maxCellCount )
							{
								if(FinishCallBack != null)
								{
									FinishCallBack(_isFinishFirsth, _curAddCount);
									if(_isFinishFirsth)
										_isFinishFirsth = false;
								}
								break;
							}					

						}

					}else{

						// Horizontal grid fills column by column; each column's first cell adds
						// one default cell width.
						while (_contentRectTrans.sizeDelta.x < _maskRect.width - _contentRectTrans.anchoredPosition.x)
						{
							Vector2 anchor = new Vector2(0.5f, 0.5f);

							var cell = _deleagte.GetCell(_curAddCount);
							createdCell = setCell(cell, anchor, new Vector2(0f, 0f));
							
							if(_curAddCount % _gridCellCount == 0)
								_createdRect.width += _cellRect.width;
	
							_curAddCount ++;
							if(_curAddCount==1){
								_deleagte.FocusCellIndex(0);
							}
							
							yield return null;	

							if (_curAddCount >= _maxCellCount  )
							{
								if(FinishCallBack != null)
								{
									FinishCallBack(_isFinishFirsth, _curAddCount);
									if(_isFinishFirsth)
										_isFinishFirsth = false;
								}
								break;
							}
						}
					}
					break;
				}
				case TableViewType.NONE:
					dLog.Debug("layout group not find!!");
					break;
			}

			// 加入動畫
			if (createdCell && _runAnifirst)
			{
				// On the first pass that creates a cell, flip mode pins the content's x to
				// _flipPosX so page 0 starts centred.
				_runAnifirst = false;

				//換頁模式有些位置要定
				if(_isFlip)
				{
					_contentRectTrans.anchoredPosition = new Vector2(_flipPosX, _contentRectTrans.anchoredPosition.y);
				}

				// The entry animation starts the content one mask height below its original
				// position and lets it move freely while travelling back.
				if (_enableAni)
				{
					_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;

					_contentRectTrans.localPosition = new Vector3(0, _contentPosOri.y-_maskRect.height, 0);
					
					// dAnimation moves the content back to _contentPosOri over 0.5 seconds, with
					// runAniStep given as the completion method on this GameObject.
					var ani = _content.AddComponent<dAnimation>();
					ani.MoveTo(0.5f, _contentPosOri, iTween.LoopType.none, iTween.EaseType.easeInOutCirc, "runAniStep", this.gameObject);
					
				}

			}

			// Fires on every pass that created a cell, with the count so far, not only at the end.
			if(createdCell && FinishCallBack != null)
			{
				FinishCallBack(_isFinishFirsth, _curAddCount);
				if(_isFinishFirsth){
					_isFinishFirsth = false;
				}
			}

			yield return null;
		}
	}


	/// <summary>
	/// isFirst is true only on the first invocation after this component starts; lastIndex is the
	/// number of cells created so far.
	/// </summary>
	public delegate void didFinishCallBack(bool isFirst, int lastIndex);
	public didFinishCallBack FinishCallBack { get; set; }



	/// <summary>
	/// Flip easing: a lerp factor of 10 × deltaTime closes about a sixth of the gap per frame at 60
	/// fps, and easing stops once x roughly equals the target.
	/// </summary>
	void Update()
	{
		if(_deleagte == null)
			return;
		
		if(_isFlip && _lerpH)
		{
			_contentRectTrans.anchoredPosition = Vector2.Lerp(_contentRectTrans.anchoredPosition, _targetH, 10f * Time.deltaTime);
			if (Mathf.Approximately(_contentRectTrans.anchoredPosition.x , _targetH.x))
				_lerpH = false;
		}
	}

	/**	動畫結束 */
	void runAniStep(int step)
	{
		// Named as the entry animation's completion method; it restores elastic scrolling, and the
		// step argument is not read.
		_scrollRect.movementType = ScrollRect.MovementType.Elastic;
	}

	/// <summary>
	/// Builds the page indicators only in flip mode with an indicator sprite assigned; they are
	/// parented to this object, not to the content, so they do not scroll.
	/// </summary>
	void addIndicate()
	{
		if(_isFlip && _indicate)
		{
			Rect indicateRect = _indicate.rect;

			// Spacing is raised to at least the sprite width.
			if(_indicateSpacing < indicateRect.width)
				_indicateSpacing = indicateRect.width;

			// Total row width: sprite 20, spacing 20 and 10 cells give 20×10 + 20×9 = 380.
			float _width = indicateRect.width * _maxCellCount + _indicateSpacing * (_maxCellCount - 1);

			int tempIndicateMaxCount = 0;
			if(_width > _maskRect.width)
			{
				// Integer division of the mask width by one slot: a mask of 300 with 40-unit slots
				// fits 7.
				tempIndicateMaxCount =  (int)_maskRect.width / (int)(indicateRect.width + _indicateSpacing);
			}
			else
			{
				tempIndicateMaxCount = _maxCellCount;
			}


			// A configured maximum is kept only when it is nonzero and no larger than what fits.
			if(_indicateMaxCount==0 || _indicateMaxCount > tempIndicateMaxCount)
				_indicateMaxCount =tempIndicateMaxCount;

			// Centres the row: 7 indicators at 20 with spacing 20 span 260, so a mask of 300 gives
			// leftPos 20.
			float __width = _indicateMaxCount * indicateRect.width + (_indicateMaxCount - 1) * _indicateSpacing;
			float leftPos = (_maskRect.width - __width) / 2;
			
			for(int i = 0; i < _indicateMaxCount; i++)
			{
				GameObject obj = new GameObject();
				obj.AddComponent<Image>();
				obj.GetComponent<Image>().sprite = _indicate;
				obj.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(_indicate.rect.width,_indicate.rect.height);

				obj.name = _content.name +" indicate at ("+ i+ ")";
				obj.transform.SetParent(this.gameObject.transform, false);

				float posX = leftPos + i * (_indicateSpacing + indicateRect.width); 

				obj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, _indicatePosY);
				// Anchor and pivot at the bottom-left make posX and _indicatePosY offsets from
				// this object's lower-left corner.
				obj.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
				obj.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
				obj.GetComponent<RectTransform>().pivot = new Vector2(0, 0);
				
				_arrIndicate.Add(obj);

			}
			
			// 第一個圖示啟用
			if(_arrIndicate.Count > 0)
			{
				// The first indicator starts selected, either tinted or with the selected sprite
				// swapped in.
				GameObject obj = _arrIndicate[0];
				
				switch(_indicateOption)
				{
				case INDICATE_OPTIONS.ColorTint:
					obj.GetComponent<Image>().color = _indicateSelectColor;
					break;
				case INDICATE_OPTIONS.SpriteSwap:
					obj.GetComponent<Image>().sprite = _indicateSelect;
					break;
				}
			}
		}
	}

	/**	設定 cell */
	bool setCell(GameObject cell, Vector2 anchor, Vector2 pos)
	{
		// The name and SetInit use _curAddCount, so callers must call this before incrementing it.
		cell.name = _content.name +" item at ("+ _curAddCount+ ")";

		cell.transform.SetParent(_content.transform, false);

		// Every cell object from the delegate is expected to carry a dTableViewCell.
		dTableViewCell dCell = cell.GetComponent<dTableViewCell>();

		dCell.SetInit(this, _curAddCount );
		_arrCellData.Add(dCell);

		// Each cell gets a dAnimation component here.
		cell.AddComponent<dAnimation>();
		
		var rectTrans = cell.GetComponent<RectTransform>();
		rectTrans.anchoredPosition = pos;


		rectTrans.anchorMin = anchor;
		rectTrans.anchorMax = anchor;
		
		// The recorded y becomes the resting position for the sub-cell open and close moves.
		Pair<GameObject, float> tempMove = new Pair<GameObject, float>();
		tempMove.First = cell;
		tempMove.Second = pos.y;
		_arrCell.Add(tempMove);
		
		// Always returns true; callers use it only to mark that a cell was created during the
		// pass.
		return true;
	}

	/// <summary>
	/// Removes the cell.
	/// </summary>
	/// <param name="cell">Cell.</param>
	public void RemoveCell(dTableViewCell cell)
	{
		// Drops the cell from the list only; the GameObject and its _arrCell entry stay.
		_arrCellData.Remove(cell);
	}

	/// <summary>
	/// Gets the cells.
	/// </summary>
	/// <returns>The cells.</returns>
	public dTableViewCell[] GetCell()
	{
		// Returns null before Setup has found a content object; otherwise it returns the
		// dTableViewCell components found under the content, the content itself included.
		dTableViewCell[] cell = null;
		if(_content!=null)
		{
			cell = _content.GetComponentsInChildren<dTableViewCell>();
		}
		return cell;
	}

	#region Sub Cell

	/// <summary>
	/// One sub-cell instance is shared by all cells: _selectSubIndex is the cell it belongs to,
	/// _isOpen tracks whether it is expanded, and _isRun blocks new requests until finishAni runs.
	/// </summary>
	RectTransform _subCell;
	int _selectSubIndex = -1;
	bool _isOpen = false;
	bool _isRun = false;

	/// <summary>
	/// Returns null while a sub-cell animation is running. The same index toggles closed or open; a
	/// different index closes the open sub-cell and reopens it under the new cell through RunAni; a
	/// different index with nothing open opens directly.
	/// </summary>
	public GameObject AddSubCell(int index, GameObject parentCell, GameObject subCell)
	{
		if(_isRun)
			return null;

		// Instantiated once from the template; later calls reuse it and ignore the passed
		// template.
		if(_subCell == null)
		{
			GameObject sub = (GameObject)GameObject.Instantiate(subCell);
			sub.name = _content.name+" Sub Cell";
			RectTransform rectSub = sub.GetComponent<RectTransform>();
			_subCell = rectSub;
			
			rectSub.SetParent(_content.transform, false);
			Vector2 anchor = new Vector2(0.5f, 1f);
			rectSub.anchorMin = anchor;
			rectSub.anchorMax = anchor;
			
			// Placed first among the content's children so it draws behind the cells.
			rectSub.SetAsFirstSibling();
		}

		// Set before any animation starts; each path ends in finishAni (directly or through
		// RunAni) to clear it.
		_isRun = true;

		RectTransform rectPaCell = parentCell.transform as RectTransform;
		if(_selectSubIndex == index)
		{
			if(_isOpen)
			{
				_isOpen = false;
				for(int i = _selectSubIndex; i<_arrCell.Count; i++)
				{
					Pair<GameObject, float> tempMove = _arrCell[i];
					RectTransform rectItem = tempMove.First.transform as RectTransform;
					tempMove.Second += _subCell.rect.height;
				}
				
				// Closing moves the sub-cell up by its height plus half the height difference:
				// cell 100 and sub-cell 60 give 60 + 20 = 80.
				float endPosY = _subCell.anchoredPosition.y + (_subCell.rect.height + (_cellRect.height - _subCell.rect.height) / 2);
				
				iTween.MoveTo(_subCell.gameObject, iTween.Hash("islocal", true, "y", endPosY
				                                               , "easeType"      , iTween.EaseType.easeOutSine
				                                               , "time"          , 0.3f
				                                               , "oncomplete"    , "finishAni"
				                                               , "oncompletetarget", this.gameObject
				                                               ));
				
				// On close the content shrinks back to the created extent, and on open it grows by
				// the sub-cell height.
				_contentRectTrans.sizeDelta = new Vector2(_createdRect.width, _createdRect.height);


			}else{
				_isOpen = true;
				for(int i = _selectSubIndex; i<_arrCell.Count; i++)
				{
					Pair<GameObject, float> tempMove = _arrCell[i];
					RectTransform rectItem = tempMove.First.transform as RectTransform;
				
					tempMove.Second -= _subCell.rect.height;
				}
				
				float endPosY = _subCell.anchoredPosition.y - (_subCell.rect.height + (_cellRect.height - _subCell.rect.height) / 2);
				
				iTween.MoveTo(_subCell.gameObject, iTween.Hash("islocal", true, "y", endPosY
				                                               , "easeType"      , iTween.EaseType.easeOutSine
				                                               , "time"          , 0.3f
				                                               , "oncomplete"    , "finishAni"
				                                               , "oncompletetarget", this.gameObject
				                                               ));

				_contentRectTrans.sizeDelta = new Vector2(_createdRect.width, _createdRect.height + _subCell.rect.height);
			}

			// Every recorded cell moves to its stored y over 0.3 seconds, not only those below the
			// selected one.
			for(int i = 0; i<_arrCell.Count; i++)
			{
				Pair<GameObject, float> tempMove = _arrCell[i];
				
				iTween.MoveTo(tempMove.First, iTween.Hash("islocal", true, "y", tempMove.Second
				                                          , "easeType"      , iTween.EaseType.easeOutSine
				                                          , "time"          , 0.3f
				                                          ));
			}
		}else{

			// Switching cells while open closes first, using the old _selectSubIndex for the
			// offsets; RunAni gets the new parent rect as a completion parameter.
			if(_isOpen)
			{
				for(int i = _selectSubIndex; i<_arrCell.Count; i++)
				{
					Pair<GameObject, float> tempMove = _arrCell[i];
					RectTransform rectItem = tempMove.First.transform as RectTransform;
					tempMove.Second += _subCell.rect.height;
				}
				
				float endPosY = _subCell.anchoredPosition.y + (_subCell.rect.height + (_cellRect.height - _subCell.rect.height) / 2);
				
				iTween.MoveTo(_subCell.gameObject, iTween.Hash("islocal", true, "y", endPosY
				                                               , "easeType"      , iTween.EaseType.easeOutSine
				                                               , "time"          , 0.3f
				                                               , "oncomplete"    , "RunAni"
				                                               , "oncompletetarget", this.gameObject
				                                               , "oncompleteparams", parentCell.transform as RectTransform
				                                               ));
				
				for(int i = 0; i<_arrCell.Count; i++)
				{
					Pair<GameObject, float> tempMove = _arrCell[i];
					iTween.MoveTo(tempMove.First, iTween.Hash("islocal", true, "y", tempMove.Second
					                                          , "easeType"      , iTween.EaseType.easeOutSine
					                                          , "time"          , 0.3f
					                                          ));
				}

				// Set before the close finishes, so the RunAni call at completion runs its opening
				// branch for the new index.
				_isOpen = true;
				_selectSubIndex = index;

			}else{
				// Nothing is open, so the sub-cell opens under the new cell immediately.
				_isOpen = true;
				_selectSubIndex = index;
				RunAni(rectPaCell);
			}
		}

		return _subCell.gameObject;
	}

	/// <summary>
	/// Public so iTween can call it by name when a close finishes. It puts the sub-cell at the
	/// parent cell's anchored position, slides it down to open or up to close, and shifts cells
	/// from _selectSubIndex onward.
	/// </summary>
	public void RunAni(RectTransform parent)
	{
		Vector2 tempLastPos = parent.anchoredPosition;
		_subCell.anchoredPosition = tempLastPos;

		if(_isOpen)
		{
			for(int i = _selectSubIndex; i<_arrCell.Count; i++)
			{
				Pair<GameObject, float> tempMove = _arrCell[i];
				RectTransform rectItem = tempMove.First.transform as RectTransform;
				tempMove.Second -= _subCell.rect.height;
			}
			
			// The opening move is the mirror of the closing offset: cell 100 and sub-cell 60 move
			// it down 80.
			float endPosY = _subCell.anchoredPosition.y -( _subCell.rect.height + (_cellRect.height - _subCell.rect.height) / 2);
			
			iTween.MoveTo(_subCell.gameObject, iTween.Hash("islocal", true, "y", endPosY
			                                               , "easeType"      , iTween.EaseType.easeOutSine
			                                               , "time"          , 0.3f
			                                               , "oncomplete"    , "finishAni"
			                                               , "oncompletetarget", this.gameObject
			                                               ));
			
			_contentRectTrans.sizeDelta = new Vector2(_createdRect.width, _createdRect.height + _subCell.rect.height);

		}else{
			for(int i = _selectSubIndex; i<_arrCell.Count; i++)
			{
				Pair<GameObject, float> tempMove = _arrCell[i];
				tempMove.Second +=  _subCell.rect.height;
			}
			
			float endPosY = _subCell.anchoredPosition.y + (_subCell.rect.height + (_cellRect.height - _subCell.rect.height) / 2);

			iTween.MoveTo(_subCell.gameObject, iTween.Hash("islocal", true, "y", endPosY
			                                               , "easeType"      , iTween.EaseType.easeOutSine
			                                               , "time"          , 0.3f
			                                               , "oncomplete"    , "finishAni"
			                                               , "oncompletetarget", this.gameObject
			                                               ));
			
			_contentRectTrans.sizeDelta = new Vector2(_createdRect.width, _createdRect.height);
		}

		// Moves every recorded cell to its stored y; the sub-cell's own move calls finishAni when
		// done.
		for(int i = 0; i<_arrCell.Count; i++)
		{
			Pair<GameObject, float> tempMove = _arrCell[i];
			iTween.MoveTo(tempMove.First, iTween.Hash("islocal", true, "y", tempMove.Second
			                                          , "easeType"      , iTween.EaseType.easeOutSine
			                                          , "time"          , 0.3f
			                                          ));
		}
	}

	/// <summary>
	/// iTween completion target; clearing _isRun lets AddSubCell accept the next request.
	/// </summary>
	public void finishAni()
	{
		_isRun = false;
	}

	#endregion


	/// <summary>
	/// 執行換頁模式
	/// </summary>
	public void RunFlip(int index)
	{
		// Negative indexes clamp to page 0; there is no upper clamp here.
		if(index < 0)
			index = 0;

		// 聚集位置

		_focusIndex = index;

		// Target x for a page: _flipPosX 60, cell width 600, spacing 20 and index 2 give 60 −
		// 2×620 = −1180.
		_targetH = new Vector2(_flipPosX - index * (_cellRect.width + _cellSpace), _contentRectTrans.anchoredPosition.y);
		_lerpH = true;

		// Focus is reported now if that cell exists; otherwise AddTable reports it when it creates
		// that index.
		if(_maxCellCount!=0 && _arrCellData.Count>index)
		{
			_deleagte.FocusCellIndex(_focusIndex);
		}else{
			_isFlipFocus = true;
		}


		// 顯示圖片
	
		if(_focusIndex < _arrIndicate.Count)
		{
			// All indicators are reset to the plain sprite and white, then only the focused one is
			// marked, and only when the index is below the indicator count.
			for(int i=0;i<_indicateMaxCount;i++)
			{
				_arrIndicate[i].GetComponent<Image>().color = Color.white;
				_arrIndicate[i].GetComponent<Image>().sprite = _indicate;
			}
			
			// 選取圖示
			switch(_indicateOption)
			{
			case INDICATE_OPTIONS.ColorTint:
				_arrIndicate[_focusIndex].GetComponent<Image>().color = _indicateSelectColor;
				break;
			case INDICATE_OPTIONS.SpriteSwap:
				_arrIndicate[_focusIndex].GetComponent<Image>().sprite = _indicateSelect;
				break;
			}
		}
	}

	#region Drag Item

	dTableViewCell _dragSelectCell;
	GameObject _dragItemObj;
	/// <summary>
	/// True between SetImgDrag and EndDragItem while an item image follows the pointer.
	/// </summary>
	public bool IsDragItem = false;
	bool _dragItemStart = false;

	/// <summary>
	/// Disabling the ScrollRect keeps the list still while the image is dragged; the image is
	/// placed at the first pointer position at once.
	/// </summary>
	public void SetImgDrag(dTableViewCell selectCell ,GameObject imgObj, PointerEventData firstData)
	{
		_dragSelectCell = selectCell;
		_dragItemObj = imgObj;
		IsDragItem = true;
		_scrollRect.enabled = false;

		SetDraggedPosition(firstData);
	}

	/// <summary>
	/// The RectTransform under the pointer serves as the plane; with none, the image keeps its last
	/// position.
	/// </summary>
	void SetDraggedPosition(PointerEventData eventData)
	{
		RectTransform draggingPlane = null;
		if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
			draggingPlane = eventData.pointerEnter.transform as RectTransform;

		if (draggingPlane == null)
			return;

		RectTransform rt = _dragItemObj.GetComponent<RectTransform>();
		Vector3 globalMousePos;
		// Converts the screen point to a world point on that plane using the press camera, and
		// copies the plane's rotation.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(draggingPlane, eventData.position, eventData.pressEventCamera, out globalMousePos))
		{
			rt.position = globalMousePos;
			rt.rotation = draggingPlane.rotation;
		}
	}
	
	/// <summary>
	/// Skipped while a table-level drag is in progress; OnEndDrag clears that flag before calling,
	/// so the call made there always proceeds.
	/// </summary>
	public void EndDragItem(PointerEventData eventData)
	{
		if(!_dragItemStart)
		{
			_scrollRect.enabled = true;

			if(IsDragItem && _dragItemObj!=null)
			{
				// The drop point is converted into the UI canvas's local space, and a y of at
				// least -270 in those units counts as a click on the dragged cell.
				RectTransform rt = NDUIManager.Instance.UI_Canvas.transform as RectTransform;
				Vector2 pos;

				RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, NDUIManager.Instance.UI_Camera, out pos);
				
				dLog.Debug("EndDragItem x : " + eventData.position.x + "   y : " + eventData.position.y);
				dLog.Debug("EndDragItem Trans x : " + pos.x + "   y : " + pos.y);

				//  拖拉回到選單中
				if(pos.y >= -270)
				{
					// Passes the dragged cell and its stored index to the delegate's click
					// handler.
					_deleagte.onCellClicked(_dragSelectCell, _dragSelectCell._mIndex);
				}
				
				IsDragItem = false;
			}

			// The drag image is destroyed whether or not the drop counted.
			if(_dragItemObj != null)
			{
				GameObject.Destroy(_dragItemObj);
				_dragItemObj = null;
			}
		}
	}
	#endregion

	#region Drag

	/// <summary>
	/// Ensures the drag start page is computed once per drag; OnEndDrag re-arms it.
	/// </summary>
	bool _dragInit = true;

	/// <summary>
	/// Marks a table-level drag so EndDragItem calls from elsewhere are ignored until it ends.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		_dragItemStart = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(IsDragItem)
		{
			SetDraggedPosition (eventData);
		}

		// Page logic runs only in flip mode and after Setup.
		if(!_isFlip || _contentRectTrans==null)
			return;
		
		if(_dragInit){
			// Page from position with integer truncation: _flipPosX 60, width 600 and x −1180 give
			// −(−1180 − 110) / 600 = 1290 / 600 = 2.
			_dragStartNearest = - (int)(_contentRectTrans.anchoredPosition.x  - (_flipPosX + 50))/ (int)_cellRect.width;
			_dragInit = false;
		}

		// Stops any easing so the pointer controls the content.
		_lerpH = false;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_dragItemStart = false;
		EndDragItem(eventData);
		
		if(!_isFlip || _contentRectTrans==null)
			return;
		
		// The same formula gives the page the drag ended on.
		_focusIndex = -(int)(_contentRectTrans.anchoredPosition.x - (_flipPosX + 50))/ (int)_cellRect.width;
		
		// If the drag ended on the starting page, velocity decides: negative x velocity goes to
		// the next page, above 1 goes to the previous one.
		if(_focusIndex==_dragStartNearest)
		{
			if(_scrollRect.velocity.x <0f)
			{
				_focusIndex = _dragStartNearest + 1;
			}else if(_scrollRect.velocity.x >1f)
			{
				_focusIndex = _dragStartNearest - 1;
			}
		}

		// Out-of-range pages snap to the first or last page without notifying the delegate or
		// changing indicators.
		if(_focusIndex < 0)
		{
			_targetH = new Vector2(_flipPosX, _contentRectTrans.anchoredPosition.y);
		}else if(_focusIndex >= _maxCellCount){
			_targetH = new Vector2(_flipPosX - (_maxCellCount-1) * (_cellRect.width + _cellSpace), _contentRectTrans.anchoredPosition.y);
		}else{
			_targetH = new Vector2(_flipPosX - _focusIndex * (_cellRect.width + _cellSpace), _contentRectTrans.anchoredPosition.y);
			
			// In range, the delegate gets the new focus.
			_deleagte.FocusCellIndex(_focusIndex);
			
			// Indicators update only when both the old and new pages have an indicator.
			if(_focusIndex < _arrIndicate.Count && _dragStartNearest >= 0 && _dragStartNearest < _arrIndicate.Count)
			{
				_arrIndicate[_dragStartNearest].GetComponent<Image>().color = Color.white;
				_arrIndicate[_dragStartNearest].GetComponent<Image>().sprite = _indicate;
				
				switch(_indicateOption)
				{
				case INDICATE_OPTIONS.ColorTint:
					_arrIndicate[_focusIndex].GetComponent<Image>().color = _indicateSelectColor;
					break;
				case INDICATE_OPTIONS.SpriteSwap:
					_arrIndicate[_focusIndex].GetComponent<Image>().sprite = _indicateSelect;
					break;
				}
			}
		}

		// Re-arms easing toward the new target and the start-page capture for the next drag.
		_lerpH = true;
		_dragInit = true;
	}
	#endregion

	/// <summary>
	/// An empty MonoBehaviour used only to host coroutines on the shared runner object, so
	/// deactivating this table's own GameObject does not stop AddTable.
	/// </summary>
	class CoroutineBehaviour : MonoBehaviour { }
}
