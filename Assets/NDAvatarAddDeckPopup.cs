/*
 * Popup that offers to buy extra inventory slots with gems. SetInfo reads the offer from
 * NDInventoryManager.AddDeckData and shows the text, the current slot count and the count after
 * buying. OnClickBtn handles the two buttons.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class NDAvatarAddDeckPopup : NDView
{
    [Space(10)]
    public TMPro.TextMeshProUGUI _txtDesc;
    public TMPro.TextMeshProUGUI _txtCurDeck;
    public TMPro.TextMeshProUGUI _txtNextDeck;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _txtDesc = null;
        _txtCurDeck = null;
        _txtNextDeck = null;
    }

    public void SetInfo()
    {
        JObject json = NDInventoryManager.Instance.AddDeckData;
        _txtDesc.text = "所持枠[" + json["inventory"].Value<int>() + "個] を、[" + json["cash"].Value<int>() + "]ジェム で購入しますか？";

        _txtCurDeck.text = NDAccountManager.Instance.MainUser.MaxInventory.ToString();
        // The new count is the current maximum plus the offered slots. For example, a MaxInventory
        // of 50 and an "inventory" of 10 shows 60.
        _txtNextDeck.text = (NDAccountManager.Instance.MainUser.MaxInventory + json["inventory"].Value<int>()).ToString();
    }

    public void OnClickBtn(int index)
    {
        switch (index)
        {
            // Index 0 is cancel: it closes the popup at once.
            case 0:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
                RemoveView();
                break;

            case 1:
                NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CLICK);
                // Confirm closes the popup only inside the purchase callback, and it does so
                // whatever status comes back.
                NDInventoryManager.Instance.PurchaseDeck((status, json) =>
                    {
                        RemoveView();
                    });
                break;
        }
    }
}
