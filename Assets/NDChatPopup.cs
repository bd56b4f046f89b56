/*
 * Chat window fed by NDSocketManager. It registers itself while resumed, builds rows for the
 * manager's current chat list, and appends a row for each NDChat notification. Send turns the
 * typed text into an NDChat request. A channel mode (_isCH) switches the input to integer entry,
 * hides the table and shows the channel info. Close or send leaves that mode. The info button
 * toggles an info panel.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NDChatPopup : NDView
{
    public GameObject _viewInfo;

    public dChatTableView _tblView;

    public dInputField _editMessage;

    public TMPro.TextMeshProUGUI _txtCHInfo;

    private List<NDChat> _arrChat;

    private RectTransform _view;

    private Vector2 _keyboardHeight;

    private bool _isCH;

    private bool _isInfo;

    public override void OnStart()
    {
        _view = transform.GetChild(0).GetComponent<RectTransform>();
    }

    protected override void OnDestroy()
    {
        // The popup unregisters before base cleanup, so the socket manager stops notifying a
        // destroyed view.
        NDSocketManager.Instance.RemoveComponent(this);

        base.OnDestroy();

        _viewInfo = null;
        _tblView = null;
        _editMessage = null;
        _txtCHInfo = null;
        _arrChat = null;
    }

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        _arrChat = NDSocketManager.Instance.CurrentChat;

        _isCH = false;
        _isInfo = false;
        // Every open starts in normal chat mode, with standard input and the chat placeholder.
        _editMessage.contentType = InputField.ContentType.Standard;
        _editMessage.placeholder.GetComponent<Text>().text = "チャット内容入力";

        _txtCHInfo.gameObject.SetActive(false);
        _viewInfo.gameObject.SetActive(false);

        initRegisterDone();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Registration follows the resume/pause cycle, so a paused popup receives no socket
        // notifications.
        NDSocketManager.Instance.AddComponent(this);
    }

    public override void OnPause()
    {
        base.OnPause();
        NDSocketManager.Instance.RemoveComponent(this);
    }

    private void initRegisterDone()
    {
        // The table is re-initialised and rebuilt from the whole current list, one row per
        // message. A message with a costume gets an item row; the rest get text rows.
        _tblView.Init();
        _arrChat = NDSocketManager.Instance.CurrentChat;
        if (_arrChat.Count > 0)
        {
            foreach (NDChat element in _arrChat)
            {
                GameObject cell = null;

                if (element.Cos != null)
                    cell = NDChatItemCell.Create(element).gameObject;
                else
                    cell = NDChatCell.Create(element).gameObject;

                _tblView.AddCell(cell);
            }
        }
    }

    public override void RemoveView()
    {
        base.RemoveView();
    }

    protected override void notifyRefresh(object source)
    {
        // An exact type check, so instances of NDChat subclasses such as NDChatItem do not match
        // and are ignored here.
        if (source.GetType() == typeof(NDChat))
        {
            NDChat chat = source as NDChat;
            // A register-done notification rebuilds the whole list instead of appending a row.
            if (chat.IsRegisterDone == true)
            {
                initRegisterDone();
                return;
            }
            GameObject cell = null;
            if (chat.Cos != null)
                cell = NDChatItemCell.Create(chat).gameObject;
            else
                cell = NDChatCell.Create(chat).gameObject;

            _tblView.AddCell(cell);
        }
    }

    public void CallBackEndEdit(InputField input)
    {
        // In channel mode, ending the edit does nothing, so the channel entry only takes effect
        // through the send button.
        if (_isCH) return;

        // 메세지 입력
        btnSendTouch();
    }

    public void btnSendTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // In channel mode, Send re-initialises the table and toggles back to chat mode. Otherwise
        // non-empty text is sent and the field is cleared; empty text is ignored.
        if(_isCH)
        {
            _tblView.Init();
            btnCHTouch();
        }
        else if (_editMessage.text.Length > 0)
        {
            NDChat request = new NDChat();
            request.InitUserMsg(_editMessage.text);
            
            // Sent with a null callback; the sent message comes back, if at all, through
            // notifyRefresh.
            NDSocketManager.Instance.SendMessage(request, null);
            
            _editMessage.text = string.Empty;
        }
    }

    public void btnInfoTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        if (_isInfo == true)
        {
            _viewInfo.SetActive(false);
            _isInfo = false;
        }
        else
        {
            _viewInfo.SetActive(true);
            _isInfo = true;
        }
    }

    public void btnCHTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        if (_isCH == false)
        {
            _isCH = true;
            _editMessage.contentType = InputField.ContentType.IntegerNumber;
            _editMessage.placeholder.GetComponent<Text>().text = "CH内容入力";

            _txtCHInfo.gameObject.SetActive(true);
            _tblView.gameObject.SetActive(false);
        }
        else
        {
            _isCH = false;
            _editMessage.contentType = InputField.ContentType.Standard;
            _editMessage.placeholder.GetComponent<Text>().text = "チャット内容入力";

            _txtCHInfo.gameObject.SetActive(false);
            _tblView.gameObject.SetActive(true);
        }
    }

    public void btnCloseTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);

        // The first close from channel mode only returns to chat; closing again removes the popup.
        if (_isCH)
        {
            btnCHTouch();
        }
        else
        {
            RemoveView();
        }
    }

    private void Update()
    {
    }

    private JObject GetJson(string text)
    {
        // Builds a single-field object of the form {"text": text}.
        JObject request = new JObject
        {
            { "text", text }
        };

        return request;
    }
}
