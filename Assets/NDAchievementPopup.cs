/*
 * Shows a table of achievements with their progress and rewards, and lets the player claim a
 * finished one. NDAchievementPopup fetches the list from NDAccountManager in AddView, stores it,
 * and invalidates the dTableView. The table then asks the popup, as its delegate, for a count and
 * for cells, and GetCell fills each cloned row through NDAchievementCell.SetCell. Each cell
 * registers itself on its NDAchievement, so NotifyRefresh redraws the row and NotifyDestroy
 * removes it. A claim goes from the cell's button through ReceiveAchivement to the popup's
 * UpdateAchievementComplete, which drops or replaces the achievement and shows the gift animation
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using VoxelBusters.NativePlugins;

/// <summary>
/// One row of the achievement table. It keeps the index and achievement it was last bound to, so
/// that a refresh notification can redraw it with the same data.
/// </summary>
public class NDAchievementCell : dTableViewCell {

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

	int _index;
	NDAchievement _achievement;

	/// <summary>
	/// Binds the row to an achievement and redraws every part of it, so it can be called again on
	/// refresh. AddComponent is what routes the achievement's refresh and destroy notifications to
	/// this cell, and OnDestroy undoes it.
	/// </summary>
	public void SetCell(int index, NDAchievement achievement) {
		_index = index;
		_achievement = achievement;
		_achievement.AddComponent(this);

		_txtName.text = achievement.Gift.GetGiftName();
		_txtDesc.text = achievement.Desc;
		_txtProgress.text = achievement.Current.ToString() + " / " + achievement.Goal.ToString();
		// Fill ratio is current over goal. For example, 3 of 5 gives 0.6 for the progress bar.
		float progress = (float)achievement.Current / (float)achievement.Goal;
		_prgProgress.fillAmount = progress;

		// There are three states. Claimable shows an active button. Not claimable with current
		// equal to goal hides the button and shows the got mark. Anything else shows a
		// non-interactive button under the dark overlay.
		if(achievement.ReciveEnabled){
            _imgGet.gameObject.SetActive(false);
            _imgBlack.gameObject.SetActive(false);
			_btnOk.interactable = true;
            _btnOk.gameObject.SetActive(true);
			_btnOk.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
			_txtBtnOk.text = "受け取る";
			_txtStatus.text = "クリア！";
        }else if(achievement.ReciveEnabled == false && achievement.Current == achievement.Goal){
            _btnOk.gameObject.SetActive(false);
            _imgGet.gameObject.SetActive(true);
            _imgBlack.gameObject.SetActive(false);
            _btnOk.gameObject.SetActive(false);
            _txtBtnOk.text = "受け取る";
            _txtStatus.text = "クリア！";
		}else{
            _imgGet.gameObject.SetActive(false);
            _imgBlack.gameObject.SetActive(true);
			_btnOk.interactable = false;
            _btnOk.gameObject.SetActive(true);
			_btnOk.GetComponent<Image>().material = Resources.Load<Material>("UI/Material/UIGradient_Color_3");
			_txtBtnOk.text = "進行中";
			_txtStatus.text = "進行中";
		}

		// The reward preview is rebuilt from empty on each call, so repeated refreshes don't stack
		// icons.
		DestroyAllChild(_viewItem);

		NDGift gift = achievement.Gift;
		// Costumes and materials use the item-cell template. Every other gift type is shown with
		// its image and amount through the cost-cell template.
		if(gift.GiftType == NDGift.Type.COSTUME){
			NDItemCell go = NDItemCell.Create(_itemCell, _viewItem, Vector2.zero);
			go.SetItem(NDItemCell.CellType.NONE, 0, 0.8f, gift.Costume);
		}else if(gift.GiftType == NDGift.Type.MATERIAL){
			NDItemCell go = NDItemCell.Create(_itemCell, _viewItem, Vector2.zero);
			go.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 0.8f, gift.Material);
			go.EnableMatName(false);
			go.SetMatCount(-1);
		}else{
			NDCostCell go = NDCostCell.Create(_costCell, _viewItem, Vector2.zero);
			go.SetItem(gift.GiftType, 0, 0.8f, gift.Img, gift.Amount);
			go.transform.SetAsFirstSibling();
		}
	}
	
	/// <summary>
	/// Called through the bound achievement's NotifyRefresh. Because GetType is compared exactly,
	/// only a source whose runtime type is NDAchievement itself redraws the row.
	/// </summary>
	protected override void notifyRefresh(object source){
		if(source.GetType() == typeof(NDAchievement)){
			SetCell(_index, _achievement);
		}
	}
	
	/// <summary>
	/// Destroying the GameObject leads to OnDestroy, which unregisters this cell from the
	/// achievement.
	/// </summary>
	protected override void notifyDestroy(object source){
		if(source.GetType() == typeof(NDAchievement)){
			GameObject.Destroy(gameObject);
		}
	}

	/// <summary>
	/// The server result is passed to the owning popup, reached through _parent.Delegate, only when
	/// status is 1.
	/// </summary>
	public void btnOkTouch(){
		NDAccountManager.Instance.ReceiveAchivement(_achievement, (int status, JObject json, NDAchievement achievement) => {
			if(status == 1){
                NDAchievementPopup view = _parent.Delegate as NDAchievementPopup;
				view.UpdateAchievementComplete(json, achievement);
			}
		});
	}
	
	public override void OnClick () {
	}

	/// <summary>
	/// Unregisters from the achievement so later notifications don't reach a destroyed cell. The
	/// null check covers a cell that was never bound.
	/// </summary>
	protected override void OnDestroy() {
		if(_achievement != null){
			_achievement.RemoveComponent(this);
		}
		base.OnDestroy();
	}
}

public class NDAchievementPopup : NDView, dTableViewDelegate {

	/// <summary>
	/// Received from the account manager, replaced wholesale on each fetch, and cleared on destroy.
	/// </summary>
	List<NDAchievement> _arrAchievement;

	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
	public GameObject _cell;

	[Space(5)]
	public Image _imgGameCenter;
	public Sprite _spAndroid;
	public Sprite _spIos;

	/// <summary>
	/// Set by the menu button and read in RemoveView's callback to open the quest popup after
	/// closing.
	/// </summary>
	bool _goQuest;

	override protected void OnDestroy () {
		base.OnDestroy ();
		_tblView = null;
		_cell = null;
		_imgGameCenter = null;
		_spAndroid = null;
		if(_arrAchievement != null){
		    _arrAchievement.Clear();
            _arrAchievement = null;
		}
	}

	/// <summary>
	/// The delegate is set before Init. The table is invalidated only when the list arrives in the
	/// callback, because GetCellCount and GetCell read _arrAchievement.
	/// </summary>
	public override void AddView(GameObject parent){
		base.AddView (parent);

		_imgGameCenter.sprite = _spAndroid;

		_goQuest = false;

		_tblView.Delegate = this;
		_tblView.Init();

		NDAccountManager.Instance.GetAchivement((int status, JObject json, List<NDAchievement> list) => {
			if(_arrAchievement != null){
				_arrAchievement.Clear();
			}
			_arrAchievement = list;
			_tblView.invalidate();
		});
	}

	/// <summary>
	/// Closing waits for an inventory fetch. base.RemoveView and the optional switch to the quest
	/// popup run only inside its callback.
	/// </summary>
	public override void RemoveView(){
		NDInventoryManager.Instance.GetInventory((int status, JObject json) => {

			base.RemoveView();

			if(_goQuest){
				NDQuestPopup view = NDUIManager.Instance.FindView<NDQuestPopup>("NDQuestPopup");
				view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			}

		});
	}

	/// <summary>
	/// The json remove flag decides the outcome. If set, the matching achievement is destroyed and
	/// its cell removes itself; otherwise it is overwritten from json's replace object and
	/// refreshed. The gift comes from a clone taken before either change, so the reward popup shows
	/// what was just claimed, not the replacement's gift.
	/// </summary>
	public void UpdateAchievementComplete(JObject json, NDAchievement achievement){

		bool result = json["remove"].Value<bool>();

		foreach(NDAchievement node in _arrAchievement) {
			
			if(node.Id == achievement.Id){
				NDAchievement copyAch = achievement.Clone() as NDAchievement;
				
				List<NDGift> arrGift = new List<NDGift>();
				arrGift.Add(copyAch.Gift);

				if(result == true){
					achievement.NotifyDestroy();
				}else{
					achievement.SetValue(json["replace"].Value<JObject>());
					achievement.NotifyRefresh();
				}

				NDGiftAniPopup view = NDUIManager.Instance.FindView<NDGiftAniPopup>("NDGiftAniPopup");
				view.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
				view.InitView(arrGift, null);
			}
		}
	}

	public void btnMenuTouch(){
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		_goQuest = true;
		RemoveViewImmediate();
	}

	/// <summary>
	/// Opens the achievements screen of the native game services. If the local user is not signed
	/// in, it signs in first, and a successful sign-in is stored in PlayerPrefs under
	/// pref_gameservice_login.
	/// </summary>
	public void btnGameCenterTouch(){
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		if(NPBinding.GameServices.LocalUser.IsAuthenticated == false){
			NPBinding.GameServices.LocalUser.Authenticate ((bool success, string _error_) => {
				if(success){
					PlayerPrefs.SetInt("pref_gameservice_login", 1);
					// Show achievements screen once user is authenticated successfully
					dLog.Debug("[GameServices] Sign-in Successfully.");
					NPBinding.GameServices.ShowAchievementsUI((string _error) => {
					});
				}else{
					dLog.Debug("[GameServices] Sign-in Failed with error.\n" + _error_);
				}
			});
		}else{
			NPBinding.GameServices.ShowAchievementsUI((string _error) => {
			});
		}
	}

	#region TableViewDelegate

	public int GetCellCount()
	{
		return _arrAchievement.Count;
	}
	
	/// <summary>
	/// Gets the cell rect.
	/// </summary>
	/// <returns>The cell rect.</returns>
	public Rect GetCellRect(){
		// Every row uses the rect of the _cell template.
		RectTransform rtf = _cell.GetComponent<RectTransform>() as RectTransform;
		return rtf.rect;
	}
	
	/// <summary>
	/// Gets the height of the cell.
	/// </summary>
	/// <returns>The cell height.</returns>
	/// <param name="index">Index.</param>
	public float GetCellHeight(int index){
		return 0;
	}

	/// <summary>
	/// Gets the cell.
	/// </summary>
	/// <returns>The cell.</returns>
	/// <param name="index">Index.</param>
	public GameObject GetCell(int index){
		// Each call instantiates a fresh copy of the template and binds it to the achievement at
		// that index.
		GameObject go = GameObject.Instantiate(_cell) as GameObject;
		NDAchievementCell cell = go.GetComponent<NDAchievementCell>();

		cell.SetCell(index, _arrAchievement[index]);

		return go;
	}

	public void FocusCellIndex(int index){
		
	}
	
	public void onCellClicked(dTableViewCell cell, int index){
		
	}

	#endregion
}
