using System.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

// The gacha: its menu (getgachainfo), a draw (gacha) and the draw scene revealing the items, the view to try the gacha's
// costumes on, and the drop list, joined as the player joins them.
[Collection("Engine")]
public class GachaTests
{
    /// <summary>
    /// Bottom button 3 opens the gacha; two seconds for the getgachainfo answer.
    /// </summary>
    static NDGachaView Menu()
    {
        new GameSession();
        Tap("NDMainBottomView OnClickBtn 3", 2f);
        return View<NDGachaView>();
    }

    [Fact]
    public void MenuShowsTheCashGachaAndTurnsToTheFriendPointOne()
    {
        var menu = Menu();
        Assert.Equal(new[] { "Gacha", "Costumes", "10", "90" }, new[] { menu._txtTitle.text, menu._txtDesc.text, menu._txtOne.text, menu._txtTen.text });
        // The cash gacha shows the normal buttons with the gem icon.
        Assert.True(menu._objNormal.activeSelf && menu._imgOneIcon.activeSelf && !menu._objTapjoy.activeSelf);

        Tap("NDGachaView OnClickBtn 1");
        // Friend-point gacha: 300 FP held, 20 for one draw, 200 for ten.
        Assert.Equal(new[] { "Friend Gacha", "FP : 300", "20", "200" }, new[] { menu._txtTitle.text, menu._txtDesc.text, menu._txtOne.text, menu._txtTen.text });
        Assert.True(menu._imgOneIcon2.activeSelf && !menu._imgOneIcon.activeSelf);
        Assert.False(menu._objTapjoy.activeSelf);   // the free video draw stays off: the server offers none

        Tap("NDGachaView OnClickBtn 1");   // past the last one: back to the first
        Assert.Equal("Gacha", menu._txtTitle.text);
        Tap("NDGachaView OnClickBtn 0");   // before the first one: the last
        Assert.Equal("Friend Gacha", menu._txtTitle.text);
    }

    [Fact]
    public void TheFreeVideoDrawIsTurnedOffAsTapjoyNeverConnects()
    {
        var menu = Menu();
        NDTapjoyManager.Instance.IsGachaTapJoy = true;   // as a server offering the daily video draw would set it
        Tap("NDGachaView OnClickBtn 1");
        Assert.True(menu._objTapjoy.activeSelf);

        // With the video draw offered, the one-draw button tries Tapjoy; with no video it shows
        // the dialog, turns the offer off and opens no purchase popup.
        Tap("NDGachaView OnClickBtn 3");
        Assert.Contains(Object.FindObjectsOfType<NDDefaultDialog>(), d => d.Descript.text == "再生できる動画広告がありません。明日以降に再度お試しください。");
        Assert.True(menu._objNormal.activeSelf && !menu._objTapjoy.activeSelf);
        Assert.Null(View<NDPurchasePopup>());
    }

    [Fact]
    public void ADrawShowsTheItemsInTheDrawSceneAndReturnsToTheMenu()
    {
        Menu();
        Tap("NDGachaView OnClickBtn 3");
        var popup = View<NDPurchasePopup>();
        // 100 gems held and 10 needed, leaving the 90 shown after the draw.
        Assert.Equal(new[] { "100", "10" }, new[] { popup._txtJemHave.text, popup._txtJemNeed.text });
        // Three seconds for the draw request and the scene to load.
        Tap("NDPurchasePopup OnClickBtn true", 3f);

        var scene = Object.FindObjectOfType<NDGachaScene>();
        Assert.Equal(new[] { "Denim", "Stage Dress" }, NDShopManager.Instance.GetGachaItem.Select(c => c.Name));
        Assert.Contains("cu10", NDShopManager.Instance.NewItemUids);
        Assert.NotNull(NDInventoryManager.Instance.GetMyCostume("cu10"));   // the drawn items joined the inventory
        Tap("_aniGacha1 OnAniEvent 0");   // the animation clips' events: the boxes fall and open one by one
        Assert.True(scene._layerGacha2.activeSelf);
        Tap("_aniGacha3 OnAniEvent 0");
        Assert.False(scene._layerSelectItem.activeSelf);   // grade 2: no pause
        Tap("_aniGacha3 OnAniEvent 1");
        Assert.True(scene._layerSelectItem.activeSelf);    // grade 5: the item's panel
        Assert.Equal(new[] { "Stage Dress", "Lv 1  Max Lv 30", "幸運 : 2", "コスト : 6", "+1", "+0", "+2" },
            new[] { scene._txtName.text, scene._txtLevel.text, scene._txtLucky.text, scene._txtCost.text }.Concat(scene._txtStatPlus.Select(t => t.text)));
        Tap("NDGachaScene OnClick");
        Assert.False(scene._layerSelectItem.activeSelf);
        Tap("_aniGacha3 OnAniEvent 2");   // past the last item
        // Five seconds for the scene to close and the menu to return.
        Tap("NDGachaScene OnClick", 5f);

        Assert.Null(Object.FindObjectOfType<NDGachaScene>());
        Assert.Equal("Gacha", View<NDGachaView>()._txtTitle.text);
        Tap("NDMainBottomView OnClickBtn 0");   // home again
        Assert.NotNull(View<NDMainView>());
        Assert.Equal("90", View<NDMainTopView>()._txtCash.text);   // the gems left after the draw (gacha's init)
    }

