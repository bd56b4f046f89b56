/*
 * Lists the player's friends from the game manager in a table view. During the tutorial it fires
 * "enter_story_song" once the appear animation has finished and the table has completed its first
 * load. Each of those two events increments _tutorialTrigger, and a coroutine started in AddView
 * polls every frame until the counter reaches 2. Back navigation goes through the parent
 * NDStoryView, which also sets the title on resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using System.Xml.Serialization;
using LightJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDStoryFriendView : NDView, dTableViewDelegate
{
    private NDStoryView _parent;
    private List<NDFriend> _arrFriend;
    /// <summary>
    /// Counts tutorial readiness signals; the coroutine waits until two have arrived, in either
    /// order.
    /// </summary>
    private int _tutorialTrigger;

    #region OBJECT
    [Space(5)]
    [Header("TableView")]
	public dTableView _tblView;
    public GameObject _cell;
    #endregion

    public NDStoryView Parent { get { return _parent; } set { _parent = value; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _parent = null;
        _tblView = null;
        _cell = null;
        _arrFriend = null;
    }

    public override void OnResume()
    {
        base.OnResume();
        if (_parent != null)
        {
            _parent.InitTitle(NDStoryView.ViewType.FRIEND);
        }
    }

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        _arrFriend = NDGameManager.Instance.ArrFriend;

        if (NDAccountManager.Instance.MainUser.TutorialStep > 0)
        {
            // The counter is not reset here, so counts from an earlier AddView on the same
            // instance carry over.
            StartCoroutine(tutorialTrigger());
        }

        _tblView.Delegate = this;
        _tblView.invalidate();
        // Only the table's first finished load counts toward the tutorial; later reloads pass
        // isFirst as false and are ignored.
        _tblView.FinishCallBack = delegate(bool isFirst, int lastIndex) {
            if (isFirst)
            {
                _tutorialTrigger++;
            }
        };
    }

    protected override void appearAnimationFinished(Transform parent)
    {
        base.appearAnimationFinished(parent);
        dLog.Debug("enter_story_friend appearAnimationFinished");

        _tutorialTrigger++;
    }

    private IEnumerator tutorialTrigger()
    {
        // yield return null resumes the loop on the next frame, so the check runs once per frame.
        while (_tutorialTrigger < 2)
        {
            yield return null;
        }

        NDUIManager.Instance.TutorialView.EventListener("enter_story_song");
    }

    public void BtnBackTouch()
    {
        // As the root view, going back removes the whole parent story view; otherwise the parent
        // steps back from this content to the previous one.
        if (IsRootView())
        {
            _parent.RemoveView();
        }
        else
        {
            _parent.BackToPreView(this);
        }
    }

    public int GetCellCount()
    {
		// Reports zero cells until AddView has fetched the friend list.
		if (_arrFriend != null)
        {
            return _arrFriend.Count;
		}
        return 0;
    }
	
	public Rect GetCellRect()
	{
        return _cell.GetComponent<RectTransform>().rect;
	}
	
	public float GetCellHeight(int index)
	{
		return 0f;
	}
	
	public GameObject GetCell(int index)
	{
		GameObject obj = GameObject.Instantiate<GameObject>(_cell);
        NDStoryFriendCell cell = obj.GetComponent<NDStoryFriendCell>();
        cell.SetCell(_arrFriend[index]);
		return obj;
	}
	
	public void FocusCellIndex(int index)
	{
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
}
