/*
 * Fills a banner panel with the current game's image, its name or act and episode names, and its
 * clear marks. OnCreate looks up the child objects by fixed names, so it must run before InitView.
 * InitView reads NDGameManager's story data and the clear log JSON. ACT_1 and ACT_2 show only the
 * normal mark, moved to the S mark's spot and driven by "episode"; other types show both marks,
 * driven by the "stage" flags. A first-clear flag plays the get animation and is written back as
 * false into the log object.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDStorySelectBannerView : NDView
{
    private GameObject _viewDesc;
    private GameObject _viewGameNClear;
    private GameObject _viewGameSClear;
    private GameObject _viewTag;
    private UnityEngine.UI.Image _imgGame;
    private NDGameManager _game;
	
	#region CONSTRUCTOR
	
	public override void OnCreate()
    {
        _aniEnable = false;

        _viewDesc = transform.FindChild("viewDesc").gameObject;
        _viewGameNClear = transform.FindChild("viewNClear").gameObject;
        _viewGameSClear = transform.FindChild("viewSClear").gameObject;
        _viewTag = transform.FindChild("viewTag").gameObject;
        _imgGame = transform.FindChild("imgGame").GetComponent<UnityEngine.UI.Image>();
    }
	public void InitView()
    {
        _game = NDGameManager.Instance;
        NDGameStory gameStory = _game.GameStory;
        JObject jsonClear = NDGameManager.Instance.JsonClearLog;
       
		// banner
		_imgGame.GetComponent<dSprite>().
			LoadNetImage(dHttpPost.ASSET_CDN + _game.GameBannerUrl(), 
			new Vector2(_imgGame.rectTransform.rect.width, _imgGame.rectTransform.rect.height));
        
		// desc
		TextMeshProUGUI txtDesc = _viewDesc.transform.FindChild("txtDesc").GetComponent<TextMeshProUGUI>();
		// This is the default label; act games overwrite it with the act name below.
		txtDesc.text = _game.GameName;
		
		GameObject lineCenter = _viewDesc.transform.FindChild("lineCenter").gameObject;
		TextMeshProUGUI txtEpisode = _viewDesc.transform.FindChild("txtEpisode").GetComponent<TextMeshProUGUI>();

		// mark
		UnityEngine.UI.Image imgBlack = _viewGameNClear.transform.FindChild("imgBlack").GetComponent<UnityEngine.UI.Image>();
		UnityEngine.UI.Image imgGet = _viewGameNClear.transform.FindChild("imgGet").GetComponent<UnityEngine.UI.Image>();
        if(_game.GameType == NDGame.Type.ACT_1 || _game.GameType == NDGame.Type.ACT_2)
        {
            _viewGameSClear.SetActive(false);
            _viewGameNClear.SetActive(true);
            // With the S mark hidden, the normal mark takes its place.
            _viewGameNClear.GetComponent<RectTransform>().localPosition = _viewGameSClear.GetComponent<RectTransform>().localPosition;
			
            imgBlack.gameObject.SetActive(jsonClear["episode"].Value<bool>());
            imgGet.gameObject.SetActive(jsonClear["episode"].Value<bool>());
			// The get animation starts half a second later. Clearing the flag keeps later InitView
			// calls on the same log object from replaying it.
			if(jsonClear["normalFirstClear"].Value<bool>() == true)
			{
				dTimer.Timer(.5f, false, delegate(int repeatCount, dTimer runTimer) {
					imgGet.GetComponent<Animation>().Play();
				});
				jsonClear["normalFirstClear"] = false;
			}
			
            lineCenter.SetActive(true);
            txtEpisode.gameObject.SetActive(true);
            txtDesc.text = gameStory.ActName;
            txtEpisode.text = gameStory.EpisodeName;
        }
        else
        {
			_viewGameSClear.SetActive(true);
            _viewGameNClear.SetActive(true);
			
			Vector3 localPos = new Vector3();
			localPos = _viewGameNClear.GetComponent<RectTransform>().localPosition;
			// Only x changes; y and z keep their layout values.
			localPos.x = 154f;
			_viewGameNClear.GetComponent<RectTransform>().localPosition = localPos;
			
            imgBlack.gameObject.SetActive(jsonClear["stage"]["normal"].Value<bool>());
            imgGet.gameObject.SetActive(jsonClear["stage"]["normal"].Value<bool>());
			if(jsonClear["normalFirstClear"].Value<bool>() == true)
			{
				// The lambda captures the variable, not its value, and imgGet is reassigned to the
				// S mark below. This copy keeps the delayed animation on the normal mark.
				UnityEngine.UI.Image imgGetNormal = imgGet;
				dTimer.Timer(.5f, false, delegate(int repeatCount, dTimer runTimer) {
					imgGetNormal.GetComponent<Animation>().Play();
				});
				jsonClear["normalFirstClear"] = false;
			}

			imgBlack = _viewGameSClear.transform.FindChild("imgBlack").GetComponent<UnityEngine.UI.Image>();
			imgGet = _viewGameSClear.transform.FindChild("imgGet").GetComponent<UnityEngine.UI.Image>();

            imgBlack.gameObject.SetActive(jsonClear["stage"]["S_grade"].Value<bool>());
            imgGet.gameObject.SetActive(jsonClear["stage"]["S_grade"].Value<bool>());
			
			// The S-grade get animation plays at once, without the half-second delay used for the
			// normal mark.
			if(jsonClear["sFirstClear"].Value<bool>() == true)
			{
				imgGet.GetComponent<Animation>().Play();
				jsonClear["sFirstClear"] = false;
			}
			
            lineCenter.SetActive(false);
            txtEpisode.gameObject.SetActive(false);
        }
    }
	
	#endregion
}
