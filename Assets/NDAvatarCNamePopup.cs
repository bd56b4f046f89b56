/*
 * Popup for renaming a unit. It shows the current name as the placeholder and sends the typed text
 * through NDInventoryManager; when the reply status is 1 it tells the owning NDAvatarSettingView
 * and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDAvatarCNamePopup : NDView
{
	[Space(10)]
	public InputField _inputField;
	public Text _txtPlaceholder;

	private NDAvatarSettingView _avatarSettingView;
	private NDUnit _unit;

	#region NDView
	protected override void OnDestroy()
	{
		base.OnDestroy();

		_inputField = null;
		_txtPlaceholder = null;
		_avatarSettingView = null;
		_unit = null;
	}
	#endregion

	public void SetInfo(NDAvatarSettingView avatarSettingView, NDUnit unit)
	{
		_inputField.text = string.Empty;

		_avatarSettingView = avatarSettingView;
		_unit = unit;

		_txtPlaceholder.text = unit.UnitName;
	}

	public void OnClickBtn(int index)
    {
        // Index 0 is cancel; every other index submits the name.
        if (index == 0)
        {
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			RemoveView();
		}
        else
        {
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			NDInventoryManager.Instance.ChangeUnitName(_unit, _inputField.text, (status, json) =>
			{
				// Any status other than 1 leaves the popup open with the typed text intact.
				if (status == 1)
				{
					{
						_avatarSettingView.ReceivedName();
						RemoveView();
					}
				}
			});
		}
	}
}
