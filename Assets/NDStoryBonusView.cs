/*
 * Daily bonus screen shown from the story view. AddView fills up to four slots with the day's
 * gifts, then reveals slots 0 to 3 one after another at 0.3 second steps. The user either takes
 * the free bonus through btnStartTouch or pays gems for an extra one through btnBuyBonusTouch.
 * Both call NDGameManager.GetBonus and, after a confirmation dialog, chkEndingEpisode, which reads
 * the parent's game story to choose between the main screen and the story scene. Parent must be
 * set before either button is used.
 */
using UnityEngine;
using System.Collections.Generic;

using TMPro;

using Newtonsoft.Json.Linq;

public class NDStoryBonusView : NDView
{
    private NDStoryView _parent;
    /// <summary>
    /// chkEndingEpisode needs this to reach the current game story.
    /// </summary>
    public NDStoryView Parent
    {
        set
        {
            _parent = value;
        }
    }

    //########################################
    // ui
    //########################################
    public GameObject[] _viewItems;

    public GameObject _viewItemContents;
    public GameObject _viewBonus;
    public GameObject _viewBonusBlind;
    public GameObject _itemCell;
    public GameObject _costCell;

    public TextMeshProUGUI _txtPrice;

    private List<NDGift> _arrGift;
    private NDGift _bonusGift;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _parent = null;

        _viewItemContents = null;
        _viewBonus = null;
        _viewBonusBlind = null;
        _itemCell = null;
        _costCell = null;

        _txtPrice = null;

