/*
 * Overlay popup that plays the reveal animation for received gifts, with one table cell per
 * NDGift. InitView fills the list and locks the close button. Each NDGiftAniCell calls EndAniIndex
 * when its animation ends; when the last index reports in, the popup triggers its own animator,
 * plays a sound and unlocks closing. On removal it rebuilds the NDGiftPopup's table if that popup
 * was passed as parent.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NDGiftAniPopup : NDView, dTableViewDelegate
{
    /// <summary>
    /// This is null when the popup is opened for a single receipt, so RemoveView skips the table
    /// refresh.
    /// </summary>
    private NDView _parent = null;

    public Button _btnClose = null;
    public Animator _anim = null;
    public GameObject _txtTitle = null;

    List<NDGift> _arrGift = null;

	[Space(5)]
	[Header("TableView")]
	public dTableView _tblView = null;
	public GameObject _cell = null;

	public override void OnCreate()
	{
		_aniEnable = false;
	}

	public override void OnStart()
	{
		_tblView.Delegate = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

        _btnClose = null;
        _anim = null;
        _txtTitle = null;
		_tblView = null;
		_cell = null;
        _arrGift = null;
	}

	public override void RemoveView()
	{
        _arrGift = null;
        _txtTitle.SetActive(false);
        _tblView.Init();
        base.RemoveView();

        if (_parent != null)
        {
            NDGiftPopup gift = _parent as NDGiftPopup;
            if (gift != null)
            {
                gift._tblView.invalidate();
            }
        }
	}

    public void InitView(List<NDGift> gifts, NDView parent)
    {
        _arrGift = gifts;
        _parent = parent;

        _txtTitle.SetActive(false);
        _btnClose.interactable = false;
        _tblView.invalidate();
    }

    public void EndAniIndex(int index)
    {
        // The index is zero-based, so with 3 gifts the call for index 2 becomes 3 and matches
        // Count. Cells start 0.2 s apart, so the last index is the last to start.
        index += 1;
        if (_arrGift.Count == index)
        {
            _anim.SetTrigger("run");
            dTimer.Timer(0.3f, false, (count, timer) =>
            {
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.ENCHANT);
            });
            // The close button stays disabled until 1 s after the final animation triggers.
            dTimer.Timer(1f, false, (count, timer) =>
            {
                _btnClose.interactable = true;
            });
        }
    }

	/// TableView
	public int GetCellCount()
	{
        if (_arrGift != null)
		    return _arrGift.Count;
        return 0;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public float GetCellHeight(int index)
	{
		return 0;
	}

	public GameObject GetCell(int index)
	{
		GameObject resource = Instantiate(_cell);
		NDGiftAniCell cell =  resource.GetComponent<NDGiftAniCell>();
        cell.SetCell(index, _arrGift[index]);
		return resource;
	}
	
	public void FocusCellIndex(int index)
	{
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
}
