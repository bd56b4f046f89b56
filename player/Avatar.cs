// The start, avatar screens: their buttons (image, button, animator), their tables scroll a grid (costumes) or a column (skills) of cells; the cell prefabs they copy
// hold NDItemCell (a button) or NDSkillCell, kept on an inactive shelf as prefabs are. The fixed rows of images and texts the
// views and cells declare (grade stars, stat and skill texts) are objects of their own, as in the scene.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Player;

static class Avatar
{
    static readonly string[] Views = ("NDAvatarListView NDAvatarRangePopup NDMaxDeckDialog NDAvatarAddDeckPopup NDAvatarSettingView NDAvatarCNamePopup " +
        "NDAvatarDetailView NDAvatarAnimation NDAvatarDetailEvoPopup NDAvatarEvolutionListView NDAvatarEvolutionView NDAvatarMaterialListView " +
        "NDAvatarMaterialEvoPopup NDAvatarEnchantListView NDAvatarEnchantListView2 NDAvatarEnchantView NDAvatarSellListView NDAvatarSellPopup").Split(' ');

    public static void Build(Transform contents)
    {
        var shelf = Child(contents.parent, "Prefabs");
        shelf.SetActive(false);
        GameObject item = Child(shelf, "NDItemCell"), skill = Child(shelf, "NDSkillCell");
        Slots(item.AddComponent<NDItemCell>());
        item.AddComponent<dButton>();
        Slots(skill.AddComponent<NDSkillCell>());
        foreach (string v in Views) foreach (Component c in contents.Find(v).GetComponentsInChildren<MonoBehaviour>(true))
        {
            Slots(c);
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
        var detail = Child(shelf, "NDDetailScene");
        var stage = detail.AddComponent<NDDetailScene>();
        Player.Doll(stage.Mannequin);
        stage.Brands = Enumerable.Range(1, 5).Select(i => Resources.Load<Material>("Detail/Materials/brand" + i)).ToArray();
        stage.Grades = Enumerable.Range(1, 6).Select(i => Resources.Load<Texture>("Detail/Textures/grade" + i)).ToArray();
        UnityEngine.Object.DestroyImmediate(View<NDAvatarDetailView>(contents)._detailScene);
        View<NDAvatarDetailView>(contents)._detailScene = detail;

        var list = View<NDAvatarListView>(contents);
        var setting = View<NDAvatarSettingView>(contents);
        var evoList = View<NDAvatarEvolutionListView>(contents);
        var evo = View<NDAvatarEvolutionView>(contents);
        var enchant = View<NDAvatarEnchantListView>(contents);
        var enchant2 = View<NDAvatarEnchantListView2>(contents);
        var sell = View<NDAvatarSellListView>(contents);
        foreach (dTableView tbl in new[] { list._tblView, setting._tblView, evoList._tblView, evo._material._tbl, enchant._tblView, enchant2._tblView, sell._tblView })
            Table<GridLayoutGroup>(tbl).constraintCount = 4;
        foreach (dTableView tbl in new[] { setting._skillView._tbl, evo._tblSkill })
            ((RectTransform)Table<VerticalLayoutGroup>(tbl).transform).sizeDelta = Vector2.zero;   // an empty column, grown by its cells
        View<NDAvatarEnchantView>(contents)._touchBg.SetActive(false);   // the tap-to-skip layer, on while the levels count up
    }
}
