/*
 * Shows a short tap effect wherever a new touch lands, and asks for confirmation before quitting
 * when Escape is pressed. Start caches the UI cameras and canvases and makes one hidden clone of
 * each effect prefab. Update checks Escape and the touch phases each frame. AddTouchEff moves both
 * clones onto the front-most active canvas and restarts the AniTouch coroutine that flashes them.
 * The same two clones serve every tap, so a new tap cancels the animation still running for the
 * previous one.
 */
using UnityEngine;
using System.Collections;

public class NDTouch : MonoBehaviour {

	public GameObject _touchEffect;
	public GameObject _touchEffect2;
	private GameObject _uiCanvas;
	private GameObject _uiDialog;
	private GameObject _uiOverLap;
	private RectTransform _canvasRectTop;
	private RectTransform _canvasRectDialog;
	private RectTransform _canvasRectOverLap;
	private bool _isAction;
	private bool _isExit;
	private GameObject _touchObj;
	private GameObject _touchObj2;

	/// <summary>
	/// NDUIManager.Instance must already hold its cameras and canvases here, because every later
	/// method uses only the cached references; passing false to SetParent keeps each clone's
	/// prefab-local layout.
	/// </summary>
	void Start() {
		_uiCanvas = NDUIManager.Instance.UI_Camera.gameObject;
		_uiDialog = NDUIManager.Instance.Dialog_Camera.gameObject;
		_uiOverLap = NDUIManager.Instance.Overlap_Camera.gameObject;
		_canvasRectTop = NDUIManager.Instance.Top_Canvas.transform as RectTransform;
		_canvasRectDialog = NDUIManager.Instance.Dialog_Canvas.transform as RectTransform;
		_canvasRectOverLap = NDUIManager.Instance.Overlap_Canvas.transform as RectTransform;

		_touchObj = Instantiate(_touchEffect);
		_touchObj.transform.SetParent(_canvasRectTop, false);
		_touchObj.gameObject.SetActive(false);

		_touchObj2 = Instantiate(_touchEffect2);
		_touchObj2.transform.SetParent(_canvasRectTop, false);
		_touchObj2.gameObject.SetActive(false);
	}

	void Update() {

		// _isExit stops a second dialog from stacking while one is open; the callback clears it
		// whether the user confirms or cancels.
		if(_uiCanvas.activeSelf && Input.GetKeyDown(KeyCode.Escape) && NDHttpPost._isConnectRemove && NDUIManager.Instance.UIEventSystem.enabled &&
			NDAccountManager.Instance.MainUser.TutorialStep == 0 && !_isExit) {
			_isExit = true;
			NDDefaultDialog.Create("アプリを終了しますか？", false, (dlg, isOk) => {
				_isExit = false;
				dlg.RemoveView();
				if(isOk) {
					Application.Quit();
				}
			});
		}

		// Every touch that began this frame calls AddTouchEff, so with two new fingers in one
		// frame the effect ends up at the later one.
		int i = 0;
		int loopTo = Input.touchCount;
		while (i < loopTo) {
			Touch touch = Input.GetTouch(i++);
			switch (touch.phase) {
				case TouchPhase.Began:
					AddTouchEff(touch.position);
					break;
			}
		}
	}

	/// <summary>
	/// Canvas priority is overlap, then dialog, then top. The screen position is converted to
	/// canvas-local coordinates through that canvas's camera, then back to world space with
	/// TransformPoint so transform.position can be set. StopAllCoroutines runs first so an older
	/// AniTouch cannot hide the effect partway through the new one.
	/// </summary>
	public void AddTouchEff(Vector2 position) {
		StopAllCoroutines();
		Vector2 touchObjPos;

		// overlap camera touch
		if (_uiOverLap.activeSelf) {
			// Each branch sets its own fixed layer number together with the parent canvas and the
			// camera used for the conversion.
			_touchObj.layer = 13;
			_touchObj2.layer = 13;
			_touchObj.transform.SetParent(_canvasRectOverLap, false);
			_touchObj2.transform.SetParent(_canvasRectOverLap, false);

			RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRectOverLap, position, NDUIManager.Instance.Overlap_Camera, out touchObjPos);
			_touchObj.transform.position = _canvasRectOverLap.TransformPoint(touchObjPos);
			_touchObj2.transform.position = _canvasRectOverLap.TransformPoint(touchObjPos);

			// dialog camera touch
		} else if(_uiDialog.activeSelf) {
			_touchObj.layer = 8;
			_touchObj2.layer = 8;
			_touchObj.transform.SetParent(_canvasRectDialog, false);
			_touchObj2.transform.SetParent(_canvasRectDialog, false);

			RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRectDialog, position, NDUIManager.Instance.Dialog_Camera, out touchObjPos);
			_touchObj.transform.position = _canvasRectDialog.TransformPoint(touchObjPos);
			_touchObj2.transform.position = _canvasRectDialog.TransformPoint(touchObjPos);

			// ui camera touch
		} else {
			_touchObj.layer = 9;
			_touchObj2.layer = 9;
			_touchObj.transform.SetParent(_canvasRectTop, false);
			_touchObj2.transform.SetParent(_canvasRectTop, false);

			RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRectTop, position, NDUIManager.Instance.Top_Camera, out touchObjPos);
			_touchObj.transform.position = _canvasRectTop.TransformPoint(touchObjPos);
			_touchObj2.transform.position = _canvasRectTop.TransformPoint(touchObjPos);
		}

		StartCoroutine(AniTouch(_touchObj, _touchObj2));
	}
		
	/// <summary>
	/// Hides both clones, waits 0.1 s, shows them for 0.5 s, then hides them again; one tap
	/// therefore takes 0.6 s in total.
	/// </summary>
	IEnumerator AniTouch(GameObject touch1, GameObject touch2) {
		touch1.SetActive(false);
		touch2.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		touch1.SetActive(true);
		touch2.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		touch1.SetActive(false);
		touch2.SetActive(false);
	}  
}
