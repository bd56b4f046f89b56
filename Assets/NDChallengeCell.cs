/*
 * Renders one row of the challenge list in one of two layouts. SetStadium fills the first layer
 * with a stadium's name, network image, lock state, clear progress and event tags. SetStage fills
 * the second layer with a stage's title, description, ticket cost, event tag and clear badges.
 * Each setter shows its own layer and hides the other, so the cell displays whichever setter ran
 * last. The stadium or stage it was given is kept and exposed read-only, so the table delegate and
 * the info button can act on it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDChallengeCell : dTableViewCell
{
    [Space(10)]
    public GameObject _layerChallenge1;
    public GameObject _layerChallenge2;
    [Header("Stadium")]
    public TextMeshProUGUI _txtStadiumTitle;
    public TextMeshProUGUI _txtStadiumTag;
    public TextMeshProUGUI _txtStadiumClear;
    public Image _imgStadiumBg;
    public Image _prsClear;
    public GameObject _objStadiumEnable;
    public GameObject _objStadiumTagNew;
    public GameObject _objStadiumTag;

    [Header("Stage")]
    public TextMeshProUGUI _txtStageTitle;
    public TextMeshProUGUI _txtStageDesc;
    public TextMeshProUGUI _txtStageTag;
    public TextMeshProUGUI _txtStageTicket;
    public GameObject _objStageEnable;
    public GameObject _objStageTag;
    public GameObject _objNClear;
    public GameObject _objSClear;
    public Animation _aniNClear;
    public Animation _aniSClear;
    public Image _imgStage;

    /// <summary>
    /// Set only by SetStadium and SetStage, and neither setter clears the other field, so after
    /// both have run each still holds its last value.
    /// </summary>
    private NDChallengeStadium _stadium = null;
    private NDStage _stage = null;

    public NDChallengeStadium Stadium		{ get { return _stadium; } }
    public NDStage Stage		{ get { return _stage; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _layerChallenge1 = null;
        _layerChallenge2 = null;
        _txtStadiumTitle = null;
        _txtStadiumTag = null;
        _txtStadiumClear = null;
        _imgStadiumBg = null;
        _prsClear = null;
        _objStadiumEnable = null;
        _objStadiumTagNew = null;
        _objStadiumTag = null;
        _txtStageTitle = null;
        _txtStageDesc = null;
        _txtStageTag = null;
        _txtStageTicket = null;
        _objStageEnable = null;
        _objStageTag = null;
        _objNClear = null;
        _objSClear = null;
        _aniNClear = null;
        _aniSClear = null;
        _imgStage = null;

        _stadium = null;
        _stage = null;
    }
    //-------------------------------------------------------------------------------------------------------
    public void SetStadium(NDChallengeStadium stadium)
    {
        _layerChallenge1.SetActive(true);
        _layerChallenge2.SetActive(false);

        _stadium = stadium;

        _txtStadiumTitle.text = stadium.Name;
        // The image is requested at the background rect's current size, so the loaded sprite
        // matches whatever size the prefab layout gives it.
        _imgStadiumBg.GetComponent<dSprite>().LoadNetImage(stadium.Img, new Vector2( _imgStadiumBg.rectTransform.sizeDelta.x, _imgStadiumBg.rectTransform.sizeDelta.y ));

        // A locked stadium shows the disabled overlay with empty progress. An unlocked one hides
        // the overlay and shows either CLEAR or an achieved/total count.
        if (stadium.UnLock == true)
        {
            // Both are hidden before the status checks, so the NEW tag ends up visible only for a
            // stadium whose status is NEW.
            _objStadiumEnable.SetActive(false);
            _objStadiumTagNew.SetActive(false);

            if (stadium.Status == NDChallengeStadium.STATUS.NEW)
                _objStadiumTagNew.SetActive(true);

            if (stadium.Status == NDChallengeStadium.STATUS.CLEAR)
            {
                _txtStadiumClear.text = "CLEAR";
            }
            else
            {
                // Fill is the cleared fraction: 3 achieved of 12 stages gives 0.25 and the label
                // "3/12", with the slash and total wrapped in the #FFCC29 colour tag. This branch
                // sets the fill; the CLEAR branch leaves it untouched.
                _prsClear.fillAmount = (float)stadium.AchieveCnt / (float)stadium.Stages.Count;
                _txtStadiumClear.text = stadium.AchieveCnt + "<#FFCC29>/" + stadium.Stages.Count + "</color>";
            }
        }
        else
        {
            _objStadiumTagNew.SetActive(false);
            _objStadiumEnable.SetActive(true);

            _prsClear.fillAmount = 0f;
            _txtStadiumClear.text = string.Empty;
        }

        // The tag row is shown by default and hidden only when the stadium has no events.
        _objStadiumTag.SetActive(true);

        _txtStadiumTag.text = string.Empty;

        // Each label is appended to the text built so far, with " / " before every label after the
        // first. For example, COIN2X then EXP2X gives "コイン2倍 / EXP2倍". An event outside the five
        // cases adds nothing, separator included, because the label is only assigned inside a
        // match.
        if (stadium.Events.Count > 0)
        {
            for (int i = 0; i < stadium.Events.Count; i++)
            {
                string text = _txtStadiumTag.text;

                NDStage.EVENT e = stadium.Events[i];
                if (i > 0) text += " / ";

                if (e == NDStage.EVENT.COIN2X)
                    _txtStadiumTag.text = text + "コイン2倍";
                else if (e == NDStage.EVENT.DROP2X)
                    _txtStadiumTag.text = text + "ドロップ率2倍";
                else if (e == NDStage.EVENT.EXP2X)
                    _txtStadiumTag.text = text + "EXP2倍";
                else if (e == NDStage.EVENT.FREEPLAY)
                    _txtStadiumTag.text = text + "チケット無料";
                else if (e == NDStage.EVENT.PLUSSTAT)
                    _txtStadiumTag.text = text + "+ST衣装2倍";
            }
        }
        else
        {
            _objStadiumTag.SetActive(false);
        }
    }
    //-------------------------------------------------------------------------------------------------------
    public void SetStage(NDStage stage)
    {
        _layerChallenge1.SetActive(false);
        _layerChallenge2.SetActive(true);

        _stage = stage;

        _txtStageTitle.text = stage.Name;
        _txtStageDesc.text = stage.Desc;
        _txtStageTicket.text = stage.Ticket.ToString();
        _imgStage.GetComponent<dSprite>().LoadNetImage(stage.Img, new Vector2(_imgStage.rectTransform.sizeDelta.x, _imgStage.rectTransform.sizeDelta.y));

        if (stage.UnLock == true)
        {
            _objStageEnable.SetActive(false);
        }
        else
        {
            _objStageEnable.SetActive(true);
        }

        _objStageTag.SetActive(true);

        // A stage carries a single event, so at most one label is shown. Any other value hides the
        // tag row.
        if (stage.Event == NDStage.EVENT.COIN2X)
            _txtStageTag.text = "コイン 率2倍";
        else if (stage.Event == NDStage.EVENT.DROP2X)
            _txtStageTag.text = "ドロップ 率2倍";
        else if (stage.Event == NDStage.EVENT.EXP2X)
            _txtStageTag.text = "EXP 率2倍";
        else if (stage.Event == NDStage.EVENT.FREEPLAY)
            _txtStageTag.text = "チケット 無料";
        else if (stage.Event == NDStage.EVENT.PLUSSTAT)
            _txtStageTag.text = "+ST衣装2倍";
        else
            _objStageTag.SetActive(false);

        // Both badges are reset, then each is shown on its own flag, so a stage can show NClear,
        // SClear, both or neither.
        _objNClear.SetActive(false);
        _objSClear.SetActive(false);

        if(stage.NClear == true)
        {
            _objNClear.SetActive(true);
        }

        if(stage.SClear == true)
        {
            _objSClear.SetActive(true);
        }
    }
    //-------------------------------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------------------------
    public void OnClickInfo()
    {
        // Reads _stage, so it depends on SetStage having been called on this cell. It opens the
        // drop popup on the dialog canvas with the stage's drop costumes and material.
        dLog.Debug("OnClickInfo");

        NDStorySelectDropPopup ndview = NDUIManager.Instance.FindView<NDStorySelectDropPopup>("NDStorySelectDropPopup");
        ndview.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject, _stage.DropCostumes, _stage.DropMaterial);
    }
}
