/*
 * Popup opened from a friend's chat row. It shows a copy of that row, looks up the sender by tag,
 * and enables profile view and friend request once the lookup has succeeded. When
 * NDColor.CodeEnabled_Menu is set, Awake applies the menu button and close button materials and
 * text colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using TMPro;

public class NDChatUserPopup : NDView
{
    public GameObject[] _btnMenus;
    public GameObject _btnClose;

    public GameObject _viewFriend;

    private NDChat _chat;
    private NDFriend _friend;

    protected override void Awake()
    {
        base.Awake();

        if (NDColor.CodeEnabled_Menu == true)
        {
            for (int i = 0; i < _btnMenus.Length; i++)
            {
                _btnMenus[i].GetComponent<Image>().material = NDColor.Material_MenuButton;
                _btnMenus[i].transform.FindChild("Image").GetComponent<Image>().material = NDColor.Material_MenuButtonImage;
                // 버튼 Text
                _btnMenus[i].transform.FindChild("Text").GetComponent<TextMeshProUGUI>().color = NDColor.Color_MenuButtonText;
            }
            _btnClose.GetComponent<Image>().material = NDColor.Material_MenuCloseButton;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _viewFriend = null;
        _chat = null;
    }

    public void InitView(NDChat chat, GameObject cell)
    {
        _chat = chat;
        _friend = null;
        // Earlier content is destroyed before the new cell is parented, so only one row is shown.
        DestroyAllChild(_viewFriend);
        cell.transform.SetParent(_viewFriend.transform, false);

        JObject json = new JObject();
        json["friendtag"] = _chat.UserTagFind;

        // The lookup is asynchronous. _friend stays null until a status 1 response arrives, and
        // the info and add buttons do nothing before that.
        NDAccountManager.Instance.GetFindFriend(json, (int status, JObject json1, NDFriend friend) =>
        {
            if (status == 1)
                _friend = friend;
        });
    }

    public void btnInfoTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        
        NDUserInfoView ndview = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");
        // Opens the profile only if the view exists and the lookup has already returned a friend.
        if (ndview != null && _friend != null)
        {
            ndview.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            ndview.InitView(_friend);
        }
    }

    public void btnAddTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // Only OK with a known friend sends the request with that friend's friendid. On status 1 a
        // success dialog appears and this popup closes. The confirmation dialog is removed in
        // every case.
        NDDefaultDialog.Create("フレンド申請しますか?", false, (NDDefaultDialog dlg, bool isOk) =>
        {
            if (isOk && _friend != null)
            {
                JObject json = new JObject();
                json["friendid"] = _friend.UserId;
                NDAccountManager.Instance.SendFriendRequest(json, (int status, JObject json1) =>
                {
                    if (status == 1)
                    {
                        NDDefaultDialog.Create("フレンド申請に成功しました。", true, (NDDefaultDialog dlg2, bool isOk2) =>
                        {
                            dlg2.RemoveView();
                        });

                        RemoveView();
                    }
                });
            }
            dlg.RemoveView();
        });


    }

    public void btnReportTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
    }
}
