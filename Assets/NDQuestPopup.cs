/*
 * Daily mission popup. AddView makes it the table's delegate and refills the table once the
 * mission list arrives, with each row an NDQuestCell. After a successful claim,
 * UpdateMissionComplete marks the mission received, shows a success dialog and plays the gift
 * animation. RemoveView drops the list, reloads the inventory, and only then removes the view. It
 * opens the achievement popup when _goAchievement is set, which btnAchievementTouch does before
 * RemoveViewImmediate.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

// ----------------------------------------------

public class NDQuestPopup : NDView, dTableViewDelegate {

	// Field -----------------------------------
	private List<NDDailyMission> _arrMission;

	[Header("TableView")]
	[Space(5)]
	public dTableView	_tblView;
	public GameObject	_cell;

    // Init ------------------------------------
    private bool _goAchievement;

    protected override void OnDestroy() {
		base.OnDestroy();
		_tblView = null;
		_cell = null;
		if (_arrMission != null) {
			_arrMission.Clear();
			_arrMission = null;
		}
	}

	public override void AddView(GameObject parent) {
        base.AddView(parent);

        _goAchievement = false;

		_tblView.Delegate = this;
		// GetCellCount returns 0 until the callback below sets _arrMission, so the table starts
		// empty.
		_tblView.Init();

		NDAccountManager.Instance.GetDailyMission((status, json, list) => {
			_arrMission = list;
			_tblView.Delegate = this;
			_tblView.invalidate();
		});
	}

	public override void RemoveView() {
		// The list is dropped at once, but the view is removed only after the inventory request
		// returns.
		if (_arrMission != null) {
			_arrMission.Clear();
			_arrMission = null;
		}

        NDInventoryManager.Instance.GetInventory((status, json) => {
            base.RemoveView();

            if (_goAchievement) {
                NDAchievementPopup popup = NDUIManager.Instance.FindView<NDAchievementPopup>("NDAchievementPopup");
                popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            }
        });
    }

    // Event -----------------------------------
    public void UpdateMissionComplete(NDDailyMission mission) {
        // Matches by Id, so the argument mission is the one updated, not the stored entry. The
        // clone taken before the status change supplies the gift shown in the popup.
        foreach (NDDailyMission savedMission in _arrMission) {
            if (savedMission.Id == mission.Id) {
                NDDailyMission giftMission = mission.Clone() as NDDailyMission;
                List<NDGift> arr = new List<NDGift>();
                arr.Add(giftMission.Gift);

                // NotifyRefresh follows the status change so listeners such as
                // NDQuestCell.notifyRefresh can redraw with status 1.
                mission.ReceiveStatus = 1;
                mission.NotifyRefresh();
                NDDefaultDialog.Create("MISSION SUCCESS\n", true, (dlg, isOk) => {
                    dlg.RemoveView();
                });

                NDGiftAniPopup popup = NDUIManager.Instance.FindView<NDGiftAniPopup>("NDGiftAniPopup");
                // The gift animation goes on Overlap_Canvas rather than Dialog_Canvas.
                popup.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
                popup.InitView(arr, null);
            }
        }
    }

	// Button Event ----------------------------
	public void btnAchievementTouch() {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // The flag is set before removal so the close path can open the achievement popup.
        _goAchievement = true;
        RemoveViewImmediate();
    }

	// TableView dataSource ---------------------
	public int GetCellCount() {
		if (_arrMission == null) return 0;
		return _arrMission.Count;
	}

	public Rect GetCellRect() {
		return _cell.GetComponent<RectTransform>().rect;
	}

	public float GetCellHeight(int index) {
		return 0;
	}

	public GameObject GetCell(int index) {
		GameObject cell = GameObject.Instantiate(_cell);
		NDQuestCell cellData = cell.GetComponent<NDQuestCell>();
		cellData.SetCell(index, _arrMission[index]);

		return cell;
	}

	public void FocusCellIndex(int index) {
	}

	public void onCellClicked(dTableViewCell cell, int index) {
	}
}
