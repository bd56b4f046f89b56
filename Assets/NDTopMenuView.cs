/*
 * Drives the top menu bar. On resume it moves itself to sibling index 1, shows each sub-menu
 * button according to the application's menu flags and lights badges from the account's alerts.
 * Button presses come in as an index. Some indexes open web, login or artist popups directly.
 * Others pick an NDView popup that is added to the dialog canvas at the end.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Top menu bar that restyles its buttons, refreshes button visibility and badges on resume, and
/// opens menu popups by index.
/// </summary>
public class NDTopMenuView : NDView {
    public GameObject[] _btnMenus;
    [Space(10)]
    public float _TopDistance = 100;
    public GameObject _AnotherMenuButton;

    // インフォメーションポップアップボタン配置
    public GameObject _viewTopMenuSub;
    public GameObject _viewBadgeGift;
    public GameObject _viewBadgeMission;
    public GameObject _viewBadgeAchievement;
    public GameObject _viewBadgeFriend;
    public GameObject _viewBadgeSupport;

    //---------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        // Restyling needs each menu button to have "Bg", "Icon" and "Text" children. Icon and text
        // share the same color.
        if (NDColor.CodeEnabled_TopMenu)
        {
            foreach (GameObject obj in _btnMenus)
            {
                obj.GetComponent<Image>().material = NDColor.Material_TopMenuButton;
                obj.transform.FindChild("Bg").GetComponent<Image>().material = NDColor.Material_TopMenuButtonBg;
                obj.transform.FindChild("Icon").GetComponent<Image>().color = NDColor.Color_TopMenuButtonIn;

                obj.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().color = NDColor.Color_TopMenuButtonIn;
            }
        }


    }

    public override void OnResume()
    {
        // Index 1 places the menu second among its siblings on each resume.
        transform.SetSiblingIndex(1);
        initButtonVisible();
        initBadge();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _AnotherMenuButton = null;
        _viewTopMenuSub = null;
        _viewBadgeGift = null;
        _viewBadgeMission = null;
        _viewBadgeAchievement = null;
        _viewBadgeFriend = null;
        _viewBadgeSupport = null;
    }

    /// <summary>
    /// Each badge follows its alert type. The friend badge uses its own friend-menu check instead
    /// of a single alert type.
    /// </summary>
    private void initBadge()
    {
        _viewBadgeGift.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.GIFT));
        _viewBadgeMission.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.MISSON));
        _viewBadgeAchievement.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.ACHIEVEMENT));
        _viewBadgeFriend.SetActive(NDAccountManager.Instance.Alert.IsBadgeFriendMenu());
        _viewBadgeSupport.SetActive(NDAccountManager.Instance.Alert.IsBadge(NDAlert.Type.SUPPORT));
    }

    /// <summary>
    /// Buttons are looked up by child name under the sub-menu, so renaming a child breaks the
    /// lookup.
    /// </summary>
    private void initButtonVisible()
    {
        NDApplication app = NDApplication.Instance;

        _viewTopMenuSub.transform.FindChild("btnNotice").gameObject.SetActive(app.MenuNotice);
        _viewTopMenuSub.transform.FindChild("btnGift").gameObject.SetActive(app.MenuGift);
        _viewTopMenuSub.transform.FindChild("btnQuest").gameObject.SetActive(app.MenuDailyQuest);
        _viewTopMenuSub.transform.FindChild("btnAchievement").gameObject.SetActive(app.MenuAchievement);
        _viewTopMenuSub.transform.FindChild("btnRank").gameObject.SetActive(app.MenuRanking);
        _viewTopMenuSub.transform.FindChild("btnFriend").gameObject.SetActive(app.MenuFriend);
        _viewTopMenuSub.transform.FindChild("btnSetting").gameObject.SetActive(app.MenuSetting);
        _viewTopMenuSub.transform.FindChild("btnAccount").gameObject.SetActive(app.MenuAccount);
        _viewTopMenuSub.transform.FindChild("btnSupport").gameObject.SetActive(app.MenuCS);
        _viewTopMenuSub.transform.FindChild("btnWiki").gameObject.SetActive(app.MenuWiki);
        _viewTopMenuSub.transform.FindChild("btnGameInfo").gameObject.SetActive(app.MenuInfo);
    }

    private void initAccount()
    {
    }

    // AnotherMenu
    public void btnMenuTouch(int index)
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // webviewあつかいメニューかどうか
        if (index == 1)
        {
            NDFullWebPopup viewPopup0 = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
            viewPopup0.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            viewPopup0.InitWebView(NDApplication.Instance.UrlNotice);
            // JavaScript is switched on after the notice URL has been passed in.
            viewPopup0.UseJavaScript = true;
        }
        else if (index == 8)
        {
            NDFullWebPopup viewPopup0 = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
            viewPopup0.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            // The support URL gets the account id and email appended as JSON. An empty email is
            // sent as "empty".
            JObject json = new JObject();
            json["accountuid"] = NDAccountManager.Instance.MainUser.UserId;
            json["email"] = NDAccountManager.Instance.MainUser.UserEmail;

            if (NDAccountManager.Instance.MainUser.UserEmail == string.Empty)
            {
                json["email"] = "empty";
            }

            viewPopup0.InitWebView(NDApplication.Instance.GetUrlAddJson(NDApplication.Instance.UrlCS, json));
        }
        else if (index == 9)
        {
            NDFullWebPopup viewPopup0 = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
            viewPopup0.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            viewPopup0.InitWebView(NDApplication.Instance.UrlWeb + "guide");
        }
        else if (index == 11)
        {
            NDLoginPopup viewPopup0 = NDUIManager.Instance.FindView<NDLoginPopup>("NDLoginPopup");
            viewPopup0.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
        }
        else if (index == 12)
        {
            NDArtistWebPopup viewPopup0 = NDUIManager.Instance.FindView<NDArtistWebPopup>("NDArtistWebPopup");
            viewPopup0.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
            viewPopup0.btnMenuTouch(1);
        }

        NDView viewPopup = null;
        if (index == 2)
        {
            viewPopup = NDUIManager.Instance.FindView<NDAttendancePopup>("NDAttendancePopup");
            // Indexes 2 and 13 open the same attendance popup, but only 2 turns its animation off.
            viewPopup.GetComponent<NDAttendancePopup>().IsAni = false;
        }
        else if (index == 3)
        {
            viewPopup = NDUIManager.Instance.FindView<NDGiftPopup>("NDGiftPopup");
            // Gift and quest popups animate horizontally.
            viewPopup.AniDirection = AnimationDirection.HORIZONTAL;
        }
        else if (index == 4)
        {
            viewPopup = NDUIManager.Instance.FindView<NDQuestPopup>("NDQuestPopup");
            viewPopup.AniDirection = AnimationDirection.HORIZONTAL;
        }
        else if (index == 5)
        {
            viewPopup = NDUIManager.Instance.FindView<NDAchievementPopup>("NDAchievementPopup");
        }
        else if (index == 6)
        {
            viewPopup = NDUIManager.Instance.FindView<NDRankPopup>("NDRankPopup");            
        }
        else if (index == 7)
        {
            viewPopup = NDUIManager.Instance.FindView<NDSettingPopup>("NDSettingPopup");
        }
        else if (index == 8)
        {
        }
        else if (index == 9)
        {
        }
        else if (index == 10)
        {
            viewPopup = NDUIManager.Instance.FindView<NDFriendMenuPopup>("NDFriendMenuPopup");
        }
        else if (index == 11)
        {
        }
        else if (index == 12)
        {
        }
        else if (index == 13)
        {
            viewPopup = NDUIManager.Instance.FindView<NDAttendancePopup>("NDAttendancePopup");
        }
        else if (index == 14)
        {
            viewPopup = NDUIManager.Instance.FindView<NDInfoPopup>("NDInfoPopup");
        }
        else if (index == 15)
        {
            viewPopup = NDUIManager.Instance.FindView<NDCouponPopup>("NDCouponPopup");
        }
        else if (index == 16)
        {
        }
        else if (index == 17)
        {
        }
        else if (index == 18)
        {
        }

        if (viewPopup != null)
        {
            viewPopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
        }
    }
}
