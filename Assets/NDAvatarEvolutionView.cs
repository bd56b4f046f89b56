/*
 * Shows one costume beside the costume it evolves into, with stats, required materials, gold cost
 * and a three-page skill table, and runs the evolution. SetInfo builds or reuses the two item
 * cells, fills the stat labels and the stat animation callback, hands the costume to
 * NDAvatarEvolutionMat, and enables the evolve button only when gold and every material suffice.
 * Pressing evolve calls the inventory manager; on success an evolution animation plays, and its
 * end callback closes this view and shows the result in NDAvatarDetailView.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDAvatarEvolutionView : NDView
	, dTableViewDelegate
{
	[Space(10)]
	public GameObject _itemCell;
	public GameObject _skillCell;
	public GameObject _basePan;

	[Space(10)]
	public dTableView _tblSkill;
	public NDAvatarEvolutionMat _material;
	public NDButtonStatus _btnEvolve;
	public GameObject _btnLeft;
	public GameObject _btnRight;
	public dAnimation _dAniStat;
	public TextMeshProUGUI _txtGold;

	[Space(10)]

	public TextMeshProUGUI[] _txtStat = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtStatPlus = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtEvolveStatPlus = new TextMeshProUGUI[3];

	private NDItemCell _selectCell;
	private NDItemCell _evolveCell;
	private NDCostume _selectItem;
	private NDCostume _evolveItem;
	/// <summary>
	/// Set by SetInfo; when true, the post-evolution flow refreshes the detail view without adding
	/// it again.
	/// </summary>
	private bool _withDetailView;

	public override void OnResume()
	{
		NDUIManager.Instance.AddBottomView();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_itemCell = null;
		_skillCell = null;
		_basePan = null;
		_tblSkill = null;
		_material = null;
		_btnEvolve = null;
		_btnLeft = null;
		_btnRight = null;
		_dAniStat = null;
		_txtGold = null;
		
		for (int i = 0; i < 3; ++i)
		{
			_txtStat[i] = null;
			_txtStatPlus[i] = null;
			_txtEvolveStatPlus[i] = null;
		}
	}

	public void SetInfo(NDCostume selectItem, bool enableSelect, bool withDetailView)
	{
		_withDetailView = withDetailView;
		_selectItem = selectItem;
		// The evolved form is looked up from NextCostumeId and given the current costume's plus
		// stats, so both sides show the same bonuses.
		_evolveItem = NDInventoryManager.Instance.GetConstCostum(selectItem.NextCostumeId);
		_evolveItem.SetPlusStat(_selectItem.PlusStat);

		//선택을 초기화
		if (_selectCell == null)
		{
			// Cells are created once and reused on later SetInfo calls, so repeated calls only
			// change their contents.
			_selectCell = NDItemCell.Create(_itemCell, _basePan, new Vector2(-274, 98));
		}

		_selectCell.SetItem(NDItemCell.CellType.NONE, -1, 1.0f, _selectItem);
		// The handler is replaced on every call; with enableSelect false, tapping the left cell
		// does nothing.
		_selectCell.SetBtnAction((_cell)=>{
			if (enableSelect == true)
			{
				NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
				RemoveView();
			}
		});

		if (_evolveCell == null)
		{
			_evolveCell = NDItemCell.Create(_itemCell, _basePan, new Vector2(274, 98));
		}

		_evolveCell.SetItem(NDItemCell.CellType.NONE, -1, 1.0f, _evolveItem);

		if (_selectItem != null)
		{
			int[] totalStat = selectItem.GetTotalStat();
			int[] plusStat = selectItem.GetPlusStat();
			for (int i = 0; i < 3; ++i)
			{
				_txtStat[i].text = totalStat[i].ToString();
				_txtStatPlus[i].text = string.Format("+{0}", _selectItem.PlusStat[i]);
				_txtEvolveStatPlus[i].text = string.Format("+{0}", _selectItem.PlusStat[i]);
			}

			// The labels alternate with the animation: step 0 shows the plus stats and any other
			// step shows the totals, both captured from this SetInfo call.
			_dAniStat.AniCallBack = (step)=>{
				if (step == 0)
				{
					for (int i = 0; i < 3; ++i)
					{
						_txtStat[i].text = plusStat[i].ToString();
					}

				}else{
					for (int i = 0; i < 3; ++i)
					{
						_txtStat[i].text = totalStat[i].ToString();
					}
				}
			};
		}

		_material.SetInfo(selectItem);


		//진화버튼
		bool isEnable = false;
		int evo = NDInventoryManager.Instance.GetEvolveCost(selectItem);
		_txtGold.text = evo.ToString();
		// Gold is checked first. For example, a cost of 500 with 400 gold turns the price red and
		// disables the button. The material loop below can only turn the button off, never back
		// on.
		if (NDAccountManager.Instance.MainUser.Gold	>= evo)
		{
			_txtGold.color = Color.white;
			isEnable = true;
		}else
		{
			_txtGold.color = Color.red;
			isEnable = false;
		}


		List<NDMaterial> materiaList = selectItem.EvolveMaterial;
		for (int i = 0; i < materiaList.Count; ++i)
		{
			NDMaterial en = materiaList[i];
			NDMaterial my = NDInventoryManager.Instance.GetMaterial(en.Type.ToString(), en.Grade);

			// A material counts as missing when none of that type and grade is owned, or fewer
			// than EvolveCount are held.
			if (my == null || my.Count < en.EvolveCount)
			{
				isEnable = false;
			}
		}
		
		_btnEvolve.SetBtnEnable(isEnable);
		_tblSkill.Delegate = this;
		_tblSkill.invalidate();

	}

	public void OnclickBtn(int index)
	{
		switch (index)
		{
		case 0:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
			RemoveView();
			break;

		case 1://진화버튼
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			//진화시키기
			NDInventoryManager.Instance.EvolveItem(_selectItem, delegate(int status, JObject json) 
			{
				//진화 
				if (status == 1)
				{
					//에니메이션
					NDAvatarAnimation aniView = NDUIManager.Instance.FindView<NDAvatarAnimation>("NDAvatarAnimation");
					aniView.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
					aniView.SetAni(NDAvatarAnimation.AnimationType.EVOLVE, _selectItem, _evolveItem);
					// Runs when the animation ends. The view closes, the costume change runs for
					// the main doll and unit, and the evolved costume is fetched again by the same
					// UId so the detail view gets fresh data.
					aniView.AniCallBack = ()=>{
					
						RemoveView();

						//착용상태해제
						NDInventoryManager.Instance.ChangeCostume(NDDataManager<NDWorldManager>.Instance.MainDoll, NDAccountManager.Instance.MainUser.MainUnit);

						//전진화한 아이템 긁어오기
						NDCostume costume = NDInventoryManager.Instance.GetMyCostume(_selectItem.UId);

						NDAvatarDetailView detailView = NDUIManager.Instance.FindView<NDAvatarDetailView>("NDAvatarDetailView");
						if (!_withDetailView)
						{
							detailView.AddView(NDUIManager.Instance.UI_Content);
						}
						detailView.SetInfo(costume, false);//아이템정보를 넣는다
					};
				}
			});
			break;

		case 2:
			NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
			NDFullWebPopup webView = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
			webView.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			webView.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.RESTYPE);
			break;

		case 3:
			// Case 3 flips with 1 and case 4 with 0; FocusCellIndex then hides or shows the
			// matching arrows.
			_tblSkill.RunFlip(1); //우로
			break;

		case 4:
			_tblSkill.RunFlip(0);//좌로
			break;
		}
	}

	#region UI_TableViewDelegate
	public int GetCellCount()
	{
		// There are always three skill pages, each built by NDSkillCell from its index and the
		// selected costume.
		return 3;
	}

	public Rect GetCellRect()
	{
		return new Rect(0, 0, 720, 114);//rect정보
	}

	public float GetCellHeight(int index)
	{
		return 0;
	}

	public GameObject GetCell(int index)
	{
		GameObject obj = null;

		obj = Instantiate(_skillCell) as GameObject;

		NDSkillCell cell = obj.GetComponent<NDSkillCell>();

		cell.Setinfo(index, _selectItem);

		return obj;
	}

	public void FocusCellIndex(int index)
	{
		//양 버튼 숨김처리
		if (index == 0)
		{
			_btnLeft.SetActive(false);
			_btnRight.SetActive(true);
		}else
		{
			_btnLeft.SetActive(true);
			_btnRight.SetActive(false);
		}
	}

	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
	#endregion
}