        _bonusGift = null;
        _arrGift = null;
    }

    protected override void appearAnimationFinished(Transform parent)
    {
        base.appearAnimationFinished(parent);

        // Tutorial event step6-21 waits until the appear animation finishes, so the tutorial
        // overlay points at a screen that is already in place.
        if (NDAccountManager.Instance.MainUser.TutorialStep > 0)
        {
            NDUIManager.Instance.TutorialView.EventListener("step6-21");
        }
    }


    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        _arrGift = NDGameManager.Instance.GameDailyBonusGifts;
        // An empty list means the bonus was already taken. The dialog says so, but the method goes
        // on, so the slots are still cleared and the extra-bonus price is still shown.
        if (_arrGift.Count == 0)
        {
            NDDefaultDialog.Create("既にデイリーボーナスを受取りました。\nジェムを使用し追加報酬を獲得する事ができます", true, (dlg, isOk) => {
               dlg.RemoveView();
            });
        }

        _txtPrice.text = NDGameManager.Instance.GameDailyBonusPrice.ToString();
        // A price of 0 shows FREE instead of the number.
        if(NDGameManager.Instance.GameDailyBonusPrice == 0)
        {
            _txtPrice.text = "FREE";
        }

        //init 
        for(int i = 0; i < 4; ++i)
        {
            // Exactly four slots are cleared, so _viewItems needs at least four entries; this also
            // removes cells left from an earlier opening.
            DestroyAllChild(_viewItems[i]);
        }

        //set
        for (int i = 0; i < _arrGift.Count; ++i)
        {
            // Each slot is hidden as it is filled so the timers below can reveal it with its
            // animation. The gift count must not exceed the number of slots.
            _viewItems[i].SetActive(false);

            NDGift gift = _arrGift[i];
            // Costumes and materials use item cells, and materials also show their amount. Every
            // other gift type is treated as a currency and gets a cost cell, which is moved to the
            // first child of its slot.
            if(gift.GiftType == NDGift.Type.COSTUME)
            {
                NDItemCell cell = NDItemCell.Create(_itemCell, _viewItems[i], new Vector2(0,0));
                cell.SetItem(NDItemCell.CellType.NONE, 0, 1, gift.Costume);
            }
            else if(gift.GiftType == NDGift.Type.MATERIAL)
            {
                NDItemCell cell = NDItemCell.Create(_itemCell, _viewItems[i], new Vector2(0, 0));
                cell.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 1, gift.Material);
                cell.SetMatCount(gift.Amount);
            }
            else
            {
                NDCostCell cell = NDCostCell.Create(_costCell, _viewItems[i], new Vector2(0, 0));
                cell.SetItem(gift.GiftType, 0, 1, gift.Img, gift.Amount); //재화 성장치
                cell.transform.SetAsFirstSibling();
            }
        }

        // Four one-shot timers at about 0.3, 0.6, 0.9 and 1.2 seconds show slots 0 to 3 in order
        // and play each slot's animation. They run for all four slots whatever the gift count.
        dTimer.Timer(0.3f, false, (repeatCount, runTimer) => {
            _viewItems[0].SetActive(true);
            _viewItems[0].GetComponent<dAnimation>().AniCallBack = callBack;
            _viewItems[0].GetComponent<Animation>().Play();
        });

        dTimer.Timer(0.6f, false, (repeatCount, runTimer) => {
            _viewItems[1].SetActive(true);
            _viewItems[1].GetComponent<dAnimation>().AniCallBack = callBack;
            _viewItems[1].GetComponent<Animation>().Play();
        });

        dTimer.Timer(0.90000004f, false, (repeatCount, runTimer) => {
            _viewItems[2].SetActive(true);
            _viewItems[2].GetComponent<dAnimation>().AniCallBack = callBack;
            _viewItems[2].GetComponent<Animation>().Play();
        });

        dTimer.Timer(1.2f, false, (repeatCount, runTimer) => {
            _viewItems[3].SetActive(true);
            _viewItems[3].GetComponent<dAnimation>().AniCallBack = callBack;
            _viewItems[3].GetComponent<Animation>().Play();
        });
    }

    void callBack(int index)
    {

    }

    /// <summary>
    /// No current story means the episode has ended, so the world goes to MAIN and the main UI
    /// starts. Otherwise the world goes to GAME and the story scene loads over a blurred capture of
    /// the screen.
    /// </summary>
    void chkEndingEpisode()
    {
        if(_parent.Game.GameStory == null)
        {
            NDApplication.Instance.WorldState = NDWorldManager.State.MAIN;
            NDUIManager.Instance.StartMain(null);
        }
        else
        {
            NDApplication.Instance.WorldState = NDWorldManager.State.GAME;
            NDStoryScene.LoadLevel(NDUIManager.Instance.GetBluredScreen());
        }
    }

    //일일보상 보상 한배 더받기
    public void btnBuyBonusTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        //얼마인지 알려주고 받을 것인지 물어본다.
        NDDefaultDialog.Create("ジェムを使用し\n追加報酬を獲得できます。\nよろしいですか?", false, (dlg, isOk) => {
            // The dialog closes on either answer; only ok goes on to the request.
            dlg.RemoveView();

            if (isOk == true)
            {
                // "CASH" requests the paid extra bonus. The returned gift is drawn into the bonus
                // panel's item child after clearing it, using the same cell rules as the daily
                // slots.
                NDGameManager.Instance.GetBonus("CASH", (status, json, gift) => {

                    if (status == 1)
                    {
                        GameObject itemContents = _viewBonus.transform.Find("item").gameObject;
                        DestroyAllChild(itemContents);

                        if (gift.GiftType == NDGift.Type.COSTUME)
                        {
                            NDItemCell cell = NDItemCell.Create(_itemCell, itemContents, new Vector2(0, 0));
                            cell.SetItem(NDItemCell.CellType.NONE, 0, 1, gift.Costume);
                        }
                        else if (gift.GiftType == NDGift.Type.MATERIAL)
                        {
                            NDItemCell cell = NDItemCell.Create(_itemCell, itemContents, new Vector2(0, 0));
                            cell.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 1, gift.Material);
                            cell.SetMatCount(gift.Amount);
                        }
                        else
                        {
                            NDCostCell cell = NDCostCell.Create(_costCell, itemContents, new Vector2(0, 0));
                            cell.SetItem(gift.GiftType, 0, 1, gift.Img, gift.Amount); //재화 성장치
                            cell.transform.SetAsFirstSibling();
                        }

                        // The callback is set before the animation is triggered, so it is in place
                        // when the animation ends. It refreshes the top bar's currency, turns
                        // touch back on and then shows the received dialog, whose close leads to
                        // chkEndingEpisode.
                        _viewBonus.GetComponent<dAnimation>().AniCallBack = (index) => {
                            NDMainTopView topView = NDUIManager.Instance.FindView<NDMainTopView>("NDMainTopView");
                            topView.initCost();

                            //touch activation
                            NDUIManager.Instance.UIEventSystem.enabled = true;

                            NDDefaultDialog.Create("デイリーボーナスをもらいました", true, (dlg2, isOk2) => {
                                dlg2.RemoveView();
                                chkEndingEpisode();
                            });
                        };

                        // The blind hides and the bonus panel shows. After 0.31 seconds touch
                        // input is switched off and the "run" trigger fires, and touch stays off
                        // until the animation callback above re-enables it.
                        _viewBonusBlind.SetActive(false);
                        _viewBonus.SetActive(true);

                        dTimer.Timer(0.31f, false, (repeatCount, runTimer) => {

                            //touch deactivation
                            NDUIManager.Instance.UIEventSystem.enabled = false;

                            _viewBonus.GetComponent<Animator>().SetTrigger("run");

                        });
                    }
                });
            }
        });
    }

    public void btnStartTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // "NONE" claims the daily bonus without paying gems; only status 1 shows the dialog and
        // moves on.
        NDGameManager.Instance.GetBonus("NONE", (status, json, gift) => {

            if (status == 1)
            {
                NDDefaultDialog.Create("デイリーボーナスをもらいました", true, (dlg, isOk) => {
                    dlg.RemoveView();
                    chkEndingEpisode();
                });
            }
        });
    }
}
