/*
 * Gives the scene's result, pause, setting, sync and continue panels to the shared NDRGameScript
 * instance at start, then hides each one that is assigned. The game script can then reach them
 * through its own fields. On destroy only this component's fields are cleared, and the references
 * copied into NDRGameScript stay set.
 */
using UnityEngine;

public class NDRGameDialogControl : MonoBehaviour {

	public GameObject _gameResultPanel;
	public GameObject _gamePausePanel;
	public GameObject _gameSettingPanel;
	public GameObject _gameSyncPanel;
	public GameObject _gameContinuePanel;


	// Use this for initialization
	void Start () {

		NDRGameScript.Instance._gameResultPanel = _gameResultPanel;
		NDRGameScript.Instance._gamePausePanel = _gamePausePanel;
		NDRGameScript.Instance._gameSettingPanel = _gameSettingPanel;
		NDRGameScript.Instance._gameSyncPanel = _gameSyncPanel;
		NDRGameScript.Instance._gameContinuePanel = _gameContinuePanel;


		// Each panel is checked first because an unassigned slot is also passed on, as null.
		if(_gameResultPanel != null){


			NDRGameScript.Instance._gameResultPanel.SetActive(false);
		}


		if(_gamePausePanel != null){
			
			
			NDRGameScript.Instance._gamePausePanel.SetActive(false);
		}

		
		if(_gameSettingPanel != null){
			
			
			NDRGameScript.Instance._gameSettingPanel.SetActive(false);
		}

		if(_gameSyncPanel != null){
			
			
			NDRGameScript.Instance._gameSyncPanel.SetActive(false);
		}

		if(_gameContinuePanel != null){
					
					
					NDRGameScript.Instance._gameContinuePanel.SetActive(false);
		}


	}

	void OnDestroy()
	{

		_gameResultPanel = null;
		_gamePausePanel = null;
		_gameSettingPanel = null;
		_gameSyncPanel = null;
		_gameContinuePanel = null;


	}

}
