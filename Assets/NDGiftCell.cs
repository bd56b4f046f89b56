/*
 * Table cell for one gift in either the unclaimed list or the receipt history, showing its name,
 * description, time and an icon chosen by gift type. The cell registers itself on its NDGift, so
 * the gift's NotifyRefresh redraws the cell and NotifyDestroy removes its GameObject; OnDestroy
 * unregisters it. The OK button passes the gift to the NDGiftPopup that is the table's delegate,
 * and that popup performs the claim.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGiftCell : dTableViewCell
{
    public Image _imgCover = null;
    public TextMeshProUGUI _txtTitle = null;
    public TextMeshProUGUI _txtDesc = null;
    public TextMeshProUGUI _txtTime = null;
    public Button _btnOk = null;

    public GameObject _viewItem = null;
    public GameObject _itemCell = null;
    public GameObject _costCell = null;

    int _index = 0;
    NDGift _gift = null;

    public void SetCell(int index, NDGift gift)
    {
        _index = index;
        _gift = gift;
        // This registration lets NDGiftPopup.btnReceiveTouch update or drop this row by calling
        // methods on the gift alone.
        _gift.AddComponent(this);

        _txtTitle.text = gift.GetGiftName();
        _txtDesc.text = gift.Desc;
        // A ReceiveTime of "gift" marks an unclaimed gift, shown with an elapsed time and an OK
        // button. Any other value is a history entry, and its text is shown as it is.
        if (gift.ReceiveTime == "gift")
        {
            lastTime();
        }
        else
        {
            receiveTime();
        }

        DestroyAllChild(_viewItem);
        if (gift.GiftType == NDGift.Type.COSTUME)
        {
            NDItemCell cell = NDItemCell.Create(_itemCell, _viewItem);
            cell.SetItem(NDItemCell.CellType.NONE, 0, 0.8f, gift.Costume);
        }
        else if (gift.GiftType == NDGift.Type.MATERIAL)
        {
            NDItemCell cell = NDItemCell.Create(_itemCell, _viewItem);
            cell.SetItem(NDItemCell.CellType.MATERIAL, false, 0, 0.8f, gift.Material);
            cell.EnableMatName(false);
            cell.SetMatCount(-1);
        }
        else
        {
            NDCostCell cell = NDCostCell.Create(_costCell, _viewItem);
            cell.SetItem(gift.GiftType, 0, 0.8f, gift.Img, gift.Amount);
            cell.transform.SetAsFirstSibling();
        }
    }

    protected override void notifyRefresh(object source)
    {
        if (source.GetType() == typeof(NDGift))
        {
            SetCell(_index, _gift);
        }
    }

    protected override void notifyDestroy(object source)
    {
        if (source.GetType() == typeof(NDGift))
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    void lastTime()
    {
        _btnOk.gameObject.SetActive(true);

        // Seconds since ServerTS, shown in the largest nonzero unit. For example, 5400 s has 0
        // days and 1 hour, so the hours text is printed. Under a minute, or a negative gap, prints
        // the zero-minutes text.
        double time = NDAccountManager.Instance.RealTime - _gift.ServerTS;
        TimeSpan span = TimeSpan.FromSeconds(time);
        string result = string.Empty;
        if (span.Days > 0)
        {
            result = string.Format("{0}日 前 ", span.Days);
        }
        else if (span.Hours > 0)
        {
            result = string.Format("{0}時 前", span.Hours);
        }
        else if (span.Minutes > 0)
        {
            result = string.Format("{0}分 前", span.Minutes);
        }
        else
        {
            result = string.Format("0分 前");
        }
        _txtTime.text = result;
    }

    void receiveTime()
    {
        _btnOk.gameObject.SetActive(false);
        Vector3 pos = new Vector3();
        pos = _txtTime.GetComponent<RectTransform>().localPosition;
        // With the OK button hidden, the time label is moved to x 260.
        pos.x = 260;
        _txtTime.GetComponent<RectTransform>().localPosition = pos;
        _txtTime.text = _gift.ReceiveTime;
    }

    public override void OnClick()
    {
    }

    public void btnOkTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        NDGiftPopup popup = _parent.Delegate as NDGiftPopup;
        popup.btnReceiveTouch(_gift);
    }

    protected override void OnDestroy()
    {
        if (_gift != null)
        {
            _gift.RemoveComponent(this);
        }
        base.OnDestroy();
    }
}
