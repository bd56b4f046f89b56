/*
 * Shows fan progress and the stage outcome after a story game. AddView hides the bottom and
 * continue areas and clears the continue item list. When the appear animation ends, the result is
 * read from NDGameManager and init builds the step row and banner, then picks the clear, fail or
 * plain branch. AniStart then animates the fan counter and bar from Fan.First to Fan.Second, with
 * Fan.Third as the full value. The clear and fail animations switch input off, and their callbacks
 * switch it back on; the fail callback also reveals the continue area and fills it. btnRetryTouch
 * and btnStartTouch decide what runs next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDStoryResultScoreView : NDView
{
	private NDStoryView _parent;
	
	public GameObject _viewProgress;
	public GameObject _viewFan;
	public GameObject _viewBottom;
	public GameObject _viewContinueBtn;
	public GameObject _viewContinue;
	public GameObject _viewExpItems;
	
	public NDStorySelectBannerView _viewBanner;
	public GameObject _viewAniStageClear;
	public GameObject _viewAniStageFail;

	public TextMeshProUGUI _txtFanNext;
	public TextMeshProUGUI _txtFanCur;
	
	public UnityEngine.UI.Image _prgFan;
	
	public Sprite _spIconPlus;
	
	private NDResult _result;
	
	[Space(5)]
	public GameObject _itemCell;
	
	public NDStoryView Parent 
	{ 
		set{ _parent = value; }
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_parent = null;
		_viewProgress = null;
		_viewFan = null;
		_viewBanner = null;
		_viewAniStageClear = null;
		_viewAniStageFail = null;
		
		_viewContinueBtn = null;
		_viewContinue = null;
		_viewExpItems = null;
		
		_txtFanNext = null;
		_txtFanCur = null;
		
		_prgFan = null;
		
		_result = null;
	}
    
    private void init()
	{
		_txtFanNext.GetComponent<dTMNum>().InitNumber(0);
		_txtFanCur.GetComponent<dTMNum>().InitNumber(_result.Fan.First);
		// The bar fraction is the fan count over Fan.Third; e.g. 30 of 120 gives 0.25.
		_prgFan.fillAmount = (float)_result.Fan.First / (float)_result.Fan.Third;
		
		
		_viewBanner.InitView();
		
		int totalStep = _parent.Game.Step.Second;
		int curStep = _parent.Game.Step.First;
		
		// Icons are named imgProgress1 to imgProgressN so the current step can be found by name
		// below; the last one gets the plus sprite.
		for(int i=1;i<=totalStep;i++)
		{
			GameObject img = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/NDStorySelectProgress")) as GameObject;
			img.name = "imgProgress" + i.ToString();
			img.transform.SetParent(_viewProgress.transform, false);
			
			if(i == totalStep)
			{
				img.GetComponent<UnityEngine.UI.Image>().sprite = _spIconPlus; 
			}
		}
		
		
		// curStep must lie between 1 and totalStep, or FindChild finds no icon to highlight.
		UnityEngine.UI.Image imgProgressCur = _viewProgress.transform.FindChild("imgProgress" + curStep.ToString()).GetComponent<UnityEngine.UI.Image>();
		imgProgressCur.transform.FindChild("imgEffect").gameObject.SetActive(true);
		
		
		// The clear animation plays only for ACT_1 with no failed scene and a successful result.
		// FailedScene 1 plays the fail animation, and any other case shows the bottom area with
		// neither animation.
		if(_parent.Game.GameType == NDGame.Type.ACT_1 && _parent.Game.Result.FailedScene == 0 && _parent.Game.Result.Success == true)
		{
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.ENCHANT);
			_viewBottom.SetActive(true);
			_viewAniStageClear.SetActive(true);
			_viewAniStageFail.SetActive(false);
			
			NDUIManager.Instance.UIEventSystem.enabled = false;
			
			_viewAniStageClear.GetComponent<dAnimation>().AniCallBack = delegate(int index) {
				NDUIManager.Instance.UIEventSystem.enabled = true;
			};
		}
		else if(_parent.Game.Result.FailedScene == 1)
		{
			_viewAniStageClear.SetActive(false);
			_viewAniStageFail.SetActive(true);
			
			NDUIManager.Instance.UIEventSystem.enabled = false;
			
			// When the fail animation ends, input returns, the fail view hides, and the continue
			// offer with its item list appears.
			_viewAniStageFail.GetComponent<dAnimation>().AniCallBack = delegate(int index) {
				NDUIManager.Instance.UIEventSystem.enabled = true;
				_viewAniStageFail.SetActive(false);
				
				//StageScoreに再挑戦
				_viewContinue.SetActive(true);
				_viewContinueBtn.SetActive(true);
				
				StartCoroutine(createContinueItems());
			};
		}else{
			_viewBottom.SetActive(true);
			_viewAniStageClear.SetActive(false);
			_viewAniStageFail.SetActive(false);
		}
	}
	
	private IEnumerator createContinueItems()
	{
		RemoveAllChild(_viewExpItems);
		
		List<NDItem> arrContinueItems = _result.ContinueItems;
		
		int i=0;
		foreach(NDItem item in arrContinueItems)
		{
			// At most 10 cells are shown. Only costume items are parented under _viewExpItems,
			// each 0.1 seconds after the previous one, so childCount grows only for costumes.
			if(_viewExpItems.transform.childCount >= 10)
			{
				break;
			}
			
	        GameObject cellObj = GameObject.Instantiate(_itemCell) as GameObject;
	        NDItemCell cell = cellObj.GetComponent<NDItemCell>();
	        
	        if(item is NDCostume)
			{
				yield return new WaitForSeconds(0.1f);
				
				cell.SetItem(NDItemCell.CellType.LIST, true, 0, 1f, item as NDCostume);
	            cell.transform.SetParent(_viewExpItems.transform, false);
			}
			
	        i++;
		}
	}
		
	public override void AddView (GameObject parent)
	{
		base.AddView (parent);
		
		RemoveAllChild(_viewExpItems);
		
		_viewBottom.SetActive(false);
		
		_viewContinue.SetActive(false);
		_viewContinueBtn.SetActive(false);
	}
	
	protected override void appearAnimationFinished(UnityEngine.Transform parent)
	{
		base.appearAnimationFinished(parent);
		
		_result = NDGameManager.Instance.Result;
		
		init();
		
		// A zero-delay timer started as a coroutine, so AniStart runs through dTimer after init
		// has set the starting values.
		StartCoroutine(dTimer.Start(.0f, false, delegate(int repeatCount, dTimer runTimer) {
			AniStart();
		}));
	}
	
	public void AniStart()
	{
		_txtFanCur.GetComponent<dTMNum>().StartAnimation(_result.Fan.Second);
		_txtFanNext.GetComponent<dTMNum>().StartAnimation(_result.Fan.Third);
		
		float fanPercent = (float)_result.Fan.Second / (float)_result.Fan.Third;
		
		_prgFan.GetComponent<dAnimation>().ProgressTo(.5f, fanPercent, iTween.EaseType.easeInOutQuad);
	}
	
	public void btnStartTouch()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		
		// A failed scene replays the game scene over a blurred screenshot. Otherwise the next game
		// is requested, and its callback either switches the parent to the bonus view for
		// DAILYBONUS or returns to the main world.
		if (_parent.Game.Result.FailedScene == 1) 
		{
			NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
			NDStoryScene.LoadLevel(NDUIManager.Instance.GetBluredScreen());
			
		} else {
			NDGameManager.Instance.StartGame(delegate(int status, JObject json) {
				if(NDGameManager.Instance.GameType == NDGame.Type.DAILYBONUS)
				{
					_parent.AddRootView(NDUIManager.Instance.UI_Content);
					_parent.InitView(NDStoryView.ViewType.BONUS);
				}else{
					_parent.RemoveViewImmediate();
					
					NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
					
					NDUIManager.Instance.StartMain(null);
				}
			});
		}
	}
	
	public void btnRetryTouch(bool isRetry)
	{
		if(isRetry)
		{
			// A retry needs at least 50 Cash. Otherwise a dialog offers the shop, which opens only
			// after the shop list has loaded, and the dialog is removed whichever button was
			// pressed.
			if(50 <= NDAccountManager.Instance.MainUser.Cash)
			{
				NDGameManager.Instance.RetryConcert(delegate (int status, JObject json) {
					// On status 1, input is switched off and the fan counter and bar roll back to
					// Fan.First over one second; after that the parent's RetryStadium coroutine
					// runs.
					if (status == 1)
					{
						NDUIManager.Instance.UIEventSystem.enabled = false;
						
						_txtFanCur.GetComponent<dTMNum>().StartAnimation(_result.Fan.First);
						
						float fanPercent = (float)_result.Fan.First / (float)_result.Fan.Third;
						
						_prgFan.GetComponent<dAnimation>().ProgressTo(1f, fanPercent, iTween.EaseType.easeInOutQuad);
						
						dTimer.Timer(1f, false, delegate(int repeatCount, dTimer runTimer) {
							_parent.StartCoroutine(_parent.RetryStadium(this));
						});
					}
				});
			}else{
				
				NDDefaultDialog.Create("ジェムが不足しています。\n購入しますか?", false, delegate(NDDefaultDialog dlg, bool isOk) {
					if(isOk == true)
					{
						NDShopManager.Instance.GetShopList(delegate (int status, JObject json) {
							NDShopView shop = NDUIManager.Instance.FindView<NDShopView>("NDShopView");
							shop.AddView(NDUIManager.Instance.UI_Content, 2, true);
						});
					}
					dlg.RemoveView();
				});
			}
		}else{
			// Declining the retry reloads the game scene the same way a failed-scene start does.
			NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
			NDStoryScene.LoadLevel(NDUIManager.Instance.GetBluredScreen());
		}
	}
	
}
