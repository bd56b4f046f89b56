/*
 * Cell listing one song of a package, with its position and difficulty stars.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NDShopPackageDetailCell : dTableViewCell
{
	public TMPro.TextMeshProUGUI _txtIndex;
	public TMPro.TextMeshProUGUI _txtName;
	public GameObject _viewDifficulty;
	private int _index;
	private NDShopPackage _package;
	public RawImage _image;

	public void SetCell(int index, NDSong song)
	{
		this._index = index;
		this._txtName.text = song.Name;
		// The position is 1-based and padded to two digits: index 0 shows 01 and index 9 shows 10.
		if (index + 1 < 10)
		{
			this._txtIndex.text = "0" + (index + 1).ToString();
		}
		else
		{
			this._txtIndex.text = (index + 1).ToString();
		}
		// -1 means no stars. Otherwise one star prefab per level is added under _viewDifficulty,
		// keeping its local layout.
		if (song.Difficulty != -1)
		{
			for (int i = 1; i <= song.Difficulty; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/NDDifficultStar"));
				gameObject.transform.SetParent(this._viewDifficulty.transform, false);
			}
		}
	}

	public override void OnClick()
	{
	}
}
