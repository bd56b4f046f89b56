/*
 * Table cell for one daily mission. SetCell shows the gift name, description, progress count and
 * bar, a status-dependent button state, and a reward icon, and calls AddComponent on the mission
 * with this cell. notifyRefresh re-runs SetCell with the stored index and mission, and OnDestroy
 * removes the cell from the mission. The OK button asks the account manager to claim the reward
 * and, on success, passes the returned mission to the owning NDQuestPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ----------------------------------------------

public class NDQuestCell : dTableViewCell {

	// Field -----------------------------------
	public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtDesc;
    
    public TextMeshProUGUI _txtStatus;
    public TextMeshProUGUI _txtProgress;

	public TextMeshProUGUI _txtBtnOk;

    public Image _prgProgress;

    public Image _imgGet;
    public Image _imgBlack;

    public Button _btnOk;

    public GameObject _viewItem;
    public GameObject _itemCell;
    public GameObject _costCell;
    // ------------------------------------------

    private int 		_index;
	/// <summary>
	/// Kept so notifyRefresh and btnOkTouch use the mission last passed to SetCell.
	/// </summary>
	private NDDailyMission 	_mission;

	// Init ------------------------------------
	public void SetCell(int index, NDDailyMission mission) {
		_index = index;
		_mission = mission;
		_mission.AddComponent(this);
		
		_txtName.text = mission.Gift.GetGiftName();
        _txtDesc.text = mission.Desc;

        _txtProgress.text = mission.Current.ToString() + " / " + mission.Goal.ToString();
        // Float division: a Current of 3 with a Goal of 5 fills 0.6 of the bar. Unity clamps
        // fillAmount to 0 to 1, so a Current above Goal shows a full bar.
        float rate = (float)mission.Current / (float)mission.Goal;
        _prgProgress.fillAmount = rate;

        // ReceiveStatus 1 hides the button and shows the received mark. Status 2 enables the
        // button with the claim material. Any other value shows the dark overlay and a disabled
        // button.
        if (mission.ReceiveStatus == 1) {
            _btnOk.gameObject.SetActive(false);
            _imgGet.gameObject.SetActive(true);
            _imgBlack.gameObject.SetActive(false);

            _txtStatus.text = "COMPLETE";
        } else if (mission.ReceiveStatus == 2) { 
            _imgGet.gameObject.SetActive(false);
            _imgBlack.gameObject.SetActive(false);
            _btnOk.interactable = true;
            _btnOk.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");

            _txtBtnOk.text = "受け取る";
            _txtStatus.text = "受け取る";
        } else {
            _imgGet.gameObject.SetActive(false);
            _imgBlack.gameObject.SetActive(true);
            _btnOk.interactable = false;
            _btnOk.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_3");

            _txtBtnOk.text = "進行中";
            _txtStatus.text = "進行中";
        }

		// Clears the previous reward icon so repeated SetCell calls leave only one.
		DestroyAllChild(_viewItem);

		NDGift gift = mission.Gift;
        // Costumes and materials use the item cell template. Every other gift type uses the cost
        // cell, built from its image and amount and moved to first sibling.
        if (gift.GiftType == NDGift.Type.COSTUME) {
			NDItemCell itemCell = NDItemCell.Create(_itemCell, _viewItem, new Vector2(0.0f, 0.0f));
			itemCell.SetItem(NDItemCell.CellType.NONE, 0, 0.8f, gift.Costume);
        } else if (gift.GiftType == NDGift.Type.MATERIAL) {
			NDItemCell giftCell = NDItemCell.Create(_itemCell, _viewItem, new Vector2(0.0f, 0.0f));
            giftCell.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 0.8f, gift.Material);
            giftCell.EnableMatName(false);
            giftCell.SetMatCount(-1);
        } else {
			NDCostCell itemCell = NDCostCell.Create(_costCell, _viewItem, new Vector2(0.0f, 0.0f));
            itemCell.SetItem(gift.GiftType, 0, 0.8f, gift.Img, gift.Amount);
            itemCell.transform.SetAsFirstSibling();
        }
    }

    // Event -----------------------------------
    protected override void notifyRefresh(object source) {
		// Re-renders from the stored index and mission. Other source types are ignored.
		if (source.GetType() == typeof(NDDailyMission)) SetCell(_index, _mission);
	}

    // Button Event -----------------------------
    public void btnOkTouch() {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // On status 1, the table's delegate is cast to NDQuestPopup, so this cell assumes it sits
        // in a quest popup's table.
        NDAccountManager.Instance.ReceiveDailyMission(_mission, (status, json, mission) => {
            if (status == 1) {
                NDQuestPopup popup = _parent.Delegate as NDQuestPopup;
                popup.UpdateMissionComplete(mission);
            }
        });
    }

	public override void OnClick() {
	}

	protected override void OnDestroy() {
		// The null check covers a cell destroyed before SetCell ever ran.
		if (_mission != null) _mission.RemoveComponent(this);
		base.OnDestroy();
	}
}
