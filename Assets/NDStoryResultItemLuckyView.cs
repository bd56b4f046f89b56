/*
 * Lists the selected unit's lucky drops from the game result, one NDStoryResultItemLuckyCell per
 * equipped part that has drops. The OK button returns to the main screen after a challenge game;
 * otherwise it moves the parent story view on to the score results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using LightJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDStoryResultItemLuckyView : NDView
{
    #region OBJECT
    public GameObject _luckyCell;
    public GameObject _viewSub;
    #endregion
    private NDStoryView _parent;

    public NDStoryView Parent { set { _parent = value; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _luckyCell = null;
        _viewSub = null;
        _parent = null;
    }

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        // The parent must be assigned through Parent before AddView, because both the unit and the
        // result are read through it.
        NDUnit unit = _parent.Game.SelectUnit;

        // Checks part values 0 through 4 by casting the counter to PART. A part is skipped when it
        // has no drop entry, the unit has nothing equipped there, or its drop list is empty.
        for (int i = 0;i < 5;++i)
        {
            List<NDGift> arrGift;
            if (_parent.Game.Result.DicDropLucky.TryGetValue((NDInventoryManager.PART)i, out arrGift))
            {
                if (unit.GetPart((NDInventoryManager.PART)i, false) == null)
                    continue;

                if (arrGift.Count > 0)
                {
                    GameObject item = UnityEngine.Object.Instantiate<GameObject>(_luckyCell);
                    // Passing false keeps the prefab's local layout under _viewSub rather than its
                    // world position.
                    item.transform.SetParent(_viewSub.transform, false);
                    item.GetComponent<NDStoryResultItemLuckyCell>().InitView(unit, (NDInventoryManager.PART)i, arrGift);
                }
            }
        }
    }

    public void btnOkTouch()
	{
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        
        // Challenge games leave the story flow: the world state switches to MAIN and the main UI
        // starts.
        if (NDGameManager.Instance.IsChallengeGame)
        {
            NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
            NDUIManager.Instance.StartMain(null);
        }
        else
        {
            _parent.AddContents(NDStoryView.ViewType.RESULT_SCORE);
        }
    }
}
