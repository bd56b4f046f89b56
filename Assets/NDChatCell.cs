/*
 * Draws a chat bubble for one text message, on the user side or the friend side depending on
 * IsUser. SetCell fills that side's labels, makes the text and bubble transparent and hides the
 * time. One Update frame later it sizes the bubble and the row from the preferred text size, then
 * restores the colours and the time. Create loads the prefab from Resources and calls SetCell. For
 * friend messages, btnInfoTouch opens the user popup with a copy of this row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;

public class NDChatCell : NDView
{
    public TextMeshProUGUI _txtNameFriend;

    public TextMeshProUGUI _txtTagFriend;

    public TextMeshProUGUI _txtTimeFriend;

    public TextMeshProUGUI _txtNameUser;

    public TextMeshProUGUI _txtTagUser;

    public TextMeshProUGUI _txtTimeUser;

    public Text _txtTextUser;

    public Text _txtTextFriend;

    public Image _imgBgFriend;

    public Image _imgBgUser;

    public GameObject _viewFriend;

    public GameObject _viewUser;

    private System.Action<long> _action;

    private NDChat _chat;

    public void SetCell(NDChat chat)
    {
        _chat = chat;

        Text txtText;
        TextMeshProUGUI txtName;
        TextMeshProUGUI txtTime;
        GameObject viewTarget;
        TextMeshProUGUI txtTag;
        Image imgBg;

        // Only the chosen side is activated and the other is hidden, so each row shows a single
        // bubble.
        if (chat.IsUser == true)
        {
            viewTarget = _viewUser;
            txtText = _txtTextUser;
            txtName = _txtNameUser;
            txtTime = _txtTimeUser;
            txtTag = _txtTagUser;
            imgBg = _imgBgUser;
            _viewFriend.SetActive(false);
        }
        else
        {
            viewTarget = _viewFriend;
            txtText = _txtTextFriend;
            txtName = _txtNameFriend;
            txtTime = _txtTimeFriend;
            txtTag = _txtTagFriend;
            imgBg = _imgBgFriend;
            _viewUser.SetActive(false);
        }

        viewTarget.SetActive(true);
        txtText.text = chat.Text;
        txtName.text = chat.UserName;
        txtTime.text = chat.Time;
        txtTag.text = chat.UserTag;

        // The prefab colours are saved so the one-frame hide can be undone exactly.
        Color fontColor = txtText.color;
        Color bgColor = imgBg.color;

        txtText.color = new Color(0, 0, 0, 0);
        imgBg.color = new Color(0, 0, 0, 0);
        txtTime.enabled = false;

        // Runs once, a frame after SetCell, when the preferred sizes reflect the new text. Width
        // is capped at 500, with 10 of padding on both axes and 80 added to the row height. For
        // example, preferred 620 by 60 gives a 510 by 70 bubble and a row height of 140.
        _action = (obj) =>
        {
            if(chat.IsUser == false)
            {
                // Only the friend side resizes its name label, to its preferred width at a fixed
                // height of 40.
                float namePreferredW = txtName.preferredWidth;
                txtName.GetComponent<RectTransform>().sizeDelta = new Vector2(namePreferredW, 40);
            }

            float preferredW = txtText.preferredWidth;
            float preferredH = txtText.preferredHeight;

            if (preferredW > 500)
            {
                preferredW = 500;
            }

            imgBg.GetComponent<RectTransform>().sizeDelta = new Vector2(preferredW + 10, preferredH + 10);
            gameObject.GetComponent<LayoutElement>().preferredHeight = preferredH + 80;

            txtText.color = fontColor;
            imgBg.color = bgColor;
            txtTime.enabled = true;
        };

        // TimerFrame(1) on the Update frame count invokes _action once, one frame later.
        var ob = UniRx.Observable.TimerFrame(1, FrameCountType.Update).Subscribe(_action);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public static NDChatCell Create(NDChat chat)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/NDChatCell");
        GameObject obj = GameObject.Instantiate(prefab);

        NDChatCell cell = obj.GetComponent<NDChatCell>();
        cell.SetCell(chat);

        return cell;
    }

    public void btnInfoTouch()
    {
        if (_chat.IsUser == true) return;

        NDChatUserPopup ndview = NDUIManager.Instance.FindView<NDChatUserPopup>("NDChatUserPopup");
        ndview.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

        // A clone of this whole row is handed to the popup, which reparents it, so the original
        // stays in the chat list.
        GameObject cell = GameObject.Instantiate(gameObject);
        ndview.InitView(_chat, cell);
    }
}
