/*
 * A table cell that shows one friend's rank, name, last login, friend-point reward and main unit
 * stats, with a doll snapshot as the profile picture. Clicking the cell stores the friend as the
 * game's selected friend and fetches the album. On success it asks the parent of the owning
 * NDStoryFriendView to switch to the song view. The snapshot's render texture is kept so that
 * OnDestroy can release it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using LightJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDStoryFriendCell : dTableViewCell
{
    #region OBJECT
    public TextMeshProUGUI _txtRank;
    public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtMessage;
    public TextMeshProUGUI _txtLastLogin;
    public TextMeshProUGUI _txtStat1;
    public TextMeshProUGUI _txtStat2;
    public TextMeshProUGUI _txtStat3;
    public TextMeshProUGUI _txtFb;
    public RawImage _imgProfile;
    public GameObject _btnOk;
    #endregion
    private NDFriend _friend;
    private dRenderTexture _profile;
    
    public void SetCell(NDFriend friend)
    {
        _friend = friend;
        _txtRank.text = "ランク " + friend.Level;
        _txtName.text = friend.UserName;
        _txtLastLogin.text = friend.GetLastLoginTime();
        _txtFb.text = "+ " + friend.GetFriendPoint;
        _txtStat1.text = friend.MainUnit.Stat[0] + "";
        _txtStat2.text = friend.MainUnit.Stat[1] + "";
        _txtStat3.text = friend.MainUnit.Stat[2] + "";

        // The OK button's "bg" child gets one gradient material for existing friends and another
        // for everyone else, loaded from Resources each time the cell is set.
        Image img_look = _btnOk.transform.FindChild("bg").GetComponent<Image>();
        if (friend.IsFriend)
        {
            img_look.material = Resources.Load<Material>("UI/Material/UIGradient_Color_2");
        }
        else
        {
            img_look.material = Resources.Load<Material>("UI/Material/UIGradient_Color_4");
        }

        NDDollProfileScene.TakeShot(friend, delegate (dRenderTexture picture)
        {
            _profile = picture;
            _imgProfile.texture = picture.Texture;
        });
    }

    public override void OnClick()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        NDGameManager.Instance.SelectFriend = _friend;
        // Only status 1 moves on to the song list; any other status leaves the current view in
        // place.
        NDGameManager.Instance.GetAlbum(delegate(int status, JObject json, List<NDAlbum> value){
            if (status == 1)
            {
                // The table's delegate is cast to NDStoryFriendView, so this cell only works
                // inside that view's table; any other delegate makes friendView null.
                NDStoryFriendView friendView = _parent.Delegate as NDStoryFriendView;
                friendView.Parent.AddContents(NDStoryView.ViewType.SONG);
            }
        });
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Release runs only if the snapshot callback has already delivered a texture; the
        // reference is cleared either way.
        if (_profile != null)
        {
            _profile.Release();
        } _profile = null;
        _imgProfile.texture = null;
    }
}
