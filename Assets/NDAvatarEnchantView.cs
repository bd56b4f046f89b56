/*
 * Shows one costume being enchanted: its card, ten material slots, its current stats, level, luck
 * and style skills, and a preview of the values after absorbing the chosen materials. SetInfo
 * builds or refreshes the panel. Clicking a material slot opens NDAvatarEnchantListView2, which
 * sends its picks back through SetChangeItem to fill the slots and the preview. The enchant button
 * sends the request through NDInventoryManager.EnchantItem. On success an NDAvatarAnimation plays,
 * then runAni1 starts the AniLevel coroutine, which steps the level and exp bar up before SetInfo
 * resets the screen. A pointer-down while touch is disabled skips that coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Linq;
using UI;
using UnityEngine.EventSystems;

public class NDAvatarEnchantView : NDView, IPointerDownHandler
{
    [Space(10)]
    public GameObject _basePan = null;
    public GameObject _materialPan = null;

    public GameObject _itemCell = null;
    public UnityEngine.UI.Button _btnEnchant = null;

    public GameObject _touchBg = null;
    public GameObject _aniLayer = null;

    public TMPro.TextMeshProUGUI _txtLv = null;
    public TMPro.TextMeshProUGUI _txtLucky = null;

    [Space(5)]
    public Animator[] _animator = new Animator[3] { null, null, null };
    [Space(10)]
    public TMPro.TextMeshProUGUI[] _txtStat = new TMPro.TextMeshProUGUI[3] { null, null, null };
    public TMPro.TextMeshProUGUI[] _txtStatPlus = new TMPro.TextMeshProUGUI[3] { null, null, null };
    public TMPro.TextMeshProUGUI[] _txtSkill_1 = new TMPro.TextMeshProUGUI[3] { null, null, null };
    public TMPro.TextMeshProUGUI[] _txtSkill_2 = new TMPro.TextMeshProUGUI[3] { null, null, null };

    [Space(10)]
    public TMPro.TextMeshProUGUI[] _txtStat2 = new TMPro.TextMeshProUGUI[3] { null, null, null };
    public TMPro.TextMeshProUGUI[] _txtStat2Plus = new TMPro.TextMeshProUGUI[3] { null, null, null };
    /// <summary>
    /// Label/value pairs: index 0 holds a caption or "-", and index 1 holds the predicted value.
    /// </summary>
    public TMPro.TextMeshProUGUI[] _txtLv2 = new TMPro.TextMeshProUGUI[2] { null, null };
    public TMPro.TextMeshProUGUI[] _txtLucky2 = new TMPro.TextMeshProUGUI[2] { null, null };
    
    
    public TMPro.TextMeshProUGUI[] _txtSkill2_1 = new TMPro.TextMeshProUGUI[3] { null, null, null };
    public TMPro.TextMeshProUGUI[] _txtSkill2_2 = new TMPro.TextMeshProUGUI[3] { null, null, null };
    
    [Space(10)]
    public TMPro.TextMeshProUGUI _txtExp = null;
    public TMPro.TextMeshProUGUI _txtGold = null;
    public TMPro.TextMeshProUGUI _txtSelect = null;
    
    public UnityEngine.UI.Image _imgExp = null;
    public dAnimation _dAniExp = null;
    public dAnimation _dAniStat = null;
    public dTMNum _dTMExp = null;
    [Space(10)]
    public Animation[] _aniTxt = new Animation[7] { null, null, null,null, null, null,null };

    private NDCostume _item = null;
    /// <summary>
    /// Clone of the costume taken before the enchant request. AniLevel steps levels up from this
    /// state.
    /// </summary>
    private NDCostume _itemCopy = null;
    private NDItemCell _baseItem = null;
    /// <summary>
    /// When set, clicking the base card hands the current selection to this list view through
    /// SelectMat and closes this view.
    /// </summary>
    private NDAvatarEnchantListView _avatarEnchantListView = null;
    private List<NDItemCell> _cells = null;
    /// <summary>
    /// Holds the materials by reference. SetChangeItem replaces it with the list it receives, and
    /// the same list is shared with the list view.
    /// </summary>
    private List<NDCostume> _selectItems = new List<NDCostume>();
    private List<GameObject> _imgGrades = new List<GameObject>();
    /// <summary>
    /// True while materials from the list view are loaded. It decides whether reopening the list
    /// clears its earlier picks.
    /// </summary>
    private bool _isChange = false;
    /// <summary>
    /// At first the FeedExp sum of the preview. After a successful enchant it is replaced by the
    /// exp gained in the response, which AniLevel uses.
    /// </summary>
    private int _addExp = 0;

    
    public override void OnResume()
    {
        NDUIManager.Instance.AddBottomView();
    }
    #region Base Override
    /// <summary>
    /// Drops scene references and empties the lists when the object is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        this._basePan = null;
        this._materialPan = null;

        this._itemCell = null;
        this._btnEnchant = null;

        this._touchBg = null;
        this._aniLayer = null;

        this._txtLv = null;
        this._txtLucky = null;

        for (int i = 0; i < 3; i++)
        {
            this._animator[i] = null;

            this._txtStat[i] = null;
            this._txtStatPlus[i] = null;
            this._txtSkill_1[i] = null;
            this._txtSkill_2[i] = null;

            this._txtStat2[i] = null;
            this._txtStat2Plus[i] = null;
            this._txtSkill2_1[i] = null;
            this._txtSkill2_2[i] = null;
        }

        for (int i = 0; i < 2; i++)
        {
            this._txtLv2[i] = null;
            this._txtLucky2[i] = null;
        }

        this._txtExp = null;
        this._txtGold = null;
        this._txtSelect = null;

        this._imgExp = null;
        this._dAniExp = null;
        this._dAniStat = null;
        this._dTMExp = null;

        for (int i = 0; i < 7; i++)
        {
            this._aniTxt[i] = null;
        }

        this._item = null;
        this._itemCopy = null;
        this._baseItem = null;
        this._avatarEnchantListView = null;

        if (this._cells != null)
        {
            this._cells.Clear();
        }
        this._selectItems.Clear();
        this._imgGrades.Clear();

        this._cells = null;
        this._selectItems = null;
        this._imgGrades = null;
    }

    public override void RemoveView()
    {
        base.RemoveView();
        this._isChange = false;
    }
    #endregion

    #region Public

    /// <summary>
    /// isClear matters only after the slots exist: it empties the selection before the slots are
    /// refilled.
    /// </summary>
    public void SetInfo(bool isClear, NDCostume item, NDAvatarEnchantListView avatarEnchantListView)
    {
        this._avatarEnchantListView = avatarEnchantListView;
        this._item = item;
        this._isChange = false;
        // The base card is created once and then reused by later calls.
        if (this._baseItem == null)
        {
            this._baseItem = NDItemCell.Create(this._itemCell, this._basePan, new Vector2(-278, 95));
        }
        this._baseItem.SetItem(NDItemCell.CellType.NONE, -1, 1f, this._item);
        // The base card returns to the other list view only when one was given.
        this._baseItem.SetBtnAction(delegate (NDItemCell cell)
        {
            if (this._avatarEnchantListView != null)
            {
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                this._avatarEnchantListView.SelectMat = this._selectItems;
                RemoveView();
            }
        });

        // On the first call, ten empty slots are built and the selection branch below is skipped.
        if (this._cells == null)
        {
            this._cells = new List<NDItemCell>();

            for (int i = 0; i < 10; i++)
            {
                // Two rows of five. For i = 7: x = -270 + 135 × 2 = 0 and y = 28 - 138 × 1 = -110.
                float x = -270 + 135 * (i % 5);
                float y = 28f - 138 * (i / 5);
                NDItemCell cell = NDItemCell.Create(this._itemCell, this._materialPan, new Vector2(x, y));
                cell.SetItem(NDItemCell.CellType.ENCHANT_2, i, 1f, null);
                cell.SetBtnAction(delegate (NDItemCell c)
                {
                    this.OnClickBtn(2);
                });
                this._cells.Add(cell);
            }
        }
        else
        {
            if (isClear)
            {
                this._selectItems.Clear();
            }

            // Fills the first N slots from the selection and empties the rest up to ten.
            for (int i = 0; i < this._selectItems.Count; i++)
            {
                NDItemCell cell = this._cells[i] as NDItemCell;
                cell.SetItem(this._selectItems[i]);
            }
            for (int i = this._selectItems.Count; i < 10; i++)
            {
                NDItemCell cell = this._cells[i] as NDItemCell;
                cell.SetItem();
            }
        }

        int[] total = item.GetTotalStat();
        int[] plus = item.GetPlusStat();
        for (int i = 0; i < 3; i++)
        {
            this._txtStat[i].text = total[i].ToString();
            this._txtStatPlus[i].text = "+" + item.PlusStat[i];
        }
        // The stat animation switches the main stat text to the plus values on step 0 and back to
        // the totals on any other step. The arrays are captured for this SetInfo call.
        this._dAniStat.AniCallBack = delegate (int step)
        {
            if (step == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    this._txtStat[i].text = plus[i].ToString();
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    this._txtStat[i].text = total[i].ToString();
                }
            }
        };

        this._txtLv.text = item.Level.ToString();
        this._txtLucky.text = item.Lucky.ToString() + "%";
        for (int i = 0; i < 3; i++)
        {
            this._txtSkill_1[i].text = string.Empty;
            this._txtSkill_2[i].text = string.Empty;
        }
        // Rows up to the skill count are shown, and the same index also shows the preview row in
        // _txtSkill2_1. A null entry leaves its row empty without changing its visibility.
        List<NDPSkill> pSkills = item.GetPSkillList();
        for (int i = 0; i < pSkills.Count; i++)
        {
            NDPSkill skill = pSkills[i];
            if (skill != null)
            {
                this._txtSkill_1[i].gameObject.SetActive(true);
                this._txtSkill2_1[i].gameObject.SetActive(true);
                this._txtSkill_2[i].text = "LV " + skill.Level;
                if (i == 0)
                {
                    this._txtSkill_1[i].text = "スタイルスキル I";
                }
                else if (i == 1)
                {
                    this._txtSkill_1[i].text = "スタイルスキル II";
                }
                else
                {
                    this._txtSkill_1[i].text = "スタイルスキル III";
                }
            }
        }
        for (int i = pSkills.Count; i < 3; i++)
        {
            this._txtSkill_1[i].gameObject.SetActive(false);
            this._txtSkill2_1[i].gameObject.SetActive(false);
        }

        // Third is used as the bar fill. At max level the number shows MAX instead of First.
        Tuple<int, int, float> exp = item.Exp;
        this._imgExp.fillAmount = exp.Third;
        this._dTMExp.IsAni = false;
        if (item.Level == item.MaxLevel)
        {
            this._txtExp.text = "MAX";
        }
        else
        {
            this._dTMExp.InitNumber(exp.First);
        }
        // The preview is reset first and then rebuilt from any remaining selection, which sets
        // _isChange back to true.
        this.NextStatInit();
        if (this._selectItems.Count > 0)
        {
            this._isChange = true;
            this.SetChangeItem(this._selectItems);
        }
    }

    /// <summary>
    /// 吸収するカードを入れていない初期化画面
    /// </summary>
    public void NextStatInit()
    {
        this._txtLv2[0].alignment = TMPro.TextAlignmentOptions.Right;
        this._txtLv2[0].text = "-";
        this._txtLv2[1].text = string.Empty;
        this._txtLv2[0].color = Color.white;

        this._txtLucky2[0].alignment = TMPro.TextAlignmentOptions.Right;
        this._txtLucky2[0].text = "-";
        this._txtLucky2[0].color = Color.white;
        this._txtLucky2[1].text = string.Empty;

        for (int i = 0; i < 3; i++)
        {    
            this._txtStat2[i].text = string.Empty;
            this._txtStat2Plus[i].text = string.Empty;

            this._txtSkill2_1[i].text = "-";
            this._txtSkill2_1[i].alignment = TMPro.TextAlignmentOptions.Right;
            this._txtSkill2_2[i].text = string.Empty;

            this._txtSkill2_1[i].color = Color.white;
            this._txtSkill2_2[i].color = Color.white;
        }

        this._txtGold.text = string.Empty;
        // The counter shows zero picks out of the ten slots.
        this._txtSelect.text = "0/10";
    }

    public void SetChangeItem(List<NDCostume> selectItems)
    {
        // Keeps the caller's list itself as the current selection.
        this._selectItems = selectItems;
        this._isChange = true;
        this._addExp = 0;
        
        // Skills from every material, keyed by SKillUid. A later material with the same id
        // overwrites the earlier one, and only whether the key is present is used below.
        Dictionary<string, NDPSkill> dicPSkill = new Dictionary<string, NDPSkill>();

        int[] addStat = new int[3] { 0, 0, 0 };
        // セットした素材を反映
        for (int i = 0; i < 10; i++)
        {       
            NDCostume c = null;
            // Only the first ten materials are read. Slots past the end of the list are set empty.
            if (selectItems.Count > i)
            {
                c = selectItems[i];
                this._addExp += c.FeedExp(this._item);
                for (int j = 0; j < 3; j++)
                {
                    addStat[j] += c.PlusStat[j];
                }
                foreach (KeyValuePair<string, NDPSkill> item in c.PassiveSkill)
                {
                    dicPSkill[item.Value.SKillUid] = item.Value;
                }
            }
            NDItemCell cell = this._cells[i] as NDItemCell;
            cell.SetItem(c);
            cell.SetBtnAction(delegate (NDItemCell btnCell)
            {
                this.OnClickBtn(2);
            });
        }
        // With no materials, the enchant button is disabled and the preview falls back to
        // NextStatInit, skipping the rest.
        if (selectItems.Count > 0)
        {
            this._btnEnchant.interactable = true;
        }
        else
        {
            this._btnEnchant.interactable = false;
            this.NextStatInit();
            return;
        }

        // 次レベル・次ステータス追加部分 初期化
        this._txtLv2[0].alignment = TMPro.TextAlignmentOptions.Left;
        this._txtLv2[0].text = "レベル";
        this._txtLucky2[0].alignment = TMPro.TextAlignmentOptions.Left;
        this._txtLucky2[0].text = "幸運";


        // Level the costume would reach with the summed FeedExp. Both level texts turn yellow only
        // when it is above the current level.
        int lv = NDInventoryManager.Instance.GetLevel(this._item, this._addExp);
        this._txtLv2[1].text = lv.ToString();
        if (lv > this._item.Level)
        {
            this._txtLv2[0].color = Color.yellow;
            this._txtLv2[1].color = Color.yellow;
        }
        else
        {
            this._txtLv2[0].color = Color.white;
            this._txtLv2[1].color = Color.white;
        }

        // Preview stat = base stat at the predicted level plus the total plus points times the
        // per-stat weight. With base 100, current plus 2, added 3 and weight 4: 100 + 5 × 4 = 120.
        int[] preStat = this._item.GetLevelByStat(lv);
        for (int i = 0; i < 3; i++)
        {
            int _plus = this._item.PlusStat[i] + addStat[i];
            this._txtStat2Plus[i].text = "+" + _plus;
            this._txtStat2[i].text = (preStat[i] + _plus * NDInventoryManager.Instance.PlusStatData[i]).ToString();
            if (lv > this._item.Level)
            {
                this._txtStat2[i].color = Color.blue;
            }
            else
            {
                this._txtStat2[i].color = Color.black;
            }

            // A plus value turns blue only when the materials add to that stat.
            if (addStat[i] > 0)
            {
                this._txtStat2Plus[i].color = Color.blue;
            }
            else
            {
                this._txtStat2Plus[i].color = Color.black;
            }
        }

        this._txtSelect.text = selectItems.Count + "/10";
        int coin = 0;
        // Coin cost is the per-material EnchantPrice times the number of materials.
        coin = this._item.EnchantPrice * selectItems.Count;
        this._txtGold.text = coin.ToString();

        List<NDPSkill> passiveSkill = this._item.GetPSkillList();
        for (int i = 0; i < passiveSkill.Count; i++)
        {
            NDPSkill chgSkill = passiveSkill[i];
            if (chgSkill != null)
            {
                NDPSkill skill = null;
                // A target skill that any material also carries shows "LV?" in yellow, because the
                // new level is not computed here. Other skills keep their current level in white.
                if (dicPSkill.TryGetValue(chgSkill.SKillUid, out skill))
                {
                    this._txtSkill2_2[i].text = "LV?";
                    this._txtSkill2_1[i].color = Color.yellow;
                    this._txtSkill2_2[i].color = Color.yellow;
                }
                else
                {
                    this._txtSkill2_2[i].text = "LV " + chgSkill.Level;
                    this._txtSkill2_1[i].color = Color.white;
                    this._txtSkill2_2[i].color = Color.white;
                }

                if (i == 0)
                {
                    this._txtSkill2_1[i].text = "スタイルスキル I";
                }
                else if (i == 1)
                {
                    this._txtSkill2_1[i].text = "スタイルスキル II";
                }
                else
                {
                    this._txtSkill2_1[i].text = "スタイルスキル III";
                }
            }
        }
    }

    /// <summary>
    /// Gets the result animation ready: it blocks input, empties the slots, shows the plus stats
    /// from _item and hides the level-up texts by scaling them to zero.
    /// </summary>
    public void runAni1()
    {
        this._touchBg.SetActive(true);
        NDUIManager.Instance.TouchEnable = false;

        this._isChange = false;
        for (int i = 0; i < 10; i++)
        {
            NDItemCell cell = this._cells[i];
            cell.SetItem();
            cell.SetBtnAction(delegate (NDItemCell c)
            {
                this.OnClickBtn(2);
            });
        }
        for (int i = 0; i < 3; i++)
        {
            this._txtStatPlus[i].text = "+" + this._item.PlusStat[i];
        }
        for (int i = 0; i < this._aniTxt.Length; i++)
        {
            Animation a = this._aniTxt[i];
            a.transform.localScale = new Vector3(0, 0, 0);
        }
        // Started by name so that OnPointerDown can stop it with StopCoroutine(string), which
        // stops only coroutines started by name.
        StartCoroutine("AniLevel");

    }

    /// <summary>
    /// Each entry from GetExpByStat is one level step: First is the level, Second the exp number to
    /// count to, and Third the bar fill, where 1 marks a finished level.
    /// </summary>
    IEnumerator AniLevel()
    {
        NDCostume copyAvatar = this._itemCopy;

        List<Tuple<int, int, float>> exp = NDInventoryManager.Instance.GetExpByStat(copyAvatar, this._addExp);

        for (int i = 0; i < exp.Count; i++)
        {
            Tuple<int, int, float> item = exp[i];
            int[] total = null;
            // total stays null when there is no copy, so the later stat update is guarded the same
            // way.
            if (copyAvatar != null)
            {
                total = copyAvatar.GetLevelByStat(item.First);
                this._txtStat2[0].text = total[0].ToString();
                this._txtStat2[1].text = total[1].ToString();
                this._txtStat2[2].text = total[2].ToString();
            }

            this._txtLv2[1].text = item.First.ToString();
            // From the second step on, the bar restarts at zero and the number is reset to the exp
            // span of a level. A full step uses the span for First, and a partial step the span
            // for First + 1.
            if (i > 0)
            {
                this._imgExp.fillAmount = 0;
                Pair<int, int> expPair;
                if (item.Third == 1f)
                {
                    expPair = NDInventoryManager.Instance.GetLevelByExtremeValue(copyAvatar, item.First);
                }
                else
                {
                    expPair = NDInventoryManager.Instance.GetLevelByExtremeValue(copyAvatar, item.First + 1);
                }
                this._dTMExp.IsAni = false;
                this._dTMExp.InitNumber(expPair.Second - expPair.First);
            }

            // Waits one frame so the reset values are shown before the counting starts.
            yield return null;

            this._dTMExp.IsAni = true;
            this._dTMExp.StartAnimation(item.Second);

            // The bar fills over 0.5 s while five sounds play 0.1 s apart, ending at about the
            // same time.
            this._dAniExp.ProgressTo(0.5f, item.Third, iTween.EaseType.easeInOutQuad);
            for (int j = 0; j < 5; j++)
            {
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.EXP_UP);
                yield return new WaitForSeconds(0.1f);
            }

            if (copyAvatar != null)
            {
                this._txtStat[0].text = total[0].ToString();
                this._txtStat[1].text = total[1].ToString();
                this._txtStat[2].text = total[2].ToString();
            }
            this._txtLv.text = item.First.ToString();
            this._baseItem.SetLevel(item.First);

            yield return null;
            // A finished level plays each text's in-animation 0.05 s apart, holds for 0.5 s, then
            // plays all the out-animations.
            if (item.Third == 1f)
            {
                this._aniLayer.SetActive(true);
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.ITEM_LEVELUP);
                for (int j = 0; j < this._aniTxt.Length; j++)
                {
                    Animation ani = this._aniTxt[j];
                    ani.PlayQueued("anim_levelUp");
                    yield return new WaitForSeconds(0.05f);
                }

                yield return new WaitForSeconds(0.5f);

                for (int j = 0; j < this._aniTxt.Length; j++)
                {
                    Animation ani = this._aniTxt[j];
                    ani.PlayQueued("anim_levelUp Out");
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        // Restores input and rebuilds the screen from _item with an empty selection.
        NDUIManager.Instance.TouchEnable = true;
        this._aniLayer.SetActive(false);
        this._touchBg.SetActive(false);
        _selectItems.Clear();
        SetInfo(true, _item, _avatarEnchantListView);
    }

    /// <summary>
    /// Index 0 goes back, 1 enchants, 2 opens the material list and 3 opens the help web page.
    /// </summary>
    public void OnClickBtn(int index)
    {
        switch (index)
        {
            case 0:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
                // The emptied list is also given to the list view so that it drops its materials
                // too.
                this._selectItems.Clear();
                if (this._avatarEnchantListView != null)
                {
                    this._avatarEnchantListView.SelectMat = this._selectItems;
                }
                this.RemoveView();
                break;
            case 1:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                // Enchanting does nothing until at least one material is selected.
                if (this._selectItems == null || this._selectItems.Count == 0)
                {
                    return;
                }
                // _itemCopy keeps the state before the enchant for AniLevel. preItem is a separate
                // clone passed to the animation view.
                _itemCopy = this._item.Clone() as NDCostume;

                // Sets the stat texts back to the totals and turns off the stat animators so the
                // display stays still while the request runs.
                int[] total = this._item.GetTotalStat();
                for (int i = 0; i < 3; i++)
                {
                    this._txtStat[i].alpha = 1f;
                    this._txtStat[i].color = Color.black;
                    this._txtStat[i].text = total[i].ToString();
                    this._animator[i].enabled = false;
                }

                NDCostume preItem = this._item.Clone() as NDCostume;

                NDInventoryManager.Instance.EnchantItem(this._item, this._selectItems, delegate (int status, JObject json, Dictionary<string, Pair<int, int>> pSkill)
                {
                    // Only status 1 goes on to the animations. Any other status leaves the screen
                    // as it is.
                    if (status == 1)
                    {
                        bool isGrate = (bool)json["expUpResult"]["greatSuccess"];

                        // Gained exp comes from the response. prev 1200 and after 1500 give 300,
                        // which replaces the preview sum.
                        this._addExp = (int)json["expUpResult"]["exp"]["after"] - (int)json["expUpResult"]["exp"]["prev"];
                        NDAvatarAnimation aniView = NDUIManager.Instance.FindView<NDAvatarAnimation>("NDAvatarAnimation");
                        aniView.AddView(NDUIManager.Instance.Overlap_Canvas.gameObject);
                        aniView.IsGrate = isGrate;
                        aniView.SetAni(NDAvatarAnimation.AnimationType.ENCHANT, preItem, _item);
                        // runAni1 runs when the overlay animation reports that it has finished.
                        aniView.AniCallBack = delegate ()
                        {
                            this.runAni1();
                        };
                    }
                });
                break;
            case 2:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                NDAvatarEnchantListView2 list = NDUIManager.Instance.FindView<NDAvatarEnchantListView2>("NDAvatarEnchantListView2");
                // The list keeps its earlier picks only while materials are loaded here; otherwise
                // it opens with an empty selection.
                list.SetInfo(this, this._item, !this._isChange);
                list.AddView(NDUIManager.Instance.UI_Content);
                break;
            case 3:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                NDFullWebPopup web = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
                web.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                web.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.STYLISH);
                break;

        }
    }

    /// <summary>
    /// A tap while TouchEnable is false, as runAni1 sets it, skips the level animation: it stops
    /// the coroutine and the exp bar tween, then rebuilds the screen with no materials.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!NDUIManager.Instance.TouchEnable)
        {
            NDUIManager.Instance.TouchEnable = true;
            StopCoroutine("AniLevel");
            this._selectItems.Clear();
            this._aniLayer.SetActive(false);
            this._touchBg.SetActive(false);
            iTween.Stop(this._dAniExp.gameObject);
            this.SetInfo(true, this._item, this._avatarEnchantListView);
        }
        
    }
    #endregion
}
