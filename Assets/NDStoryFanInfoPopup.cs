/*
 * A popup that closes itself and then opens something based on the button index. Index 1 opens the
 * avatar enchant list. Index 2 starts a challenge and index 3 requests gacha info; those two open
 * their view only when the server callback reports status 1.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using LightJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDStoryFanInfoPopup : NDView
{
    public void btnGoTouch(int index)
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
        // The popup is removed before any navigation, so every button closes it, even when a later
        // request fails or the index matches no branch.
        RemoveView();

        if (index == 1)
        {
            NDAvatarView avatar = NDUIManager.Instance.FindView<NDAvatarView>("NDAvatarView");
            NDAvatarEnchantListView equip = NDUIManager.Instance.FindView<NDAvatarEnchantListView>("NDAvatarEnchantListView");
            // The enchant list is added as a popup over the avatar view's root inside the UI
            // content area.
            avatar.AddRootViewWithPopup(NDUIManager.Instance.UI_Content, equip);
        }
        else if (index == 2)
        {
            NDGameManager.Instance.StartChallenge((status, json) =>
            {
                if (status == 1)
                {
                    NDChallengeView challenge = NDUIManager.Instance.FindView<NDChallengeView>("NDChallengeView");
                    challenge.AddRootView(NDUIManager.Instance.UI_Content, false);
                }
            });
        }
        else if (index == 3)
        {
            NDShopManager.Instance.GetGachaInfo((status, json) =>
            {
                if (status == 1)
                {
                    NDGachaView gacha = NDUIManager.Instance.FindView<NDGachaView>("NDGachaView");
                    gacha.AddRootView(NDUIManager.Instance.UI_Content);
                }
            });
        }
    }
    
    public void btnNextTouch()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);

        RemoveView();
    }
}
