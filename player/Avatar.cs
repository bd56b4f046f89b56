// The start, avatar screens: their buttons (image, button, animator), their tables scroll a grid (costumes) or a column (skills) of cells; the cell prefabs they copy
// hold NDItemCell (a button) or NDSkillCell, kept on an inactive shelf as prefabs are. The fixed rows of images and texts the
// views and cells declare (grade stars, stat and skill texts) are objects of their own, as in the scene.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Avatar
{
    static readonly string[] Views = ("NDAvatarListView NDAvatarRangePopup NDMaxDeckDialog NDAvatarAddDeckPopup NDAvatarSettingView NDAvatarCNamePopup " +
        "NDAvatarDetailView NDAvatarAnimation NDAvatarDetailEvoPopup NDAvatarEvolutionListView NDAvatarEvolutionView NDAvatarMaterialListView " +
        "NDAvatarMaterialEvoPopup NDAvatarEnchantListView NDAvatarEnchantListView2 NDAvatarEnchantView NDAvatarSellListView NDAvatarSellPopup").Split(' ');

    public static void Build(Transform contents)
    {
        T View<T>() where T : Component => contents.Find(typeof(T).Name).GetComponent<T>();
        var shelf = new GameObject("Prefabs");
        shelf.SetActive(false);
        shelf.transform.SetParent(contents.parent, false);
        GameObject item = new GameObject("NDItemCell"), skill = new GameObject("NDSkillCell");
        item.transform.SetParent(shelf.transform, false);
        skill.transform.SetParent(shelf.transform, false);
        Rows(item.AddComponent<NDItemCell>());
        item.AddComponent<dButton>();
        Rows(skill.AddComponent<NDSkillCell>());
        foreach (string v in Views) foreach (Component c in contents.Find(v).GetComponentsInChildren<MonoBehaviour>(true))
        {
            Rows(c);
            if (c is dTMNum) c.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            if (c is dAnimation && c.GetComponent<Image>() == null) c.gameObject.AddComponent<Image>();   // a gauge
            if (c is NDButtonStatus) { c.gameObject.AddComponent<Image>(); c.gameObject.AddComponent<Button>(); c.gameObject.AddComponent<Animator>(); }
            foreach (string f in new[] { "_itemCell", "_listCell", "_skillCell" })   // the cell prefab a view copies
                if (c.GetType().GetField(f) is FieldInfo cell && cell.FieldType == typeof(GameObject))
                {
                    UnityEngine.Object.DestroyImmediate((GameObject)cell.GetValue(c));
                    cell.SetValue(c, f == "_skillCell" ? skill : item);
                }
        }

        // the detail view's stage: a mannequin in the brand's background, seen by its own camera
        var detail = new GameObject("NDDetailScene");
        detail.transform.SetParent(shelf.transform, false);
        var stage = detail.AddComponent<NDDetailScene>();
        Player.Doll(stage.Mannequin);
        stage.Brands = Enumerable.Range(1, 5).Select(i => Resources.Load<Material>("Detail/Materials/brand" + i)).ToArray();
        stage.Grades = Enumerable.Range(1, 6).Select(i => Resources.Load<Texture>("Detail/Textures/grade" + i)).ToArray();
        UnityEngine.Object.DestroyImmediate(View<NDAvatarDetailView>()._detailScene);
        View<NDAvatarDetailView>()._detailScene = detail;

        var list = View<NDAvatarListView>();
        var setting = View<NDAvatarSettingView>();
        var evoList = View<NDAvatarEvolutionListView>();
        var evo = View<NDAvatarEvolutionView>();
        var enchant = View<NDAvatarEnchantListView>();
        var enchant2 = View<NDAvatarEnchantListView2>();
        var sell = View<NDAvatarSellListView>();
        foreach (dTableView tbl in new[] { list._tblView, setting._tblView, evoList._tblView, evo._material._tbl, enchant._tblView, enchant2._tblView, sell._tblView })
            tbl.gameObject.AddComponent<ScrollRect>().content.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 4;
        foreach (dTableView tbl in new[] { setting._skillView._tbl, evo._tblSkill })
        {
            RectTransform content = tbl.gameObject.AddComponent<ScrollRect>().content;
            content.gameObject.AddComponent<VerticalLayoutGroup>();
            content.sizeDelta = Vector2.zero;   // an empty column, grown by its cells
        }
        View<NDAvatarEnchantView>()._touchBg.SetActive(false);   // the tap-to-skip layer, on while the levels count up
    }

    // each serialized array of components with empty slots gets one child object a slot, named after the field
    static void Rows(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.FieldType.IsArray && typeof(Component).IsAssignableFrom(f.FieldType.GetElementType())
                && f.GetValue(c) is Array a && a.Length > 0 && a.Cast<object>().All(o => o == null))
                for (int i = 0; i < a.Length; i++)
                {
                    var go = new GameObject(f.Name + i);
                    go.transform.SetParent(c.transform, false);
                    a.SetValue(typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(f.FieldType.GetElementType()).Invoke(go, null), i);
                }
    }
}
