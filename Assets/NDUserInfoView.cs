/*
 * Shows a user's profile page: name, comment, the main unit's stats, passive and active skill
 * bonuses, equipped parts, and a detail scene of the unit. InitView stores the account and its
 * main unit, shows the edit button only for the logged-in user's own profile, opens the info
 * panels and calls SetUnit. The edit popup calls SetUnit again after a successful change. The
 * detail scene and the per-part item cells are created once and reused on later refreshes, and the
 * back button destroys the detail scene before removing the view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;

public class NDUserInfoView : NDView
{
    // Cell
    public GameObject _itemCell;
    public GameObject _itemEquip;

    // View
    public GameObject _viewStat;
    public GameObject _viewSkill;
    public GameObject _viewBottom;

    public Button _btnEdit;

    // Unit
    [Header("Unit")]
    public GameObject _detailScene;
    public TextMeshProUGUI _txtUnitLuck;
    public TextMeshProUGUI _txtUnitCost;
    public TextMeshProUGUI _txtUserName;
    public TextMeshProUGUI _txtUserMessage;

    private bool _isInfo = false;
    private NDUnit _unit = null;
    private NDAccount _user = null;
    private NDDetailScene _detail = null;

    // Stat&Skill
    [Header("Unit Stat")]
    public TextMeshProUGUI[] _txtUnitStat = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitPSkill = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitASkill_1 = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitASkill_2 = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitASkill_3 = new TextMeshProUGUI[3];

    /// <summary>
    /// One cell per costume part, created lazily in SetUnit and reused so repeated refreshes do not
    /// stack new cells.
    /// </summary>
    private Dictionary<NDInventoryManager.PART, NDItemCell> _costumePart = new Dictionary<NDInventoryManager.PART, NDItemCell>();

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        _itemCell = null;  
        _itemEquip = null;
        _viewStat = null;
        _viewSkill = null;
        _viewBottom = null;

        _txtUnitLuck = null;
        _txtUnitCost = null;
        _txtUserName = null;
        _txtUserMessage = null;

        // Clears the three label slots of each stat and skill array; each array needs at least
        // three entries.
        for (int i = 0; i < 3; ++i)
        {
            _txtUnitStat[i] = null;
            _txtUnitPSkill[i] = null;
            _txtUnitASkill_1[i] = null;
            _txtUnitASkill_2[i] = null;
            _txtUnitASkill_3[i] = null;

            _unit = null;
            _user = null;

            if (_costumePart != null)
            {
                _costumePart.Clear();
                _costumePart = null;
            }           
        }  
    }

    public void InitView(NDAccount user)
    {
        _user = user;
        _unit = user.MainUnit;     
        
        // Only a profile whose id matches the logged-in user can be edited.
        if (user.UserId == NDAccountManager.Instance.MainUser.UserId)
        {
            _btnEdit.gameObject.SetActive(true);
        }
        else
        {
            _btnEdit.gameObject.SetActive(false);
        }

        _isInfo = true;
        _viewStat.SetActive(true);
        _viewSkill.SetActive(true);
        _viewBottom.SetActive(true);

        SetUnit();              
    }

    public void btnBackTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);

        if (_detail != null)
            Destroy(_detail.gameObject);
        RemoveView();
    }

    public void btnEditTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        NDUserInfoEditPopup view = NDUIManager.Instance.FindView<NDUserInfoEditPopup>("NDUserInfoEditPopup");
        view.Parent = this;
        // The popup receives the shared detail scene so it can hide it while open and show it
        // again on pause.
        view.Detail = _detail;
        view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
    }

    public void btnInfoTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // Flips the visibility of the info panels; InitView always starts them shown.
        if (_isInfo)
        {
            _isInfo = false;
        }
        else
        {
            _isInfo = true;
        }

        _viewStat.SetActive(_isInfo);
        _viewSkill.SetActive(_isInfo);
        _viewBottom.SetActive(_isInfo);
    }

    public void SetUnit()
    {
        // Name and comment are refreshed even when the unit is null; every other field needs a
        // unit.
        NDUnit unit = _unit;

        _txtUserName.text = _user.UserName;
        _txtUserMessage.text = _user.UserComment;
        if (unit != null)
        {
            // Shown as unit cost over user cost, e.g. "12 / 30".
            _txtUnitCost.text = unit.Cost + " / " + _user.Cost;
            _txtUnitLuck.text = "" + unit.Luck;

            float[] pskill = unit.PSkillStat;
            for (int i = 0; i < 3; ++i)
            {
                _txtUnitStat[i].text = "" + unit.Stat[i];

                // Positive passive bonuses get an explicit plus sign, and zero or negative values
                // print as they are: 5 gives "+5%", -2 gives "-2%", and 0 gives "0%".
                if (pskill[i] > 0)
                {
                    _txtUnitPSkill[i].text = "+" + pskill[i] + "%";
                }
                else
                {
                    _txtUnitPSkill[i].text = "" + pskill[i] + "%";
                }
            }

            // Expects at least three active skill entries. Each row shows the stat and critical
            // bonuses in percent and the time bonus in seconds.
            WELTARENSkillStat[] stat = unit.ASkillStat;

            _txtUnitASkill_1[0].text = "+" + stat[0].Stat + "%";
            _txtUnitASkill_1[1].text = "+" + stat[0].Critical + "%";
            _txtUnitASkill_1[2].text = "+" + stat[0].Time + "S";

            _txtUnitASkill_2[0].text = "+" + stat[1].Stat + "%";
            _txtUnitASkill_2[1].text = "+" + stat[1].Critical + "%";
            _txtUnitASkill_2[2].text = "+" + stat[1].Time + "S";

            _txtUnitASkill_3[0].text = "+" + stat[2].Stat + "%";
            _txtUnitASkill_3[1].text = "+" + stat[2].Critical + "%";
            _txtUnitASkill_3[2].text = "+" + stat[2].Time + "S";

            // Enum values are iterated as ints, so the raw value also gives the cell's x offset in
            // 140-unit steps: value 0 sits at -280, value 1 at -140 and value 2 at 0. NONE and ALL
            // get no cell.
            foreach (int part in Enum.GetValues(typeof(NDInventoryManager.PART)))
            {
                NDInventoryManager.PART pType = (NDInventoryManager.PART)part;
                if (pType == NDInventoryManager.PART.NONE || pType == NDInventoryManager.PART.ALL)
                {
                    continue;
                }
                NDItemCell cell = null;
                if (!_costumePart.TryGetValue(pType, out cell))
                {                  
                    cell = NDItemCell.Create(_itemCell, _itemEquip, new Vector2((-280 + (140 * part)), 0));
                    _costumePart[pType] = cell;
                }
                cell.SetItem(NDItemCell.CellType.EQUIP, part, 1.0f, unit.GetPart(pType, false));
            }

            // The detail scene is built only once per view, so later SetUnit calls keep the unit
            // it was first created with.
            if (_detail == null)
            {
                _detail = Instantiate(_detailScene).GetComponent<NDDetailScene>();
                _detail.Detail(unit);             
            }          
        }

    }
}
