/*
 * Renders one item slot in a table view of costumes, materials and faces, and turns taps, long
 * presses and pointer events into selection, drag or detail-view actions. Callers set a cell type,
 * index and scale through SetItem, which hides most layers, fills in the layer that matches the
 * item's runtime type and then calls SetInit to apply the per-type enable rules. Costume
 * thumbnails arrive asynchronously: the cell registers itself with the item, starts the asset load
 * and swaps the texture in notifyRefresh. Later calls such as SetSelect, SetSelectNum,
 * SetCellEnable and RunFocusAni repaint the dim overlay and grade colours in place.
 * RemoveComponet, which OnDestroy also runs, detaches the cell from its item and unloads the
 * asset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// The pointer handlers feed the drag flow: the down event is stored for OnLongClick, and the up
/// event ends a drag through _parent.
/// </summary>
public class NDItemCell : dTableViewCell , IPointerDownHandler, IPointerUpHandler
{
	[Space(5f)]
	public Image _imgCell;
	public GameObject _layerCostume;
	public GameObject _layerFace;
	public GameObject _layerMaterial;
	public GameObject _layerEnchantEmpty;
	public GameObject _layerCostumeEmpty;
	public GameObject _layerQuestion;
	public GameObject _layerLoading;
	public Image _imgEffect;

	[Header("Costume")]
	public GameObject _objItem;
	public RawImage _imgItem;
	public TextMeshProUGUI _txtPlusStat;
	public TextMeshProUGUI _txtSorting;
	public GameObject _objEnable;
    public GameObject _objNew;
	public TextMeshProUGUI _txtSelect;
	public Image _imgLike;
	public Image _imgDisableSub;
	public Image _imgFind;
	public Color _disableColor;

	[SerializeField]
	public Image[] _imgGrade = new Image[6];

	public Image _imgItemBorder;
    public Sprite _spNone;
	public Sprite _spGorgeous;
    public Sprite _spPremium;
	public Sprite _spStreet;
	public Sprite _spCasual;
	public Sprite _spMode;

	public Material _matGorgeous;
	public Material _matPremium;
	public Material _matStreet;
	public Material _matCasual;
	public Material _matMode;

	public GameObject _imgGradeLayer;
	public Image _imgGradeBg;
	/// <summary>
	/// Costumes pick their background at Grade - 1, while typed materials pick it at 2 + Grade.
	/// </summary>
	public Sprite[] _spGradeBg = new Sprite[6];

	[Header("Costume empty")]
	public Image _cosEmpyBg;
	public Image _cosEmpyType;
	public Material _maEnable;
	public Material _maDisEnable;
	public Sprite _spHead;
	public Sprite _spTop;
	public Sprite _spBottom;
	public Sprite _spGlove;
	public Sprite _spShoes;

	[Header("Face")]
	public RawImage _imgFace;
	public GameObject _faceEnable;
	public TextMeshProUGUI _txtLv;
	public GameObject _faceSelect;

	[Header("Material")]
	public GameObject _matEnable;
    public TextMeshProUGUI _txtMatName;
    public TextMeshProUGUI _txtMatCnt;
    public TextMeshProUGUI _txtLackMat;
    public Image _imgMat;
    public Image _imgMatBg;
    /// <summary>
    /// The material sprite arrays are indexed by Grade - 1, so NONE covers grades 1 to 3 and each
    /// brand covers grades 1 to 2.
    /// </summary>
    public Sprite[] _spMatNone = new Sprite[3];
    public Sprite _spMatSuper;
    public Sprite[] _spMatCasual = new Sprite[2];
    public Sprite[] _spMatGoreous = new Sprite[2];
    public Sprite[] _spMatMode = new Sprite[2];
    public Sprite[] _spMatPremium = new Sprite[2];
    public Sprite[] _spMatStreet = new Sprite[2];

	/// <summary>
	/// SetDisable is the only method that takes this enum.
	/// </summary>
	public enum CellDisable
	{
		EQUIP,
	}

	public enum CellType
	{
		NONE,
		SETTING,            // 設定(1/1)
		SETTING_SELECT,     // 設定(select)
		SETTING_MORPH,      // 設定(morph)
		SETTING_FACE,       // 設定(face)
		ENCHANT,            // 強化
		ENCHANT_2,          // 強化(materila選択)
		ENCHANT_3,          // 強化(materila選択2)
		EVOLVE,             // 進化
		SELL,               // 売る
		LIST,               // リスト
		MATERIAL,           // 素材
		MATERIAL_EVO,       // 素材(進化)
		MATERIAL_LIST,      // 素材(リスト)
		EQUIP,				// リスト(装備中)
		DETAL_EVO,			// リスト(進化アイテム)
		FACE,				// リスト(表情用)
		GACHA,				// ガチャ
		GACHA_SELECT,		// ガチャ選択
	};

	/// <summary>
	/// The cell type chooses the appear animation, the rules SetInit applies and which clicks and
	/// long presses are honoured.
	/// </summary>
	private NDItemCell.CellType _cellType;
	public delegate void didBtnCallBack(NDItemCell cell);
	private NDItem _item;
	private NDUnit _unit;
    private NDInventoryManager.SORTING _cellSorting = NDInventoryManager.SORTING.LEVEL;
    /// <summary>
    /// The index sets the appear-animation delay and, for EQUIP cells, is cast to
    /// NDInventoryManager.PART to choose the empty-slot icon.
    /// </summary>
    public	int _index = -1;

	/// <summary>
	/// The last pointer-down event is kept so that a drag started in OnLongClick can begin from it.
	/// </summary>
	private PointerEventData _downPointer;
	private float _scale;
	private bool _aniEnable;
    private bool _isSelect;
    /// <summary>
    /// The selection number is shown in _txtSelect, and SetSelectEnable only acts while it is 0.
    /// </summary>
    private int _selectNum;
	/// <summary>
	/// There are two separate touch gates. _enableTouch is driven from outside through
	/// SetCellEnable and SetSelectEnable, while _cellTouch is reset by SetInit and cleared by its
	/// per-type rules. OnClick needs both of them.
	/// </summary>
	public bool _enableTouch = true;
	private bool _cellTouch = true;
	/// <summary>
	/// This is set by ENCHANT_3 and SELL cells for items that a unit holds or that are liked, and
	/// it keeps SetSelectEnable from brightening the cell.
	/// </summary>
	private bool _isEquip;
	/// <summary>
	/// Set by SetEnchantSelet. While it is true, SetSelectEnable and SetInfoClear leave the cell
	/// unchanged.
	/// </summary>
	public bool IsEnableStatus;

	public NDInventoryManager.SORTING CellSorting
	{
		set { _cellSorting = value; }
	}

	public NDItem Item
	{
		get { return _item; }
	}

	public NDUnit Unit
	{
		set { _unit = value; }
	}

	/// <summary>
	/// The anchored position is written before parenting, and SetParent with worldPositionStays
	/// false keeps it as given relative to the new parent.
	/// </summary>
	public static NDItemCell Create(GameObject original, GameObject parent, Vector2 pos = default(Vector2))
	{
		GameObject obj = GameObject.Instantiate(original) as GameObject; 
		NDItemCell cell = obj.GetComponent<NDItemCell>();
		RectTransform rt = obj.transform as RectTransform;
		rt.anchoredPosition = pos;
		rt.SetParent(parent.transform, false);
		return cell;
	}

	/// <summary>
	/// The position is written while the object has no parent, so it equals the local position.
	/// SetParent with false then keeps that value as a position relative to parent, not as a world
	/// position.
	/// </summary>
	public static NDItemCell Create(GameObject original, GameObject parent, Vector3 pos)
	{
		GameObject obj = GameObject.Instantiate(original) as GameObject;
		NDItemCell cell = obj.GetComponent<NDItemCell>();
		obj.transform.position = pos;
		obj.transform.SetParent(parent.transform, false);
		return cell;
	}

	/// <summary>
	/// References are cleared first, but _item is not among them, so RemoveComponet can still
	/// detach the cell and unload the item's asset.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		_imgCell = null;
		_layerCostume = null;
		_layerFace = null;
		_layerMaterial = null;
		_layerEnchantEmpty = null;
		_layerCostumeEmpty = null;
		_layerQuestion = null;
		_layerLoading = null;
		_imgEffect = null;
		_objItem = null;
		_imgItem = null;
		_txtPlusStat = null;
		_txtSorting = null;
		_objEnable = null;
        _objNew = null;
		_txtSelect = null;
		_imgLike = null;
		_imgDisableSub = null;
		_imgFind = null;
		_imgItemBorder = null;
		_spNone = null;
		_spGorgeous = null;
		_spPremium = null;
		_spStreet = null;
		_spCasual = null;
		_spMode = null;
		_matGorgeous = null;
		_matPremium = null;
		_matStreet = null;
		_matCasual = null;
		_matMode = null;
		_imgGradeLayer = null;
		_imgGradeBg = null;
		for(int i = 0 ; i < 6 ; i++)
		{
			_imgGrade[i] = null;
			_spGradeBg[i] = null;
		}
		_cosEmpyBg = null;
		_cosEmpyType = null;
		_maEnable = null;
		_maDisEnable = null;
		_spHead = null;
		_spTop = null;
		_spBottom = null;
		_spGlove = null;
		_spShoes = null;
		_imgFace = null;
		_faceEnable = null;
		_txtLv = null;
		_faceSelect = null;
		_matEnable = null;
		_txtMatName = null;
		_txtMatCnt = null;
		_txtLackMat = null;
		_imgMat = null;
		_imgMatBg = null;
		_spMatSuper = null;
		for(int i = 0; i < 3; i++)
		{
			_spMatNone[i] = null;
		}
		for(int j = 0; j < 2; j++)
		{
			_spMatCasual[j] = null;
			_spMatGoreous[j] = null;
			_spMatMode[j] = null;
			_spMatPremium[j] = null;
			_spMatStreet[j] = null;
		}
		_unit = null;
		_downPointer = null;

		RemoveComponet();
	}

	/// <summary>
	/// This overload always enables the appear animation.
	/// </summary>
	public void SetItem(NDItemCell.CellType type, int index, float scale, NDItem item)
	{
		SetItem(type, true, index, scale, item);
	}

	public void SetItem(NDItemCell.CellType type, bool aniEnable, int index, float scale, NDItem item) 
	{
		_cellType = type;	
		_aniEnable = aniEnable;
		_index = index;
		_scale = scale;

		SetItem(item);
	}

	/// <summary>
	/// Calling this alone refreshes the cell with a new item while keeping the type, index and
	/// scale from an earlier call. A null item shows the empty state.
	/// </summary>
	public void SetItem(NDItem item = null)
	{
		_item = item;

		// GACHA cells start at zero scale and wait for RunGacha. NONE and GACHA_SELECT cells snap
		// to full size. All other types pop in after 0.3 s plus 0.01 s per index, so index 5 waits
		// 0.35 s.
		if(_aniEnable)
		{
			if(_cellType == NDItemCell.CellType.GACHA)
			{
				transform.localScale = new Vector3(0f, 0f, 1f);
			}
			else if(_cellType == NDItemCell.CellType.NONE ||
				_cellType == NDItemCell.CellType.GACHA_SELECT)
			{
				transform.localScale = new Vector3(_scale, _scale, 1f);
			}
			else
			{
				// Stopping first keeps a tween left from an earlier fill from fighting the new
				// one.
				iTween.Stop(gameObject);
				transform.localScale = new Vector3(0f, 0f, 1f);
				iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(_scale, _scale, 1f), "time", 0.3f, "delay", 0.3f + 0.01f*_index, "easeType", iTween.EaseType.easeOutBack));
			}
		}
		else
		{
			transform.localScale = new Vector3(_scale, _scale, 1f);
		}

		// These layers are hidden up front so that content from a previous item does not show
		// through.
		_layerQuestion.SetActive(false);
		_layerCostume.SetActive(false);
		_layerMaterial.SetActive(false);
		_layerEnchantEmpty.SetActive(false);
		_layerCostumeEmpty.SetActive(false);
		_imgFind.gameObject.SetActive(false);
		_objItem.SetActive(false);
		_imgGradeLayer.SetActive(false);
		_txtSorting.gameObject.SetActive(false);
		_imgCell.enabled = true;

		// EQUIP cells show an equipment slot without the normal cell background. The part icon is
		// set even when an item fills the slot.
		if(_cellType == CellType.EQUIP)
		{
			_imgCell.enabled = false;
			_imgEffect.color = new Color(1f,1f,1f,0f);
			_imgEffect.gameObject.SetActive(false);
			if(_item == null)
			{
				_layerCostumeEmpty.SetActive(true);
			}
			else
			{
				_layerCostumeEmpty.SetActive(false);
			}
			_cosEmpyBg.material = _maEnable;
			switch((NDInventoryManager.PART)_index)
			{
				case NDInventoryManager.PART.HEAD:
					_cosEmpyType.sprite = _spHead;
					break;
				case NDInventoryManager.PART.TOP:
					_cosEmpyType.sprite = _spTop;
					break;
				case NDInventoryManager.PART.BOTTOM:
					_cosEmpyType.sprite = _spBottom;
					break;
				case NDInventoryManager.PART.GLOVE:
					_cosEmpyType.sprite = _spGlove;
					break;
				case NDInventoryManager.PART.SHOES:
					_cosEmpyType.sprite = _spShoes;
					break;
				default:
					break;
			}
		}


		// Empty slots still go through SetInit, which shows placeholders such as the ENCHANT_2
		// empty layer, and then the type-specific setup is skipped.
		if(item == null)
		{
			SetInit();
			return;
		}

		_imgCell.enabled = false;

		// The item is matched by runtime type against costume, material and face in turn. If it
		// matches none of them, only SetInit runs.
		NDCostume cos = item as NDCostume;
		if(cos != null)
		{
			_layerEnchantEmpty.SetActive(false);
			_layerCostume.SetActive(true);
			_objItem.SetActive(true);
			_imgGradeLayer.SetActive(true);
			_txtSorting.gameObject.SetActive(true);
			_txtPlusStat.gameObject.SetActive(true);
			_layerLoading.SetActive(true);
			// The cell is registered with the item before the load starts. notifyRefresh then
			// hides _layerLoading and takes the texture when the item's asset is the source, and
			// RemoveComponet undoes both steps.
			item.AddComponent(this);
			item.Asset.LoadAsync(this);

			// grade
			switch(cos.Brand.First)
			{
				case NDInventoryManager.BRAND.NONE:
					_imgItemBorder.sprite = _spNone;
					_imgGradeBg.material = null;
					break;
				case NDInventoryManager.BRAND.CASUAL:
					_imgItemBorder.sprite = _spCasual;
					_imgGradeBg.material = _matCasual;
					break;
				case NDInventoryManager.BRAND.GORGEOUS:
					_imgItemBorder.sprite = _spGorgeous;
					_imgGradeBg.material = _matGorgeous;
					break;
				case NDInventoryManager.BRAND.MODE:
					_imgItemBorder.sprite = _spMode;
					_imgGradeBg.material = _matMode;
					break;
				case NDInventoryManager.BRAND.PREMIUM:
					_imgItemBorder.sprite = _spPremium;
					_imgGradeBg.material = _matPremium;
					break;
				case NDInventoryManager.BRAND.STREET:
					_imgItemBorder.sprite = _spStreet;
					_imgGradeBg.material = _matStreet;
					break;
			}
			for(int i = 0; i < 6 ; i++)
			{
				if(cos.Grade > i)
				{
					_imgGrade[i].gameObject.SetActive(true);
				}
				else
				{
					_imgGrade[i].gameObject.SetActive(false);
				}
			}
			// Costume grades map 1 to 6 onto _spGradeBg[0] to [5].
			_imgGradeBg.sprite = _spGradeBg[cos.Grade - 1];

			// position
			RectTransform rtl = _imgGradeLayer.transform as RectTransform;
			// The grade bar is moved so that it stays centred as stars are added. For grades 1 to
			// 5, x is 48 - 10 × (Grade - 1), so Grade 3 sits at 28, and Grade 6 sits at 0.
			switch(cos.Grade)
			{
				case 1:
					rtl.anchoredPosition = new Vector2(48f, 67f);
					break;
				case 2:
					rtl.anchoredPosition = new Vector2(38f, 67f);
					break;
				case 3:
					rtl.anchoredPosition = new Vector2(28f, 67f);
					break;
				case 4:
					rtl.anchoredPosition = new Vector2(18f, 67f);
					break;
				case 5:
					rtl.anchoredPosition = new Vector2(8f, 67f);
					break;
				case 6:
					rtl.anchoredPosition = new Vector2(0f, 67f);
					break;
			}

			// like
			if(cos.Like)
			{
				_imgLike.gameObject.SetActive(true);
			}
			else
			{
				_imgLike.gameObject.SetActive(false);
			}

			// plus stat
			int percent = 0;
			// All plus stats are summed into one label, so {3, 0, 2} shows "+5" and a total of 0
			// or less shows nothing.
			foreach(int a in cos.PlusStat )
			{
				percent += a;
			}
			if(percent > 0)
			{
				_txtPlusStat.text = "+" + percent;
			}
			else
			{
				_txtPlusStat.text = string.Empty;
			}

			// sorting type
			switch(_cellSorting)
			{
				case NDInventoryManager.SORTING.LEVEL:
					_txtSorting.text = "Lv " + cos.Level;
					break;
				case NDInventoryManager.SORTING.GRADE:
					_txtSorting.text = cos.Grade.ToString();
					break;
				case NDInventoryManager.SORTING.LUCK:
					_txtSorting.text = cos.Lucky.ToString();
					break;
				case NDInventoryManager.SORTING.COST:
					_txtSorting.text = cos.Cost.ToString();
					break;
				case NDInventoryManager.SORTING.PER:
					_txtSorting.text = cos.Stat[0].ToString();
					break;
				case NDInventoryManager.SORTING.HP:
					_txtSorting.text = cos.Stat[1].ToString();
					break;
				case NDInventoryManager.SORTING.DUR:
					_txtSorting.text = cos.Stat[2].ToString();
					break;
			}
		}

		// 素材設定
		NDMaterial mat = item as NDMaterial;
		if (mat != null) 
		{
			EnableMatName(true);
			_txtMatName.text = mat.Name;
			// The label shows EvolveCount, but its colour compares the owned stack's Count with
			// mat.Count and turns red when fewer are owned. If no stack is owned, the colour stays
			// as it was.
			_txtMatCnt.text = mat.EvolveCount.ToString();

			NDMaterial hm = NDInventoryManager.Instance.GetMaterial(mat.Type.ToString(), mat.Grade);
			if (hm != null) 
			{
				if (hm.Count >= mat.Count) 
				{
					_txtMatCnt.color = Color.white;
				}
				else
				{
					_txtMatCnt.color = Color.red;
				}
			}

			// Brand materials take their background at 2 + Grade, so a grade 1 CASUAL material
			// uses _spGradeBg[3]. NONE uses Grade - 1, and SUPER always uses _spGradeBg[5].
			switch (mat.Type) 
			{
			case MATERIAL_TYPE.CASUAL:
				_imgMat.sprite = _spMatCasual [mat.Grade - 1];
				_imgMatBg.sprite = _spGradeBg[2 + mat.Grade];
				break;
			case MATERIAL_TYPE.GORGEOUS:
				_imgMat.sprite = _spMatGoreous [mat.Grade - 1];
				_imgMatBg.sprite = _spGradeBg[2 + mat.Grade];
				break;
			case MATERIAL_TYPE.MODE:
				_imgMat.sprite = _spMatMode [mat.Grade - 1];
				_imgMatBg.sprite = _spGradeBg[2 + mat.Grade];
				break;
			case MATERIAL_TYPE.PREMIUM:
				_imgMat.sprite = _spMatPremium [mat.Grade - 1];
				_imgMatBg.sprite = _spGradeBg[2 + mat.Grade];
				break;
			case MATERIAL_TYPE.STREET:
				_imgMat.sprite = _spMatStreet [mat.Grade - 1];
				_imgMatBg.sprite = _spGradeBg[2 + mat.Grade];
				break;
			case MATERIAL_TYPE.NONE:
				_imgMat.sprite = _spMatNone [mat.Grade - 1];
				_imgMatBg.sprite = _spGradeBg [mat.Grade - 1];
				break;
			case MATERIAL_TYPE.SUPER:
				_imgMat.sprite = _spMatSuper;
				_imgMatBg.sprite = _spGradeBg[5];
				break;
			}
			_imgMat.SetNativeSize ();
		}

		// 表情
		NDFace face = item as NDFace;
		if (face != null)
		{
			_layerFace.SetActive (true);
			_imgFace.texture = Resources.Load<Texture>(face.FaceThumb);
			_txtLv.text = "ランク" + face.UnLockLv;
			if (NDAccountManager.Instance.MainUser.Level >= face.UnLockLv) 
			{
				_faceEnable.SetActive (false);
			}
			else
			{
				_faceEnable.SetActive (true);
			}
			if (_unit.Face.Type == face.Type)
			{
				_faceSelect.SetActive (true);
			}
			else
			{
				_faceSelect.SetActive (false);
			}
		}

		// SetInit runs last because it reads the layers and item set above.
		SetInit();
	}

	/// <summary>
	/// Removing the old listeners first means repeated calls leave exactly one callback, and the
	/// callback receives this cell.
	/// </summary>
	public void SetBtnAction(didBtnCallBack call)
	{
		dButton dbtn = GetComponent<dButton>();
		dbtn.enabled = true;
		dbtn.onClick.RemoveAllListeners();
		dbtn.onClick.AddListener(() =>
		{
			call(this);
		});
	}

	/// <summary>
	/// Uses the base SetTouchEnabled rather than _enableTouch, and dims the stars, sorting label
	/// and like icon with _disableColor.
	/// </summary>
	public void SetDisable(NDItemCell.CellDisable type)
	{
		switch(type)
		{
			case NDItemCell.CellDisable.EQUIP:
				SetTouchEnabled(false);
				_objEnable.SetActive(true);
				_txtSelect.text = string.Empty;
				_imgDisableSub.gameObject.SetActive(true);
				for(int i = 0; i < 6; i++)
				{
					_imgGrade[i].color = _disableColor;
				}
				_txtSorting.color = _disableColor;
				_imgLike.color = _disableColor;
				break;
		}
	}

	/// <summary>
	/// Touch is restored and the colours are reset to white before the per-type rules, so each rule
	/// only has to dim. The costume casts below expect the item to be an NDCostume.
	/// </summary>
	public void SetInit()
	{
		_cellTouch = true;
		_imgEffect.gameObject.SetActive(false);
		_objEnable.SetActive(false);
		for(int i = 0; i < 6; i++)
		{
			_imgGrade[i].color = Color.white;
		}
		_txtSorting.color = Color.white;
		_imgLike.color = Color.white;

		_cosEmpyBg.material = _maEnable;
		switch(_cellType)
		{
            // Items held by a unit get the sub overlay, and only items that are not held show the
            // new badge. Costumes that cannot be enchanted are dimmed and made untouchable.
            case CellType.ENCHANT:
                if (_item != null) 
                {
                    if (NDInventoryManager.Instance.HaveUnit(_item)) 
                    {
                        _imgDisableSub.gameObject.SetActive(true);
                    }
                    else
                    {
                        _imgDisableSub.gameObject.SetActive(false);
                        if ((_item as NDCostume).IsNew)
                        {
                            _objNew.SetActive(true);
                        }
                        else
                        {
                            _objNew.SetActive(false);
                        }
                    }
                    if (!(_item as NDCostume).IsEnchant) 
                    {
                        _objEnable.SetActive (true);
                        _cellTouch = false;
                        for (int i = 0; i < 6; i++) 
                        {
                            _imgGrade [i].color = _disableColor;
                        }
                        _txtSorting.color = _disableColor;
                        _imgLike.color = _disableColor;
                        _txtSelect.text = string.Empty;
                    }
                }
                break;
			// An empty ENCHANT_2 slot shows the empty-enchant placeholder instead of the cell
			// background.
			case CellType.ENCHANT_2:
				_imgCell.enabled = false;
				if(_item == null)
				{
					_layerEnchantEmpty.SetActive(true);
				}
				break;
			// An item held by a unit or a liked item marks _isEquip and is dimmed and untouchable.
			// SELL below applies the same rule.
			case CellType.ENCHANT_3:
				if(_item != null)
				{
					bool isChk = true;
                    if (NDInventoryManager.Instance.HaveUnit(_item)) 
                    {
                        _imgDisableSub.gameObject.SetActive(true);
						_isEquip = true;
						isChk = false;
                    }
                    else
                    {
                        _imgDisableSub.gameObject.SetActive(false);
                        if ((_item as NDCostume).IsNew)
                        {
                            _objNew.SetActive(true);
                        }
                        else
                        {
                            _objNew.SetActive(false);
                        }
                    }
					if(_item.Like)
					{
						_isEquip = true;
						isChk = false;
					}
					if(!isChk)
					{
						_objEnable.SetActive (true);
						_cellTouch = false;
						for (int i = 0; i < 6; i++) 
						{
							_imgGrade [i].color = _disableColor;
						}
						_txtSorting.color = _disableColor;
						_imgLike.color = _disableColor;
						_txtSelect.text = string.Empty;
					}
                }
				break;
			// Only a costume at its max level that has evolve materials stays selectable. For
			// example, Level 30 of MaxLevel 30 with zero materials is still dimmed.
			case CellType.EVOLVE:
                if (_item != null) 
                {
                    if (NDInventoryManager.Instance.HaveUnit(_item)) 
                    {
                        _imgDisableSub.gameObject.SetActive(true);
                    }
                    else
                    {
                        _imgDisableSub.gameObject.SetActive(false);
                        if ((_item as NDCostume).IsNew)
                        {
                            _objNew.SetActive(true);
                        }
                        else
                        {
                            _objNew.SetActive(false);
                        }
                    }
                    NDCostume cos = _item as NDCostume;
                    if (cos.Level != cos.MaxLevel || cos.EvolveMaterial.Count == 0) 
                    {
                        _objEnable.gameObject.SetActive(true);
                        _cellTouch = false;
                        for (int i = 0; i < 6; i++)
                        {
                            _imgGrade [i].color = _disableColor;
                        }
                        _txtSorting.color = _disableColor;
                        _imgLike.color = _disableColor;
                        _txtSelect.text = string.Empty;
                    }
                    else 
                    {
                        _objEnable.gameObject.SetActive(false);
                    }
                }
                break;
			case CellType.SELL:
				if(_item != null)
				{
					bool isChk = true;
                    if (NDInventoryManager.Instance.HaveUnit(_item)) 
                    {
                        _imgDisableSub.gameObject.SetActive(true);
						_isEquip = true;
						isChk = false;
                    }
                    else
                    {
                        _imgDisableSub.gameObject.SetActive(false);
                        if ((_item as NDCostume).IsNew)
                        {
                            _objNew.SetActive(true);
                        }
                        else
                        {
                            _objNew.SetActive(false);
                        }
                    }
					if(_item.Like)
					{
						_isEquip = true;
						isChk = false;
					}
					if(!isChk)
					{
						_objEnable.SetActive (true);
						_cellTouch = false;
						for (int i = 0; i < 6; i++) 
						{
							_imgGrade [i].color = _disableColor;
						}
						_txtSorting.color = _disableColor;
						_imgLike.color = _disableColor;
						_txtSelect.text = string.Empty;
					}
				}
				break;
			case CellType.LIST:
				if(_item != null)
				{
					if (NDInventoryManager.Instance.HaveUnit(_item)) 
					{
						_imgDisableSub.gameObject.SetActive(true);
					}
					else
					{
						_imgDisableSub.gameObject.SetActive(false);
                        if ((_item as NDCostume).IsNew)
                        {
                            _objNew.SetActive(true);
                        }
                        else
                        {
                            _objNew.SetActive(false);
                        }
					}
				}
				break;
			// The sub overlay needs a unit, an item that the unit holds and a MaxLevel above 1.
			case CellType.SETTING:
				if( (_unit != null && _item != null) && ( _unit.IsHave(_item) && _item.MaxLevel > 1)) 
				{
					_imgDisableSub.gameObject.SetActive(true);
				}
				else
				{
					_imgDisableSub.gameObject.SetActive(false);
                    if (_item != null)
                    {
                        if ((_item as NDCostume).IsNew)
                        {
                            _objNew.SetActive(true);
                        }
                        else
                        {
                            _objNew.SetActive(false);
                        }
                    }
				}
				break;
			case CellType.SETTING_SELECT:
				_imgFind.gameObject.SetActive(true);
                if (_item != null)
                {
                    if ((_item as NDCostume).IsNew)
                    {
                        _objNew.SetActive(true);
                    }
                    else
                    {
                        _objNew.SetActive(false);
                    }
                }
				break;
			// A costume already collected shows only its picture, without grade, sort label, like
			// or plus stat. Otherwise the question layer replaces it.
			case CellType.DETAL_EVO:
				if(NDInventoryManager.Instance.ColectCostume((_item as NDCostume).CostumeId))
				{
					_layerEnchantEmpty.SetActive(false);
					_layerCostume.SetActive(true);
					_objItem.SetActive(true);
					_imgGradeLayer.SetActive(false);
					_txtSorting.gameObject.SetActive(false);
					_imgLike.gameObject.SetActive(false);
					_txtPlusStat.gameObject.SetActive(false);
				}
				else
				{
					_layerCostume.SetActive(false);
					_layerQuestion.SetActive(true);
				}
				break;
			// Plain material cells never show the shortage overlay.
			case CellType.MATERIAL:
				_layerMaterial.SetActive(true);
				_matEnable.SetActive(false);
				break;
			// Missing stock counts as 0. Needing EvolveCount 5 while holding 2 shows "(3) 個不足".
			case CellType.MATERIAL_EVO:
				_layerMaterial.SetActive(true);
				NDMaterial mat = _item as NDMaterial;
				NDMaterial hmat = NDInventoryManager.Instance.GetMaterial(mat.Type.ToString(), mat.Grade);
				if ((hmat != null ? hmat.Count : 0) < mat.EvolveCount)
				{
					_matEnable.SetActive(true);
					string aa = "(" + (mat.EvolveCount - (hmat != null ? hmat.Count : 0)) + ") " + "個不足";
					_txtLackMat.text = aa;
				}
				break;
			// List cells show the owned Count in white, replacing the EvolveCount written by
			// SetItem.
			case CellType.MATERIAL_LIST:
				_layerMaterial.SetActive(true);
				_matEnable.SetActive(false);
				NDMaterial mat2 = _item as NDMaterial;
				if(mat2 != null)
				{
					_txtMatCnt.text = mat2.Count.ToString();
					_txtMatCnt.color = Color.white;
				}
				break;
		}
	}

	/// <summary>
	/// This changes only _enableTouch, not _cellTouch, so a cell that SetInit made untouchable
	/// still ignores clicks.
	/// </summary>
	public void SetCellEnable(bool enable)
	{
		_enableTouch = enable;
		_txtSelect.text = string.Empty;
		if(enable)
		{
			_objEnable.SetActive(false);
			for(int i = 0; i < 6; i++)
			{
				_imgGrade[i].color = Color.white;
			}
			_txtSorting.color = Color.white;
			_imgLike.color = Color.white;
		}
		else
		{
			_objEnable.SetActive(true);
			for(int i = 0; i < 6; i++)
			{
				_imgGrade[i].color = _disableColor;
			}
			_txtSorting.color = _disableColor;
			_imgLike.color = _disableColor;
		}
	}

	//포커스 이벤트시 강조효과
	public void RunFocusAni(bool isRun)
	{
		if(isRun)
		{
			_imgEffect.gameObject.SetActive(true);
			_cosEmpyBg.material = _maEnable;
			_imgEffect.gameObject.SetActive(true);
			_objEnable.SetActive(false);
			for(int i = 0; i < 6; i++)
			{
				_imgGrade[i].color = Color.white;
			}
			_txtSorting.color = Color.white;
			_imgLike.color = Color.white;
		}
		else
		{
			_imgEffect.gameObject.SetActive(false);
			_cosEmpyBg.material = _maDisEnable;
			_objEnable.SetActive(true);
			_txtSelect.text = string.Empty;
			_imgDisableSub.gameObject.SetActive(false);
			for(int i = 0; i < 6; i++)
			{
				_imgGrade[i].color = _disableColor;
			}
			_txtSorting.color = _disableColor;
			_imgLike.color = _disableColor;
		}
	}

	/// <summary>
	/// This grows a GACHA cell from the zero scale set in SetItem to _scale over 0.2 s.
	/// </summary>
	public void RunGacha()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(_scale, _scale, 1f), "time", 0.2f, "easeType", iTween.EaseType.easeOutBack));
	}

	public void EnableMatName(bool enable)
	{
		_txtMatName.gameObject.SetActive (enable);
	}

	/// <summary>
	/// A negative count hides the label, and 0 or more shows it in white.
	/// </summary>
	public void SetMatCount(int count)
	{
		if(count >= 0)
		{
			_txtMatCnt.gameObject.SetActive(true);
			_txtMatCnt.color = Color.white;
			_txtMatCnt.text = count.ToString();
		}
		else
		{
			_txtMatCnt.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// This overwrites the sort label with a level even when another sorting mode is active.
	/// </summary>
	public void SetLevel(int level)
	{
		_txtSorting.text = "Lv " + level;
	}

    /// <summary>
    /// Toggles selection and returns the new state. Deselecting resets _selectNum to 0, while
    /// selecting dims the cell and clears the number, which SetSelectNum then fills.
    /// </summary>
    public bool SetSelect()
    {
		_imgDisableSub.gameObject.SetActive(false);
        if (_isSelect) 
        {
            _isSelect = false;
            _objEnable.SetActive(false);
            for (int i = 0; i < 6; i++) 
            {
                _imgGrade [i].color = Color.white;
            }
            _txtSorting.color = Color.white;
            _imgLike.color = Color.white;
            _selectNum = 0;
        } 
        else 
        {
            _isSelect = true;
            _objEnable.SetActive (true);
            for (int i = 0; i < 6; i++) 
            {
                _imgGrade [i].color = _disableColor;
            }
            _txtSorting.color = _disableColor;
            _imgLike.color = _disableColor;
            _txtSelect.text = string.Empty;
        }
        return _isSelect;
    }

	/// <summary>
	/// A num of 0 also clears _isSelect, but "0" is still written to the label.
	/// </summary>
	public void SetSelectNum(int num)
	{
        if (num == 0) 
        {
            _isSelect = false;
        }
        _selectNum = num;
        _txtSelect.text = num.ToString();
	}

    /// <summary>
    /// Cells that already have a selection number, or that SetEnchantSelet marked, are skipped. A
    /// cell with _isEquip set stays dimmed even when enable is true.
    /// </summary>
    public void SetSelectEnable(bool enable)
    {
        if (_selectNum == 0 && !IsEnableStatus) 
        {
            _enableTouch = enable;
            _txtSelect.text = string.Empty;
            if (enable && !_isEquip) 
            {
                _objEnable.SetActive (false);
                for (int i = 0; i < 6; i++) 
                {
                    _imgGrade [i].color = Color.white;
                }
                _txtSorting.color = Color.white;
                _imgLike.color = Color.white;
            } 
            else 
            {
                _objEnable.SetActive (true);
                for (int i = 0; i < 6; i++) 
                {
                    _imgGrade [i].color = _disableColor;
                }
                _txtSorting.color = _disableColor;
                _imgLike.color = _disableColor;
            }
        }
    }

	/// <summary>
	/// Only true has an effect: it marks IsEnableStatus, shows the overlay and turns base touch
	/// off. Passing false changes nothing.
	/// </summary>
	public void SetEnchantSelet(bool enable)
	{
		if (enable)
		{
			IsEnableStatus = enable;
			_objEnable.SetActive (enable);
			_txtSelect.text = string.Empty;
			SetTouchEnabled (!enable);
		}
	}

	/// <summary>
	/// The select marker is shown when the cell holds a face whose Type equals the given face's
	/// Type. Non-face cells are left alone.
	/// </summary>
	public void SetSelectFace(NDFace face)
	{
		NDFace cellFace = _item as NDFace;
		if (cellFace != null)
		{
			if (cellFace.Type.CompareTo (face.Type) == 0) 
			{
				_faceSelect.SetActive (true);
			}
			else
			{
				_faceSelect.SetActive (false);
			}
		}
	}

    /// <summary>
    /// Cells marked by SetEnchantSelet keep their state. The others lose their selection and their
    /// grade, sort and like displays, and get touch back.
    /// </summary>
    public void SetInfoClear()
    {
		if(IsEnableStatus)
		{
			return;
		}
        _selectNum = 0;
        _isSelect = false;
        _imgLike.gameObject.SetActive(false);
        _txtSorting.gameObject.SetActive(false);
        _imgGradeLayer.SetActive(false);
		SetTouchEnabled(true);
    }

	/// <summary>
	/// This is the counterpart to AddComponent and LoadAsync in SetItem. Setting _item to null
	/// makes a second call do nothing.
	/// </summary>
	public void RemoveComponet()
	{
		if(_item != null)
		{
			_item.RemoveComponent(this);
			if(_item.Asset != null)
			{
				_item.Asset.UnloadAsset();
			}
			_item = null;
		}
	}

	/// <summary>
	/// SETTING_SELECT cells never forward clicks. Other types need both _cellTouch and _enableTouch
	/// before the base handler runs.
	/// </summary>
	public override void OnClick()
	{
		if (!_cellTouch)
		{
			return;
		}

		if(_cellType != CellType.SETTING_SELECT)
		{
			if(_enableTouch)
			{
				base.OnClick();
			}
		}
	}

	// 드래그
	public override void OnLongClick()
	{
		dLog.Debug("OnLongClick");
		if( !_enableTouch ||
			_cellType == NDItemCell.CellType.FACE ||
			_cellType == NDItemCell.CellType.NONE ||
			_cellType == NDItemCell.CellType.MATERIAL ||
			_cellType == NDItemCell.CellType.MATERIAL_LIST ||
			_cellType == CellType.GACHA ||
			_cellType == CellType.GACHA_SELECT ||
			_cellType == CellType.DETAL_EVO)
		{
			return;
		}

		// A SETTING cell with a parent starts a drag. The ghost image uses a 1.3× scale and is
		// placed last among its siblings so it draws above the other content, and it starts from
		// the stored pointer-down event.
		if(_parent != null && _cellType == NDItemCell.CellType.SETTING)
		{
			GameObject go = new GameObject("drag item");
			go.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			go.transform.SetParent(NDUIManager.Instance.UI_Content.transform, false);
			go.transform.SetAsLastSibling(); // 마지막 자식
			RawImage img = go.AddComponent<RawImage>();
			img.texture = _imgItem.texture;
			_parent.SetImgDrag(this, go, _downPointer);
		}
		else
		{
			// The other types open the avatar detail view, and only LIST cells pass true to
			// SetInfo.
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			NDAvatarDetailView detailView = NDUIManager.Instance.FindView<NDAvatarDetailView>("NDAvatarDetailView");
			detailView.AddView(NDUIManager.Instance.UI_Content);
			if(_cellType == NDItemCell.CellType.LIST)
			{
				detailView.SetInfo(_item as NDCostume, true);
			}
			else
			{
				detailView.SetInfo(_item as NDCostume, false);
			}
		}
	}

	/// <summary>
	/// The loading layer is hidden on every notification, even when no item is present.
	/// </summary>
	protected override void notifyRefresh(object source)
	{
        if (_layerLoading != null) 
        {
            _layerLoading.SetActive (false);
        }

		if(_item == null || source == null)
		{
			return;
		}

		// The source is compared by reference with the item's asset, and its Bundle is used as the
		// thumbnail texture.
		if(source == _item.Asset)
		{
            _imgItem.texture = _item.Asset.Bundle;
		}
		else if(source.GetType() == typeof(NDCostume))
		{

		}
	}

	/// <summary>
	/// Stored for OnLongClick, which passes it to _parent when a drag starts.
	/// </summary>
	public void OnPointerDown( PointerEventData eventData )
	{
		_downPointer = eventData;
	}

	/// <summary>
	/// The release is always forwarded to _parent when one is present, whether or not a drag
	/// started.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		if(_parent != null)
		{
			_parent.EndDragItem(eventData);
		}
	}
}
