/*
 * Plays the gacha reveal scene. Start takes the drawn costumes from the shop manager, builds a
 * hidden item cell, pedestal meshes and sprite for each result, dresses the doll in the main
 * unit's equipped parts, and wires three animation callbacks. A private _aniStep drives the flow:
 * 0 shows the first layer, and 1 is the reveal, in which the third animation's callback shows each
 * item in turn and SetSelectItem pauses on grade 5 or higher. Step 2 means every item is out. Taps
 * are read in LateUpdate and routed to OnClick, which advances step 0, resumes a pause or speeds
 * the reveal up threefold, and at step 2 loads the next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// ガチャシーン
/// </summary>
public class NDGachaScene : MonoBehaviour
{
  [Space(10f)]
  public Camera _gacha2Camera;
  public Camera _uiCamera;
  [Space(10f)]
  public GameObject _layerGacha1;
  public GameObject _layerGacha2;
  public GameObject _itemCell;
  public GameObject _skillCell;
  public GameObject _starImg;
  public GameObject _layerCanvas;
  public GameObject _layerItem;
  public GameObject _layerSelectItem;
  [Space(5f)]
  public NDDoll _doll;
  public dAnimation _aniGacha1;
  public dAnimation _aniGacha2;
  public dAnimation _aniGacha3;
  public Animator _amtGacha2;
  public Animator _amtSelectItem;
  public Animator _amtGachaBox2;
  [Space(5f)]
  public ParticleSystem[] _eftParticle = new ParticleSystem[11];
  public ParticleSystem[] _eftParticle2 = new ParticleSystem[11];
  [Header("NDGachaItemSprite")]
  public NDGachaItemSprite[] _spItem = new NDGachaItemSprite[11];

  public SkinnedMeshRenderer _rendererFaceSion;
  /// <summary>
  /// Holds an instance of the loaded face material, so the texture swaps in Start and at animation
  /// step 2 change only this renderer and not the shared asset.
  /// </summary>
  private Material _cacheFace;

  [Header("Box Gacha 1")]
  public GameObject[] _objBox1 = new GameObject[11];
  public MeshFilter[] _meshTop1 = new MeshFilter[11];
  public MeshFilter[] _meshBottom1 = new MeshFilter[11];

  [Header("Box Gacha 2")]
  public GameObject[] _objBox2 = new GameObject[11];
  public MeshFilter[] _meshTop2 = new MeshFilter[11];
  public MeshFilter[] _meshBottom2 = new MeshFilter[11];

  [Header("Box Mesh")]
  public Mesh[] _meshBoxTop = new Mesh[4];
  public Mesh[] _meshBoxBottom = new Mesh[4];
  public Mesh[] _meshBoxPlusTop = new Mesh[4];
  public Mesh[] _meshBoxPlusBottom = new Mesh[4];

  [Header("Select Item")]
  public Image _imgItemBg;
  public TextMeshProUGUI _txtNo;
  public TextMeshProUGUI _txtName;
  public TextMeshProUGUI _txtLevel;
  public TextMeshProUGUI _txtLucky;
  public TextMeshProUGUI _txtCost;
  public TextMeshProUGUI[] _txtStat = new TextMeshProUGUI[3];
  public TextMeshProUGUI[] _txtStatPlus = new TextMeshProUGUI[3];
  private NDItemCell _selectCell;
  private NDSkillCell _pSkill;
  private NDSkillCell _aSkill;

  /// <summary>
  /// One hidden cell per result, in result order, so the third animation's step number maps
  /// straight to its cell.
  /// </summary>
  private List<NDItemCell> _arrItemCells = new List<NDItemCell>();
  private List<NDItemCell> _arrItemCells2 = new List<NDItemCell>();
  private List<GameObject> _starImgs = new List<GameObject>();

  private List<NDCostume> _arrGachaItems;

  /// <summary>
  /// Read by OnClick: 0 before the reveal, 1 during it, 2 once every item has been shown. Both the
  /// animation callbacks and taps move it forward.
  /// </summary>
  private int _aniStep = 0;
  /// <summary>
  /// Remembers the 3x speed, so resuming from a pause keeps it.
  /// </summary>
  private bool _isSkip = false;
  /// <summary>
  /// True while the animators are frozen on a high-grade item.
  /// </summary>
  private bool _isStop = false;

  void Start()
  {
    NDSoundManager.Instance.playGachaBGM();

    // FaceSion
    Material _face = Resources.Load<Material>("Gacha/Materials/face_sion");
    // Instantiating gives this scene its own material to edit.
    _cacheFace = Instantiate(_face);
    Texture _faceImg = Resources.Load<Texture>("Doll/Textures/Emotion/face_emotion_happy");
    _cacheFace.SetTexture("_MainTex", _faceImg);
    _rendererFaceSion.sharedMaterial = _cacheFace;

    // Step 0 performs the same layer switch as a tap at step 0, so either path reaches the reveal.
    _aniGacha1.AniCallBack = delegate(Int32 step)
    {
      if (step == 0)
      {
        _aniStep = 1;
        _layerGacha1.SetActive(false);
        _layerGacha2.SetActive(true);
      }
      else if (step == 1)
      {
        _doll.Emotion("face_emotion_surprise");
      }
      else if (step == 2)
      {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.GACHA_FALL);
        _faceImg = Resources.Load<Texture>("Doll/Textures/Emotion/face_emotion_dizzy");
        _cacheFace.SetTexture("_MainTex", _faceImg);
        _rendererFaceSion.sharedMaterial = _cacheFace;
      }
      else if (step == 3)
      {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.GACHA_SURPRISE);
      }
    };

    // With a single result, every event from this animation stops the second animator.
    _aniGacha2.AniCallBack = delegate(Int32 step)
    {
      if (_arrGachaItems.Count == 1)
        _amtGacha2.Stop();
    };

    _aniGacha3.AniCallBack = delegate(Int32 step)
    {
      // A step past the last index ends the reveal. With 3 items, steps 0–2 show items and step 3
      // sets _aniStep to 2, so the next tap leaves the scene.
      if (step > _arrGachaItems.Count - 1)
      {
        _aniStep = 2;
        _amtGacha2.Stop();
        _amtGachaBox2.Stop();
        return;
      }
      // Otherwise the step indexes the item to reveal. Its effects, sprite and cell are switched
      // on before SetSelectItem may pause on it.
      _eftParticle[step].gameObject.SetActive(true);
      NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.GACHA_GIFT);
      _eftParticle2[step].gameObject.SetActive(true);
      _spItem[step].gameObject.SetActive(true);
      NDItemCell _gacha = _arrItemCells[step];
      _gacha.gameObject.SetActive(true);

      // Start Gacha
      _gacha.RunGacha();
      SetSelectItem(step);
    };

    // Without a main user or unit, Start returns here: _arrGachaItems stays null, no cells are
    // built and the doll is not dressed.
    if (NDAccountManager.Instance.MainUser == null || NDAccountManager.Instance.MainUser.MainUnit == null)
      return;

    _arrGachaItems = NDShopManager.Instance.GetGachaItem;

    // アイテムセル作成
    for (Int32 i = 0; i < _arrGachaItems.Count; ++i)
    {
      NDCostume _item = _arrGachaItems[i];
      // Lays out rows of five, 141 apart. For example, i = 7 gives x = -282 + 2×141 = 0 and y =
      // -73 + 141×1 = 68, so the second row sits above the first.
      float x = (float)(-282 + (i % 5) * 141);
      float y = (float)(-73 + 141 * (i / 5));
      NDItemCell _cell = NDItemCell.Create(_itemCell, _layerItem, new Vector2(x, y));
      _cell.SetItem(NDItemCell.CellType.GACHA, i, 1f, _item);
      _cell.gameObject.SetActive(false);
      _arrItemCells.Add(_cell);

      // ドロップ品アイコンを引き抜く
      _spItem[i].SetValue(_item);

      // 台座セット
      _objBox1[i].SetActive(true);
      _objBox2[i].SetActive(true);

      // Both pedestals for this index get the same top and bottom mesh. A grade above 6 matches no
      // branch and leaves the meshes as they were.
      if (_item.IsPlusStat)
      {
        // プラス

        if (_item.Grade <= 2)
        {
          // チコ、オン
          _meshTop1[i].mesh = _meshBoxPlusTop[0];
          _meshBottom1[i].mesh = _meshBoxPlusBottom[0];
          _meshBottom1[i].mesh.vertices = _meshBoxPlusBottom[0].vertices;

          _meshTop2[i].mesh = _meshBoxPlusTop[0];
          _meshBottom2[i].mesh = _meshBoxPlusBottom[0];
        }
        else if (_item.Grade <= 4)
        {
          // 桃、凜、沙
          _meshTop1[i].mesh = _meshBoxPlusTop[1];
          _meshBottom1[i].mesh = _meshBoxPlusBottom[1];
          _meshBottom1[i].mesh.vertices = _meshBoxPlusBottom[1].vertices;

          _meshTop2[i].mesh = _meshBoxPlusTop[1];
          _meshBottom2[i].mesh = _meshBoxPlusBottom[1];
        }
        else if (_item.Grade == 5)
        {
          // 美優
          _meshTop1[i].mesh = _meshBoxPlusTop[2];
          _meshBottom1[i].mesh = _meshBoxPlusBottom[2];
          _meshBottom1[i].mesh.vertices = _meshBoxPlusBottom[2].vertices;

          _meshTop2[i].mesh = _meshBoxPlusTop[2];
          _meshBottom2[i].mesh = _meshBoxPlusBottom[2];
        }
        else if (_item.Grade == 6)
        {
          // シオン
          _meshTop1[i].mesh = _meshBoxPlusTop[3];
          _meshBottom1[i].mesh = _meshBoxPlusBottom[3];

          _meshTop2[i].mesh = _meshBoxPlusTop[3];
          _meshBottom2[i].mesh = _meshBoxPlusBottom[3];
        }
      }
      else
      {
        if (_item.Grade <= 2)
        {
          // チコ、オン
          _meshTop1[i].mesh = _meshBoxTop[0];
          _meshBottom1[i].mesh = _meshBoxBottom[0];

          _meshTop2[i].mesh = _meshBoxTop[0];
          _meshBottom2[i].mesh = _meshBoxBottom[0];
        }
        else if (_item.Grade <= 4)
        {
          // 桃、凜、沙
          _meshTop1[i].mesh = _meshBoxTop[1];
          _meshBottom1[i].mesh = _meshBoxBottom[1];

          _meshTop2[i].mesh = _meshBoxTop[1];
          _meshBottom2[i].mesh = _meshBoxBottom[1];
        }
        else if (_item.Grade == 5)
        {
          // 美優
          _meshTop1[i].mesh = _meshBoxTop[2];
          _meshBottom1[i].mesh = _meshBoxBottom[2];

          _meshTop2[i].mesh = _meshBoxTop[2];
          _meshBottom2[i].mesh = _meshBoxBottom[2];
        }
        else if (_item.Grade == 6)
        {
          // シオン
          _meshTop1[i].mesh = _meshBoxTop[3];
          _meshBottom1[i].mesh = _meshBoxBottom[3];

          _meshTop2[i].mesh = _meshBoxTop[3];
          _meshBottom2[i].mesh = _meshBoxBottom[3];
        }
      }
    }

    // 選択されたアイテム
    _selectCell = NDItemCell.Create(_itemCell, _layerSelectItem, new Vector2(-280f, 146f));
    _selectCell.SetItem(NDItemCell.CellType.GACHA_SELECT, -1, 1f, (NDItem)null);

    _pSkill = NDSkillCell.Create(_skillCell, _layerSelectItem, new Vector2(0f, -30f));
    _pSkill.Setinfo(0, null);
    _aSkill = NDSkillCell.Create(_skillCell, _layerSelectItem, new Vector2(0f, -157f));
    _aSkill.Setinfo(1, null);

    // 着せかえ
    NDUnit _mainUnit = NDAccountManager.Instance.MainUser.MainUnit;

    NDCostume _headItem = _mainUnit.GetPart(NDInventoryManager.PART.HEAD, true);
    if (_headItem != null)
      _doll.ChangeCloth(_headItem);
    else
      _doll.StripCloth(typeof(NDDollHead));

    NDCostume _topItem = _mainUnit.GetPart(NDInventoryManager.PART.TOP, true);
    if (_topItem != null)
      _doll.ChangeCloth(_topItem);
    else
      _doll.StripCloth(typeof(NDDollBody));

    NDCostume _bottomItem = _mainUnit.GetPart(NDInventoryManager.PART.BOTTOM, true);
    if (_bottomItem != null)
      _doll.ChangeCloth(_bottomItem);
    else
      _doll.StripCloth(typeof(NDDollLegs));

    NDCostume _shoesItem = _mainUnit.GetPart(NDInventoryManager.PART.SHOES, true);
    if (_shoesItem != null)
      _doll.ChangeCloth(_shoesItem);
    else
      _doll.StripCloth(typeof(NDDollFeet));

    NDCostume _gloveItem = _mainUnit.GetPart(NDInventoryManager.PART.GLOVE, true);
    if (_gloveItem != null)
      _doll.ChangeCloth(_gloveItem);
    else
      _doll.StripCloth(typeof(NDDollHands));
  }

  void OnDestroy()
  {
    // Drops every reference when the scene object is destroyed. The fixed arrays stay allocated,
    // with null entries.
    _layerGacha1 = null;
    _layerGacha2 = null;
    _itemCell = null;
    _skillCell = null;
    _starImg = null;
    _layerCanvas = null;
    _layerItem = null;
    _layerSelectItem = null;
    _doll = null;
    _aniGacha1 = null;
    _aniGacha2 = null;
    _aniGacha3 = null;
    _amtGacha2 = null;
    _amtSelectItem = null;
    _amtGachaBox2 = null;

    for (int i = 0; i < 11; i++)
    {
      _eftParticle[i] = null;
      _eftParticle2[i] = null;
      _spItem[i] = null;
      _objBox1[i] = null;
      _meshTop1[i] = null;
      _meshBottom1[i] = null;
      _objBox2[i] = null;
      _meshTop2[i] = null;
      _meshBottom2[i] = null;
    }

    _rendererFaceSion = null;
    _imgItemBg = null;
    _txtNo = null;
    _txtName = null;
    _txtLevel = null;
    _txtLucky = null;
    _txtCost = null;

    for (int i = 0; i < 3; i++)
    {
      _txtStat[i] = null;
      _txtStatPlus[i] = null;
    }

    for (int i = 0; i < 4; i++)
    {
      _meshBoxTop[i] = null;
      _meshBoxBottom[i] = null;
      _meshBoxPlusTop[i] = null;
      _meshBoxPlusBottom[i] = null;
    }

    _selectCell = null;
    _pSkill = null;
    _aSkill = null;
    _cacheFace = null;
    // The lists are emptied before being released.
    _arrItemCells.Clear();
    _arrItemCells2.Clear();
    _starImgs.Clear();
    _arrItemCells = null;
    _arrItemCells2 = null;
    _starImgs = null;

  }

  void SetSelectItem(int _index)
  {
    // Only grade 5 and up pauses the reveal and fills the detail panel. Lower grades change
    // nothing here, so their cells simply appear.
    if (_arrGachaItems[_index].Grade >= 5)
    {
      NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.GACHA_SELECT);
      _isStop = true;
      // Speed 0 freezes both animators until OnClick resumes them at 1, or at 3 if skipping.
      _amtGacha2.speed = 0f;
      _amtGachaBox2.speed = 0f;
      _layerSelectItem.SetActive(true);

      NDCostume _item = _arrGachaItems[_index];
      _selectCell.SetItem(NDItemCell.CellType.GACHA_SELECT, -1, 1f, _item);
      _pSkill.Setinfo(0, _arrGachaItems[_index]);
      _aSkill.Setinfo(1, _arrGachaItems[_index]);

      // Only the first brand value picks the colors. A brand outside these five cases keeps the
      // previous background color and leaves brandColor empty, so the brand name gets no opening
      // color tag.
      NDInventoryManager.BRAND brand = _item.Brand.First;
      string brandColor = string.Empty;
      switch (brand)
      {
        case NDInventoryManager.BRAND.CASUAL:
          _imgItemBg.color = new Color32(61, 0, 19, 179);
          brandColor = "<#FF0046>";
          break;
        case NDInventoryManager.BRAND.GORGEOUS:
          _imgItemBg.color = new Color32(61, 45, 0, 179);
          brandColor = "<#FFC000>";
          break;
        case NDInventoryManager.BRAND.MODE:
          _imgItemBg.color = new Color32(5, 42, 0, 179);
          brandColor = "<#82E800>";
          break;
        case NDInventoryManager.BRAND.PREMIUM:
          _imgItemBg.color = new Color32(43, 0, 61, 179);
          brandColor = "<#D818FF>";
          break;
        case NDInventoryManager.BRAND.STREET:
          _imgItemBg.color = new Color32(0, 24, 61, 179);
          brandColor = "<#1C8CF7>";
          break;
      }
      // Uses TextMeshPro rich-text color tags: the ID part in a fixed color, then Brand.Second in
      // the brand color.
      _txtNo.text = "<#9CA5A0>ID " + _item.CostumeId + " /  </color>" + brandColor + _item.Brand.Second + "</color>";
      _txtName.text = _item.Name;
      _txtLevel.text = "Lv " + _item.Level + "  Max Lv " + _item.MaxLevel;
      _txtLucky.text = "幸運 : " + _item.Lucky;
      _txtCost.text = "コスト : " + _item.Cost;

      // The first three total stats are shown beside the matching PlusStat entries.
      Int32[] _stats = _item.GetTotalStat();
      for (Int32 i = 0; i < 3; ++i)
      {
        _txtStat[i].text = _stats[i].ToString();
        _txtStatPlus[i].text = "+" + _item.PlusStat[i];
      }

      // Stars from a previously shown item are destroyed first, so the count always equals this
      // item's grade.
      for (Int32 i = 0; i < _starImgs.Count; ++i)
        Destroy(_starImgs[i]);
      _starImgs.Clear();

      for (Int32 i = 0; i < _item.Grade; ++i)
      {
        GameObject _star = Instantiate(_starImg);
        RectTransform _rect = _star.transform as RectTransform;
        // Stars run right to left, 22 apart. For grade 6 they sit at x = 332, 310, 288, 266, 244
        // and 222.
        _rect.anchoredPosition = new Vector2((float)(332 - (22 * i)), 205f);
        _rect.SetParent(_layerSelectItem.transform, false);
        _starImgs.Add(_star);
      }
    }
    return;
  }

  void LateUpdate()
  {
    // Only a single touch in its Began phase counts; multi-touch and held touches are ignored.
    if (Input.touchCount == 1)
    {
      Touch _touch = Input.GetTouch(0);
      if (_touch.phase == TouchPhase.Began)
        OnClick();
    }
  }

  public void OnClick()
  {
    switch (_aniStep)
    {
      case 0:
        // Skips the first animation's step 0 by switching layers directly.
        _aniStep = 1;
        _layerGacha1.SetActive(false);
        _layerGacha2.SetActive(true);
        break;
      case 1:
        // While paused on a high-grade item, a tap resumes and hides the detail panel instead of
        // toggling skip.
        if (_isStop)
        {
          _isStop = false;
          if (_isSkip)
          {
            _amtGacha2.speed = 3;
            _amtGachaBox2.speed = 3;
          }
          else
          {
            _amtGacha2.speed = 1;
            _amtGachaBox2.speed = 1;
          }
          _layerSelectItem.SetActive(false);
        }
        else
        {
          // The first tap that is not on a pause switches to 3x speed for good, including every
          // particle system's startSpeed. Later taps do nothing until the next pause.
          if (_isSkip == false)
          {
            _isSkip = true;
            _amtSelectItem.speed = 3f;
            _amtGacha2.speed = 3f;
            _amtGachaBox2.speed = 3f;
            for (Int32 i = 0; i < 11; ++i)
            {
              _eftParticle[i].startSpeed = 3f;
              _eftParticle2[i].startSpeed = 3f;
            }
          }
        }
        break;
      case 2:
        // Reached only after the third animation's callback sets step 2. The world state is set
        // before the loading scene starts.
        NDApplication.Instance.WorldState = NDWorldManager.State.Gacha;
        var _skyboxCam = GameObject.Find("skyboxCam");
        Camera _cachedSkyboxCam = null;
        if (_skyboxCam != null)
        {
          _cachedSkyboxCam = _skyboxCam.GetComponent<Camera>();
        }
        // If "skyboxCam" is not found, a null entry is still passed in the camera array.
        NDMainLoadingScene.LoadScene(true, new[] { _cachedSkyboxCam, _gacha2Camera, _uiCamera });
        break;
    }
  }
}
