/*
 * A sort popup that reports the chosen sort field and direction through a callback. Create fetches
 * the shared view, places it on the dialog canvas and stores the callback. Each up or down button
 * casts its index to SORTING, closes the popup and invokes the callback with isUp true or false.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDAvatarRangePopup : NDView {

	private System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> _action;

	public static void Create(System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> action)
	{
		NDAvatarRangePopup popup = NDUIManager.Instance.FindView<NDAvatarRangePopup>("NDAvatarRangePopup");
		popup.AddView<NDAvatarRangePopup>(NDUIManager.Instance.Dialog_Canvas.gameObject, ref popup);

		popup.SetInfo(action);
	}

	public void SetInfo(System.Action<NDAvatarRangePopup, NDInventoryManager.SORTING, bool> action)
	{
		_action = action;
	}

	public void OnClickBack()
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
		// Back closes the popup without invoking the callback, so the caller's sort fields stay as
		// they were.
		RemoveView();
	}

	public void OnClickUp(int index)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		RemoveView();

		NDInventoryManager.SORTING sorting = (NDInventoryManager.SORTING)index;


		if (_action != null)
		{
			_action(this, sorting, true);
		}
	}


	public void OnClickDown(int index)
	{
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		RemoveView();

		NDInventoryManager.SORTING sorting = (NDInventoryManager.SORTING)index;


		if (_action != null)
		{
			_action(this, sorting, false);
		}
	}
}
