/*
 * Previews gacha costumes on the main doll: the costume list is sorted against the gacha's costume
 * set, and a chosen costume can be tried on a fresh empty unit with before/after stat comparison.
 * SetInfo must run before AddView, because SetItemCell reads _gachaInfo.GachaCostumes. The table
 * view pulls rows back through the dTableViewDelegate methods, and cell taps lead into
 * onSelectCell or EquipItem. Panels slide with iTween and report back through aniFinish with a
 * step code, so objects are deactivated only after their motion ends. _refreshSelectItem and
 * _refreshSorting are set before another view or popup opens and are acted on in OnResume.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Rendering;

public class NDGachaShowView : NDView, dTableViewDelegate
{
	/// <summary>
	/// Chooses what the table lists: NORMAL shows costumes from _items and FACE shows faces from
	/// _faces. GetCellCount, GetCell, onCellClicked and button 10 all branch on it.
	/// </summary>
	public enum TblType
	{
		NORMAL,
		FACE,
	}
	
	[Space(10)]
	public GameObject _itemList;
	public GameObject _itemSelect;
	public GameObject _itemEquip;

	public GameObject _unitStat1;
	public GameObject _unitStat2;

	public TextMeshProUGUI _txtDeck;

	[Space(10)]
	public GameObject _itemCell;
	public GameObject _starImg;

	public dTableView _tblView;

	public TextMeshProUGUI _txtUnitLuck;
	public TextMeshProUGUI _txtUnitCost;

	[Header( "Unit Stat" )]
	public TextMeshProUGUI[] _txtUnitStat 		= new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitPSkill 	= new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitASkill_1 	= new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitASkill_2 	= new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitASkill_3 	= new TextMeshProUGUI[3];
	/// <summary>
	/// Holds eight change arrows: 0–2 for the three stats, 3 for luck, 4 for cost and 5–7 for the
	/// passive skill values. SetUnitInit hides them all and SetUnitStat shows the ones whose values
	/// changed.
	/// </summary>
	public Image[] _imgUpdown = new Image[8];

	[Header("Select Costume")]
	public NDAvatarSettingSkillView _skillView;
	public TextMeshProUGUI _txtCosNo;
	public TextMeshProUGUI _txtCosName;
	public TextMeshProUGUI _txtCosLuck;
	public TextMeshProUGUI _txtCosCost;
	public TextMeshProUGUI[] _txtCosStat 	 	= new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtCosStatPlus 	= new TextMeshProUGUI[3];
	public TextMeshProUGUI _txtEquip;
	public dAnimation _dAniStat;

	public GameObject _btnSkillLeft;
	public GameObject _btnSkillRight;

	public Image _imgSelectBg;

	[Header( "Sorting" )]
	public GameObject _imgSorting;
	public GameObject _txtSoring;

	TblType  		_tblType;

	/// <summary>
	/// Star images built for the selected costume's grade, destroyed and rebuilt on each
	/// onSelectCell.
	/// </summary>
	List<GameObject> _starImgs   = new List<GameObject>();

	/// <summary>
	/// Costume rows for the table. No code here adds to it directly; it is handed to SetSorting
	/// together with the current filter and unit.
	/// </summary>
	List<NDCostume> _items 		 = new List<NDCostume>();
	List<NDFace> 	_faces 		 = new List<NDFace>();

	/// <summary>
	/// Five unit slots, replaced by CreateEmptyUnits. Only _selectUnitIndex is read, and AddView
	/// sets that to 0 with nothing else changing it.
	/// </summary>
	NDUnit[] 		_units		 = new NDUnit[5];
	int 			_selectUnitIndex;

	/// <summary>
	/// One equip cell per costume part. Cells are created lazily in SetCurUnit and reused
	/// afterwards, so their button callbacks are simply replaced.
	/// </summary>
	Dictionary<NDInventoryManager.PART, NDItemCell> _costumePart = new Dictionary<NDInventoryManager.PART, NDItemCell>();

	NDInventoryManager.SORTING _sortingType = NDInventoryManager.SORTING.LEVEL;
	NDInventoryManager.PART    _sortingPart = NDInventoryManager.PART.ALL;

	/// <summary>
	/// Set by the sort popup's callback and consumed in OnResume, which then re-sorts the list.
	/// </summary>
	bool 		_refreshSorting = false;

	/// <summary>
	/// Marks the list as needing a rebuild when the select panel is closed with button 6.
	/// </summary>
	bool _refreshCell = false;
	/// <summary>
	/// Set just before the costume detail view opens, so that OnResume re-selects the same costume
	/// when this view comes back.
	/// </summary>
	bool _refreshSelectItem = false;

	NDFace 		_selectFace;
	NDCostume 	_selectItem;
	NDItemCell 	_selectItemCell;

	/// <summary>
	/// Sort direction passed to SetSorting. It is changed only by the sort popup and reset to true
	/// in AddView.
	/// </summary>
	bool _isUp  	= true;

	NDGachaInfo _gachaInfo;

	#region Override Function

	/// <summary>
	/// Runs when this view returns to the front. It turns on doll rotation and restores the preview
	/// camera framing each time.
	/// </summary>
	public override void OnResume ()
	{
		NDUIManager.Instance.RemoveBottomView();

		NDDataManager<NDWorldManager>.Instance.MainDoll.IsRotate = true;

		NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
		doll.CameraDistance = 3.9f;
		doll.CameraHeight = 1.1f;
		doll.CameraFocus = new Vector3(0f, 0.5f, 0f);

		// Returning from the detail view: re-select the remembered costume so the panel and stat
		// comparison are rebuilt. _refreshCell is also set so that closing the panel later reloads
		// the list.
		if( _refreshSelectItem )
		{
			_refreshSelectItem = false;

			_refreshCell = true;

			if( _units == null )
			{
				_units = NDUnit.CreateEmptyUnits();
			}

			NDCostume item = _selectItem;
			onSelectCell(item);

			SetCurUnit();
		}
		else if( _refreshSorting )
		{
			// Returning from the sort popup: apply the sort type and direction that the popup
			// callback stored.
			_refreshSorting = false;

			SetItemCell();
		}
	}

	/// <summary>
	/// Drops references to scene objects and collections after the base teardown. The loops run to
	/// 3, 8 and 5, which are the sizes these arrays are initialised with.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		_itemList 	= null;
		_itemSelect = null;
		_itemEquip  = null;

		_unitStat1 = null;
		_unitStat2 = null;

		_txtDeck = null;

		_itemCell = null;
		_starImg  = null;
		_tblView  = null;

		for( int index = 0; index < 3; index++ )
		{
			_txtUnitStat[index] 	= null;
			_txtUnitPSkill[index] 	= null;
			_txtUnitASkill_1[index] = null;
			_txtUnitASkill_2[index] = null;
			_txtUnitASkill_3[index] = null;

			_txtCosStat[index] 	  = null;
			_txtCosStatPlus[index] = null;
		}

		_txtUnitLuck = null;
		_txtUnitCost = null;

		for( int index = 0; index < 8; index++ )
		{
			_imgUpdown[index] = null;
		}

		_skillView = null;
		_txtCosNo = null;
		_txtCosName = null;
		_txtCosLuck = null;
		_txtCosCost = null;

		_txtEquip = null;
		_dAniStat = null;

		_btnSkillLeft  = null;
		_btnSkillRight = null;

		_imgSelectBg = null;

		_imgSorting = null;
		_txtSoring = null;

		_starImgs.Clear();
		_items.Clear();
		_faces.Clear();
		_costumePart.Clear();

		_starImgs = null;
		_items 	  = null;
		_faces    = null;

		_costumePart = null;

		_selectItemCell = null;
		_selectFace = null;
		_selectItem = null;

		for( int index = 0; index < 5; index++ )
		{
			_units[index] = null;
		}
	}

	#endregion

	#region Member Function

	public void SetInfo(NDGachaInfo gachaInfo)
	{
		_gachaInfo = gachaInfo;
	}

	/// <summary>
	/// Resets the view to its starting state each time it is shown. Stat panels are parked at x =
	/// ±470 and the select panel at y = -860; these are the hidden positions that the tweens move
	/// to, while ±256 and -447 are the shown positions.
	/// </summary>
	public override void AddView (GameObject parent)
	{
		base.AddView (parent);

		_tblType	  = TblType.NORMAL;

		_sortingType = NDInventoryManager.SORTING.LEVEL;
		_sortingPart = NDInventoryManager.PART.ALL;
		_isUp = true;

		_imgSorting.SetActive( true );
		_txtSoring.SetActive( false );

		_unitStat1.SetActive(false);
		_unitStat2.SetActive(false);

		( _unitStat1.transform as RectTransform ).anchoredPosition = new Vector2( -470, 137 );
		( _unitStat2.transform as RectTransform ).anchoredPosition = new Vector2( 470, 137 );

		( _itemSelect.transform as RectTransform ).anchoredPosition = new Vector2( 0, -860 );
		_itemSelect.SetActive(false);

		_itemList.SetActive(true);

		// 유닛 초기화
		_units = NDUnit.CreateEmptyUnits();

		// 표정 설정
		_faces = NDInventoryManager.Instance.GetListFace();

		_selectUnitIndex = 0;

		// Must run before the count label below, because the label reads _items.Count after
		// sorting.
		SetItemCell();

		_txtDeck.text = "保有数 : " + _items.Count + "/" + NDAccountManager.Instance.MainUser.MaxInventory;

		// The select cell is created once and reused on later AddView calls; only its item and
		// button action are reset.
		if( _selectItemCell == null )
		{
			_selectItemCell = NDItemCell.Create( _itemCell, _itemSelect, new Vector2( -280.0f, 116.0f ) );
		}

		_selectItemCell.SetItem( NDItemCell.CellType.SETTING_SELECT, -1, 1.0f, null );
		_selectItemCell.SetBtnAction((NDItemCell _cell)=>{
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

			// Set before the detail view opens, so that OnResume can restore the selection when
			// this view comes back.
			_refreshSelectItem = true;

			NDAvatarDetailView view =  NDUIManager.Instance.FindView<NDAvatarDetailView>("NDAvatarDetailView") ;
			view.AddView(NDUIManager.Instance.UI_Content);
			view.SetInfo(_selectItemCell.Item as NDCostume, false);
		});

		SetCurUnit();
	}

	/// <summary>
	/// After the closing animation, the doll is re-dressed with the main user's own unit, replacing
	/// any preview costumes, and rotation stops.
	/// </summary>
	protected override void disappearAnimationFinished (Transform parent)
	{
		base.disappearAnimationFinished (parent);

		NDUnit unit = NDAccountManager.Instance.MainUser.MainUnit;

		NDInventoryManager.Instance.ChangeCostume( NDDataManager<NDWorldManager>.Instance.MainDoll, unit );

		NDDataManager<NDWorldManager>.Instance.MainDoll.IsRotate = false;
	}

	public override void RemoveView ()
	{
		base.RemoveView ();

		 _refreshSorting = false;
	}

	/// <summary>
	/// Re-sorts the costume list for the current part filter, preview unit, sort type and
	/// direction. Resetting the delegate and invalidating the table makes it query GetCellCount and
	/// GetCell again.
	/// </summary>
	public void SetItemCell()
	{
		// 리스트 정렬
		NDInventoryManager.Instance.SetSorting( _items,
												_sortingPart, 
												_units[_selectUnitIndex], 
												_sortingType,
												_isUp,
												_gachaInfo.GachaCostumes);

		_tblView.Delegate = this;
		_tblView.invalidate();
	}

	/// <summary>
	/// Dresses the doll in the current preview unit and refreshes one equip cell per part, showing
	/// what the unit wears there. It then re-applies focus to the filtered part. Nothing happens if
	/// the slot is null.
	/// </summary>
	public void SetCurUnit()
	{
		NDUnit unit = _units[_selectUnitIndex];

		if( unit != null )
		{
			SetUnitInit();

			NDInventoryManager.Instance.ChangeCostume( NDDataManager<NDWorldManager>.Instance.MainDoll, unit );
			NDItemCell.didBtnCallBack cb = (NDItemCell cell)=>
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				// The cell's _index is compared with the current filter as an integer. Tapping the
				// part that is already focused closes the stat panels and clears the filter,
				// because CloseStat sets the filter to ALL. Tapping another part filters the list
				// to that part instead.
				if( (int)_sortingPart == cell._index )
				{
					CloseStat();

					SetItemCell();
				}
				else
				{
					_sortingPart = (NDInventoryManager.PART)cell._index;

					_unitStat1.SetActive(true);
					_unitStat2.SetActive(true);

					iTween.MoveTo( _unitStat1, iTween.Hash( "islocal", true, "x", -256, "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );
					iTween.MoveTo( _unitStat2, iTween.Hash( "islocal", true, "x", 256,  "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );

					if( _itemSelect.activeSelf )
					{
						// Completion step 1 deactivates the select panel after it slides out.
						iTween.MoveTo( _itemSelect, iTween.Hash( "islocal", true,  "y",    -860f, "easeType", iTween.EaseType.easeInExpo, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", this.gameObject, "oncompleteparams", 1 ) );
					}

					SetSortingAni();

					_itemList.SetActive(true);

					SetItemCell();
					SetUnitInit();
				}
			};

			foreach( int val in System.Enum.GetValues(typeof(NDInventoryManager.PART)) )
			{
				NDInventoryManager.PART part = (NDInventoryManager.PART)val;

				// NONE and ALL are filter values, not wearable parts, so they get no cell.
				if( part == NDInventoryManager.PART.NONE || part == NDInventoryManager.PART.ALL )
					continue;

				NDItemCell itemCell = null;

				if( !_costumePart.TryGetValue( part, out itemCell ) )
				{
					// Cells are laid out by the part's enum value: x = -280 + 140 × val, so a
					// value of 2 is placed at x = 0.
					itemCell = NDItemCell.Create( _itemCell, _itemEquip, new Vector2( -280.0f + 140.0f * val, 0 ) );
					
					_costumePart[ part ] = itemCell;
				}

				itemCell.SetItem( NDItemCell.CellType.EQUIP, val, 1.0f, unit.GetPart( part, false ) );
				itemCell.SetBtnAction( cb );
			}

			SetSortingAni();
		}
	}

	/// <summary>
	/// Focuses the equip cell of the filtered part and unfocuses the rest. When the filter is ALL,
	/// no key matches, so every cell is unfocused.
	/// </summary>
	public void SetSortingAni()
	{
		foreach( KeyValuePair<NDInventoryManager.PART, NDItemCell> kvp in _costumePart )
		{
			if( kvp.Key == _sortingPart )
			{
				kvp.Value.RunFocusAni( true );
			}
			else
			{
				kvp.Value.RunFocusAni( false );
			}
		}
	}

	/// <summary>
	/// Shows the preview unit's current values with no comparison. It hides all eight arrows, uses
	/// white for values and yellow for passive skills, and reads three active-skill entries.
	/// </summary>
	public void SetUnitInit()
	{
		for( int j = 0; j < 8; ++j )
		{
			_imgUpdown[j].gameObject.SetActive( false );
		}

		NDUnit unit = _units[_selectUnitIndex];

		if( unit != null )
		{
			_txtUnitCost.color = Color.white;
			_txtUnitLuck.color = Color.white;

			_txtUnitCost.text  = unit.Cost + " / " + NDAccountManager.Instance.MainUser.Cost;
			_txtUnitLuck.text  = unit.Luck.ToString();

			float[] flPSkillStat = unit.PSkillStat;

			for( int i = 0; i < 3; ++i )
			{
				_txtUnitStat[i].color   = Color.white;
				_txtUnitPSkill[i].color = Color.yellow;

				_txtUnitStat[i].text = unit.Stat[i].ToString();

				// Only positive passive values get a "+" prefix: 5 shows as "+5%", -3 as "-3%" and
				// 0 as "0%".
				if( flPSkillStat[ i ] > 0 )
				{
					_txtUnitPSkill[i].text = "+" + flPSkillStat[i] + "%";
				}
				else
				{
					_txtUnitPSkill[i].text = flPSkillStat[i] + "%";
				}
			}

			WELTARENSkillStat[] asKillStat = unit.ASkillStat;

			_txtUnitASkill_1[0].text = "+" + asKillStat[0].Stat     + "%";
			_txtUnitASkill_1[1].text = "+" + asKillStat[0].Critical + "%";
			_txtUnitASkill_1[2].text = "+" + asKillStat[0].Time     + "S";

			_txtUnitASkill_2[0].text = "+" + asKillStat[1].Stat     + "%";
			_txtUnitASkill_2[1].text = "+" + asKillStat[1].Critical + "%";
			_txtUnitASkill_2[2].text = "+" + asKillStat[1].Time     + "S";

			_txtUnitASkill_3[0].text = "+" + asKillStat[2].Stat     + "%";
			_txtUnitASkill_3[1].text = "+" + asKillStat[2].Critical + "%";
			_txtUnitASkill_3[2].text = "+" + asKillStat[2].Time     + "S";
		}
	}

	/// <summary>
	/// Compares the unit with a clone that wears the costume, leaving the real unit unchanged. Each
	/// value shows the clone's number. If it drops, it is red with an upright arrow; if it rises,
	/// it is blue with the arrow turned 180°. If it is unchanged, it is white (yellow for passives)
	/// and has no arrow.
	/// </summary>
	public void SetUnitStat(NDCostume item)
	{
		NDUnit unit 	 = _units[_selectUnitIndex];
		NDUnit setUnit = (NDUnit)unit.Clone();

		// If the unit already has the item, the clone is left as is, so every value compares equal
		// and no arrows show.
		if( !unit.IsHave( item ) )
		{
			setUnit.EquipCostume( item, true, false );
		}

		_txtUnitCost.text = setUnit.Cost + " / " + NDAccountManager.Instance.MainUser.Cost;

		// For example, a unit cost of 10 that becomes 14 on the clone takes the blue branch and
		// shows image 4 rotated 180°.
		if( unit.Cost > setUnit.Cost )
		{
			_txtUnitCost.color = Color.red;
			_imgUpdown[4].gameObject.SetActive( true );
			_imgUpdown[4].color = Color.red;
			_imgUpdown[4].rectTransform.localRotation = Quaternion.Euler( 0, 0, 0 );
		}
		else if( unit.Cost < setUnit.Cost )
		{
			_txtUnitCost.color = Color.blue;
			_imgUpdown[4].gameObject.SetActive(true);
			_imgUpdown[4].color = Color.blue;
			_imgUpdown[4].rectTransform.localRotation = Quaternion.Euler( 0, 0, 180 );
		}
		else
		{
			_txtUnitCost.color = Color.white;
			_imgUpdown[4].gameObject.SetActive(false);
		}

		_txtUnitLuck.text = setUnit.Luck.ToString();

		if( unit.Luck > setUnit.Luck )
		{
			_txtUnitLuck.color = Color.red;
			_imgUpdown[3].gameObject.SetActive(true);
			_imgUpdown[3].color = Color.red;
			_imgUpdown[3].rectTransform.localRotation = Quaternion.Euler( 0, 0, 0 );
		}
		else if( unit.Luck < setUnit.Luck )
		{
			_txtUnitLuck.color = Color.blue;
			_imgUpdown[3].gameObject.SetActive(true);
			_imgUpdown[3].color = Color.blue;
			_imgUpdown[3].rectTransform.localRotation = Quaternion.Euler( 0, 0, 180 );
		}
		else
		{
			_txtUnitLuck.color = Color.white;
			_imgUpdown[3].gameObject.SetActive(false);
		}

		for( int i = 0; i < 3; ++i )
		{
			_txtUnitStat[i].text = setUnit.Stat[i].ToString();

			if( unit.Stat[i] > setUnit.Stat[i] )
			{
				_txtUnitStat[i].color = Color.red;
				_imgUpdown[i].gameObject.SetActive(true);
				_imgUpdown[i].color = Color.red;
				_imgUpdown[i].rectTransform.localRotation = Quaternion.Euler( 0, 0, 0 );
			}
			else if( unit.Stat[i] < setUnit.Stat[i] )
			{
				_txtUnitStat[i].color = Color.blue;
				_imgUpdown[i].gameObject.SetActive(true);
				_imgUpdown[i].color = Color.blue;
				_imgUpdown[i].rectTransform.localRotation = Quaternion.Euler( 0, 0, 180 );
			}
			else
			{
				_txtUnitStat[i].color = Color.white;
				_imgUpdown[i].gameObject.SetActive(false);
			}

			if( setUnit.PSkillStat[i] > 0 )
			{
				_txtUnitPSkill[i].text = "+" + setUnit.PSkillStat[i] + "%";
			}
			else
			{
				_txtUnitPSkill[i].text = setUnit.PSkillStat[i] + "%";
			}
			
			if( unit.PSkillStat[i] > setUnit.PSkillStat[i] )
			{
				_txtUnitPSkill[i].color = Color.red;
				_imgUpdown[5+i].gameObject.SetActive(true);
				_imgUpdown[5+i].color = Color.red;
				_imgUpdown[5+i].rectTransform.localRotation = Quaternion.Euler( 0, 0, 0 );
			}
			else if( unit.PSkillStat[i] < setUnit.PSkillStat[i] )
			{
				_txtUnitPSkill[i].color = Color.blue;
				_imgUpdown[5+i].gameObject.SetActive(true);
				_imgUpdown[5+i].color = Color.blue;
				_imgUpdown[5+i].rectTransform.localRotation = Quaternion.Euler( 0, 0, 180 );
			}
			else
			{
				_txtUnitPSkill[i].color = Color.yellow;
				_imgUpdown[5+i].gameObject.SetActive(false);
			}
		}

		WELTARENSkillStat[] asKillStat = setUnit.ASkillStat;

		_txtUnitASkill_1[0].text = "+" + asKillStat[0].Stat     + "%";
		_txtUnitASkill_1[1].text = "+" + asKillStat[0].Critical + "%";
		_txtUnitASkill_1[2].text = "+" + asKillStat[0].Time     + "S";

		_txtUnitASkill_2[0].text = "+" + asKillStat[1].Stat     + "%";
		_txtUnitASkill_2[1].text = "+" + asKillStat[1].Critical + "%";
		_txtUnitASkill_2[2].text = "+" + asKillStat[1].Time     + "S";

		_txtUnitASkill_3[0].text = "+" + asKillStat[2].Stat     + "%";
		_txtUnitASkill_3[1].text = "+" + asKillStat[2].Critical + "%";
		_txtUnitASkill_3[2].text = "+" + asKillStat[2].Time     + "S";
	}

	/// <summary>
	/// Opens the select panel for one costume: stat comparison, part focus, info texts, brand
	/// colours, skill view, equip label and grade stars. The panel slides up to y = -447, and
	/// completion step 0 then hides the list behind it.
	/// </summary>
	public void onSelectCell(NDCostume item)
	{
		_selectItem = item;

		SetUnitStat( item );

		_unitStat1.SetActive(true);
		_unitStat2.SetActive(true);
		_itemSelect.SetActive(true);

		iTween.MoveTo( _itemSelect, iTween.Hash( "islocal", true,  "y", -447,  "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", this.gameObject, "oncompleteparams", 0 ) );
		iTween.MoveTo( _unitStat1, iTween.Hash( "islocal", true,  "x", -256,  "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );
		iTween.MoveTo( _unitStat2, iTween.Hash( "islocal", true,  "x", 256,   "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );

		// 해당 파츠 연출
		_sortingPart = item.Part[0];

		foreach( KeyValuePair<NDInventoryManager.PART, NDItemCell> kvp in _costumePart )
		{
			if( kvp.Key == _sortingPart )
			{
				kvp.Value.RunFocusAni( true );
			}
			else
			{
				kvp.Value.RunFocusAni( false );
			}
		}

		// 셀 설정
		_selectItemCell.SetItem( item );

		// 스킬 설정
		_skillView.SetInfo( this, item );

		string cosBrand = string.Empty;

		// 브랜드 색 설정
		switch( item.Brand.First )
		{
		case NDInventoryManager.BRAND.CASUAL:
			_imgSelectBg.color = new Color32( 61, 0, 19, 179 );
			cosBrand = "<#FF0046>";
			break;

		case NDInventoryManager.BRAND.GORGEOUS:
			_imgSelectBg.color = new Color32( 61, 45, 0, 179 );
			cosBrand = "<#FFC000>";
			break;

		case NDInventoryManager.BRAND.MODE:
			_imgSelectBg.color = new Color32( 5, 42, 0, 179 );
			cosBrand = "<#82E800>";
			break;

		case NDInventoryManager.BRAND.PREMIUM:
			_imgSelectBg.color = new Color32( 43, 0, 61, 179 );
			cosBrand = "<#D818FF>";
			break;

		case NDInventoryManager.BRAND.STREET:
			_imgSelectBg.color = new Color32( 0, 24, 61, 179 );
			cosBrand = "<#1C8CF7>";
			break;
		}

		_txtCosNo.text   = "<#9CA5A0>"+item.No + " /  </color>" + cosBrand + item.Brand.Second +"</color>";
		_txtCosName.text = item.Name;
		_txtCosLuck.text = "幸運 : " + item.Lucky;
		_txtCosCost.text = "コスト : " + item.Cost;

		// 최종 능력치, 연산 능력치 구함
		int[] totalStat = item.GetTotalStat();
		int[] plusStat  = item.GetPlusStat();

		for( int i = 0; i < 3; ++i )
		{
			_txtCosStat[i].text     = totalStat[i].ToString();
			_txtCosStatPlus[i].text = "+" + item.PlusStat[i];
		}

		// 능력치 애니 설정 함수 갱신
		_dAniStat.AniCallBack = (int step)=>
		{
			if( step == 0 )
			{
				for( int i = 0; i < 3; ++i )
				{
					_txtCosStat[i].text     = plusStat[i].ToString();
				}
			}
			else
			{
				for( int i = 0; i < 3; ++i )
				{
					_txtCosStat[i].text     = totalStat[i].ToString();
				}
			}
		};

		// The button label depends on whether the preview unit already wears this costume.
		if( item.HaveUnit( _units[_selectUnitIndex] ) )
		{
			_txtEquip.text = "解除";
		}
		else
		{
			_txtEquip.text = "着用";
		}

		for( int i = 0; i < _starImgs.Count; ++i )
		{
			Destroy( _starImgs[i] );
		}

		_starImgs.Clear();

		// Stars are placed right to left with x = 332 - 22 × i; grade 3 gives 332, 310 and 288.
		// Parenting with worldPositionStays false keeps that local placement.
		for( int i = 0; i < item.Grade; ++i )
		{
			GameObject img = Instantiate( _starImg );
			RectTransform rectImg = img.transform as RectTransform;
			rectImg.anchoredPosition = new Vector2( 332 - 22 * i, 166.2f );
			rectImg.SetParent( _itemSelect.transform, false );

			_starImgs.Add( img );
		}
	}

	/// <summary>
	/// Tries to equip the costume on the preview unit. First in the returned pair reports success;
	/// if it is false, only a cost-shortage dialog is shown. Second decides whether the doll plays
	/// its change animation.
	/// </summary>
	public void EquipItem(NDCostume selectItem)
	{
		NDUnit unit = _units[_selectUnitIndex];
		Pair<bool, bool> flag = unit.EquipCostume( selectItem, false, true );

		if( flag.First == false )
		{
			System.Action<NDDefaultDialog, bool> cb = (NDDefaultDialog dlg, bool isOk)=>
			{
				dlg.RemoveView();
			};

			NDDefaultDialog.Create( "衣装着用に必要な\nコストが不足しています。", cb );
		}
		else
		{
			unit.IsRefresh = true;

			int motion = 0;

			// Picks the change motion from the grade: 5 gives 1, 6 gives 2 and any other grade
			// keeps 0.
			if( selectItem.Grade == 5 )
			{
				motion = 1;
			}
			else if( selectItem.Grade == 6 )
			{
				motion = 2;
			}

			// 성별 변경
			NDDataManager<NDWorldManager>.Instance.MainDoll.SetAnimatorValue( "Gender", !unit.IsFemale );
			
			// 동작 변경
			if( flag.Second )
			{
				NDDataManager<NDWorldManager>.Instance.MainDoll.RunAnimation("Change", "Action", motion );
			} 

			if( _itemSelect.activeSelf )
			{
				iTween.MoveTo( _itemSelect, iTween.Hash( "islocal", true,  "y",    -860f, "easeType", iTween.EaseType.easeInExpo, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", this.gameObject, "oncompleteparams", 1 ) );
			}

			_itemList.SetActive(true);

			_unitStat1.SetActive(true);
			_unitStat2.SetActive(true);

			iTween.MoveTo( _unitStat1, iTween.Hash( "islocal", true, "x", -256, "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );
			iTween.MoveTo( _unitStat2, iTween.Hash( "islocal", true, "x", 256,  "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );

			// 갱신
			SetCurUnit();

			foreach( KeyValuePair<NDInventoryManager.PART, NDItemCell> kvp in _costumePart )
			{
				if( kvp.Key == _sortingPart )
				{
					kvp.Value.RunFocusAni( true );
				}
				else
				{
					kvp.Value.RunFocusAni( false );
				}
			}

			SetItemCell();
		}
	}

	/// <summary>
	/// Slides the stat panels and select panel out, resets the sort type and part filter to their
	/// defaults, and resets the equip cells. _isUp is left as it is.
	/// </summary>
	public void CloseStat()
	{
		if( _unitStat1.activeSelf )
		{
			iTween.MoveTo( _unitStat1, iTween.Hash( "islocal", true, "x", -470, "easeType", iTween.EaseType.easeInExpo, "time", 0.3f ) );
			// Only the second tween carries completion step 2, so both stat panels are deactivated
			// once, when the pair has finished.
			iTween.MoveTo( _unitStat2, iTween.Hash( "islocal", true, "x", 470,  "easeType", iTween.EaseType.easeInExpo, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", this.gameObject, "oncompleteparams", 2 ) );
		}

		if( _itemSelect.activeSelf )
		{
			_itemList.SetActive(true);
			iTween.MoveTo( _itemSelect, iTween.Hash( "islocal", true,  "y",    -860f, "easeType", iTween.EaseType.easeInExpo, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", this.gameObject, "oncompleteparams", 1 ) );
		}

		_sortingType = NDInventoryManager.SORTING.LEVEL;
		_sortingPart = NDInventoryManager.PART.ALL;

		foreach( KeyValuePair<NDInventoryManager.PART, NDItemCell> kvp in _costumePart )
		{
			kvp.Value.SetInit();
		}

		_itemList.SetActive(true);
	}

	/// <summary>
	/// The index identifies which UI button was pressed.
	/// </summary>
	public void OnClickBtn(int index)
	{
		switch(index)
		{
			case 2:		// Sort
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

				// Sorting is offered only for the costume list. The choice is applied in OnResume
				// through _refreshSorting rather than in the callback itself.
				if( _tblType == TblType.NORMAL )
				{
					System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> cb = (NDAvatarRangePopup range, NDInventoryManager.SORTING sorting, bool isUp)=>
					{
						_sortingType = sorting;
						_isUp = isUp;

						_refreshSorting = true;
					};

					NDAvatarRangePopup.Create( cb );
				}
			}
			break;

			case 4:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				if( !_unitStat1.activeSelf )
				{
					// Opening the stat panels starts again from fresh empty units. The doll is not
					// re-dressed here.
					_units = NDUnit.CreateEmptyUnits();

					SetUnitInit();

					_unitStat1.SetActive(true);
					_unitStat2.SetActive(true);
					iTween.MoveTo( _unitStat1, iTween.Hash( "islocal", true, "x", -256, "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );
					iTween.MoveTo( _unitStat2, iTween.Hash( "islocal", true, "x", 256,  "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f ) );
				}
				else
				{
					CloseStat();

					SetItemCell();
				}
			}
			break;

			case 5:		// Gacha Info
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

				NDGachaInfoPopup popup = NDUIManager.Instance.FindView<NDGachaInfoPopup>("NDGachaInfoPopup");
				popup.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject );
				popup.SetInfo( _gachaInfo );
			}
			break;

			case 6:		// Change List
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);

				_itemList.SetActive(true);
				iTween.MoveTo( _itemSelect, iTween.Hash( "islocal", true, "y", -860, "easeType", iTween.EaseType.easeInExpo, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", this.gameObject, "oncompleteparams", 1 ) );

				// The list is rebuilt only if a selection marked it as stale.
				if( _refreshCell )
				{
					_refreshCell = false;

					SetItemCell();
				}

				SetUnitInit();
			}
			break;

			case 9:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				EquipItem( _selectItemCell.Item as NDCostume );
			}
			break;

			case 10:
			{
				// In the costume list this closes the view. In any other table mode it returns to
				// the costume list, restoring the camera, the sorting icon, the equip row and the
				// unit's face on the doll.
				if( _tblType == TblType.NORMAL  )
				{
					NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.BACK );

					NDShopManager.Instance.RemoveNewItemList();
					RemoveView();
				}
				else
				{
					NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
					doll.CameraDistance = 3.9f;
					doll.CameraHeight = 1.1f;
					doll.CameraFocus = new Vector3(0f, 0.5f, 0f);
					_tblType = TblType.NORMAL;

					_imgSorting.SetActive( true );
					_txtSoring.SetActive( false );

					_itemEquip.SetActive( true );

					_tblView.invalidate();

					NDUnit unit = _units[ _selectUnitIndex ];

					NDDataManager<NDWorldManager>.Instance.MainDoll.Emotion( unit.Face.FaceModel );
				}
			}
			break;

			case 11:
			{
				NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.CLICK );

				// Buttons 11 and 12 flip the skill table to page 0 and page 1.
				_skillView._tbl.RunFlip(0);
			}
			break;

			case 12:
			{
				NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.CLICK );

				_skillView._tbl.RunFlip(1);
			}
			break;

			case 13:
			{
				NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.CLICK );
				NDFullWebPopup popup = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
				popup.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject );
				// Opens a full-screen web popup on the application's web base plus a fixed style
				// path.
				popup.InitWebView( NDApplication.Instance.UrlWeb + NDApplication.STYLE_SETTING );
				break;
			}
		}
	}

	/// <summary>
	/// Ensures the unit slots exist, creating empty units if they are null.
	/// </summary>
	public void ReceivedName()
	{
		if( _units == null )
		{
			_units = NDUnit.CreateEmptyUnits();
		}
	}

	/// <summary>
	/// Handles tween completion. Step 0 hides the list, step 1 hides the select panel and step 2
	/// hides both stat panels; other steps do nothing.
	/// </summary>
	public void aniFinish(int step)
	{
		if( step == 0 )
		{
			_itemList.SetActive(false);
		}
		else if( step == 1 )
		{
			_itemSelect.SetActive(false);
		}
		else if( step == 2 )
		{
			_unitStat1.SetActive(false);
			_unitStat2.SetActive(false);
		}
	}

	/// <summary>
	/// Page 0 shows only the right arrow, and any other page shows only the left arrow.
	/// </summary>
	public void SetSkillBtn(int index)
	{
		if( index == 0 )
		{
			_btnSkillLeft.SetActive( false );
			_btnSkillRight.SetActive( true );
		}
		else
		{
			_btnSkillLeft.SetActive( true );
			_btnSkillRight.SetActive( false );
		}
	}

	#endregion

	#region dTableViewDelegate

	/// <summary>
	/// Returns the row count for the current table mode, or 0 for a mode with no case.
	/// </summary>
	public int GetCellCount()
	{
		switch( _tblType )
		{
			case TblType.NORMAL:
			{
				return _items.Count;
			}

			case TblType.FACE:
			{
				return _faces.Count;
			}
		}

		return 0;
	}

	public Rect GetCellRect()
	{
		// Every cell is 126 × 126.
		return new Rect( 0, 0, 126 , 126 );
	}

	public float GetCellHeight(int index)
	{
		return 0;
	}

	/// <summary>
	/// Instantiates a new cell on each call and passes it the sort type and preview unit. An index
	/// past the end of _items yields an empty slot. While a part filter is set, costumes lacking
	/// that part are disabled but still listed.
	/// </summary>
	public GameObject GetCell(int index)
	{
		GameObject cell = null;

		cell = Instantiate( _itemCell );
		NDItemCell sCell = cell.GetComponent<NDItemCell>();
		sCell.CellSorting = _sortingType;
		sCell.Unit = _units[_selectUnitIndex];

		if( _tblType == TblType.NORMAL )
		{
			if( index < _items.Count )
			{
				sCell.SetItem( NDItemCell.CellType.SETTING, index, 1.0f, _items[index] );

				if( _sortingPart != NDInventoryManager.PART.ALL )
				{
					sCell.SetCellEnable( _items[index].HavePart( _sortingPart ) );
				}
			}
			else
			{
				sCell.SetItem( NDItemCell.CellType.SETTING, index, 1.0f, null );
			}
		}
		else if( _tblType == TblType.FACE )
		{
			sCell.SetItem( NDItemCell.CellType.FACE, index, 1.0f, _faces[index] );
		}

		return cell;
	}

	public void FocusCellIndex(int index)
	{
	}

	/// <summary>
	/// Dispatches a cell tap by table mode.
	/// </summary>
	public void onCellClicked(dTableViewCell cell, int index)
	{
		dLog.Debug( "onCellClicked index : " + index );
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

		NDItemCell _cell = cell as NDItemCell;

		if( _tblType == TblType.NORMAL )
		{
			// Dropping a dragged costume equips it straight away. The filter is set to its first
			// part first, so EquipItem re-focuses that part's cell.
			if( _tblView.IsDragItem )
			{
				NDCostume item = _cell.Item as NDCostume;
				_sortingPart = item.Part[0];

				EquipItem( item );
			}
			else
			{
				// Selecting a costume while no part filter is set marks the list for a rebuild
				// when the panel closes.
				if( _sortingPart == NDInventoryManager.PART.ALL )
				{
					_refreshCell = true;
				}

				if( index < _items.Count )
				{
					onSelectCell( _items[ index ] );
				}
			}
		}
		else if( _tblType == TblType.FACE )
		{
			NDFace face = _cell.Item as NDFace;

			// Faces locked above the user's level are ignored. For an unlocked face, every visible
			// cell is told which face is selected and the doll shows that face.
			if( NDAccountManager.Instance.MainUser.Level >= face.UnLockLv )
			{
				_selectFace = face;

				List<dTableViewCell> cellList =  _tblView.Cells;

				for(int i = 0; i < cellList.Count; ++i)
				{
					NDItemCell tempCell = cellList[i] as NDItemCell;

					tempCell.SetSelectFace(face);
				}

				NDDataManager<NDWorldManager>.Instance.MainDoll.Emotion( face.FaceModel );
			}
		}
	}

	#endregion
}
