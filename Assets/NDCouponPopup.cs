/*
 * A popup whose OK button sends the input field's text to NDAccountManager.ChangeNick, and closes
 * only when the callback reports status 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class NDCouponPopup : NDView
{
	public InputField _editCoupon;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_editCoupon = null;
	}

	#region Button

	public void btnOkTouch()
	{
		NDAccountManager.Instance.ChangeNick(_editCoupon.text, delegate(int status, JObject json) {
			if (status == 1) {
				RemoveView();
			}
		});
	}

	#endregion
}
