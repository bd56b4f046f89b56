// The start, gacha and shop: the gacha menu's banners and buttons, the draw scene with its doll, cells, rows of boxes and
// the item panel, the try-on and drop-rate views' tables and cells, and the shop's tabs, tables and package and gem cells,
// as their scene objects and prefabs would hold them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Player;

static class GachaShop
{
    public static void Build(Transform contents)
    {
        T View<T>() where T : Component => contents.Find(typeof(T).Name).GetComponent<T>();
        var gacha = View<NDGachaView>();   // its banners load net images, its draw buttons animate
        gacha._imgBanner.gameObject.AddComponent<dSprite>();
        gacha._imgBadge.gameObject.AddComponent<dSprite>();
        gacha._imgBtnOne.gameObject.AddComponent<Animator>();
        gacha._imgBtnTen.gameObject.AddComponent<Animator>();
        var show = View<NDGachaShowView>();   // the gacha's costumes to try on: a grid of item cells, the skill column, the stat rows
        Table(show._tblView, 4);
        Slots(show._itemCell.AddComponent<NDItemCell>());
        show._itemCell.AddComponent<dButton>();
        Table(show._skillView._tbl);
        Slots(show._skillView._skillCell.AddComponent<NDSkillCell>());
        Slots(show);
        var info = View<NDGachaInfoPopup>();   // the drop list: a column of drop cells
        Table(info._tblView);
        Slots(info._gachaDropCell1.AddComponent<NDGachaDropCell1>());
        var shop = View<NDShopView>();   // the package and gem tabs, a column of package or gem cells whose images load from the CDN
        foreach (string tab in new[] { "btnPackage", "btnGem" })
        {
            Child(shop._viewButton.transform, tab).AddComponent<Button>().gameObject.AddComponent<Image>();
            Child(shop._viewButton.transform.Find(tab), "Text").AddComponent<TMPro.TextMeshProUGUI>();
        }
        var detail = View<NDShopPackageDetailPopup>();   // a package's songs in a column
        Table(shop._tblView);
        Table(detail._tblView);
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

    // a table scrolls a column, or a grid of so many columns, in a window of its size
    static void Table(dTableView tbl, int columns = 0)
    {
        GameObject content = tbl.gameObject.AddComponent<ScrollRect>().content.gameObject;
        if (columns > 0) content.AddComponent<GridLayoutGroup>().constraintCount = columns;
        else content.AddComponent<VerticalLayoutGroup>();
        ((RectTransform)tbl.transform).sizeDelta = new Vector2(640, 600);
    }

    // each empty slot of a component's arrays holds a placeholder named after the field, as the scene's lists would
    internal static void Slots(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields())
            if (f.GetValue(c) is UnityEngine.Object[] a)
                for (int i = 0; i < a.Length; i++)
                {
                    Type t = f.FieldType.GetElementType();
                    if (a[i] != null) continue;
                    if (t == typeof(GameObject)) a[i] = Child(c.transform, f.Name + i);
                    else if (typeof(Component).IsAssignableFrom(t)) a[i] = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(Child(c.transform, f.Name + i), null);
                    else a[i] = Resources.Load(f.Name + i, t);
                }
    }
}
