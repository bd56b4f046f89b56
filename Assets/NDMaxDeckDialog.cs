/*
 * Dialog shown when the costume inventory is full. Either button closes it and opens the avatar
 * view in UI_Content. With isStyle false the view opens with the avatar list popup, and with
 * isStyle true it opens with no popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ----------------------------------------------

public class NDMaxDeckDialog : NDView {

	// Event -----------------------------------
	public void ButtonTapped(bool isStyle) {

		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
		
		RemoveView();
		NDAvatarView view = NDUIManager.Instance.FindView<NDAvatarView>("NDAvatarView");

		if(isStyle == false){
			NDAvatarListView listView = NDUIManager.Instance.FindView<NDAvatarListView>("NDAvatarListView");
			view.AddRootViewWithPopup(NDUIManager.Instance.UI_Content, listView);
		}else {
			view.AddRootViewWithPopup(NDUIManager.Instance.UI_Content, null);
		}

	}
}
