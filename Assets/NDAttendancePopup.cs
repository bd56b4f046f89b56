/*
 * Shows the attendance reward calendar, with one slot per day holding its reward and a mark for
 * collected days. AddView fetches attendance data first when IsAni is false, otherwise it uses
 * what NDAccountManager already holds. initView then fills each slot's reward, and initAni sets
 * the marks from the current day. RemoveView clears NDAccountManager.Attend.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDAttendancePopup : NDView {
	
	public GameObject[] _viewAttendance;
	public TextMeshProUGUI _txtTime;
	public TextMeshProUGUI _txtDesc;
	public GameObject _itemCell;
	public GameObject _costCell;
	/// <summary>
	/// When true, data already held is shown without a fetch, and the current day's mark appears
	/// with a delay and animation.
	/// </summary>
	public bool IsAni;

	NDAttendance _attend;
	int _curAttendance;
	
	override protected void OnDestroy () {
		base.OnDestroy ();
		_txtTime = null;
		_txtDesc = null;
		_itemCell = null;
		_costCell = null;
		_attend = null;
		for(int i=0; i<_viewAttendance.Length; i++){
			_viewAttendance[i] = null;
		}
	}
	
	override public void AddView(GameObject parent){
		base.AddView (parent);

		if(IsAni == false){
			NDAccountManager.Instance.GetAttendance((int status, JObject json) => {
				if(status == 1){
					initView();	
					initAni();
				}
			});
		}else{
			initView();	
			initAni();
		}
		
	}
	
	void initView(){
		_attend = NDAccountManager.Instance.Attend;
		_curAttendance = _attend.CurDay;
		
		_txtTime.text = _attend.DayInfo;
		
		List<NDAttendanceDay> arrDay = _attend.ArrDay;
		// Slots match days by position. Each slot's viewItem child is emptied before its reward is
		// added, using the same three reward kinds as the achievement cell.
		for(int i=0; i<arrDay.Count; i++){
			GameObject parent = _viewAttendance[i];
			GameObject parent2 = parent.transform.FindChild("viewItem").gameObject;
			DestroyAllChild(parent2);

			NDAttendanceDay day = arrDay[i];
			if(day.Type == NDGift.Type.COSTUME){
				NDItemCell go = NDItemCell.Create(_itemCell, parent2, Vector2.zero);
				go.SetItem(NDItemCell.CellType.NONE, 0, 0.8f, day.Costume);
				go.transform.SetAsFirstSibling();
			}else if(day.Type == NDGift.Type.MATERIAL){
				NDItemCell go = NDItemCell.Create(_itemCell, parent2, Vector2.zero);
				go.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 0.8f, day.Material);
				go.SetMatCount(-1);
				go.transform.SetAsFirstSibling();
			}else{
				NDCostCell go = NDCostCell.Create(_costCell, parent2, Vector2.zero);
				go.SetItem(day.Type, 0, 0.8f, day.Img, day.Amount);
				go.transform.SetAsFirstSibling();
			}
		}
	}


	/// <summary>
	/// Marks each slot relative to CurDay. For example, with CurDay 2, slots 0 and 1 show the got
	/// mark and slot 2 gets it too, after 0.5 s with the scale animation when IsAni is set. Slots 3
	/// onward are darkened.
	/// </summary>
	void initAni(){
		int index = 0;
		foreach(GameObject parent in _viewAttendance){
			GameObject imgBlack = parent.transform.FindChild("imgBlack").gameObject;
			GameObject imgGet = parent.transform.FindChild("imgGet").gameObject;
			if(index < _curAttendance){
				imgBlack.SetActive(false);
				imgGet.SetActive(true);
			}else if(index == _curAttendance){
				imgBlack.SetActive(false);
				imgGet.SetActive(false);
				if(IsAni){
					StartCoroutine(dTimer.Start(0.5f, false, (int repeatCount, dTimer runTimer) => {
						imgGet.SetActive(true);
						imgGet.GetComponent<Animation>().Play("ani_scale");
					}));
				}else{
					imgGet.SetActive(true);
				}
			}else{
				imgBlack.SetActive(true);
				imgGet.SetActive(false);
			}
			index++;
		}
	}

	public override void RemoveView(){
		NDAccountManager.Instance.Attend = null;
		base.RemoveView();
	}

}
