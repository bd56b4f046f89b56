/*
 * Lays out the materials as a fixed grid of item cells and opens NDAvatarMaterialEvoPopup when one
 * is tapped. SetMatInfo reads the inventory manager's Material dictionary by key. It expects at
 * least one SUPER entry, three NONE entries, and two entries for each of CASUAL, GORGEOUS, MODE,
 * PREMIUM and STREET. It runs on AddView and again from the popup after a successful upgrade,
 * reusing the cells created on the first pass.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDAvatarMaterialListView : NDView {

	[Space(10)]
	public GameObject _layerMat;
	public GameObject _itemCell;

	private NDItemCell _mat1;
	/// <summary>
	/// A row of three cells for NONE; _mat3 to _mat7 are two-cell columns for the other types.
	/// </summary>
	private NDItemCell[] _mat2 = new NDItemCell[3];
	private NDItemCell[] _mat3 = new NDItemCell[2];
	private NDItemCell[] _mat4 = new NDItemCell[2];
	private NDItemCell[] _mat5 = new NDItemCell[2];
	private NDItemCell[] _mat6 = new NDItemCell[2];
	private NDItemCell[] _mat7 = new NDItemCell[2];

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_layerMat = null;
		_itemCell = null;

		_mat1 = null;
		for (int i = 0; i < 3; ++i)
		{
			_mat2[i] = null;
		}

		for (int i = 0; i < 2; ++i)
		{
			_mat2[i] = null;
			_mat3[i] = null;
			_mat4[i] = null;
			_mat5[i] = null;
			_mat6[i] = null;
			_mat7[i] = null;
		}
	}
	public override void AddView(GameObject parent)
	{
		base.AddView(parent);

		SetMatInfo();
	}

	public void SetMatInfo()
	{
		// One handler shared by all cells reads the material from the tapped cell. It stops for a
		// null material or one whose EvolveCount is -1, so those get no trade popup.
		NDItemCell.didBtnCallBack callBack = (NDItemCell cell)=>{
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

			NDMaterial material = cell.Item as NDMaterial;

			if (material == null || material.EvolveCount == -1)
			{
				return;
			}

			NDAvatarMaterialEvoPopup view = NDUIManager.Instance.FindView<NDAvatarMaterialEvoPopup>("NDAvatarMaterialEvoPopup");
			view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			view.SetInfo(this, material);
		};

		//슈퍼 희귀
		Dictionary<string, List<NDMaterial>> matDic = NDInventoryManager.Instance.Material;
		List<NDMaterial> materialSuper = matDic["SUPER"];

		if (_mat1 == null)
		{
			// Cells are created only when missing, so calling SetMatInfo again just rebinds the
			// items and the handler.
			_mat1 = NDItemCell.Create(_itemCell, _layerMat, new Vector2(-257, 246));
		}
		_mat1.SetItem(NDItemCell.CellType.MATERIAL_LIST, 0, 0.9f, materialSuper[0]);
		_mat1.SetBtnAction(callBack);

		//일반
		List<NDMaterial> materialNone = matDic["NONE"];
		for (int i = 0; i < 3; ++i)
		{
			if (_mat2[i] == null)
			{
				// NONE cells sit in one row at y 85, stepping 130 to the right, so x is -257, -127
				// and 3.
				_mat2[i] = NDItemCell.Create(_itemCell, _layerMat, new Vector2(-257 + (130 * i), 85));
			}
			// The index argument continues from the SUPER cell's 0: NONE uses 1 to 3, CASUAL uses
			// 4 and 5, and so on.
			_mat2[i].SetItem(NDItemCell.CellType.MATERIAL_LIST, 1 + i, 0.9f, materialNone[i]);
			_mat2[i].SetBtnAction(callBack);

		}

		//casual
		List<NDMaterial> materialCasual = matDic["CASUAL"];
		for (int i = 0; i < 2; ++i)
		{
			if (_mat3[i] == null)
			{
				// Each type fills one column, and the columns step 130 across from x -257 to 263.
				// The two grades stack at y -237 and -76, the second 161 above the first.
				_mat3[i] = NDItemCell.Create(_itemCell, _layerMat, new Vector2(-257, -237 + (161 * i)));
			}
			_mat3[i].SetItem(NDItemCell.CellType.MATERIAL_LIST, 4 + i, 0.9f, materialCasual[i]);
			_mat3[i].SetBtnAction(callBack);
		}

		//gorgeous
		List<NDMaterial> materialGorgeous = matDic["GORGEOUS"];
		for (int i = 0; i < 2; ++i)
		{
			if (_mat4[i] == null)
			{
				_mat4[i] = NDItemCell.Create(_itemCell, _layerMat, new Vector2(-127, -237 + (161 * i)));
			}
			_mat4[i].SetItem(NDItemCell.CellType.MATERIAL_LIST, 6 + i, 0.9f, materialGorgeous[i]);
			_mat4[i].SetBtnAction(callBack);
		}

		//mode
		List<NDMaterial> materialMode = matDic["MODE"];
		for (int i = 0; i < 2; ++i)
		{
			if (_mat5[i] == null)
			{
				_mat5[i] = NDItemCell.Create(_itemCell, _layerMat, new Vector2(3, -237 + (161 * i)));
			}
			_mat5[i].SetItem(NDItemCell.CellType.MATERIAL_LIST, 8 + i, 0.9f, materialMode[i]);
			_mat5[i].SetBtnAction(callBack);
		}

		//premium
		List<NDMaterial> materialPremium = matDic["PREMIUM"];
		for (int i = 0; i < 2; ++i)
		{
			if (_mat6[i] == null)
			{
				_mat6[i] = NDItemCell.Create(_itemCell, _layerMat, new Vector2(133, -237 + (161 * i)));
			}
			_mat6[i].SetItem(NDItemCell.CellType.MATERIAL_LIST, 10 + i, 0.9f, materialPremium[i]);
			_mat6[i].SetBtnAction(callBack);
		}

		//street
		List<NDMaterial> materialStreet = matDic["STREET"];
		for (int i = 0; i < 2; ++i)
		{
			if (_mat7[i] == null)
			{
				_mat7[i] = NDItemCell.Create(_itemCell, _layerMat, new Vector2(263, -237 + (161 * i)));
			}
			_mat7[i].SetItem(NDItemCell.CellType.MATERIAL_LIST, 10 + i, 0.9f, materialStreet[i]);
			_mat7[i].SetBtnAction(callBack);
		}
	}

	public void OnClickBtn(int index)
	{
		switch (index)
		{
		case 0:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			RemoveView();
			break;

		case 1:
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				NDFullWebPopup webView = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
				webView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
				webView.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.MATERIAL_LIST);
			}
			break;
		}
	}
}
