/*
 * Detail screen for one costume, showing its item cell, passive and active skill cells, brand
 * colouring, stats with a toggling animation, an experience bar, grade stars and the evolution
 * chain. It also has buttons for enchant, evolve, chat sharing and favourite. SetInfo rebuilds all
 * of this from an NDCostume, and it runs again from OnResume and after a successful like toggle,
 * so each piece it builds is either cached and refilled or destroyed and rebuilt on every call. An
 * NDDetailScene object is instantiated next to the UI; OnPause destroys it when the current layer
 * is UI, and the next SetInfo makes it again. RemoveView clears _item so a later OnResume does not
 * rebuild the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDAvatarDetailView : NDView
{
    [Space(10)]
    public GameObject _itemPan;
    public GameObject _itemCell;
    public GameObject _skillCell;
    public GameObject _starImg;
    public GameObject _arrowImg;
    public TextMeshProUGUI _txtLike;
    public GameObject _detailScene;
    public GameObject _layerBtn;

    [Space(10)]
    public Image _imgItemBg;
    public TextMeshProUGUI _txtNo;
    public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtLucky;
    public TextMeshProUGUI _txtCost;
    public TextMeshProUGUI _txtLevel;
    public TextMeshProUGUI _txtExp;
    public Image _imgExp;

    public TextMeshProUGUI[] _txtStat = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtStatPlus = new TextMeshProUGUI[3];

    public NDButtonStatus _btnEnchant;
    public NDButtonStatus _btnEvolve;
    public Button _btnLike;

    public dAnimation _dAniStat;

    private NDCostume _item;

    private NDItemCell _selectCell;
    private NDSkillCell _pSkill;
    private NDSkillCell _aSkill;

    private List<NDItemCell> _evoleItems = new List<NDItemCell>();

    private List<GameObject> _starImgs = new List<GameObject>();
    private List<GameObject> _arrowImgs = new List<GameObject>();

    private NDDetailScene _detail;

    /// <summary>
    /// Kept alongside _item so that OnResume and the like callback can call SetInfo again with the
    /// same button visibility.
    /// </summary>
    private bool _enableBtn;

	#region NDView
    public override void OnResume()
    {
        NDUIManager.Instance.RemoveBottomView();

        if (_item != null)
        {
            SetInfo(_item, _enableBtn);
        }
    }

    public override void OnPause()
    {
        // The detail scene is torn down only when the app's current layer is the UI layer; on any
        // other layer it stays alive across the pause.
        if (_detail != null && NDApplication.Instance.CurrentLayer == NDUIManager.Layer.UI)
        {
            _detail.DisableCamera();

            Destroy(_detail.gameObject);
            _detail = null;
        }
    }

    protected override void OnDestroy()
	{
		base.OnDestroy();

        _itemPan = null;
        _itemCell = null;
        _skillCell = null;
        _starImg = null;
        _arrowImg = null;
        _txtLike = null;
        _detailScene = null;
        _layerBtn = null;

        _imgItemBg = null;
        _txtNo = null;
        _txtName = null;
        _txtLucky = null;
        _txtCost = null;
        _txtLevel = null;
        _txtExp = null;
        _imgExp = null;
       
        _btnEvolve = null;

        for (int i = 0; i < 3; i++) 
        {
            _txtStat[i] = null;
            _txtStatPlus[i] = null;
        }

        _item = null;
        _selectCell = null;
        _pSkill = null;
        _aSkill = null;
        _detail = null;

        _evoleItems.Clear();
        _starImgs.Clear();
        _arrowImgs.Clear();

        _evoleItems = null;
        _starImgs = null;
        _arrowImgs = null;

        _dAniStat = null;
    }
    #endregion

    public void SetInfo(NDCostume item, bool enableBtn)
    {
        NDUIManager.Instance.RemoveBottomView();
        
        _item = item;
        _enableBtn = enableBtn;

        // The item cell and both skill cells are created on the first SetInfo at fixed positions
        // in _itemPan and only refilled after that.
        if (_selectCell == null)
        {
            _selectCell = NDItemCell.Create(_itemCell, _itemPan, new Vector2(-280, 191));
        }
        _selectCell.SetItem(NDItemCell.CellType.NONE, -1, 1f, _item);

        if (_pSkill == null)
        {
            _pSkill = NDSkillCell.Create(_skillCell, _itemPan, new Vector2(0, 15));
        }
        _pSkill.Setinfo(0, item);

        if (_aSkill == null)
        {
            _aSkill = NDSkillCell.Create(_skillCell, _itemPan, new Vector2(0, -112));
        }
        _aSkill.Setinfo(1, item);

        string color = string.Empty;
        // Brand.First picks the background tint and a TextMeshPro colour tag for the brand name in
        // _txtNo. A brand not listed here leaves the previous tint and an empty tag.
        switch (item.Brand.First)
        {
            case NDInventoryManager.BRAND.CASUAL:
                {
                    _imgItemBg.color = new Color32(61, 0, 19, 179);
                    color = "<#FF0046>";
                }
                break;
            case NDInventoryManager.BRAND.GORGEOUS:
                {
                    _imgItemBg.color = new Color32(61, 45, 0, 179);
                    color = "<#FFC000>";
                }
                break;
            case NDInventoryManager.BRAND.MODE:
                {
                    _imgItemBg.color = new Color32(5, 42, 0, 179);
                    color = "<#82E800>";
                }
                break;
            case NDInventoryManager.BRAND.PREMIUM:
                {
                    _imgItemBg.color = new Color32(43, 0, 61, 179);
                    color = "<#D818FF>";
                }
                break;
            case NDInventoryManager.BRAND.STREET:
                {
                    _imgItemBg.color = new Color32(0, 24, 61, 179);
                    color = "<#1C8CF7>";
                }
                break;
        }

        _txtNo.text = "<#9CA5A0>" + item.No + " /  </color>" + color + item.Brand.Second + "</color>";
        _txtName.text = item.Name;

        // (char)0x20 adds an extra space before the max-level part.
        _txtLevel.text = "Lv " + item.Level + (char)0x20 + " Max Lv " + item.MaxLevel;
        _txtLucky.text = "幸運 : " + item.Lucky;
        _txtCost.text = "コスト : " + item.Cost;

        int[] totalStat = item.GetTotalStat();
        int[] plusStat = item.GetPlusStat();

        // The plus labels read item.PlusStat, while plusStat from GetPlusStat is kept for the
        // animation handler below.
        for (int i = 0; i < 3; i++)
        {
            _txtStat[i].text = "" + totalStat[i];
            _txtStatPlus[i].text = "+" + item.PlusStat[i];
        }
        // The stat animation switches the three stat labels: step 0 shows the plus values and any
        // other step brings back the totals. Both arrays are captured from this call, so a later
        // SetInfo replaces the handler with fresh values.
        _dAniStat.AniCallBack = (step) =>
        {
            if (step == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    _txtStat[i].text = "" + plusStat[i];
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    _txtStat[i].text = "" + totalStat[i];
                }
            }
        };

        Tuple<int, int, float> exp = item.Exp;
        // Exp.Third is used directly as the bar's fill fraction from 0 to 1, while First and
        // Second are printed as "First/Second".
        _imgExp.fillAmount = exp.Third;
        _txtExp.text = "EXP " + exp.First + "/" + exp.Second;

        if (item.Like)
        {
            _txtLike.text = "お気に入りから解除";
        }
        else
        {
            _txtLike.text = "お気に入り登録";
        }

        // Stars are destroyed and rebuilt on each call, one per grade, placed right to left from x
        // = 332 in steps of 22; grade 3 puts stars at 332, 310 and 288.
        for (int i = 0; i < _starImgs.Count; i++) 
        {
            Destroy(_starImgs[i]);
        }
        _starImgs.Clear();
        for (int i = 0; i < item.Grade; i++)
        {
            GameObject starObj = Instantiate(_starImg);
            RectTransform rect = starObj.transform as RectTransform;

            rect.anchoredPosition = new Vector2(332 - 22 * i, 247f);
            rect.SetParent(_itemPan.transform, false);

            _starImgs.Add(starObj);
        }

        for (int i = 0; i < _arrowImgs.Count; i++)
        {
            Destroy(_arrowImgs[i]);
        }
        _arrowImgs.Clear();

        // The chain walk starts from the costume id with its last character replaced by "1": an id
        // ending in 3 becomes the same prefix ending in 1. It then follows NextCostumeId until
        // GetConstCostum returns null.
        string id = item.CostumeId.Substring(0, item.CostumeId.Length - 1) + 1;
        NDCostume evoItem = NDInventoryManager.Instance.GetConstCostum(id);
        int evoCount = 0;

        while (evoItem != null)
        {
            dLog.Debug("evolve item id : " + evoItem.CostumeId);

            NDItemCell evoCell = null;
            if (_evoleItems.Count > evoCount)
            {
                evoCell = _evoleItems[evoCount];
                evoCell.gameObject.SetActive(true);
            }
            else
            {
                // Evolution cells stack downward from y = 695 at x = 290, 120 apart. A cached cell
                // keeps the position it was created with.
                evoCell = NDItemCell.Create(_itemCell, _itemPan, new Vector2(290, 695 - (evoCount * 120)));
                _evoleItems.Add(evoCell);
            }
            evoCell.SetItem(NDItemCell.CellType.DETAL_EVO, -1, 0.6f, evoItem);

            // Only the stage whose id matches this costume's NextCostumeId gets a click action,
            // which opens the material popup for the current _item.
            if (evoItem.CostumeId.CompareTo(item.NextCostumeId) == 0)
            {
                evoCell.SetBtnAction((btnCell) =>
                {
                    NDAvatarDetailEvoPopup evoView = NDUIManager.Instance.FindView<NDAvatarDetailEvoPopup>(
                        "NDAvatarDetailEvoPopup");
                    evoView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

                    evoView.SetInfo(_item);
                });
            }

            GameObject arrowObj = Instantiate(_arrowImg);
            RectTransform rect = arrowObj.transform as RectTransform;

            // Each arrow sits 61 below its cell (634 against 695), between that stage and the
            // next.
            rect.anchoredPosition = new Vector2(290, 634 - (evoCount * 120));
            rect.SetParent(_itemPan.transform, false);

            _arrowImgs.Add(arrowObj);

            evoItem = NDInventoryManager.Instance.GetConstCostum(evoItem.NextCostumeId);
            evoCount++;
        }
        // The arrow after the last stage has nothing to point to, so it is destroyed and dropped
        // from the list.
        Destroy(_arrowImgs[evoCount - 1]);
        _arrowImgs.RemoveAt(evoCount - 1);

        // Cached evolution cells past this chain's length are hidden rather than destroyed.
        for (int i = evoCount; i < _evoleItems.Count; i++)
        {
            _evoleItems[i].gameObject.SetActive(false);
        }

        _btnEnchant.SetBtnEnable(item.IsEnchant);
        _btnEvolve.SetBtnEnable(item.IsEvolve);

        // When enableBtn is false, the action buttons and the like button are hidden, leaving a
        // view-only screen.
        _layerBtn.SetActive(enableBtn);
        _btnLike.gameObject.SetActive(enableBtn);

        // The detail scene is instantiated once and reused until OnPause destroys it.
        if (_detail == null)
        {
            _detail = Instantiate(_detailScene).GetComponent<NDDetailScene>();
        }
        _detail.Detail(item);
    }

    public void OnClickBtn(int index)
    {
        switch (index)
        {
            case 0:
                {
	                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
					RemoveView();
				}
                break;
            case 1:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                    NDAvatarEnchantView view = NDUIManager.Instance.FindView<NDAvatarEnchantView>(
                        "NDAvatarEnchantView");
                    view.AddView(NDUIManager.Instance.UI_Content);

                    // Enchant opens with the first flag true and no list, the same form the
                    // enchant list view uses when no materials are being picked.
                    view.SetInfo(true, _item, null);
                }
                break;
            case 2:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                    NDAvatarEvolutionView view = NDUIManager.Instance.FindView<NDAvatarEvolutionView>(
                        "NDAvatarEvolutionView");
                    view.AddView(NDUIManager.Instance.UI_Content);

                    view.SetInfo(_item, false, true);
                }
                break;
            case 3:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                    // The costume is sent through the socket before the chat popup opens.
                    NDSocketManager.Instance.SendMessage(null, _item);
                    NDChatPopup chatView = NDUIManager.Instance.FindView<NDChatPopup>("NDChatPopup");
                    chatView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                }
                break;
            case 4:
                {
                    NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                    NDInventoryManager.Instance.LikeItem(_item, (status, json) =>
                    {
                        if (status == 1)
                        {
                            // On success the whole view is rebuilt so the like label follows the
                            // new _item.Like, and a dialog confirms the change; any other status
                            // changes nothing.
                            SetInfo(_item, _enableBtn);

                            string txt = string.Empty;
                            if (_item.Like)
                            {
                                txt = "お気に入りに登録しました。";
                            }
                            else
                            {
                                txt = "お気に入り登録を解除しました。";
                            }

                            System.Action<NDDefaultDialog, bool> completeClick = (NDDefaultDialog dlg, bool isOk) =>
                            {
                                dlg.RemoveView();
                            };
                            NDDefaultDialog.Create(txt, completeClick);
                        }
                    });
                }
                break;
        }
    }

    #region override
    public override void RemoveView()
    {
        base.RemoveView();

        // Clearing _item makes OnResume skip SetInfo.
        _item = null;
    }
    #endregion
}