    [Fact]
    public void TheFriendPointTenDrawAsksForFriendPointsAndACancelDrawsNothing()
    {
        Menu();
        Tap("NDGachaView OnClickBtn 1");
        Tap("NDGachaView OnClickBtn 4");
        var popup = View<NDPurchasePopup>();
        Assert.True(popup._objFP.activeSelf && !popup._objJem.activeSelf);
        Assert.Equal(new[] { "300", "200" }, new[] { popup._txtFPHave.text, popup._txtFPNeed.text });
        Tap("NDPurchasePopup OnClickBtn false");
        // A cancel sends no draw, so the drawn list stays empty.
        Assert.Empty(NDShopManager.Instance.GetGachaItem);
        Assert.NotNull(View<NDGachaView>());

        NDShopManager.Instance.GachaInfo.Clear();   // no gacha on offer: the buttons do nothing
        Tap("NDGachaView OnClickBtn 3");
        Tap("NDGachaView OnClickBtn 2");
        Assert.Null(View<NDPurchasePopup>());
        Assert.Null(View<NDGachaShowView>());
    }

    [Fact]
    public void TheTryOnViewDressesTheUnitInAGachaCostume()
    {
        Menu();
        Tap("NDGachaView OnClickBtn 2", 2f);
        var show = View<NDGachaShowView>();
        // Two costumes held of a limit of 50.
        Assert.Equal("保有数 : 2/50", show._txtDeck.text);
        Assert.Equal("0 / 10", show._txtUnitCost.text);
        var dress = show._tblView.Cells.Cast<NDItemCell>().First(c => c.Item.Name == "Stage Dress");
        Tap(dress.name + " OnClick");
        Assert.Equal(new[] { "Stage Dress", "幸運 : 0", "コスト : 6", "着用" }, new[] { show._txtCosName.text, show._txtCosLuck.text, show._txtCosCost.text, show._txtEquip.text });
        // The unit wears nothing yet: 0 + 6 cost against a limit of 10.
        Assert.Equal("6 / 10", show._txtUnitCost.text);   // what the unit would be with it on

        Tap("NDGachaShowView OnClickBtn 9");
        Assert.Equal("6 / 10", show._txtUnitCost.text);
        Assert.Equal(Color.white, show._txtUnitCost.color);   // worn now: no longer a change
        Tap("NDGachaShowView OnClickBtn 10");
        // Button 10 closes the view and clears the new-item marks.
        Assert.Empty(NDShopManager.Instance.NewItemUids);
        Assert.Null(View<NDGachaShowView>());
    }

    [Fact]
    public void TheDropListShowsTheGachasCostumesRarestFirstAndItsPage()
    {
        Menu();
        Tap("NDGachaView OnClickBtn 2", 2f);
        Tap("NDGachaShowView OnClickBtn 5", 2f);
        var info = View<NDGachaInfoPopup>();
        var cells = info._tblView.Cells.Cast<NDGachaDropCell1>().ToList();
        // The grade 5 Stage Dress comes before the grade 2 Denim.
        Assert.Equal(new[] { "Stage Dress", "Denim" }, cells.Select(c => c._txtName.text));
        Assert.Equal(new[] { "コスト : 6", "200", "150", "100" }, new[] { cells[0]._txtCost.text, cells[0]._txtStat1.text, cells[0]._txtStat2.text, cells[0]._txtStat3.text });
        Assert.Equal(5, cells[0]._imgGrade.Count(g => g.activeSelf));

        Tap("NDGachaInfoPopup OnClickBtn 1");   // the gacha's page
        Assert.Equal("衣装リスト", info._txtBtn.text);
        Assert.False(info._tblView.gameObject.activeSelf);
        Tap("NDGachaInfoPopup OnClickBtn 1");
        Assert.Equal("ガチャ詳細", info._txtBtn.text);
        Tap("NDGachaInfoPopup OnClickBtn 0");
        Assert.Null(View<NDGachaInfoPopup>());
    }
}
