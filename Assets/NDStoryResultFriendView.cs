/*
 * Shows the friend recommended in the game result, with rank, name, last login, main unit stats
 * and a doll snapshot. From here the player can view that friend's info or send a friend request.
 * Cancelling, and any reply to the request, both move the parent story view on to the result item
 * contents. The parent must be assigned through Parent before either of those buttons is pressed.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using LightJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDStoryResultFriendView : NDView
{
    private NDStoryView _parent;

    #region OBJECT
    public TextMeshProUGUI _txtRank;
    public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtMessage;
    public TextMeshProUGUI _txtLastLogin;
    public TextMeshProUGUI _txtStat1;
    public TextMeshProUGUI _txtStat2;
    public TextMeshProUGUI _txtStat3;
    public RawImage _imgProfile;
    #endregion
    private NDFriend _friend;
    private dRenderTexture _profile;
    
    public NDStoryView Parent { set { _parent = value; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The texture exists only once TakeShot's callback has run, hence the null check before
        // releasing it.
        if (_profile != null)
        {
            _profile.Release();
        } _profile = null;
        _imgProfile.texture = null;
        _parent = null;
        _txtRank = null;
        _txtName = null;
        _txtMessage = null;
        _txtLastLogin = null;
        _txtStat1 = null;
        _txtStat2 = null;
        _txtStat3 = null;
        _imgProfile = null;
        _friend = null;
    }

    public override void AddView(GameObject parent)
    {
        base.AddView(parent);

        // RecommendFriend must be non-null, because its fields are read below without a check.
        _friend = NDGameManager.Instance.Result.RecommendFriend;
        _txtRank.text = "ランク" + _friend.Level;
        _txtName.text = _friend.UserName;
        _txtLastLogin.text = _friend.GetLastLoginTime();
        _txtStat1.text = _friend.MainUnit.Stat[0] + "";
        _txtStat2.text = _friend.MainUnit.Stat[1] + "";
        _txtStat3.text = _friend.MainUnit.Stat[2] + "";

        NDDollProfileScene.TakeShot(_friend, delegate (dRenderTexture picture){
            _profile = picture;
            _imgProfile.texture = picture.Texture;
        });
    }

	public void btnInfoTouch()
	{
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        NDUserInfoView user = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");
        // The info view is attached to the dialog canvas before it is filled with this friend; if
        // FindView returns null, the button does nothing.
        if (user != null)
        {
            user.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            user.InitView(_friend);
        }
	}
	
	public void btnCancelTouch()
	{
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
        _parent.AddContents(NDStoryView.ViewType.RESULT_ITEM);
	}
	
	public void btnStartTouch()
	{
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        // The request body carries the friend's id under "friendid".
        JObject json = new JObject();
        json["friendid"] = _friend.UserId;
        // The callback ignores status and redata, so the view advances to the result items whether
        // or not the request succeeded.
        NDAccountManager.Instance.SendFriendRequest(json, delegate(int status, JObject redata)
        {
            _parent.AddContents(NDStoryView.ViewType.RESULT_ITEM);
        });
	}
}
