/*
 * Fills a table with skill cells for one costume, each built by NDSkillCell from the costume and
 * the cell index, and forwards focus changes to whichever parent view owns the table.
 */
using UnityEngine;

public class NDAvatarSettingSkillView : MonoBehaviour, dTableViewDelegate {

    [Space (10f)]
    public GameObject _skillCell;
    public dTableView _tbl;

    private NDView _parentView;
    private NDCostume _item;

    public void SetInfo(NDView parentView, NDCostume item)
    {
        _parentView = parentView;
        _item = item;

        // SetInfo must run before the table builds cells, since GetCell reads _item.
        _tbl.Delegate = this;
        _tbl.invalidate ();
    }

    #region table
    public int GetCellCount()
    {
        // Always two skill cells, regardless of the costume.
        return 2;
    }

    public Rect GetCellRect()
    {
        return new Rect(0f, 0f, 720f, 114f);
    }
    public float GetCellHeight(int index)
    {
        return 0f;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = null;

        cell = Instantiate (_skillCell) as GameObject;
        NDSkillCell skillCell = cell.GetComponent<NDSkillCell> ();
        skillCell.Setinfo (index, _item);

        return cell;
    }

    public void FocusCellIndex(int index)
    {
        // Compares the parent's exact type, so only these two view classes receive SetSkillBtn;
        // any other parent is ignored.
        if (_parentView.GetType () == typeof(NDAvatarSettingView))
        {
            (_parentView as NDAvatarSettingView).SetSkillBtn (index);
        }
        else if (_parentView.GetType () == typeof(NDGachaShowView))
        {
            (_parentView as NDGachaShowView).SetSkillBtn (index);
        }
    }

    public void onCellClicked(dTableViewCell cell, int index){}
    #endregion
}
