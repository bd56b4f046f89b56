/*
 * Loads game banner images into a rolling view and a three-image finish view, then plays the
 * rolling animation before the story select screen. InitView fills _imgGames with one banner per
 * DicBanner entry plus an extra CONCERT banner. It fills the finish view with the games before, at
 * and after the current type, wrapping at the ends. Every finished load calls LoadImageCallback,
 * which starts the animation once 11 loads have reported. btnNextTouch then steps from the rolling
 * view to the finish view and, on the next tap, hands over to the parent's SELECT view.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;


public class NDStorySelectAniPopup : NDView
{
	public GameObject _viewSlot;
	public GameObject _viewSlotFinish;
	
	public UnityEngine.UI.Image [] _imgGames;
	public UnityEngine.UI.Image [] _imgGamesFinish;
	public UnityEngine.UI.Image _imgLight;
	
	public ParticleEmitter _ptcEffect;
	
	public TextMeshProUGUI _txtDesc;
	
	private NDStoryView _parent;
	
	private int _downImgCount = 0;
	private int _gameType;
	private int _step;
	
	public override void OnCreate()
	{
		_aniDirection = NDView.AnimationDirection.SCALE;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_viewSlot = null;
		_viewSlotFinish = null;
		_imgLight = null;
		_ptcEffect = null;
		_txtDesc = null;
		
		_parent = null;
	}
	
	public void InitView(NDStoryView parent, NDGift obj)
	{
		_parent = parent;
		_gameType = (int)NDGameManager.Instance.GameType;
		
		_viewSlot.SetActive(true);
		_viewSlotFinish.SetActive(true);
		
		Dictionary<NDGame.Type, string> dicBanner = _parent.Game.DicBanner;
		// Keys are read by casting each index to NDGame.Type, so DicBanner must hold enum values 0
		// to Count-1. _imgGames needs Count+1 entries for the extra CONCERT image below.
		for(int i=0;i<dicBanner.Count;i++)
		{
			_imgGames[i].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)i], new Vector2(_imgGames[i].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGames[i].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
		}
		_imgGames[dicBanner.Count].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[NDGame.Type.CONCERT], new Vector2(_imgGames[dicBanner.Count].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGames[dicBanner.Count].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
		
		
		// Finish slot 0 is the previous game and slot 2 the next; e.g. with 4 banners and type 3,
		// slot 0 gets 2, slot 2 wraps to 0 and slot 1 gets 3.
		if(_gameType > 0 && _gameType < dicBanner.Count)
		{
			_imgGamesFinish[0].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)(_gameType-1)], new Vector2(_imgGamesFinish[0].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[0].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
			
			int indexBefore = _gameType+1;
			if(indexBefore == dicBanner.Count)
			{
				indexBefore = 0;
			}
			
			_imgGamesFinish[2].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)indexBefore], new Vector2(_imgGamesFinish[2].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[2].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
			
		}else if(_gameType == 0){
			// Type 0 wraps back to the last banner for the previous slot.
			_imgGamesFinish[0].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)(dicBanner.Count-1)], new Vector2(_imgGamesFinish[0].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[0].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
			_imgGamesFinish[2].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)(_gameType+1)], new Vector2(_imgGamesFinish[2].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[2].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
		}
		else if(_gameType == dicBanner.Count)
		{
			// At the upper end, the next slot shows the CONCERT banner.
			_imgGamesFinish[0].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)(_gameType-1)], new Vector2(_imgGamesFinish[0].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[0].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
			_imgGamesFinish[2].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[NDGame.Type.CONCERT], new Vector2(_imgGamesFinish[2].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[2].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);
		}
		_imgGamesFinish[1].GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + dicBanner[(NDGame.Type)(_gameType)], new Vector2(_imgGamesFinish[1].GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth, _imgGamesFinish[1].GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight), LoadImageCallback);

	}
	
	void LoadImageCallback()
	{
		_downImgCount++;
		// The counter covers every LoadImageCallback call from InitView. The animation starts on
		// the 11th, and _step is set to 0 so the first tap shows the finish view.
		if(_downImgCount >= 11)
		{
			_step = 0;
			aniSlot();
		}
	}
	
	void aniSlot()
	{
		// InitView activated both views; the rolling phase hides the finish view until
		// btnNextTouch shows it again.
		_viewSlotFinish.SetActive(false);
		_viewSlot.SetActive(true);
		_viewSlot.GetComponent<Animation>().Play();
	}
	
	public void btnNextTouch()
	{
		// A tap at _step 0 swaps to the finish view with particles, and a tap at _step 1 closes
		// this popup and opens SELECT on the parent.
		if(_step == 0)
		{
			_step++;
			_ptcEffect.Emit();
			_viewSlot.SetActive(false);
			_viewSlotFinish.SetActive(true);
			_viewSlotFinish.GetComponent<Animation>().Play();
			
		} else if(_step == 1) {
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			RemoveViewImmediate();
			_parent.AddContents(NDStoryView.ViewType.SELECT);
		}
	}
}
