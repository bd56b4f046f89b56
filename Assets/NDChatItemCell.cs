/*
 * Chat row that shows a shared costume instead of text, split into user and friend sides like the
 * text cell. SetCell picks the side and fills name, time and tag. It schedules the friend-name
 * width fix through a dTimer coroutine. It then fills that side's item panel with number and
 * coloured brand, cost, name, stat values, an NDItemCell icon and one star per grade. Create loads
 * the prefab and calls SetCell. For friend rows, btnInfoTouch opens the user popup with a clone of
 * this row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;

public class NDChatItemCell : NDView
{
    public TextMeshProUGUI _txtNameFriend;

    public TextMeshProUGUI _txtTagFriend;

    public TextMeshProUGUI _txtTimeFriend;

    public TextMeshProUGUI _txtNameUser;

    public TextMeshProUGUI _txtTagUser;

    public TextMeshProUGUI _txtTimeUser;
    
    public TextMeshProUGUI[] _txtStatUser;

    public TextMeshProUGUI[] _txtStatFriend;

    public GameObject _viewFriend;

    public GameObject _viewUser;

    public GameObject _viewItemFriend;

    public GameObject _viewItemUser;

    public GameObject _itemCell;
    
    private NDChat _chat;

    public void SetCell(NDChat chat)
    {
        _chat = chat;

        TextMeshProUGUI txtName;
        TextMeshProUGUI txtTime;
        GameObject viewTarget;
        TextMeshProUGUI txtTag;

        if (chat.IsUser == true)
        {
            viewTarget = _viewUser;
            txtName = _txtNameUser;
            txtTime = _txtTimeUser;
            txtTag = _txtTagUser;
            _viewFriend.SetActive(false);
        }
        else
        {
            viewTarget = _viewFriend;
            txtName = _txtNameFriend;
            txtTime = _txtTimeFriend;
            txtTag = _txtTagFriend;
            _viewUser.SetActive(false);
        }

        viewTarget.SetActive(true);
        txtName.text = chat.UserName;
        txtTime.text = chat.Time;
        txtTag.text = chat.UserTag;

        // The friend name is resized inside the dTimer callback, started as a coroutine on this
        // object, rather than at once. It takes its preferred width at a fixed height of 40.
        StartCoroutine(dTimer.Start(0f, false, (int repeatCount, dTimer runTimer) => 
        {
            if (!chat.IsUser)
            {
                float preferredW = txtName.preferredWidth;
                txtName.GetComponent<RectTransform>().sizeDelta = new Vector2(preferredW, 40);
            }
        }));


        GameObject itemTarget;
        TextMeshProUGUI[] TxtStat;
        if (chat.IsUser == true)
        {
            itemTarget = _viewItemUser;
            TxtStat = _txtStatUser;
        }
        else
        {
            itemTarget = _viewItemFriend;
            TxtStat = _txtStatFriend;
        }

        // Children are looked up by name, so each item panel must contain viewItemSlot, txtName,
        // txtNo, txtCost and viewDifficulty. If one is missing, FindChild returns null and the
        // chained call throws.
        GameObject viewItemSlot = itemTarget.transform.FindChild("viewItemSlot").gameObject;
        TextMeshProUGUI txtItemName = itemTarget.transform.FindChild("txtName").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI txtItemNo = itemTarget.transform.FindChild("txtNo").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI txtItemCost = itemTarget.transform.FindChild("txtCost").GetComponent<TextMeshProUGUI>();        
        GameObject viewItemDifficult = itemTarget.transform.FindChild("viewDifficulty").gameObject;

        NDCostume item = chat.Cos;
        
        // The colour tag depends on the first part of the Brand pair. Any brand outside the five
        // cases leaves it empty, so the brand name keeps the label's default colour.
        string brandColor = string.Empty;
        switch(item.Brand.First)
        {
            case NDInventoryManager.BRAND.CASUAL:
                brandColor = "<#FF0046>";
                break;
            case NDInventoryManager.BRAND.GORGEOUS:
                brandColor = "<#FFC000>";
                break;
            case NDInventoryManager.BRAND.MODE:
                brandColor = "<#82E800>";
                break;
            case NDInventoryManager.BRAND.PREMIUM:
                brandColor = "<#D818FF>";
                break;
            case NDInventoryManager.BRAND.STREET:
                brandColor = "<#1C8CF7>";
                break;
        }

        // For example, item No 12 with a CASUAL brand gives a grey "12 /  " followed by the brand
        // name inside <#FF0046>.
        txtItemNo.text = "<#9CA5A0>" + item.No + " /  </color>" + brandColor + item.Brand.Second + "</color>";
        txtItemCost.text = "コスト : " + item.Cost;
        txtItemName.text = item.Name;

        // Stat labels are indexed by stat position, so the side's label array must be at least as
        // long as item.Stat.
        for (int i = 0; i < item.Stat.Length; i++)
        {
            TxtStat[i].text = item.Stat[i].ToString();
        }

        // The icon is created under viewItemSlot at the origin and set at scale 1 with cell type
        // NONE.
        NDItemCell itemCell = NDItemCell.Create(Resources.Load<GameObject>("Prefab/Avatar/NDItemCell"),viewItemSlot,new Vector2(0,0));
        itemCell.SetItem(NDItemCell.CellType.NONE, 0, 1f, item);

        // One star prefab is added per grade point, so grade 3 gives three stars and a grade of
        // zero or less gives none.
        for (int i = 1; i <= item.Grade; i++)
        {
            GameObject starObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/NDDifficultStar"));
            starObj.transform.SetParent(viewItemDifficult.transform, false);
        }
    }

    public static NDChatItemCell Create(NDChat chat)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/NDChatItemCell");
        GameObject obj = GameObject.Instantiate(prefab);

        NDChatItemCell cell = obj.GetComponent<NDChatItemCell>();
        cell.SetCell(chat);

        return cell;
    }

    public void btnInfoTouch()
    {
        if (_chat.IsUser == true) return;

        NDChatUserPopup ndview = NDUIManager.Instance.FindView<NDChatUserPopup>("NDChatUserPopup");
        ndview.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

        GameObject cell = GameObject.Instantiate(gameObject);
        ndview.InitView(_chat, cell);
    }
}
