/*
 * Lets the player page through their owned units before a game starts, and shows the selected
 * unit's stats, skill bonuses and equipped costume parts. The table view is fed by the delegate
 * methods at the bottom. When the table focuses a cell, FocusCellIndex calls SetCurUnit, which
 * records the unit as the game's selected unit, updates the arrow buttons and texts, and dresses
 * the main doll. OnResume reloads the unit array and flips to an index taken from the account's
 * main unit. btnGameTouch starts the game type already set on the game manager and loads the
 * matching loading scene inside the server callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDStoryDeckView : NDView, dTableViewDelegate
{
    #region OBJECT
    public GameObject _itemCell;
    public GameObject _itemEquip;
    public GameObject _viewSkill;
    public GameObject _btnLeft;
    public GameObject _btnRight;
    public TextMeshProUGUI _txtUnitLuck;
    public TextMeshProUGUI _txtUnitCost;
    public TextMeshProUGUI _txtUnitName;
    [Space(5)]
    public dTableView _tblView;
    public GameObject _cell;
    #endregion
    /// <summary>
    /// Owned units, reloaded from the inventory manager on every resume; SetCurUnit shows nothing
    /// for a null entry.
    /// </summary>
    private NDUnit[] _units;
    /// <summary>
    /// Position in _units of the unit on screen, set from the main unit in OnResume and updated by
    /// SetCurUnit after each focus change.
    /// </summary>
    private int _curIndex;

    [Header("Unit Stat")]
    public TextMeshProUGUI[] _txtUnitStat = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitPSkill = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitASkill_1 = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitASkill_2 = new TextMeshProUGUI[3];
    public TextMeshProUGUI[] _txtUnitASkill_3 = new TextMeshProUGUI[3];
    /// <summary>
    /// One item cell per costume part, created the first time that part is displayed and reused
    /// afterwards, so switching units only refreshes their contents.
    /// </summary>
    private Dictionary<NDInventoryManager.PART, NDItemCell> _costumePart = new Dictionary<NDInventoryManager.PART, NDItemCell>();

    public override void OnStart()
    {
        _tblView.Delegate = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _itemCell = null;
        _itemEquip = null;
        _viewSkill = null;
        _btnLeft = null;
        _btnRight = null;
        _tblView = null;
        _cell = null;
        _txtUnitLuck = null;
        _txtUnitCost = null;
        _txtUnitName = null;
        // The loop expects each text array to hold at least three entries, as in their
        // initializers.
        for (int i = 0; i < 3; ++i)
        {
            _txtUnitStat[i] = null;
            _txtUnitPSkill[i] = null;
            _txtUnitASkill_1[i] = null;
            _txtUnitASkill_2[i] = null;
            _txtUnitASkill_3[i] = null;
        }
        _costumePart.Clear();
        _costumePart = null;
    }

    public override void OnResume()
    {
        NDGameManager game = NDGameManager.Instance;
        // The skill panel is shown for the two music game types and hidden for the two mini-game
        // types; for any other type its visibility is left unchanged.
        switch (game.GameType)
        {
            case NDGame.Type.CONCERT:
            case NDGame.Type.REHEARSAL:
                _viewSkill.SetActive(true);
                break;
            case NDGame.Type.PROMOTION:
            case NDGame.Type.TRAINING:
                _viewSkill.SetActive(false);
                break;
        }

        _units = NDInventoryManager.Instance.GetMyUnit();
        NDUnit mainUnit = NDAccountManager.Instance.MainUser.MainUnit;
        if (mainUnit != null)
        {
            // Maps the main unit's id to a table position: "1st" gives 0 through "4th" gives 3,
            // and any other id gives 4. For example "3rd" gives 2, which is then used directly as
            // an index into _units.
            if (mainUnit.UnitId.CompareTo("1st") == 0)
            {
                _curIndex = 0;
            }
            else if (mainUnit.UnitId.CompareTo("2nd") == 0)
            {
                _curIndex = 1;
            }
            else if (mainUnit.UnitId.CompareTo("3rd") == 0)
            {
                _curIndex = 2;
            }
            else if (mainUnit.UnitId.CompareTo("4th") == 0)
            {
                _curIndex = 3;
            }
            else
            {
                _curIndex = 4;
            }
            // Invalidating first makes the table rebuild against the freshly loaded _units before
            // it flips to the main unit's cell.
            _tblView.invalidate();
            _tblView.RunFlip(_curIndex);
        }

        // In the world state the doll turns its back and the self-portrait is switched on, both
        // with 0.4 as the last argument; OnPause reverses both with the same argument.
        if (NDApplication.Instance.WorldState == NDWorldManager.State.WORLD)
        {
            NDDataManager<NDWorldManager>.Instance.MainDoll.Look(NDDoll.LookAt.BACK, 0.4f);
            NDDataManager<NDWorldManager>.Instance.SelfPortrait(true, 0.4f);
        }
    }

    public override void OnPause()
    {
        // Restores the doll only when the current layer is UI, and also covers the MAIN state,
        // which OnResume never changes.
        if (NDApplication.Instance.CurrentLayer == NDUIManager.Layer.UI)
        {
            if (NDApplication.Instance.WorldState == NDWorldManager.State.WORLD || NDApplication.Instance.WorldState == NDWorldManager.State.MAIN)
            {
                NDDataManager<NDWorldManager>.Instance.MainDoll.Look(NDDoll.LookAt.FORWARD, 0.4f);
                NDDataManager<NDWorldManager>.Instance.SelfPortrait(false, 0.4f);
            }
        }
    }

    protected override void appearAnimationFinished(Transform parent)
    {
        base.appearAnimationFinished(parent);
        // The tutorial receives the deck-entry event only while TutorialStep is above zero, and
        // only after the appear animation has finished.
        if (NDAccountManager.Instance.MainUser.TutorialStep > 0)
        {
            NDUIManager.Instance.TutorialView.EventListener("enter_story_deck");
        }
    }

    public void btnSelectTouch(int index)
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        // Index 1 is the previous-unit button and any other index moves to the next unit. Both
        // directions check bounds, so a flip never targets a position outside _units.
        if (index == 1)
        {
            if (_curIndex <= 0)
            {
                return;
            }
            int prev = _curIndex - 1;
            _tblView.RunFlip(prev);
        }
        else
        {
            int next = _curIndex + 1;
            if (next < _units.Length)
            {
                _tblView.RunFlip(next);
            }
        }
    }

    public void btnBackTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
        RemoveView();
    }

    public void btnGameTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.GAME_START);
        // Each callback ignores its status argument, so the scene load runs whenever the start
        // request calls back.
        NDSocketManager.Instance.Unsubscribe();
        NDGameManager game = NDGameManager.Instance;
        switch (game.GameType)
        {
            case NDGame.Type.CONCERT:
            case NDGame.Type.REHEARSAL:
                // Music games hand the blurred screen to the NDRGameLoading scene through a static
                // field. Promotion and training pass it straight to the mini loading scene.
                NDGameManager.Instance.StartMusicGame((status, json) =>
                {
                    NDSoundManager.Instance.StopBgm();
                    NDRGameLoadingScript.BluredScreenTexture = NDUIManager.Instance.GetBluredScreen();
                    NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
                    dSceneManager.LoadScene("NDRGameLoading", LoadSceneMode.Single);
                });
                break;
            case NDGame.Type.PROMOTION:
                NDGameManager.Instance.StartMiniGame((status, json) =>
                {
                    NDSoundManager.Instance.StopBgm();
                    NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
                    NDMiniLoadingScene.LoadLevel(NDUIManager.Instance.GetBluredScreen());
                });
                break;
            case NDGame.Type.TRAINING:
                NDGameManager.Instance.StartMiniGame((status, json) =>
                {
                    NDSoundManager.Instance.StopBgm();
                    NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
                    NDMiniLoadingScene.LoadLevel(NDUIManager.Instance.GetBluredScreen());
                });
                break;
        }
    }

    /// <summary>
    /// _units[index] is read without a bounds check, so callers must pass a valid index. The
    /// selection is stored before the null check, so a null slot clears SelectUnit and leaves the
    /// display as it was.
    /// </summary>
    public void SetCurUnit(int index)
    {
        NDUnit unit = _units[index];
        NDGameManager.Instance.SelectUnit = unit;
        if (unit == null)
        {
            return;
        }

        _curIndex = index;
        // Hides the left arrow at the first unit and the right arrow at the last. The first check
        // wins, so index 0 always shows the right arrow.
        if (_curIndex <= 0)
        {
            _btnLeft.SetActive(false);
            _btnRight.SetActive(true);
        }
        else if (_curIndex >= _units.Length - 1)
        {
            _btnLeft.SetActive(true);
            _btnRight.SetActive(false);
        }
        else
        {
            _btnLeft.SetActive(true);
            _btnRight.SetActive(true);
        }

        _txtUnitName.text = unit.UnitName;
        // Shows the unit's cost against the account's cost, for example "12 / 30".
        _txtUnitCost.text = unit.Cost + " / " + NDAccountManager.Instance.MainUser.Cost;
        _txtUnitLuck.text = unit.Luck.ToString();

        float[] pSkill = unit.PSkillStat;
        for (int i = 0; i < 3; ++i)
        {
            _txtUnitStat[i].text = unit.Stat[i].ToString();
            // Only positive passive bonuses get an explicit plus sign. For example 5 prints "+5%",
            // -3 prints "-3%" and 0 prints "0%".
            if (pSkill[i] > 0f)
            {
                _txtUnitPSkill[i].text = "+" + pSkill[i] + "%";
            }
            else
            {
                _txtUnitPSkill[i].text = pSkill[i] + "%";
            }
        }

        // Active skill bonuses always print with a leading plus, and ASkillStat must hold at least
        // three entries, one per skill row.
        WELTARENSkillStat[] aSkill = unit.ASkillStat;
        _txtUnitASkill_1[0].text = "+" + aSkill[0].Stat + "%";
        _txtUnitASkill_1[1].text = "+" + aSkill[0].Critical + "%";
        _txtUnitASkill_1[2].text = "+" + aSkill[0].Time + "S";
        _txtUnitASkill_2[0].text = "+" + aSkill[1].Stat + "%";
        _txtUnitASkill_2[1].text = "+" + aSkill[1].Critical + "%";
        _txtUnitASkill_2[2].text = "+" + aSkill[1].Time + "S";
        _txtUnitASkill_3[0].text = "+" + aSkill[2].Stat + "%";
        _txtUnitASkill_3[1].text = "+" + aSkill[2].Critical + "%";
        _txtUnitASkill_3[2].text = "+" + aSkill[2].Time + "S";

        NDInventoryManager.Instance.ChangeCostume(NDDataManager<NDWorldManager>.Instance.MainDoll, unit);

        // Walks the PART enum values, skipping NONE and ALL. Each cell is placed at x = -280 + 140
        // * value; for example value 2 sits at x 0. The same integer is passed to SetItem.
        foreach (int value in Enum.GetValues(typeof(NDInventoryManager.PART)))
        {
            NDInventoryManager.PART part = (NDInventoryManager.PART)value;
            if (part == NDInventoryManager.PART.NONE || part == NDInventoryManager.PART.ALL)
                continue;

            NDItemCell cell = null;
            // A cell is created only when the part has no entry yet, so later calls reuse one cell
            // per part.
            if (!_costumePart.TryGetValue(part, out cell))
            {
                cell = NDItemCell.Create(_itemCell, _itemEquip, new Vector2(-280 + 140 * value, 0f));
                _costumePart[part] = cell;
            }
            cell.SetItem(NDItemCell.CellType.EQUIP, value, 1f, unit.GetPart(part, false));
        }
    }

    /// <summary>
    /// One cell per owned unit, so _units must already have been loaded by OnResume when the table
    /// asks.
    /// </summary>
    public int GetCellCount()
    {
        return _units.Length;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public float GetCellHeight(int index)
    {
        return 0f;
    }

    public GameObject GetCell(int index)
    {
        // A new copy of the _cell template is made on every request, and it receives the index
        // rather than the unit.
        GameObject obj = GameObject.Instantiate<GameObject>(_cell);
        NDStoryDeckCell cell = obj.GetComponent<NDStoryDeckCell>();
        cell.SetCell(index);
        return obj;
    }

    /// <summary>
    /// A focus change is what refreshes the unit display, because it runs SetCurUnit for the
    /// focused index.
    /// </summary>
    public void FocusCellIndex(int index)
    {
        SetCurUnit(index);
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }
}
