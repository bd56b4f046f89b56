// The start, gacha and shop: the gacha menu's banners and buttons, the draw scene with its doll, cells, rows of boxes and
// the item panel, the try-on and drop-rate views' tables and cells, and the shop's tabs, tables and package and gem cells,
// as their scene objects and prefabs would hold them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Player;

static class GachaShop
{
    public static void Build(Transform contents)
    {
        var gacha = View<NDGachaView>(contents);   // its banners load net images, its draw buttons animate
        gacha._imgBanner.gameObject.AddComponent<dSprite>();
        gacha._imgBadge.gameObject.AddComponent<dSprite>();
        gacha._imgBtnOne.gameObject.AddComponent<Animator>();
        gacha._imgBtnTen.gameObject.AddComponent<Animator>();
        var show = View<NDGachaShowView>(contents);   // the gacha's costumes to try on: a grid of item cells, the skill column, the stat rows
        Table<GridLayoutGroup>(show._tblView).constraintCount = 4;
        Slots(show._itemCell.AddComponent<NDItemCell>());
        show._itemCell.AddComponent<dButton>();
        Table<VerticalLayoutGroup>(show._skillView._tbl);
        Slots(show._skillView._skillCell.AddComponent<NDSkillCell>());
        Slots(show);
        var buy = View<NDPurchasePopup>(contents);   // its gem, friend point and cash parts, each holding its texts
        foreach (var (text, part) in new[] { (buy._txtJemHave, buy._objJem), (buy._txtJemNeed, buy._objJem), (buy._txtFPHave, buy._objFP), (buy._txtFPNeed, buy._objFP), (buy._txtCash, buy._objCash) })
            text.transform.SetParent(part.transform, false);
        var info = View<NDGachaInfoPopup>(contents);   // the drop list: a column of drop cells
        Table<VerticalLayoutGroup>(info._tblView);
        Slots(info._gachaDropCell1.AddComponent<NDGachaDropCell1>());
        var shop = View<NDShopView>(contents);   // the package and gem tabs, a column of package or gem cells whose images load from the CDN
        foreach (string tab in new[] { "btnPackage", "btnGem" })
        {
            Child(shop._viewButton.transform, tab).AddComponent<Button>().gameObject.AddComponent<Image>();
            Child(shop._viewButton.transform.Find(tab), "Text").AddComponent<TMPro.TextMeshProUGUI>();
        }
        var detail = View<NDShopPackageDetailPopup>(contents);   // a package's songs in a column
        Table<VerticalLayoutGroup>(shop._tblView);
        Table<VerticalLayoutGroup>(detail._tblView);
        var package = shop._cellPackage.AddComponent<NDShopPackageCell>();
        Child(Child(package._btnBuy.transform, "viewCount").transform, "txtPrice").AddComponent<TMPro.TextMeshProUGUI>();
        var gem = shop._cellGem.AddComponent<NDShopGemCell>();
        Child(gem._btnBuy.transform, "txtPrice").AddComponent<TMPro.TextMeshProUGUI>();
        foreach (Image img in new[] { package._imgCover, gem._imgCover, gem._imgBanner, detail._imgCover, detail._imgBanner })
            img.gameObject.AddComponent<dSprite>();
        detail._cell.AddComponent<NDShopPackageDetailCell>();
    }

    // the draw scene: its doll, the item and skill cells it copies, its rows of boxes, effects, item sprites and meshes,
    // the canvas with the drawn items and the panel of the rare one; the skybox camera it finds by name
    public static void Scene(NDGachaScene s)
    {
        Player.Doll(s._doll);
        Slots(s._itemCell.AddComponent<NDItemCell>());
        Slots(s._skillCell.AddComponent<NDSkillCell>());
        Slots(s);
        s._layerCanvas.AddComponent<Canvas>();
        s._layerItem.transform.SetParent(s._layerCanvas.transform, false);
        s._layerSelectItem.transform.SetParent(s._layerCanvas.transform, false);
        foreach (Component c in new Component[] { s._imgItemBg, s._txtNo, s._txtName, s._txtLevel, s._txtLucky, s._txtCost }.Concat(s._txtStat).Concat(s._txtStatPlus))
            c.transform.SetParent(s._layerSelectItem.transform, false);
        s._layerSelectItem.SetActive(false);
        s._layerGacha2.SetActive(false);
        Child(s.transform, "skyboxCam").AddComponent<Camera>();
    }
}
