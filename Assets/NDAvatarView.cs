/*
 * Shows the avatar menu screen: it optionally restyles its menu buttons, refreshes a shop badge
 * and the main doll's camera framing each time it resumes, and opens one of six sub-screens or a
 * full-screen web popup from a button index. Adding it as the root view first waits for an
 * inventory fetch, and only a status of 1 adds the view and sends the doll home facing right. A
 * second entry point does the same but can open another view on top of it without playing this
 * view's appear animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDAvatarView : NDView
{
	/// <summary>
	/// Each entry needs an Image of its own, a child named "Image" with an Image and a child named
	/// "Text" with a TextMeshProUGUI, because Awake looks all three up when restyling is on.
	/// </summary>
	public GameObject[] _btnMenus;
    [Space(10f)]
    public GameObject _objBadge;

	protected override void Awake ()
    {
        base.Awake();

        // When the flag is off, the buttons keep whatever materials and text color they were built
        // with.
        if(NDColor.CodeEnabled_AvatarMenu) {
            foreach(GameObject go in _btnMenus) {
                go.GetComponent<Image>().material = NDColor.Material_AvatarMenuButton;
                go.transform.FindChild("Image").GetComponent<Image>().material = NDColor.Material_AvatarMenuButtonImage;
                go.transform.FindChild("Text").GetComponent<TextMeshProUGUI>().color = NDColor.Color_AvatarMenuButtonText;
            }
        }
    }

    public override void OnResume()
    {
        NDUIManager.Instance.AddBottomView();

        // 新規アイテム on
        if(NDShopManager.Instance.NewItemUids.Count > 0) {
            _objBadge.SetActive(true);
        } else {
            _objBadge.SetActive(false);
        }

        // ドール状態
        NDDoll doll = NDDataManager<NDWorldManager>.Instance.MainDoll;
        // The framing is set again on every resume, so coming back from a sub-screen puts the doll
        // back into this screen's camera position.
        doll.CameraDistance = 3.5f;
        doll.CameraHeight = 1.5f;
        doll.CameraFocus = new Vector3(0f, 1.42f, 0.004f);
    }

    protected override void appearAnimationFinished(Transform parent)
    {
        base.appearAnimationFinished(parent);

        // チュートリアル
        if(NDAccountManager.Instance.MainUser.TutorialStep > 0) {
            NDUIManager.Instance.TutorialView.EventListener("step3-4");
        }
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy();

        _objBadge = null;
    }

    public override void AddRootView (GameObject parent)
    {
        // The base add is deferred into the inventory callback, so on any status other than 1 the
        // view is never added and the doll is not moved.
        NDInventoryManager.Instance.GetInventory((int status, JObject json) =>
        {
            if(status == 1) {
                base.AddRootView(parent);
                NDDataManager<NDWorldManager>.Instance.ReturnHome(NDDoll.LookAt.RIGHT, null);
            }
        });
    }

    public void AddRootViewWithPopup (GameObject parent, NDView goView)
    {
        NDInventoryManager.Instance.GetInventory((int status, JObject json) =>
        {
            if(status == 1) {
                // The animation flag is cleared so this view appears without animating beneath the
                // popup, and it is set back only when goView is given; with a null goView it stays
                // false.
                _aniEnable = false;
                base.AddRootView(parent);
                NDDataManager<NDWorldManager>.Instance.ReturnHome(NDDoll.LookAt.RIGHT, null);

                if(goView != null) {
                    _aniEnable = true;
                    goView.AddView(NDUIManager.Instance.UI_Content);
                }
            }
        });
    }

	public void OnClickBtn (int index)
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        // Indexes outside 0 to 6 only play the click sound.
        switch(index) {
            case 0:
                NDAvatarSettingView avatarSettingView = NDUIManager.Instance.FindView<NDAvatarSettingView>("NDAvatarSettingView");
                avatarSettingView.AddView(NDUIManager.Instance.UI_Content);
                break;

            case 1:
                NDAvatarEnchantListView enchantListView = NDUIManager.Instance.FindView<NDAvatarEnchantListView>("NDAvatarEnchantListView");
                enchantListView.AddView(NDUIManager.Instance.UI_Content);
                break;

            case 2:
                NDAvatarEvolutionListView evolListView = NDUIManager.Instance.FindView<NDAvatarEvolutionListView>("NDAvatarEvolutionListView");
                evolListView.AddView(NDUIManager.Instance.UI_Content);
                break;

            case 3:
                NDAvatarSellListView sellListView = NDUIManager.Instance.FindView<NDAvatarSellListView>("NDAvatarSellListView");
                sellListView.AddView(NDUIManager.Instance.UI_Content);
                break;

            case 4:
                NDAvatarListView avatarListView = NDUIManager.Instance.FindView<NDAvatarListView>("NDAvatarListView");
                avatarListView.AddView(NDUIManager.Instance.UI_Content);
                break;

            case 5:
                NDAvatarMaterialListView materialListView = NDUIManager.Instance.FindView<NDAvatarMaterialListView>("NDAvatarMaterialListView");
                materialListView.AddView(NDUIManager.Instance.UI_Content);
                break;

            case 6:
                NDFullWebPopup webPopup = NDUIManager.Instance.FindView<NDFullWebPopup>("NDFullWebPopup");
                // The web popup goes onto the dialog canvas instead of UI_Content, and its URL is
                // UrlWeb with STYLE appended.
                webPopup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
                webPopup.InitWebView(NDApplication.Instance.UrlWeb + NDApplication.STYLE);
                break;
        }
	}
}
