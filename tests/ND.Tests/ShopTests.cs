/*
 * Each test walks the shop through the same command lines a player's taps produce, then reads the
 * views, the store's product list and the requests sent. Shop gives each test a new GameSession
 * and opens the shop from the main view's bottom bar, optionally switching to the gem tab. Cell
 * reads the shop's table by index, and Dialog reads the newest runtime dialog's text. A purchase
 * always passes a confirming popup or dialog before anything is bought, so the tests tap through
 * it and only then assert.
 */
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using static GameSession;

// The shop: its package and gem tabs (getshopinfo), a package bought with gems (buypackage) or refused, gems bought
// through the app store stand-in, which leaves a purchase unpaid unless the test pays it, then validated (buycashand),
// and the Tapjoy events and placements the shop sends, skipped while Tapjoy is not connected.
[Collection("Engine")]
public class ShopTests
{
    /// <summary>
    /// Only dialogs whose name ends in "(Clone)" count, meaning ones instantiated while running.
    /// The last match in FindObjectsOfType's order is read, and null means none is open, which the
    /// paid-purchase test relies on once its last dialog is closed.
    /// </summary>
    static string Dialog() => Object.FindObjectsOfType<NDDefaultDialog>().LastOrDefault(d => d.name.EndsWith("(Clone)"))?.Descript.text;

    /// <summary>
    /// Tab 1 keeps the package tab the shop opens on; tab 2 taps the menu's second button and waits
    /// for it.
    /// </summary>
    static NDShopView Shop(int tab = 1)
    {
        new GameSession();
        Tap("NDMainBottomView OnClickBtn 4", 2f);
        if (tab == 2) Tap("NDShopView btnMenuTouch 2", 2f);
        return View<NDShopView>();
    }

    /// <summary>
    /// A direct cast: asking for a package cell while the gem tab is shown, or the reverse, throws
    /// InvalidCastException, so the matching tab must be open.
    /// </summary>
    static T Cell<T>(NDShopView shop, int index) where T : dTableViewCell => (T)shop._tblView.Cells[index];

