/*
 * Shows the reward screen after a story game: a coin total, experience counters, an experience bar
 * and a table of dropped items. AddView takes the result from the parent's game and the drop list
 * from NDGameManager, and registers itself as the table's delegate. It then sets the starting
 * values through init and, one second later, runs AniStart, which animates from the First (before)
 * values to the Second (after) ones. On a level-up, input is switched off when the appear
 * animation ends. It is switched back on only after the bar has cycled and the level-up popup is
 * shown. Parent must be set before AddView, and btnOkTouch picks the next screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDStoryResultItemView : NDView, dTableViewDelegate
{
	private NDStoryView _parent;
	
	public GameObject _viewExp;
	public TextMeshProUGUI _txtCoin;
	
	public TextMeshProUGUI _txtExpCur;
	public TextMeshProUGUI _txtExpRemain;
	
	public UnityEngine.UI.Image _prgExp;
	private List<NDItem> _arrItem;
	
	private NDResult _result;
	
	[Space(5)]
	public dTableView _tblView;
	
	public GameObject _cell;
	
	public NDStoryView Parent 
	{ 
		set{ _parent = value; }
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_parent = null;
		_viewExp = null;
		_txtCoin = null;
		_txtExpCur = null;
		_txtExpRemain = null;
		_prgExp = null;
		_result = null;
		_tblView = null;
		_cell = null;
		_arrItem = null;
	}
	
	protected override void appearAnimationFinished(UnityEngine.Transform parent)
	{
		base.appearAnimationFinished(parent);
		
		// _result is assigned in AddView, so this relies on AddView having run first; input stays
		// off until the level-up sequence in AniStart turns it back on.
		if(_result.IsLevelup == true)
		{
			NDUIManager.Instance.UIEventSystem.enabled = false;
		}
		
		//チュートリアル2回目
		if (NDAccountManager.Instance.MainUser.TutorialStep == 3) 
		{
			NDUIManager.Instance.TutorialView.EventListener("step2-23");		
		}
	}
		
	public override void AddView (GameObject parent)
	{
		base.AddView (parent);
				
		_result = _parent.Game.Result;
		
		// Assigned before the table is wired up because GetCellCount and GetCell read this list.
		_arrItem = NDGameManager.Instance.Result.DropItems;
		
		_tblView.Delegate = this;
		_tblView.invalidate();
		
		init();
		
		dTimer.Timer(1f, false, delegate(int repeatCount, dTimer runTimer) {
			AniStart();
		});
	}
	
	private void init()
	{
		int curExp = _result.Exp.First;
		int curExpStart = _result.LevelTable[_result.Level.First.ToString()]["start"].Value<int>();
		int curExpEnd = _result.LevelTable[_result.Level.First.ToString()]["end"].Value<int>();
	   
		// Fraction of the way through the starting level's band; e.g. start 100, end 300 and exp
		// 150 give 0.25, and the current counter starts at 50.
		float expPercent = (float)(curExp - curExpStart) / (float)(curExpEnd - curExpStart);
		
		_txtCoin.GetComponent<dTMNum>().InitNumber(0);
		_txtExpCur.GetComponent<dTMNum>().InitNumber(curExp-curExpStart);
		_txtExpRemain.GetComponent<dTMNum>().InitNumber(0);
		_prgExp.fillAmount = expPercent;
	}
	
	public void AniStart()
	{
		int curExp = _result.Exp.Second;
		int curExpStart = _result.LevelTable[_result.Level.Second.ToString()]["start"].Value<int>();
		int curExpEnd = _result.LevelTable[_result.Level.Second.ToString()]["end"].Value<int>();
		// Experience still needed to reach the end of the final level's band; e.g. band 300 to 600
		// with exp 450 gives 150 remaining, 150 shown as current and a 0.5 bar.
		int expRemain = curExpEnd - _result.Exp.Second;
		
		_txtCoin.GetComponent<dTMNum>().StartAnimation(_result.Gold);
		_txtExpCur.GetComponent<dTMNum>().StartAnimation(curExp - curExpStart);
		_txtExpRemain.GetComponent<dTMNum>().StartAnimation(expRemain);
		
		float expPercent = (float)(curExp - curExpStart) / (float)(curExpEnd - curExpStart);
		dLog.Debug("expPercent : " + expPercent + ", curExp : " + curExp + ", curExpEnd : " + curExpEnd + ", curExpStart : " + curExpStart);
		
		if(_result.IsLevelup == true)
		{
			//レベルアップあり
			int levelGap = _result.Level.Second - _result.Level.First;
			
			// The first pass fills the bar over half a second. The repeating one-second timer
			// below then empties it and refills it while repeatCount is below levelGap, so the
			// number of full bars follows the gained levels.
			_prgExp.GetComponent<dAnimation>().ProgressTo(.5f, 1f, iTween.EaseType.easeInOutQuad);
			
			StartCoroutine(dTimer.Start(1f, true, delegate(int repeatCount, dTimer runTimer) {
				_prgExp.fillAmount = 0f;
				if(repeatCount < levelGap)
				{
					_prgExp.GetComponent<dAnimation>().ProgressTo(.5f, 1f, iTween.EaseType.easeInOutQuad);
				}else{
					dLog.Debug("runTimer.Stop()");
					dLog.Debug("expPercent : " + expPercent + ", curExp : " + curExp + ", curExpEnd : " + curExpEnd + ", curExpStart : " + curExpStart);
					// After the last full bar, the bar settles on the fraction within the new
					// level and the repeating timer stops; half a second later input returns and
					// the level-up popup opens.
					_prgExp.GetComponent<dAnimation>().ProgressTo(.5f, expPercent, iTween.EaseType.easeInOutQuad);
					
					runTimer.Stop();
					
					dTimer.Timer(.5f, false, delegate(int repeatCount2, dTimer runTimer2) {
						if(_result.IsLevelup == true)
						{
							NDUIManager.Instance.UIEventSystem.enabled = true;
							NDLevelupAniPopup popup = NDUIManager.Instance.FindView<NDLevelupAniPopup>("NDLevelupAniPopup");
							popup.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
						}
					});
				}
			}));
			
		}else{
			//レベルアップなし
			_prgExp.GetComponent<dAnimation>().ProgressTo(.5f, expPercent, iTween.EaseType.easeInOutQuad);
		}
	}
		
	public void btnOkTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		
		// Lucky drops take priority, a challenge game goes straight back to the main world, and
		// any other game moves on to the score view.
		if(_parent.Game.Result.DicDropLucky != null && _parent.Game.Result.DicDropLucky.Count > 0)
		{
			_parent.AddContents(NDStoryView.ViewType.RESULT_ITEM_LUCKY);
		}else if(NDGameManager.Instance.IsChallengeGame == true){
			
			NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
			
			NDUIManager.Instance.StartMain(null);
		}else{
			_parent.AddContents(NDStoryView.ViewType.RESULT_SCORE);
		}
	}
	
	public int GetCellCount()
	{
		// Stays null until AddView runs, so the table sees no rows before then.
		if(_arrItem == null)
			return 0;
		
		return _arrItem.Count;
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
		GameObject cellObj = GameObject.Instantiate(_cell) as GameObject;
		NDItemCell cell = cellObj.GetComponent<NDItemCell>();
		
		NDItem item = _arrItem[index];
		
		// These are exact type checks, so a subclass of NDCostume or NDMaterial matches neither
		// branch. Material cells hide the name and show the stack count instead.
		if(item.GetType() == typeof(NDCostume))
		{
			cell.SetItem(NDItemCell.CellType.NONE, index, 1f, item as NDCostume);
		}else if(item.GetType() == typeof(NDMaterial))
		{
			cell.SetItem(NDItemCell.CellType.MATERIAL, index, 1f, item as NDMaterial);
			cell.EnableMatName(false);
			cell.SetMatCount((item as NDMaterial).Count);
		}
       	return cellObj;
    }
	public void FocusCellIndex(int index)
	{

	}
	public void onCellClicked(dTableViewCell cell, int index)
	{

	}
}
