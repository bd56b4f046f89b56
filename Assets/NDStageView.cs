/*
 * Lists the stages of one challenge stadium and starts a friend-assisted stage when a cell is
 * clicked. SetInfo stores the stadium, shows the ticket count and reloads the table, which builds
 * one NDChallengeCell per stage. onCellClicked checks, in order, that the stage is unlocked, that
 * the user has enough tickets and that the costume inventory has room. It then asks NDGameManager
 * for a friend and opens the story view in friend mode on success.
 */
using UnityEngine;

using TMPro;

using Newtonsoft.Json.Linq;

public class NDStageView : NDView, dTableViewDelegate
{
    [Space(10.0f)]

    public dTableView _tblView;
    public GameObject _cell;

    public TextMeshProUGUI _txtTicket;

    NDChallengeStadium _selectStadium;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _tblView = null;
        _cell = null;
        _txtTicket = null;
        _selectStadium = null;
    }

    public void SetInfo(NDChallengeStadium selectStadium)
    {
        _selectStadium = selectStadium;

        // The ticket count is read once here and is not updated while the view stays open.
        _txtTicket.text = NDAccountManager.Instance.MainUser.TicketChallenge.ToString();

        //chest list 생성
        _tblView.Delegate = this;
        _tblView.invalidate();

        // During the tutorial, the table's finish callback fires tutorial event step7-6 once the
        // cells are built and then clears itself, so later reloads do not fire it again.
        if(NDAccountManager.Instance.MainUser.TutorialStep > 0)
        {
            _tblView.FinishCallBack = (isFirst, lastIndex) => {
                NDUIManager.Instance.TutorialView.EventListener("step7-6");
                _tblView.FinishCallBack = null;
            };
        }
    }

    public void OnclickBtn(int index)
    {
        switch (index)
        {
            case 0: // back
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);

                RemoveView();
                break;
            case 1: // info
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

                NDFullWebPopup popup = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
                popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                popup.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.PRACTICEMODE_2);
                break;
        }
    }

    //########################################
    // dTableViewDelegate
    //########################################
    public int GetCellCount()
    {
        return _selectStadium.Stages.Count;
    }
    public Rect GetCellRect()
    {
        // A fixed 638 by 150 rect is used rather than the prefab's own rect.
        return new Rect(0, 0, 638, 150); //cell 크기
    }
    public float GetCellHeight(int index)
    {
        return 0;
    }
    public GameObject GetCell(int index)
    {
        GameObject obj = (GameObject)Instantiate(_cell);

        NDChallengeCell cellScript = obj.GetComponent<NDChallengeCell>();
        // Each cell keeps its stage, which onCellClicked reads back from the clicked cell.
        cellScript.SetStage(_selectStadium.Stages[index]);

        return obj;
    }
    public void FocusCellIndex(int index)
    {
    }
    public void onCellClicked(dTableViewCell cell, int index)
    {
        dLog.Debug("onCellClicked : " + index);

        // The clicked cell must be an NDChallengeCell, since its stage was set in GetCell.
        NDChallengeCell chestCell = (NDChallengeCell)cell;
        NDStage stage = chestCell.Stage;

        if (stage.UnLock == true)
        {
            // The ticket cost is compared against the current balance. For example, holding 2
            // tickets with a cost of 3 shows the shortage dialog, and nothing is spent here.
            if(NDAccountManager.Instance.MainUser.TicketChallenge < stage.Ticket)
            {
                //popup
                System.Action<NDDefaultDialog, bool> okCallBack = (dlg, isOk) => {
                    dlg.RemoveView();
                };

                NDDefaultDialog.Create("チケットが不足しています。\nチケットはストーリーモードで\nステージをクリアする事でもらえます。", okCallBack);
            }
            else
            {
                int patienceCount = NDAccountManager.Instance.MainUser.MaxInventory;
                int costumeCount = NDInventoryManager.Instance.Costumes.Count;
                // The inventory counts as full once costumes reach the limit. For example, a limit
                // of 50 with 50 costumes opens the max-deck dialog instead of starting the stage.
                if (patienceCount <= costumeCount)
                {
                    NDMaxDeckDialog popup = NDUIManager.Instance.FindView<NDMaxDeckDialog>("NDMaxDeckDialog");
                    popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                }
                else
                {
                    //friend 호출
                    NDGameManager.Instance.GetFriend(_selectStadium.StadiumId, stage.StageId, (status, json, value) => {
                        // The challenge stage is registered before the story view opens, and only
                        // on status 1; other statuses leave the screen unchanged.
                        if (status == 1)
                        {
                            NDGameManager.Instance.SetChallengeStage(stage);

                            NDStoryView storyView = NDUIManager.Instance.FindView<NDStoryView>("NDStoryView");
                            storyView.AddView(NDUIManager.Instance.UI_Content.gameObject);
                            storyView.InitView(NDStoryView.ViewType.FRIEND);
                        };
                    });
                }
            }
        }
        else
        {
            //popup
            System.Action<NDDefaultDialog, bool> okCallBack = (dlg, isOk) => {
                dlg.RemoveView();
            };

            NDDefaultDialog.Create("前のステージをクリアする事でプレイ可能です。", okCallBack);
        }
    }
}
