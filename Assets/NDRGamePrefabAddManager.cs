/*
 * Builds the game scene's layers at start. It initialises the preload manager, instantiates each
 * preloaded layer prefab under the panel with the same index, and gives layers 0 and 1 to
 * NDRGameScript as its stage. IS_TUTO_CLEAR decides whether the tutorial object is shown and which
 * layers are built. Each physics step hides the last two panels once the sound status is END. On
 * destroy it destroys every built layer, every panel and the tutorial object.
 */
using UnityEngine;

public class NDRGamePrefabAddManager : MonoBehaviour {
	
	public GameObject[] GamelayerPanel;

	public GameObject[] _gameLayer;

	public GameObject TutorialScriptObject;

	// Use this for initialization
	void Start () {

		if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR) {

			if(TutorialScriptObject != null){

				TutorialScriptObject.SetActive(false);
			}

		}else{

			if(TutorialScriptObject != null){
				
				TutorialScriptObject.SetActive(true);
			}
		
		}


		NDRPreLoadGameObjectManager.Instance.init ();
		

		_gameLayer = new GameObject[GamelayerPanel.Length];
		
		for(int i = 0; i < GamelayerPanel.Length; i++){

			if(NDRPreLoadGameObjectManager.Instance.layerPrefab[i] != null){


				if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR) {
				
					AddLayerPrefab(i);

				}else{

					// Before the tutorial is cleared only index 3 and indices from 5 up are built,
					// so slots 0, 1, 2 and 4 stay null, including both stage entries set below.
					if(i > 4 || i == 3){
					
						AddLayerPrefab(i);

					}
				}
			}
		}

		NDRGameScript.Instance.stage = new GameObject[2];
		NDRGameScript.Instance.stage[0] = _gameLayer[0];
		NDRGameScript.Instance.stage[1] = _gameLayer[1];
		
		
	}
	
	void FixedUpdate () {

		if(NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS == MSSound.SoundStatus.END){
		
			 if(GamelayerPanel.Length > 2){
				
				GamelayerPanel[GamelayerPanel.Length -2].gameObject.SetActive(false);
				GamelayerPanel[GamelayerPanel.Length -1].gameObject.SetActive(false);
				

			}
		}
	}
	
	void AddLayerPrefab(int i)
	{
		_gameLayer[i] = (GameObject)Instantiate(NDRPreLoadGameObjectManager.Instance.layerPrefab[i]);

		// Clearing the preload slot means a later build finds null there and skips that index.
		NDRPreLoadGameObjectManager.Instance.layerPrefab[i] = null;

		_gameLayer[i].SetActive(true);
		
		_gameLayer[i].transform.SetParent(GamelayerPanel[i].transform, false);
		
		if(i == 7){
			

			_gameLayer[i].transform.SetSiblingIndex(1);
			
		}
		
		dLog.Debug(_gameLayer[i].name + ","+ GamelayerPanel[i].name);
		

	}


	void OnDestroy (){


		for(int i = 0; i < _gameLayer.Length; i++){


			Destroy(_gameLayer[i]);

			_gameLayer[i] = null;
		
		}

		_gameLayer = null;

		for(int i = 0; i < GamelayerPanel.Length; i++){

			Destroy(GamelayerPanel[i]);

			GamelayerPanel[i] = null;
		}

		Destroy(TutorialScriptObject);

		TutorialScriptObject = null;
	}
}
