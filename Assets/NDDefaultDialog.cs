/*
 * A message dialog with a one-button or a two-button layout that reports the tapped choice to a
 * callback the caller supplies. Create either instantiates the prefab under a given parent, or
 * fetches the shared view from NDUIManager and adds it to the overlap canvas with scale animation;
 * SetValue then fills it. The dialog never closes by itself: the callback receives the dialog and
 * must call RemoveView.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDDefaultDialog : NDView
{
	public TextMeshProUGUI Descript;
	
	public GameObject _btnPanel1;
	public GameObject _btnPanel2;
	
	Action<NDDefaultDialog, bool> _action;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Descript = null;
		_btnPanel1 = null;
		_btnPanel2 = null;
		_action = null;
	}
	
	public void SetValue(string desc, Action<NDDefaultDialog, bool> action)
	{
		// Without the flag, the one-button layout is used.
		SetValue(desc, action, true);
	}

	public void SetValue(string desc, Action<NDDefaultDialog, bool> action, bool isOneBtn)
	{
		Descript.text = desc;
		_action = action;

		// Panel 2 is shown when isOneBtn is true, and panel 1 otherwise, so exactly one layout is
		// active.
		if (isOneBtn)
		{
			_btnPanel1.SetActive(false);
			_btnPanel2.SetActive(true);
		}
		else
		{
			_btnPanel1.SetActive(true);
			_btnPanel2.SetActive(false);
		}
	}

	#region static functions

	public static GameObject Create(RectTransform parent, string desc, Action<NDDefaultDialog, bool> action)
	{
		GameObject gameObject = Instantiate(Resources.Load<GameObject>("Prefab/View/NDDefaultDialog")) as GameObject;
		gameObject.transform.SetParent(parent, false);
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		gameObject.GetComponent<Image>().color = Color.black;
		gameObject.GetComponent<NDDefaultDialog>().SetValue(desc, action);
		return gameObject;
	}

	public static void Create(string desc, Action<NDDefaultDialog, bool> action)
	{
		NDDefaultDialog dlg = NDUIManager.Instance.FindView<NDDefaultDialog>("NDDefaultDialog");
		// The animation direction must be set before AddView; the text and callback are applied
		// once the view is attached.
		dlg._aniDirection = AnimationDirection.SCALE;
		dlg.AddView<NDDefaultDialog>(NDUIManager.Instance.Overlap_Canvas.gameObject, ref dlg);
		dlg.SetValue(desc, action);
	}

	public static void Create(string desc, bool isOneBtn, Action<NDDefaultDialog, bool> action)
	{
		NDDefaultDialog dlg = NDUIManager.Instance.FindView<NDDefaultDialog>("NDDefaultDialog");
		dlg._aniDirection = AnimationDirection.SCALE;
		dlg.AddView<NDDefaultDialog>(NDUIManager.Instance.Overlap_Canvas.gameObject, ref dlg);
		dlg.SetValue(desc, action, isOneBtn);
	}

	#endregion

	#region button events

	public void ButtonTapped(bool isOk)
	{
		// With no callback stored, a tap does nothing and the dialog stays open.
		if (_action != null)
			_action(this, isOk);
	}

	#endregion
}
