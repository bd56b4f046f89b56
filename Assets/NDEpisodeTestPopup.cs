/*
 * A test popup that starts a story episode picked by button name. Two tabs select act 1 or act 2
 * and swap the visible episode view. A tap derives an episode id from the button's name and posts
 * it with the current act. An accepted reply is loaded as a new game story, and the game scene is
 * started.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class NDEpisodeTestPopup : NDView
{
	public Button _btnAct1;
	public Button _btnAct2;
	public GameObject _viewAct1;
	public GameObject _viewAct2;
	
	private int _act = 1;

	public override void AddView(UnityEngine.GameObject parent)
	{
		base.AddView (parent);
		
		_act = 1;
		// Every AddView resets the popup to act 1, so a reopened popup does not keep the previous
		// tab.
		btnMenuTouch(_act);
	}

	#region UI

	public void btnMenuTouch(int index)
	{
		// Any index other than 1 selects act 2. The active tab's button is disabled.
		if (index == 1)
		{
			_viewAct1.SetActive(true);
			_viewAct2.SetActive(false);
			_btnAct1.interactable = false;
			_btnAct2.interactable = true;
		}
		else
		{
			_viewAct1.SetActive(false);
			_viewAct2.SetActive(true);
			_btnAct1.interactable = true;
			_btnAct2.interactable = false;
		}
		
		_act = index;
	}

	public void btnNormalTouch(GameObject button)
	{
		string episode = button.name;
		// For example, a button named storyNormal1-3 gives the episode id 1_3.
		episode = episode.Replace("storyNormal", string.Empty);
		episode = episode.Replace("-", "_");
		dLog.Debug(episode);
		httpEpisode(episode);
	}

	public void btnJcTouch(GameObject button)
	{
		string episode = button.name;
		episode = episode.Replace("storyJc", string.Empty);
		episode = episode.Replace("-", "_");
		dLog.Debug(episode);
		httpEpisode(episode);
	}

	public void btnEndTouch(GameObject button)
	{
		string episode = button.name;
		// Here the prefix becomes ex, so storyEnd2-1 gives ex2_1.
		episode = episode.Replace("storyEnd", "ex");
		episode = episode.Replace("-", "_");
		dLog.Debug(episode);
		httpEpisode(episode);
	}

	public void btnCloseTouch()
	{
		RemoveViewBackSound();
		RemoveView();
	}

	#endregion

	#region http

	private void httpEpisode(string epi)
	{
		JObject jobj = new JObject();
		jobj["act"] = _act;
		jobj["episode"] = epi;
		NDHttpPost.Post("startstorytest2" , jobj, delegate(int status, JObject json) {
			// Status -100 is handled like success. The result's ending flag is forced to true
			// before the NDGameStory is built from it.
			if (status == 1 || status == -100)
			{
				json["result"]["ending"] = true;
				NDGameManager.Instance.GameStory = new NDGameStory();
				NDGameManager.Instance.GameStory.SetValue(json["result"].Value<JObject>());
				NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
				NDStoryScene.LoadLevel(NDUIManager.Instance.GetBluredScreen());
			}
		});
	}

	#endregion
}
