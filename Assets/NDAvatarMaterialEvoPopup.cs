/*
 * Asks whether to trade a stack of one material for one unit of the next tier, and performs the
 * trade. SetInfo shows the current material and its successor side by side. The confirm button
 * calls UpgradeMaterial and, on success, makes the owning NDAvatarMaterialListView redraw its grid
 * before this popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDAvatarMaterialEvoPopup : NDView {

	[Space(10)]
	public GameObject _itemCell;
	public TextMeshProUGUI _txtDesc;

	private NDItemCell _matCell1;
	private NDItemCell _matCell2;

	private NDMaterial _material;
	private NDAvatarMaterialListView _matListView;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_itemCell = null;
		_txtDesc = null;

		_matCell1 = null;
		_matCell2 = null;

		_material = null;
		_matListView = null;
	}

	public void SetInfo(NDAvatarMaterialListView matListView, NDMaterial material)
	{
		_matListView = matListView;
		_material = material;

		// The fields are stored even when material is null, but then no cells or text are set up.
		if (material == null)
		{
			return;
		}

		if (_matCell1 == null)
		{
			_matCell1 = NDItemCell.Create(_itemCell, gameObject, new Vector2(-175, 73));
		}

		_matCell1.SetItem(NDItemCell.CellType.MATERIAL, 0, 1.0f, material);

		NDMaterial nextMaterial = null;

		// A material whose NextMat is SUPER trades into the first SUPER entry. Otherwise Grade is
		// used as the list index of the next grade, so Grade 1 picks matList[1], and grade 3 gets
		// no lookup.
		if ( material.NextMat == MATERIAL_TYPE.SUPER)
		{
			List<NDMaterial> matList = NDInventoryManager.Instance.Material[MATERIAL_TYPE.SUPER.ToString()];
			nextMaterial = matList[0];
		}else
		{
			List<NDMaterial> matList = NDInventoryManager.Instance.Material[material.Type.ToString()];
			if (material.Grade != 3)
			{
				nextMaterial = matList[material.Grade];
			}
		}
		
		if (_matCell2 == null)
		{
			_matCell2 = NDItemCell.Create(_itemCell, gameObject, new Vector2(175, 73));
		}

		_matCell2.SetItem(NDItemCell.CellType.MATERIAL, 0, 1.0f, nextMaterial);
		_matCell2.SetMatCount(1);

		_txtDesc.text = string.Format("({0} {1}個) を ({2} １つ) に交換しますか？",
			material.Name, material.EvolveCount, nextMaterial.Name);
	}

	public void OnClickBtn(int index)
	{
		switch (index)
		{
		case 0:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			RemoveView();
			break;

		default://진화버튼
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

				NDInventoryManager.Instance.UpgradeMaterial(_material, delegate(int status, JObject json) 
				{
					if (status == 1)
					{
						//갱신
						_matListView.SetMatInfo();
					}
					// The popup closes whatever the status.
					RemoveView();
				});
			}
			break;
		}
	}
}
