/*
 * Drives a costume-equip screen with three parts: a scrolling table of owned costumes (or faces),
 * one slot cell per body part for the current unit, and slide-in panels for stats and for one
 * selected costume. AddView loads units and faces from the inventory manager, picks the main
 * user's unit and builds the table and slots. Table taps reach onSelectCell, which previews stat
 * changes on a cloned unit; EquipItem commits the change and rebuilds everything. Panels move with
 * iTween and call aniFinish with a step code when a tween ends, which hides the panel that just
 * left. _sortingPart, _selectUnitIndex, _tblType and the _refresh flags are shared state that
 * every refresh method reads, and child views set the flags so OnResume can redo work when this
 * view returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Class:NDAvatarSettingVeiw
/// 커스텀모드 - 장비 View
/// </summary>
public class NDAvatarSettingView : NDView, dTableViewDelegate
{
	// Members
	[Space(10)]
	public GameObject _itemList;
	/// <summary>
	/// Panel for one chosen costume. It waits at y -860 while hidden and onSelectCell raises it to
	/// y -447.
	/// </summary>
	public GameObject _itemSelect;
	/// <summary>
	/// Parent of the per-part slot cells that SetCurUnit creates. It is hidden while the face table
	/// is shown.
	/// </summary>
	public GameObject _itemEquip;
	
	/// <summary>
	/// Both stat panels start off to the sides at x -470 and 470. Opening tweens them to -256 and
	/// 256, and CloseStat tweens them back.
	/// </summary>
	public GameObject _unitStat1;
	public GameObject _unitStat2;
	
	public TextMeshProUGUI _txtDeck;
	
	[Space(10)]
	public GameObject _itemCell;
	public GameObject _starImg;
	public dTableView _tblView;
	
	public GameObject _btnUnitLeft;
	public GameObject _btnUnitRight;

	public TextMeshProUGUI _txtUnitLuck;
	public TextMeshProUGUI _txtUnitCost;
	public TextMeshProUGUI _txtUnitName;

	[Header("Unit Stat")]
	public TextMeshProUGUI[] _txtUnitStat = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitPSkill = new TextMeshProUGUI[3];
	
	public TextMeshProUGUI[] _txtUnitASkill_1 = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitASkill_2 = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtUnitASkill_3 = new TextMeshProUGUI[3];

	/// <summary>
	/// Arrow markers by index: 0 to 2 follow the three stats, 3 luck, 4 cost, 5 to 7 the passive
	/// skill stats. Red with no rotation marks a drop in the preview; blue turned 180 degrees marks
	/// a rise.
	/// </summary>
	public Image[] _imgUpdown = new Image[8];
	
	[Header("Select Costume")]
	public NDAvatarSettingSkillView _skillView;
	
	public TextMeshProUGUI _txtCosNo;
	public TextMeshProUGUI _txtCosName;
	public TextMeshProUGUI _txtCosLuck;
	public TextMeshProUGUI _txtCosCost;
	
	public TextMeshProUGUI[] _txtCosStat = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtCosStatPlus = new TextMeshProUGUI[3];
	
	public TextMeshProUGUI _txtEquip;
	
	public dAnimation _dAniStat;
	
	public GameObject _btnSkillLeft;
	public GameObject _btnSkillRight;
	
	public Image _imgSelectBg;
	
	public NDButtonStatus _btnEnchant;
	public NDButtonStatus _btnEvolve;
	
	[Header("Sorting")]
	public GameObject _imgSorting;
	public GameObject _txtSoring;
	
	/// <summary>
	/// Star copies made for the selected costume's grade. onSelectCell destroys and rebuilds them
	/// on each selection.
	/// </summary>
	List<GameObject> _starImgs = new List<GameObject>();
	
	/// <summary>
	/// Handed to NDInventoryManager.SetSorting in SetItemCell and read by the table in NORMAL mode.
	/// Nothing else in this class adds to it.
	/// </summary>
	List<NDCostume> _items = new List<NDCostume>();
	List<NDFace> _faces = new List<NDFace>();
	
	/// <summary>
	/// Five unit slots indexed by _selectUnitIndex, which the handlers keep within 0 to 4. Several
	/// handlers replace the whole array with a fresh GetMyUnit result.
	/// </summary>
	NDUnit[] _units = new NDUnit[5];

	/// <summary>
	/// One slot cell per part. SetCurUnit creates each one on first use and reuses it afterwards;
	/// PART.NONE and PART.ALL never get a slot.
	/// </summary>
	Dictionary<NDInventoryManager.PART, NDItemCell> _costumePart = new Dictionary<NDInventoryManager.PART, NDItemCell>();
	
	NDInventoryManager.SORTING _sortingType = NDInventoryManager.SORTING.LEVEL;
	/// <summary>
	/// Part filter. ALL leaves every costume cell enabled. Any other part disables costumes that
	/// lack it and focuses that part's slot.
	/// </summary>
	NDInventoryManager.PART _sortingPart = NDInventoryManager.PART.ALL;

	/// <summary>
	/// Chooses which list the table shows: costumes (NORMAL) or faces (FACE).
	/// </summary>
	TblType _tblType = TblType.NORMAL;
	
	#region Selected Info
	/// <summary>
	/// Set from the main unit in AddView and moved by the arrow buttons (cases 0 and 1).
	/// </summary>
	int _selectUnitIndex = 0;
	NDItemCell _selectItemCell = null;
	
	/// <summary>
	/// Set by the sort popup callback; OnResume consumes it to rebuild the table after the popup
	/// closes.
	/// </summary>
	bool _refreshSorting = false;
	/// <summary>
	/// Set when a costume is picked from the unfiltered list or after returning from a child
	/// screen. The back button (case 6) rebuilds the table only when this is set.
	/// </summary>
	bool _refreshCell = false;
	/// <summary>
	/// Set before opening the detail, enchant or evolution view. OnResume then reloads the selected
	/// costume by UId and refreshes the panel and unit, and this takes priority over
	/// _refreshSorting.
	/// </summary>
	bool _refreshSelectItem = false;
	
	/// <summary>
	/// Face tapped in FACE mode but not yet saved; case 2 sends it through ChangeFace.
	/// </summary>
	NDFace _selectFace = null;
	NDCostume _selectItem = null;
	#endregion

    /// <summary>
    /// Sort direction passed to SetSorting. AddView resets it to true and the sort popup sets it.
    /// </summary>
    bool _isUp = true;

	#region UI Override
	/// <summary>
	/// Runs when this view is shown again. It resets the doll camera to the full-body framing and
	/// replays whichever refresh a child view asked for.
	/// </summary>
	public override void OnResume()
	{
        NDUIManager.Instance.RemoveBottomView();

		NDDataManager<NDWorldManager>.Instance.MainDoll.IsRotate = true;

		NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
		doll.CameraDistance = 3.9f;
		doll.CameraHeight = 1.1f;
		doll.CameraFocus = new Vector3(0, 0.5f, 0);

		if (_refreshSelectItem)
		{
			_refreshSelectItem = false;
			_refreshCell = true;
			
			// Reload by UId so changes made in the enchant or evolution view show instead of the
			// stale object.
			NDCostume item = NDInventoryManager.Instance.GetMyCostume(_selectItem.UId);
			onSelectCell(item);
			
			SetCurUnit();
		}
		else if (_refreshSorting)
		{
			_refreshSorting = false;
			SetItemCell();
		}
	}

	/// <summary>
	/// Drops references to scene objects and lists after the base cleanup; the view cannot be
	/// reused afterwards.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_itemList = null;
		_itemSelect = null;
		_itemEquip = null;
		
		_unitStat1 = null;
		_unitStat2 = null;
		
		_txtDeck = null;
		
		_itemCell = null;
		_starImg = null;
		_tblView = null;
		
		_btnUnitLeft = null;
		_btnUnitRight = null;
		
		for (int i = 0; i < 3; i++)
		{
			_txtUnitStat[i] = null;
			_txtUnitPSkill[i] = null;
			
			_txtUnitASkill_1[i] = null;
			_txtUnitASkill_2[i] = null;
			_txtUnitASkill_3[i] = null;
			
			_txtCosStat[i] = null;
			_txtCosStatPlus[i] = null;
		}
		
		_txtUnitLuck = null;
		_txtUnitCost = null;
		
		_txtUnitName = null;

		for (int i = 0; i < 8; i++)
		{
			_imgUpdown[i] = null;
		}
		
		_skillView = null;
		
		_txtCosNo = null;
		_txtCosName = null;
		_txtCosLuck = null;
		_txtCosCost = null;
		
		_txtEquip = null;
		
		_dAniStat = null;
		
		_btnSkillLeft = null;
		_btnSkillRight = null;
		
		_imgSelectBg = null;
		
		_btnEvolve = null;
		
		_imgSorting = null;
		_txtSoring = null;
		
		_starImgs.Clear();
		_items.Clear();
		_faces.Clear();
		_costumePart.Clear();
		
		_starImgs = null;
		_items = null;
		_faces = null;
		_costumePart = null;
		
		_selectItemCell = null;
		_selectFace = null;
		_selectItem = null;

		for (int i = 0; i < 5; i++)
		{
			_units[i] = null;
		}
	}

	/// <summary>
	/// Resets filter, sort, mode and panel layout to defaults on every add, so state from an
	/// earlier visit does not carry over.
	/// </summary>
	public override void AddView(GameObject parent)
	{
		base.AddView(parent);
		
		_tblType = TblType.NORMAL;

		_sortingType = NDInventoryManager.SORTING.LEVEL;
		_sortingPart = NDInventoryManager.PART.ALL;

        _isUp = true;

		// Sort icon shown and face-mode label hidden is the NORMAL table layout.
		_imgSorting.SetActive(true);
		_txtSoring.SetActive(false);
		
		_unitStat1.SetActive(false);
		_unitStat2.SetActive(false);

		(_unitStat1.transform as RectTransform).anchoredPosition = new Vector2(-470 , 137);
		(_unitStat2.transform as RectTransform).anchoredPosition = new Vector2(470 , 137);
		
		(_itemSelect.transform as RectTransform).anchoredPosition = new Vector2(0 , -860);
		// The select panel starts parked below at y -860 and stays inactive until a costume is
		// chosen.
		_itemSelect.SetActive(false);
		
		_itemList.SetActive(true);
		
		_units = NDInventoryManager.Instance.GetMyUnit();
		_faces = NDInventoryManager.Instance.GetListFace();

		NDUnit unit = NDAccountManager.Instance.MainUser.MainUnit;
		// Maps the main unit's id to a slot: "1st" gives 0 through "4th" gives 3, and any other id
		// falls to slot 4.
		if (unit.UnitId.CompareTo("1st") == 0)
		{
			_selectUnitIndex = 0;
		}
		else if (unit.UnitId.CompareTo("2nd") == 0)
		{
			_selectUnitIndex = 1;
		}
		else if (unit.UnitId.CompareTo("3rd") == 0)
		{
			_selectUnitIndex = 2;
		}
		else if (unit.UnitId.CompareTo("4th") == 0)
		{
			_selectUnitIndex = 3;
		}
		else
		{
			_selectUnitIndex = 4;
		}

		// Both arrows show except at the ends: slot 0 hides the left arrow, slot 4 the right.
		_btnUnitLeft.SetActive(true);
		_btnUnitRight.SetActive(true);
		
		if (_selectUnitIndex == 0)
		{
			_btnUnitLeft.SetActive(false);
		}
		if (_selectUnitIndex == 4)
		{
			_btnUnitRight.SetActive(false);
		}
		
		// Must run before the count text below, which reads _items after sorting.
		SetItemCell();
		
		_txtDeck.text = "保有数 : "+_items.Count+"/"+NDAccountManager.Instance.MainUser.MaxInventory;
		
		if (_selectItemCell == null)
		{
			// Created once and kept; later visits only reset its contents.
			_selectItemCell = NDItemCell.Create(_itemCell, _itemSelect, new Vector2(-280, 116));
		}
		
		_selectItemCell.SetItem(NDItemCell.CellType.SETTING_SELECT, -1, 1, null);
		// Tapping the large selected cell opens the detail view. _refreshSelectItem makes OnResume
		// reload the costume when that view closes.
		_selectItemCell.SetBtnAction((NDItemCell a)=>{
			
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			
			_refreshSelectItem = true;
			NDAvatarDetailView view = NDUIManager.Instance.FindView<NDAvatarDetailView>("NDAvatarDetailView");
			view.AddView(NDUIManager.Instance.UI_Content);
			view.SetInfo(_selectItemCell.Item as NDCostume, true);
		});
		
		SetCurUnit();
	}
	
	/// <summary>
	/// After the exit animation, the local units and chosen slot go back to the inventory manager
	/// and doll rotation is turned off, undoing OnResume.
	/// </summary>
	protected override void disappearAnimationFinished(Transform parent)
	{
		base.disappearAnimationFinished(parent);
		
		NDInventoryManager.Instance.SetUnit(_units, _selectUnitIndex);
		
		NDDataManager<NDWorldManager>.Instance.MainDoll.IsRotate = false;
	}

	/// <summary>
	/// Clears a pending sort refresh so it is not replayed on a later resume.
	/// </summary>
	public override void RemoveView()
	{
		base.RemoveView();
		
		_refreshSorting = false;
	}
	#endregion
	
	#region Set Info
	/// <summary>
	/// Re-sorts _items for the current part filter, unit, sort key and direction, then has the
	/// table rebuild its cells.
	/// </summary>
	public void SetItemCell()
	{
		NDInventoryManager.Instance.SetSorting(_items, _sortingPart,
		                                      _units[_selectUnitIndex],
		                                      _sortingType,
                                              _isUp, null);

		// This view is the table's delegate, so invalidate calls back into GetCellCount and
		// GetCell below.
		_tblView.Delegate = this;
		_tblView.invalidate();
		
		// During the tutorial the next finished table load fires step3-6 once. The callback clears
		// itself so later loads do not repeat it.
		if (NDAccountManager.Instance.MainUser.TutorialStep > 0)
		{
			_tblView.FinishCallBack = delegate(bool isFirst, int lastIndex) {
				NDUIManager.Instance.TutorialView.EventListener("step3-6");
				_tblView.FinishCallBack = null;
			};
		}
	}
	
	/// <summary>
	/// Shows the current unit: resets its stat text, dresses the doll in its costumes and fills one
	/// slot cell per part.
	/// </summary>
	public void SetCurUnit()
	{
		NDUnit unit = _units[_selectUnitIndex];
		if (unit == null)
		{
			//잘못된 상황임 ㅡㅡ
			return;
		}
		
		SetUnitInit();
		
		NDInventoryManager.Instance.ChangeCostume(NDDataManager<NDWorldManager>.Instance.MainDoll, unit);
		
		// Shared handler for every part slot. Tapping the slot already used as the filter closes
		// the panels and shows the unfiltered list. Tapping another slot filters by that part,
		// opens the stat panels and lowers the select panel.
		NDItemCell.didBtnCallBack callback = delegate(NDItemCell cell) {
			
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			
			// The slot's index is its part's enum value, set when the slot is filled below.
			// Example: filter on ALL, tap a part to filter by it, tap it again and CloseStat
			// resets to ALL.
			if (cell._index == (int)_sortingPart)
			{
				CloseStat();
				SetItemCell();
				return;
			}
			
			_sortingPart = (NDInventoryManager.PART)cell._index;
			
			_unitStat1.SetActive(true);
			_unitStat2.SetActive(true);
			
			iTween.MoveTo(_unitStat1, iTween.Hash("islocal", true, "x", -256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
			iTween.MoveTo(_unitStat2, iTween.Hash("islocal", true, "x", 256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
			
			if (_itemSelect.activeSelf)
			{
				iTween.MoveTo(_itemSelect,  iTween.Hash("islocal", true, "y",-860,  "easeType", iTween.EaseType.easeOutCubic, "time", 0.3f, "oncomplete", "aniFinish","oncompletetarget",gameObject, "oncompleteparams", 1));
			}
			
			SetSortingAni();
			
			_itemList.SetActive(true);

			SetItemCell();
			SetUnitInit();
		};
		
		foreach (NDInventoryManager.PART part in System.Enum.GetValues(typeof(NDInventoryManager.PART))) 
		{
			if (part == NDInventoryManager.PART.NONE || part == NDInventoryManager.PART.ALL)
			{
				continue;
			}
			
			NDItemCell cell = null;
			if (_costumePart.TryGetValue(part, out cell) == false)
			{
				// Slots are spaced 140 apart starting from x -280 by enum value, so value 2 sits
				// at x 0.
				cell = NDItemCell.Create(_itemCell, _itemEquip, new Vector2(-280 + (140 * (int)part), 0));
				_costumePart[part] = cell;
			}
			
			// Each slot shows what the unit currently has on for that part.
			cell.SetItem(NDItemCell.CellType.EQUIP, (int)part, 1, unit.GetPart(part, false));
			cell.SetBtnAction(callback);
		}
		
		SetSortingAni();
	}
	
	/// <summary>
	/// Pulses only the slot matching _sortingPart. With ALL no slot matches, so every slot stops.
	/// </summary>
	public void SetSortingAni()
	{
		foreach (var pair in _costumePart)
		{
			if (pair.Key == _sortingPart)
			{
				pair.Value.RunFocusAni(true);           
			}
			else
			{
				pair.Value.RunFocusAni(false);
			}
		}
	}
	
	/// <summary>
	/// Shows the unit's own values in neutral colors and hides all eight arrows, clearing any
	/// preview left by SetUnitStat.
	/// </summary>
	public void SetUnitInit()
	{
		for (int i = 0; i < 8; i++)
		{
			_imgUpdown[i].gameObject.SetActive(false);
		}
		
		NDUnit unit = _units[_selectUnitIndex];
		
		if (unit != null)
		{
			_txtUnitName.text = unit.UnitName;

            _txtUnitCost.color = Color.white;
            _txtUnitLuck.color = Color.white;

            // Cost is shown against the user's cost cap, in the form "unit cost / cap".
            _txtUnitCost.text = (unit.Cost + " / " + NDAccountManager.Instance.MainUser.Cost);
            _txtUnitLuck.text = unit.Luck.ToString();

            float[] PSkill = unit.PSkillStat;
            for (int i = 0; i < 3; i++)
			{
                _txtUnitStat[i].color = Color.white;
                _txtUnitPSkill[i].color = Color.yellow;

                _txtUnitStat[i].text = unit.Stat[i].ToString();
                if (PSkill[i] > 0)
                {
                    // Positive values get a leading plus; zero and negatives print as they are, so
                    // 5 shows "+5%" and -3 shows "-3%".
                    _txtUnitPSkill[i].text = "+" + PSkill[i] + "%";
                }
                else
                {
                    _txtUnitPSkill[i].text = PSkill[i] + "%";
                }
			}

            // Three active skills, each shown as stat and critical percents plus a time in
            // seconds.
            WELTARENSkillStat[] ASkillStat = unit.ASkillStat;

            _txtUnitASkill_1[0].text = "+" + ASkillStat[0].Stat + "%";
            _txtUnitASkill_1[1].text = "+" + ASkillStat[0].Critical + "%";
            _txtUnitASkill_1[2].text = "+" + ASkillStat[0].Time + "S";

            _txtUnitASkill_2[0].text = "+" + ASkillStat[1].Stat + "%";
            _txtUnitASkill_2[1].text = "+" + ASkillStat[1].Critical + "%";
            _txtUnitASkill_2[2].text = "+" + ASkillStat[1].Time + "S";

            _txtUnitASkill_3[0].text = "+" + ASkillStat[2].Stat + "%";
            _txtUnitASkill_3[1].text = "+" + ASkillStat[2].Critical + "%";
            _txtUnitASkill_3[2].text = "+" + ASkillStat[2].Time + "S";
		}
	}
	
	/// <summary>
	/// Previews the item on a clone so the real unit is untouched, then colours each clone value
	/// against the current unit.
	/// </summary>
	public void SetUnitStat(NDCostume item)
	{
		NDUnit curUnit = _units[_selectUnitIndex];
		NDUnit tmpUnit = (NDUnit)curUnit.Clone();
		
		if (curUnit.IsHave(item) == false)
		{
			// If the unit already has the item, the clone is left unchanged and every value shows
			// as equal.
			tmpUnit.EquipCostume(item, true, false);
		}
		
		// Example: current cost 10 and previewed 8 gives red text and an upright arrow; previewed
		// 12 gives blue text and the arrow turned 180 degrees.
		_txtUnitCost.text = (tmpUnit.Cost + " / " + NDAccountManager.Instance.MainUser.Cost);
		if (curUnit.Cost > tmpUnit.Cost)
		{
			_txtUnitCost.color = Color.red;
			_imgUpdown[4].gameObject.SetActive(true);
			_imgUpdown[4].color = Color.red;
			_imgUpdown[4].rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
			
		}
		else if (curUnit.Cost < tmpUnit.Cost)
		{
			_txtUnitCost.color = Color.blue;
			_imgUpdown[4].gameObject.SetActive(true);
			_imgUpdown[4].color = Color.blue;
			_imgUpdown[4].rectTransform.localRotation = Quaternion.Euler(0,0, 180);
		}
		else
		{
			_txtUnitCost.color = Color.white;
			_imgUpdown[4].gameObject.SetActive(false);
		}

		_txtUnitLuck.text = tmpUnit.Luck.ToString();
		if (curUnit.Luck > tmpUnit.Luck)
		{
			_txtUnitLuck.color = Color.red;
			_imgUpdown[3].gameObject.SetActive(true);
			_imgUpdown[3].color = Color.red;
			_imgUpdown[3].rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
			
		}
		else if (curUnit.Luck < tmpUnit.Luck)
		{
			_txtUnitLuck.color = Color.blue;
			_imgUpdown[3].gameObject.SetActive(true);
			_imgUpdown[3].color = Color.blue;
			_imgUpdown[3].rectTransform.localRotation = Quaternion.Euler(0,0, 180);
		}
		else
		{
			_txtUnitLuck.color = Color.white;
			_imgUpdown[3].gameObject.SetActive(false);
		}
		
		for(int i = 0 ; i < 3 ; i++)
		{
			// Stat arrows use indexes 0 to 2, matching i.
			_txtUnitStat[i].text = tmpUnit.Stat[i].ToString();
			
			if (curUnit.Stat[i] > tmpUnit.Stat[i])
			{
				_txtUnitStat[i].color = Color.red;
				_imgUpdown[i].gameObject.SetActive(true);
				_imgUpdown[i].color = Color.red;
				_imgUpdown[i].rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
				
			}
			else if (curUnit.Stat[i] < tmpUnit.Stat[i])
			{
				_txtUnitStat[i].color = Color.blue;
				_imgUpdown[i].gameObject.SetActive(true);
				_imgUpdown[i].color = Color.blue;
				_imgUpdown[i].rectTransform.localRotation = Quaternion.Euler(0,0, 180);
			}
			else
			{
				_txtUnitStat[i].color = Color.white;
				_imgUpdown[i].gameObject.SetActive(false);
			}

            // 장비시 대상 유닛 패시브 스킬 스탯 보여주기
            if (tmpUnit.PSkillStat[i] > 0)
            {
                _txtUnitPSkill[i].text = "+" + tmpUnit.PSkillStat[i] + "%";
            }
            else
            {
                _txtUnitPSkill[i].text = tmpUnit.PSkillStat[i] + "%";
            }

            // Passive skill arrows sit at 5+i, and the neutral colour here is yellow to match
            // SetUnitInit.
            if(curUnit.PSkillStat[i] > tmpUnit.PSkillStat[i])
            {
                _txtUnitPSkill[i].color = Color.red;
                _imgUpdown[5 + i].gameObject.SetActive(true);
                _imgUpdown[5 + i].color = Color.red;
                _imgUpdown[5 + i].rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
            }
            else if(curUnit.PSkillStat[i] < tmpUnit.PSkillStat[i])
            {
                _txtUnitPSkill[i].color = Color.blue;
                _imgUpdown[5 + i].gameObject.SetActive(true);
                _imgUpdown[5 + i].color = Color.blue;
                _imgUpdown[5 + i].rectTransform.localRotation = Quaternion.Euler(0, 0, 180);
            }
            else
            {
                _txtUnitPSkill[i].color = Color.yellow;
                _imgUpdown[5 + i].gameObject.SetActive(false);
            }
		}

        WELTARENSkillStat[] ASkillStat = tmpUnit.ASkillStat;

        _txtUnitASkill_1[0].text = "+" + ASkillStat[0].Stat + "%";
        _txtUnitASkill_1[1].text = "+" + ASkillStat[0].Critical + "%";
        _txtUnitASkill_1[2].text = "+" + ASkillStat[0].Time + "S";

        _txtUnitASkill_2[0].text = "+" + ASkillStat[1].Stat + "%";
        _txtUnitASkill_2[1].text = "+" + ASkillStat[1].Critical + "%";
        _txtUnitASkill_2[2].text = "+" + ASkillStat[1].Time + "S";

        _txtUnitASkill_3[0].text = "+" + ASkillStat[2].Stat + "%";
        _txtUnitASkill_3[1].text = "+" + ASkillStat[2].Critical + "%";
        _txtUnitASkill_3[2].text = "+" + ASkillStat[2].Time + "S";
	}
	#endregion
	
	#region Set Costume
	/// <summary>
	/// Opens the select panel for item: previews stats, focuses its first part's slot, and fills
	/// name, brand, stats, equip label, stars and upgrade buttons.
	/// </summary>
	public void onSelectCell(NDCostume item)
	{
		_selectItem = item;
		SetUnitStat(item);
		
		_unitStat1.SetActive(true);
		_unitStat2.SetActive(true);
		_itemSelect.SetActive(true);

        // This tween reports step 0 to aniFinish, which hides the list once the panel has risen.
        iTween.MoveTo(_itemSelect, iTween.Hash("islocal", true, "y", -447, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", gameObject, "oncompleteparams", 0));
        iTween.MoveTo(_unitStat1, iTween.Hash("islocal", true, "x", -256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
        iTween.MoveTo(_unitStat2, iTween.Hash("islocal", true, "x", 256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
		
		// The costume's first part becomes the filter, so the next table rebuild disables costumes
		// without it.
		_sortingPart = item.Part[0];
		
		foreach (var pair in _costumePart)
		{
			if (pair.Key == _sortingPart)
			{
				pair.Value.RunFocusAni(true);
			}
			else
			{
				pair.Value.RunFocusAni(false);
			}
		}

		_selectItemCell.SetItem(item);
		_skillView.SetInfo(this, item);
		
		string tmp = string.Empty;
		// Brand picks the panel backdrop and the colour tag around the brand name. A brand not
		// listed keeps the previous backdrop and an empty tag.
		switch(item.Brand.First)
		{
			case NDInventoryManager.BRAND.CASUAL:
			{
				_imgSelectBg.color = new Color32(61, 0, 19, 179);
					
				tmp = "<#FF0046>";
					break;
			}
			case NDInventoryManager.BRAND.GORGEOUS:
			{
				_imgSelectBg.color = new Color32(61, 45, 0, 179);
					
				tmp = "<#FFC000>";
					break;
			}
			case NDInventoryManager.BRAND.MODE:
			{
				_imgSelectBg.color = new Color32(5, 42, 0, 179);
					
				tmp = "<#82E800>";
					break;
			}
			case NDInventoryManager.BRAND.PREMIUM:
			{
				_imgSelectBg.color = new Color32(43, 0, 61, 179);
					
				tmp = "<#D818FF>";
					break;
			}
			case NDInventoryManager.BRAND.STREET:
			{
				_imgSelectBg.color = new Color32(0, 24, 61, 179);
					
				tmp = "<#1C8CF7>";
					break;
			}
		}

		_txtCosNo.text = "<#9CA5A0>"+item.No+" /  </color>"+tmp + item.Brand.Second + "</color>";
		_txtCosName.text = item.Name;
		_txtCosLuck.text = "幸運 : "+item.Lucky;
		_txtCosCost.text = "コスト : "+item.Cost;
		
		// Stat texts start at the totals. _dAniStat's callback swaps them to the plus values on
		// step 0 and back to the totals on any other step.
		int[] total = item.GetTotalStat();
		int[] plus = item.GetPlusStat();
		
		for (int i = 0; i < 3; i++)
		{
            _txtCosStat[i].text = total[i].ToString(); 
			_txtCosStatPlus[i].text = "+" + item.PlusStat[i];
		}
		
		_dAniStat.AniCallBack = delegate(int step) {
			if (step == 0)
			{
				for (int i = 0; i < 3; i++) 
				{
                    _txtCosStat[i].text = plus[i].ToString();
				}
			}
			else
			{
				for (int i = 0; i < 3; i++) 
				{
                    _txtCosStat[i].text = total[i].ToString();
				}
			}
		};
		
		if (item.HaveUnit(_units[_selectUnitIndex]))
		{
			// The button reads as unequip when the current unit already has this costume, and as
			// equip otherwise.
			_txtEquip.text = "解除";
		}
		else
		{
			_txtEquip.text = "着用";
		}
		
		for (int i = 0; i < _starImgs.Count; i++)
		{
			// Stars from the previous selection are destroyed before new ones are made.
			Destroy(_starImgs[i]);
		}
		
		_starImgs.Clear();
		
		for(int i = 0 ; i < item.Grade; i++)
		{
			GameObject star = Instantiate(_starImg);
			RectTransform r = star.transform as RectTransform;
			// Stars run leftward from x 332 in steps of 22, so grade 3 puts them at 332, 310 and
			// 288.
			r.anchoredPosition = new Vector2(332 - (22 * i) , 166.2f);
			
			r.SetParent(_itemSelect.transform ,false);
			_starImgs.Add(star);
		}
		
		// Enchant and evolve buttons follow the costume's own flags.
		_btnEnchant.SetBtnEnable(item.IsEnchant);
		_btnEvolve.SetBtnEnable(item.IsEvolve);
	}
	
	/// <summary>
	/// Applies selectItem to the current unit and rebuilds panels and table. When EquipCostume
	/// returns First false, only a dialog is shown and nothing else changes.
	/// </summary>
	public void EquipItem(NDCostume selectItem)
	{
		//선택된 아이템 착용하기
		NDUnit unit = _units[_selectUnitIndex];
		Pair<bool, bool> isChanged = unit.EquipCostume(selectItem, false, false);
		if( isChanged.First == false)
		{
			System.Action<NDDefaultDialog, bool> onDlgResult = (NDDefaultDialog dlg, bool isOk) => {
				dlg.RemoveView();
			};
			NDDefaultDialog.Create("衣装着用に必要な\nコストが不足しています。", onDlgResult);
			return;
		}
		
		unit.IsRefresh = true;
		
		// Grade picks the change animation variant: grade 5 gives 1, grade 6 gives 2, any other
		// grade 0.
		int actionNum = 0;
		if (selectItem.Grade == 5)
		{
			actionNum = 1;
		}
		else if (selectItem.Grade == 6)
		{
			actionNum = 2;
		}
		
		// The Gender parameter is set before any animation runs; it is true for units that are not
		// female.
		NDDataManager<NDWorldManager>.Instance.MainDoll.SetAnimatorValue("Gender", !unit.IsFemale);
		
		if (isChanged.Second)
		{
			// Second from EquipCostume decides whether the change animation plays.
			NDDataManager<NDWorldManager>.Instance.MainDoll.RunAnimation("Change", "Action", actionNum);
		}
		
		if(_itemSelect.activeSelf)
		{
			iTween.MoveTo(_itemSelect,  iTween.Hash("islocal", true, "y",-860,  "easeType", iTween.EaseType.easeOutCubic, "time", 0.3f, "oncomplete", "aniFinish","oncompletetarget",gameObject, "oncompleteparams", 1));
		}
		
		_itemList.SetActive(true);
		
		_unitStat1.SetActive(true);
		_unitStat2.SetActive(true);
		
		iTween.MoveTo(_unitStat1, iTween.Hash("islocal", true, "x", -256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
		iTween.MoveTo(_unitStat2, iTween.Hash("islocal", true, "x", 256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
		
		SetCurUnit();
		
        foreach (var pair in _costumePart)
		{
			if (pair.Key == _sortingPart)
			{
				pair.Value.RunFocusAni(true);
			}
			else
			{
				pair.Value.RunFocusAni(false);
			}
		}
		
		// The table is rebuilt last so its cells reflect the new equipment and filter.
		SetItemCell();
	}

    /// <summary>
    /// Slides the stat panels out to ±470 and the select panel down to -860, and aniFinish hides
    /// them (steps 2 and 1) when the tweens end. It also resets sort to LEVEL, filter to ALL and
    /// every slot. Callers rebuild the table themselves.
    /// </summary>
    public void CloseStat()
	{
		if (_unitStat1.activeSelf)
		{
            iTween.MoveTo(_unitStat1, iTween.Hash("islocal", true, "x", -470, "easeType", iTween.EaseType.easeOutCubic, "time", 0.3f));
            iTween.MoveTo(_unitStat2, iTween.Hash("islocal", true, "x", 470, "easeType", iTween.EaseType.easeOutCubic, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", gameObject, "oncompleteparams", 2));
		}
		
		if (_itemSelect.activeSelf)
		{
            _itemList.SetActive(true);
            iTween.MoveTo(_itemSelect, iTween.Hash("islocal", true, "y", -860, "easeType", iTween.EaseType.easeOutCubic, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", gameObject, "oncompleteparams", 1));
		}
		
		_sortingType = NDInventoryManager.SORTING.LEVEL;
		_sortingPart = NDInventoryManager.PART.ALL;
		
		foreach (var pair in _costumePart)
		{
			pair.Value.SetInit();
		}
		
		_itemList.SetActive(true);
	}
	#endregion
	
	#region Extra
	/// <summary>
	/// One entry point for the screen's buttons, chosen by index; each case below is one button.
	/// </summary>
	public void OnClickBtn(int index)
	{
		switch(index)
		{
			case 0:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				_btnUnitLeft.SetActive(true);
				_btnUnitRight.SetActive(true);
				
				// Previous unit, clamped at 0 with the left arrow hidden there. Both arrows are
				// reshown first, so moving left always restores the right arrow.
				--_selectUnitIndex;
				
				if (_selectUnitIndex <= 0)
				{
					_selectUnitIndex = 0;
					_btnUnitLeft.SetActive(false);
				}
				
				SetCurUnit();
				SetItemCell();
					break;
			}
			
			case 1:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				_btnUnitLeft.SetActive(true);
				_btnUnitRight.SetActive(true);
				
				// Next unit, clamped at 4 with the right arrow hidden there.
				++_selectUnitIndex;
				
				if (_selectUnitIndex >= 4)
				{
					_selectUnitIndex = 4;
					_btnUnitRight.SetActive(false);
				}
				
				SetCurUnit();
				SetItemCell();
					break;
			}
			
			case 2:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				// In NORMAL mode this opens the sort popup, whose choice is only stored and
				// applied by OnResume through _refreshSorting. In FACE mode it saves the chosen
				// face.
				if (_tblType == TblType.NORMAL)
				{
					System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> next = delegate(NDAvatarRangePopup range, NDInventoryManager.SORTING sorting, bool isUp){
						_sortingType = sorting;
                        _isUp = isUp;
						_refreshSorting = true;
					};
					
					NDAvatarRangePopup.Create(next);
				}
				else
				{
					if (_selectFace != null)
					{
						NDUnit unit = _units[_selectUnitIndex];
						// The face is set on the local unit before the request is sent.
						unit.Face = _selectFace;
						// On status 1 the camera, mode, label and slots return to NORMAL, and
						// units are reloaded so the saved face is used.
						NDInventoryManager.Instance.ChangeFace(unit, delegate(int status, Newtonsoft.Json.Linq.JObject json) {
							if (status == 1)
							{
								_selectFace = null;
								
								NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
								doll.CameraDistance = 3.9f;
								doll.CameraHeight = 1.1f;
								doll.CameraFocus = new Vector3(0, 0.5f, 0);
								
								_tblType = TblType.NORMAL;
								_imgSorting.SetActive(true);
								_txtSoring.SetActive(false);
								
								_itemEquip.SetActive(true);
								
								_units = NDInventoryManager.Instance.GetMyUnit();
								
								_tblView.invalidate();
							}
						});
					}
				}
				
					break;
			}
			
			case 3:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				// Rename popup; it receives this view so it can call ReceivedName.
				NDAvatarCNamePopup view = NDUIManager.Instance.FindView<NDAvatarCNamePopup>("NDAvatarCNamePopup");
				view.SetInfo(this, _units[_selectUnitIndex]);
				view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
					break;
			}
			
			case 4:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

				// Toggles the stat panels. When closed, it reloads units and shows neutral stats;
				// when open, it closes them and rebuilds the table with the reset filter.
				if (_unitStat1.activeSelf == false)
				{
					_units = NDInventoryManager.Instance.GetMyUnit();
					SetUnitInit();
					
					_unitStat1.SetActive(true);
					_unitStat2.SetActive(true);

                    iTween.MoveTo(_unitStat1, iTween.Hash("islocal", true, "x", -256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
                    iTween.MoveTo(_unitStat2, iTween.Hash("islocal", true, "x", 256, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.3f));
				}
				else
				{
					CloseStat();
					SetItemCell();
				}
				
					break;
			}
			
			case 5:
			{
				dLog.Debug("onClickFace");
				
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				// Face mode: close-up camera on the head, unit state handed to the manager, slots
				// hidden and the table switched to faces.
				NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
				doll.CameraDistance = 2.01f;
				doll.CameraHeight = 1.56f;
				doll.CameraFocus = new Vector3(0, 2.05f, 0);
				
				NDInventoryManager.Instance.SetUnit(_units, _selectUnitIndex);
				
				_imgSorting.SetActive(false);
				_txtSoring.SetActive(true);
				
				CloseStat();
				
				_itemEquip.SetActive(false);
				
				_tblType = TblType.FACE;
				
				_tblView.invalidate();
					break;
			}
			
			case 6:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
				
				_itemList.SetActive(true);                

                // Back from the select panel: lowers it and restores the unit's own stats.
                iTween.MoveTo(_itemSelect, iTween.Hash("islocal", true, "y", -860, "easeType", iTween.EaseType.easeOutCubic, "time", 0.3f, "oncomplete", "aniFinish", "oncompletetarget", gameObject, "oncompleteparams", 1));
                
				if (_refreshCell)
				{
					_refreshCell = false;
					SetItemCell();
				}
				
				SetUnitInit();
				
					break;
			}
			
			case 7:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				// Flag set so OnResume reloads the costume after the enchant view closes.
				_refreshSelectItem = true;
				
				NDAvatarEnchantView enchantView = NDUIManager.Instance.FindView<NDAvatarEnchantView>("NDAvatarEnchantView");
				enchantView.AddView(NDUIManager.Instance.UI_Content);
				enchantView.SetInfo(true, _selectItemCell.Item as NDCostume, null);
					break;
			}
			
			case 8:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				_refreshSelectItem = true;
				
				NDAvatarEvolutionView evoView = NDUIManager.Instance.FindView<NDAvatarEvolutionView>("NDAvatarEvolutionView");
				evoView.AddView(NDUIManager.Instance.UI_Content);
				evoView.SetInfo(_selectItemCell.Item as NDCostume, false, false);
					break;
			}
			
			case 9:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				EquipItem(_selectItemCell.Item as NDCostume);
				break;
			}
			
			case 10:
			{
				// In NORMAL mode this closes the screen. In FACE mode it leaves face mode without
				// saving and puts the doll back on the unit's current face.
				if (_tblType == TblType.NORMAL)
				{
					NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
					
					NDShopManager.Instance.RemoveNewItemList();
					RemoveView();
				}
				else
				{
					NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
					doll.CameraDistance = 3.9f;
					doll.CameraHeight = 1.1f;
					doll.CameraFocus = new Vector3(0, 0.5f, 0);
					
					_tblType = TblType.NORMAL;
					
					_imgSorting.SetActive(true);
					_txtSoring.SetActive(false);
					
					_itemEquip.SetActive(true);
					
					_tblView.invalidate();
					
					NDUnit unit = _units[_selectUnitIndex];
					NDDataManager<NDWorldManager>.Instance.MainDoll.Emotion(unit.Face.FaceModel);
				}
					break;
			}
			
			case 11:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				// Flips the skill view's table to page 0; case 12 flips it to page 1.
				_skillView._tbl.RunFlip(0);
				
					break;
			}
			
			case 12:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				_skillView._tbl.RunFlip(1);
				
					break;
			}
			
			case 13:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				
				NDFullWebPopup view = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup") as NDFullWebPopup;
				view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
				// Opens the web popup at the app's web base URL plus the style-setting path.
				view.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.STYLE_SETTING);
				break;
			}
		}
	}

    /// <summary>
    /// Called after a rename; reloads units so the new name shows.
    /// </summary>
    public void ReceivedName()
    {
        _units = NDInventoryManager.Instance.GetMyUnit();
        _txtUnitName.text = _units[_selectUnitIndex].UnitName;
    }
	
	/// <summary>
	/// Target of the iTween oncomplete calls by name. Step 0 hides the list after the select panel
	/// rises, 1 hides the select panel after it lowers, 2 hides the stat panels after they slide
	/// out.
	/// </summary>
	public void aniFinish(int step)
	{
		switch (step) 
		{
			case 0:
			{
				_itemList.SetActive(false);
					break;
			}
				
			case 1:
			{
				_itemSelect.SetActive(false);
					break;
			}
				
			case 2:
			{
				_unitStat1.SetActive(false);
				_unitStat2.SetActive(false);
					break;
			}
		}
		
		// Tutorial event step3-8 fires only when the select panel has finished rising.
		if (step == 0 && NDAccountManager.Instance.MainUser.TutorialStep > 0)
		{
			NDUIManager.Instance.TutorialView.EventListener("step3-8");
		}
	}
	#endregion

	/// <summary>
	/// Shows only the arrow that leads to the other page: the right arrow on page 0, otherwise the
	/// left.
	/// </summary>
	public void SetSkillBtn(int index)
	{
		if (index == 0)
		{
			_btnSkillLeft.SetActive(false);
			_btnSkillRight.SetActive(true);
		}
		else
		{
			_btnSkillLeft.SetActive(true);
			_btnSkillRight.SetActive(false);
		}
	}
	
	public enum TblType
	{
		NORMAL = 0,
		FACE = 1
	}
	
	#region Table View
	/// <summary>
	/// The row count comes from whichever list the current mode uses; the final 0 covers any other
	/// value.
	/// </summary>
	public int GetCellCount()
	{
		switch (_tblType) 
		{
			case TblType.NORMAL:
				return _items.Count;
				
			case TblType.FACE:
				return _faces.Count;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Every cell uses a fixed 126 by 126 rect.
	/// </summary>
	public Rect GetCellRect()
	{
		return new Rect(0, 0, 126, 126);
	}
	
	public float GetCellHeight(int index)
	{
		return 0;
	}
	
	/// <summary>
	/// Builds a new cell from the _itemCell prefab on each call. The current sort and unit are set
	/// first so the cell can show matching info.
	/// </summary>
	public GameObject GetCell(int index)
	{
		GameObject go = null;
		go = GameObject.Instantiate(_itemCell) as GameObject;
		NDItemCell cell = go.GetComponent<NDItemCell>();
		
		cell.CellSorting = _sortingType;
		cell.Unit = _units[_selectUnitIndex];
		
		if (_tblType == TblType.NORMAL)
		{
			if (index < _items.Count)
			{
				cell.SetItem(NDItemCell.CellType.SETTING, index, 1, _items[index]);
				
				// With a part filter, costumes lacking that part stay in the list but are shown
				// disabled.
				if (_sortingPart != NDInventoryManager.PART.ALL)
                {
                    cell.SetCellEnable(_items[index].HavePart(_sortingPart));
				}
			}
			else
			{
				// Indexes past _items get an empty SETTING cell.
				cell.SetItem(NDItemCell.CellType.SETTING, index, 1, null);
			}
		}
		else
		{
			cell.SetItem(NDItemCell.CellType.FACE, index, 1, _faces[index]);
		}
		
		return go;
	}
	
	public void FocusCellIndex(int index)
	{
	}
	
	/// <summary>
	/// In NORMAL mode a drag equips at once and a plain tap opens the select panel. In FACE mode a
	/// tap on an unlocked face marks it in every cell and shows it on the doll, without saving.
	/// </summary>
	public void onCellClicked(dTableViewCell cell, int index)
	{
		dLog.Debug("onCellClicked index : "+index);
		
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		
		NDItemCell itemCell = cell as NDItemCell;
		if (_tblType == TblType.NORMAL)
		{
			//장비 아이템 클릭했을 경우
			if (_tblView.IsDragItem)
			{
				NDCostume itemCostume = itemCell.Item as NDCostume;
				_sortingPart = itemCostume.Part[0];
				
				EquipItem(itemCostume);
				return;		
			}
			
			// A pick from the unfiltered list sets _refreshCell, because onSelectCell changes the
			// filter and the back button must then rebuild the table.
			if (_sortingPart == NDInventoryManager.PART.ALL)
			{
				_refreshCell = true;
			}
			
			if (index < _items.Count)
			{
				onSelectCell(_items[index]);
			}
		}
		else
		{
			//얼굴 클릭했을 경우
			NDFace face = itemCell.Item as NDFace;
			
			// Faces whose unlock level is above the user's level are ignored.
			if (NDAccountManager.Instance.MainUser.Level < face.UnLockLv)
			{
				return;
			}
			
			_selectFace = face;
			
			var cells = _tblView.Cells;
			for (int i = 0; i < cells.Count; i++) 
			{
				NDItemCell c = cells[i] as NDItemCell;
				c.SetSelectFace(face);
			}
			
            NDDataManager<NDWorldManager>.Instance.MainDoll.Emotion(face.FaceModel);
		}
	}
	#endregion

    /// <summary>
    /// Finds the table cell holding the costume with this UId and returns its object. It returns
    /// null when no costume cell matches, and the type check skips face cells.
    /// </summary>
    public GameObject GetCellByItemId(string id)
    {
        var cells = _tblView.GetCell();
        foreach (NDItemCell cell in cells)
        {
            if (cell.Item.GetType() == typeof(NDCostume) && cell.Item.UId == id)
            {
                return cell.gameObject;
            }
        }

        return null;
    }
}
