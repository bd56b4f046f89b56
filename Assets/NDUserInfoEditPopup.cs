/*
 * Edits the logged-in user's nickname and comment in a popup. AddView fills both input fields from
 * the account and records their starting values, and the OK button sends only fields that changed
 * and are not empty. A changed nickname is sent first, and on status 1 its callback chains into
 * the comment step. The comment step closes the popup when it finishes or has nothing to send.
 * _isOk is true while a request is pending, so OnPause does not bring the detail scene back.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NDUserInfoEditPopup : NDView
{
    public NDDetailScene Detail = null;

    public NDUserInfoView Parent = null;
    public InputField _editNick = null;
    public InputField _editComment = null;

    private String _preNick;
    private String _preComment;

    private bool _isOk = false;

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        _editNick.text = NDAccountManager.Instance.MainUser.UserName;
        _editComment.text = NDAccountManager.Instance.MainUser.UserComment;

        // Snapshot of the values shown at open; btnOkTouch and changeComment compare against these
        // to skip unchanged fields.
        _preNick = _editNick.text;
        _preComment = _editComment.text;
    }

    public override void OnResume()
    {
        if (Detail != null)
        {
            Detail.gameObject.SetActive(false);
            Detail.EnableCamera();
            Detail.Detail_Camera.gameObject.SetActive(false);
        }
    }

    public override void OnPause()
    {
        // While a change request is in flight, _isOk keeps the detail scene and its camera hidden.
        if (Detail != null && !_isOk)
        {
            Detail.gameObject.SetActive(true);
            Detail.Detail_Camera.gameObject.SetActive(true);
        }
    }

    public void btnOkTouch()
    {
        // An emptied nickname counts as unchanged and falls straight through to the comment step.
        if (_preNick != _editNick.text && _editNick.text.Length > 0)
        {
            _isOk = true;
            if (Detail != null)
                Detail.DisableCamera();

            NDAccountManager.Instance.ChangeNick(_editNick.text,
                delegate(int status, JObject json)
                {
                    // The comment step runs only on status 1; any other status leaves the popup
                    // open and clears _isOk.
                    if (status == 1)
                    {
                        changeComment();
                        Parent.SetUnit();
                    }

                    _isOk = false;
                });
        }
        else
        {
            changeComment();
        }
    }

    private void changeComment()
    {
        if (_preComment != _editComment.text && _editComment.text.Length > 0)
        {
            _isOk = true;

            if (Detail != null)
                Detail.DisableCamera();
            NDAccountManager.Instance.ChangeComment(_editComment.text,
                delegate(int status, JObject json)
                {
                    if (status == 1)
                    {
                        RemoveView();
                        Parent.SetUnit();
                    }

                    _isOk = false;
                });
        }
        else
        {
            RemoveView();
        }
    }
}