    [Fact]
    public void TheShopListsItsPackagesAndItsGems()
    {
        var shop = Shop();
        Assert.Equal(new[] { "First Album", "Summer Album", "Star Album" }, shop._tblView.Cells.Cast<NDShopPackageCell>().Select(c => c._txtName.text));
        var summer = Cell<NDShopPackageCell>(shop, 1);
        Assert.Equal("50", summer._btnBuy.transform.Find("viewCount/txtPrice").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.False(Cell<NDShopPackageCell>(shop, 0)._btnBuy.gameObject.activeSelf);   // bought already
        Assert.False(shop._viewButton.transform.Find("btnPackage").GetComponent<UnityEngine.UI.Button>().interactable);

        Tap("NDShopView btnMenuTouch 2", 2f);
        Assert.Equal(new[] { "100 Gems", "500 Gems" }, shop._tblView.Cells.Cast<NDShopGemCell>().Select(c => c._txtName.text));
        Assert.Equal("A pouch of gems", Cell<NDShopGemCell>(shop, 0)._txtDesc.text);
        Assert.Equal("¥120", Cell<NDShopGemCell>(shop, 0)._btnBuy.transform.Find("txtPrice").GetComponent<TMPro.TextMeshProUGUI>().text);   // the store's price
        Assert.False(Cell<NDShopGemCell>(shop, 1)._imgBanner.gameObject.activeSelf);   // no banner
        // The store's products come in the same order as the gem tab's two cells.
        Assert.Equal(new[] { "jp.nd.gem100", "jp.nd.gem500" }, NDShopManager.Instance.ArrInappProducts.Select(p => p.ProductIdentifier));
    }

    [Fact]
    public void APackageIsShownAndBoughtWithGems()
    {
        var shop = Shop();
        Tap(Cell<NDShopPackageCell>(shop, 1).name + " OnClick", 2f);
        var detail = View<NDShopPackageDetailPopup>();
        Assert.Equal(new[] { "Summer Album", "Two summer songs", "50" }, new[] { detail._txtTitle.text, detail._txtDesc.text, detail._txtPrice.text });
        Assert.Equal(new[] { "Beach Song", "Sunset Song" }, detail._tblView.Cells.Cast<NDShopPackageDetailCell>().Select(c => c._txtName.text));
        Assert.True(detail._btnBuy.gameObject.activeSelf);

        // The purchase popup shows the gems held against the album's price, 100 and 50, before
        // anything is sent.
        Tap("NDShopPackageDetailPopup btnBuyTouch");
        var popup = View<NDPurchasePopup>();
        Assert.Equal(new[] { "100", "50" }, new[] { popup._txtJemHave.text, popup._txtJemNeed.text });
        Tap("NDPurchasePopup OnClickBtn true", 2f);
        Assert.Equal("Summer Album\n購入 成功!", Dialog());
        var album = NDShopManager.Instance.GetPackage.First(a => a.Name == "Summer Album");
        Assert.True(album.Purchased && album.ArrSong.All(s => s.Purchased));
        Assert.False(Cell<NDShopPackageCell>(shop, 1)._btnBuy.gameObject.activeSelf);   // the cell heard the album change
        // Closing the success dialog also takes the detail popup away.
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Assert.Null(View<NDShopPackageDetailPopup>());
    }

    [Fact]
    public void APackageCostingMoreGemsThanTheUserHasIsRefusedAndTheGemTabOffered()
    {
        var shop = Shop();
        Tap(Cell<NDShopPackageCell>(shop, 1).name + " btnBuyTouch");   // a cancelled purchase buys nothing
        Tap("NDPurchasePopup OnClickBtn false");
        Assert.False(NDShopManager.Instance.GetPackage[1].Purchased);

        // The 500-gem package costs more than the 100 gems held, so a shortage dialog replaces the
        // purchase popup.
        Tap(Cell<NDShopPackageCell>(shop, 2).name + " btnBuyTouch");   // 500 gems, the user has 100
        Assert.Null(View<NDPurchasePopup>());
        Assert.Equal("ジェムが不足しています。\n購入しますか?", Dialog());
        // Answering yes buys nothing and switches the shop to its gem tab, whose first cell is
        // then a gem cell.
        Tap("NDDefaultDialog(Clone) ButtonTapped true", 2f);
        Assert.False(NDShopManager.Instance.GetPackage[2].Purchased);
        Assert.IsType<NDShopGemCell>(shop._tblView.Cells[0]);
    }

    [Fact]
    public void AGemPurchaseTheStoreLeavesUnpaidFails()
    {
        var shop = Shop(2);
        Tap(Cell<NDShopGemCell>(shop, 0).name + " btnBuyTouch");
        Assert.Equal("100 Gems\n\n選択した商品を購入しますか？", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true", 2f);
        Assert.Equal("100 Gems\n\n購入に失敗しました。", Dialog());
    }

    [Fact]
    public void AGemPurchaseTheTestPaysIsValidatedWithTheServer()
    {
        var shop = Shop(2);
        // Must come before the buy tap, so the store's next purchase is paid instead of left
        // unpaid.
        Billing.PayNextPurchase();
        Tap(Cell<NDShopGemCell>(shop, 1).name + " btnBuyTouch");
        Tap("NDDefaultDialog(Clone) ButtonTapped true", 2f);
        Assert.Equal("500 Gems\n購入に成功しました。", Dialog());   // after buycashand answered
        // The first transaction in buycashand's list carries the store's price string and raw
        // purchase data naming the product.
        var sent = Sent("buycashand")["transactionlist"][0];   // the store's transaction, for the server to validate
        Assert.Equal("¥600", (string)sent["price"]);
        Assert.Contains("jp.nd.gem500", (string)sent["raw-purchase-data"]);
        Tap("NDDefaultDialog(Clone) ButtonTapped true", 2f);
        Assert.Null(Dialog());
    }

    [Fact]
    public void TapjoyEventsAndPlacementsAreSkippedWhileTapjoyIsNotConnected()
    {
        Shop();   // sends the enter-shop event and asks for the shop placement on the way
        bool? offered = null;
        // While not connected, the placement's callback is answered false at once, with no frames
        // run.
        NDTapjoyManager.Instance.SetADPlacesMent(ok => offered = ok, true);
        Assert.False(offered);
        bool ran = false;
        // The run callback is still not called after a second of frames.
        NDTapjoyManager.Instance.RunADPlace(ok => ran = true, true);
        Engine.Run(1f);
        Assert.False(ran);
        Assert.NotNull(View<NDShopView>());
    }
}
