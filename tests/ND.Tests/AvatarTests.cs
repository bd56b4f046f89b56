/*
 * Tests the avatar screens end to end: each test builds a fresh GameSession, drives the UI through
 * tap commands naming an object, a method and an argument, and asserts on view texts and on
 * inventory and account state. Hub reaches the avatar hub and, if given an index, one of its six
 * screens, in the order of the first test's array. Expected numbers follow from the session's
 * starting data: four costumes cu1–cu4, unit "1st" wearing cu1 as its top, 100 gems (50 left after
 * a 50-gem purchase) and 1000 gold (500 after a 500 evolution, 900 after a 100 enchant, 1150 after
 * a 150 sale).
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

// Avatars and inventory: the avatar hub and its screens (list, setting, detail, evolution, materials, enchant, sell), the doll
// dressed in the user's costumes and the world around it, joined as the player joins them.
[Collection("Engine")]
public class AvatarTests
{
    static NDInventoryManager Inv => NDInventoryManager.Instance;
    static NDAccount User => NDAccountManager.Instance.MainUser;

    // a fresh start and login (the account and inventory as the server keeps them), the avatar hub, then one of its screens
    static void Hub(int screen = -1)
    {
        new GameSession();
        // The bottom bar's button 1 opens the avatar hub.
        Tap("NDMainBottomView OnClickBtn 1", 2f);
        if (screen >= 0) Tap("NDAvatarView OnClickBtn " + screen, 2f);
    }

    // a tap on a table's cell, as on "Content item at (N)"
    static void TapCell(dTableView tbl, int index, float wait = 1f)
    {
        tbl.Cells[index].OnClick();
        Engine.Run(wait);
    }

    /// <summary>
    /// Compares RGB only, as a summed difference under 0.05, because a light fading between colours
    /// may not land exactly on them.
    /// </summary>
    static bool Near(Color a, Color b) => Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) < 0.05f;

    /// <summary>
    /// Each cell's sorting label shows the value of the current sort, read in table order.
    /// </summary>
    static string[] Texts<T>(dTableView tbl) where T : Component => tbl.Cells.Select(c => c.GetComponent<NDItemCell>()._txtSorting.text).ToArray();

    [Fact]
    public void HubLoadsTheInventoryAndOpensEachAvatarScreen()
    {
        Hub();
        Assert.NotNull(View<NDAvatarView>());
        // Sorted because dictionary key order is not fixed.
        Assert.Equal(new[] { "cu1", "cu2", "cu3", "cu4" }, Inv.Costumes.Keys.OrderBy(k => k));
        Assert.Equal("cu1", Inv.GetMyUnit("1st").GetPart(NDInventoryManager.PART.TOP, false).UId);

        string[] screens = { "NDAvatarSettingView", "NDAvatarEnchantListView", "NDAvatarEvolutionListView", "NDAvatarSellListView", "NDAvatarListView", "NDAvatarMaterialListView" };
        for (int i = 0; i < screens.Length; i++)
        {
            Tap("NDAvatarView OnClickBtn " + i, 2f);
            Assert.NotNull(GameObject.Find(screens[i]));
            Assert.Null(View<NDAvatarView>());
            // The setting screen's back button is number 10, and every other screen uses 0.
            Tap(screens[i] + " OnClickBtn " + (i == 0 ? 10 : 0), 2f);
            Assert.NotNull(View<NDAvatarView>());
        }
    }

    [Fact]
    public void CostumeListSortsByTheChosenStatAndBuysDeckSlots()
    {
        Hub(4);
        var list = View<NDAvatarListView>();
        // The default order shows levels, so the level-10 costume comes first.
        Assert.Equal(new[] { "Lv 10", "Lv 1", "Lv 1", "Lv 1" }, Texts<NDItemCell>(list._tblView));

        Tap("NDAvatarListView OnClickBtn 1");
        Tap("NDAvatarRangePopup(Clone) OnClickDown 1", 2f);   // HP, lowest first, tops before bottoms
        Assert.Equal(new[] { "5", "25", "30", "10" }, Texts<NDItemCell>(list._tblView));

        Tap("NDAvatarListView OnClickBtn 2");
        // 5 slots for 50 gems: capacity goes from 50 to 55 and gems from 100 to 50.
        Assert.Equal("所持枠[5個] を、[50]ジェム で購入しますか？", View<NDAvatarAddDeckPopup>()._txtDesc.text);
        Assert.Equal("55", View<NDAvatarAddDeckPopup>()._txtNextDeck.text);
        Tap("NDAvatarAddDeckPopup OnClickBtn 1", 2f);
        Assert.Equal(55, User.MaxInventory);
        Assert.Equal(50, User.Cash);
        Assert.EndsWith("保有数 :  4 / 55", list._txtDesc.text);
    }

    [Fact]
    public void AFullInventoryStopsTheStoryAndLeadsToTheCostumeList()
    {
        new GameSession();   // right after login: its answer holds the inventory
        User.SetValue(JObject.Parse("{\"maxInventory\": 4}"));   // as an init answer that finds the inventory full
        // Four costumes against a capacity of 4 trip the full-inventory check.
        Tap("NDMainView btnStoryTouch");
        Assert.NotNull(View<NDMaxDeckDialog>());
        // The dialog's false answer leads to the costume list.
        Tap("NDMaxDeckDialog ButtonTapped false", 3f);
        Assert.Null(View<NDMaxDeckDialog>());
        Assert.EndsWith("保有数 :  4 / 4", View<NDAvatarListView>()._txtDesc.text);
    }

    [Fact]
    public void SettingEquipsACostumeOnTheUnitWithinTheUsersCost()
    {
        Hub(0);
        var setting = View<NDAvatarSettingView>();
        // Unit cost over the user's cost limit.
        Assert.Equal("5 / 10", setting._txtUnitCost.text);
        TapCell(View<NDAvatarSettingView>()._tblView, 1);
        Assert.Equal("Stage Dress", setting._txtCosName.text);
        Assert.Equal("<#FFD51D>PER +1%</color>  Lv 1", setting._skillView._tbl.Cells[0].GetComponent<NDSkillCell>()._txtPSkill_Stat[0].text);   // its passive skill
        Assert.Equal("8 / 10", setting._txtUnitCost.text);   // the unit as it would be with it
        // Button 9 equips the previewed costume.
        Tap("NDAvatarSettingView OnClickBtn 9");
        Assert.Equal("cu4", Inv.GetMyUnit("1st").GetPart(NDInventoryManager.PART.TOP, false).UId);
        Tap("NDAvatarSettingView OnClickBtn 10", 2f);
        Assert.NotNull(View<NDAvatarView>());

        Hub(0);
        User.SetValue(JObject.Parse("{\"profile\": {\"cost\": 5}}"));   // a user whose cost the dress and the jeans exceed
        TapCell(View<NDAvatarSettingView>()._tblView, 1);
        Tap("NDAvatarSettingView OnClickBtn 9");
        Assert.Equal("衣装着用に必要な\nコストが不足しています。", View<NDDefaultDialog>("NDDefaultDialog(Clone)").Descript.text);
        // The failed equip leaves the unit's top unchanged.
        Assert.Equal("cu1", Inv.GetMyUnit("1st").GetPart(NDInventoryManager.PART.TOP, false).UId);
    }

    [Fact]
    public void SettingRenamesTheNextDeckAndChangesItsFace()
    {
        Hub(0);
        // Button 1 moves on to the next deck, unit "2nd".
        Tap("NDAvatarSettingView OnClickBtn 1");
        Assert.Equal("Deck 2", View<NDAvatarSettingView>()._txtUnitName.text);
        Tap("NDAvatarSettingView OnClickBtn 3");
        Assert.Equal("Deck 2", View<NDAvatarCNamePopup>()._txtPlaceholder.text);
        // Sets the rename popup's input field directly.
        Tap("_inputField set_text Stage Deck");
        Tap("NDAvatarCNamePopup OnClickBtn 1");
        Assert.Equal("Stage Deck", View<NDAvatarSettingView>()._txtUnitName.text);
        Assert.Equal("Stage Deck", Inv.GetMyUnit("2nd").UnitName);

        Tap("NDAvatarSettingView OnClickBtn 5");   // the faces
        TapCell(View<NDAvatarSettingView>()._tblView, 1);
        Tap("NDAvatarSettingView OnClickBtn 2");
        Assert.Equal("happy", Inv.GetMyUnit("2nd").Face.Type);
        Assert.Equal("normal", Inv.GetMyUnit("1st").Face.Type);
    }

    [Fact]
    public void DetailLikesACostumeSharesItAndShowsWhatItEvolvesWith()
    {
        Hub(4);
        // Cell 0 is cu3, the level-10 costume.
        TapCell(View<NDAvatarListView>()._tblView, 0, 2f);
        var detail = View<NDAvatarDetailView>();
        Assert.Equal("Star Top", detail._txtName.text);
        Assert.Equal("Lv 10  Max Lv 10", detail._txtLevel.text);
        Assert.NotNull(Object.FindObjectOfType<NDDetailScene>());

        // Button 4 toggles like.
        Tap("NDAvatarDetailView OnClickBtn 4");
        Assert.Equal("お気に入りに登録しました。", View<NDDefaultDialog>("NDDefaultDialog(Clone)").Descript.text);
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Assert.True(Inv.GetMyCostume("cu3").Like);
        Assert.Equal("お気に入りから解除", detail._txtLike.text);

        detail._itemPan.GetComponentsInChildren<NDItemCell>()[2].GetComponent<dButton>().OnPointerClick(null);   // the next step of the costume
        Engine.Run(1f);
        Assert.Equal("Ribbon", View<NDAvatarDetailEvoPopup>().GetComponentInChildren<NDItemCell>()._txtMatName.text);
        Tap("NDAvatarDetailEvoPopup OnClickBtn 0");
        // Button 3 shares the costume into a chat popup.
        Tap("NDAvatarDetailView OnClickBtn 3");
        Assert.NotNull(View<NDChatPopup>());
    }

    [Fact]
    public void EvolutionTurnsAMaxLevelCostumeIntoTheNextStep()
    {
        Hub(2);
        TapCell(View<NDAvatarEvolutionListView>()._tblView, 1);   // a level 1 costume is not ready
        Assert.Null(View<NDAvatarEvolutionView>());
        // Cell 0 is the max-level cu3, and the gold shown is what evolving it costs.
        TapCell(View<NDAvatarEvolutionListView>()._tblView, 0, 2f);
        Assert.Equal("500", View<NDAvatarEvolutionView>()._txtGold.text);
        Tap("NDAvatarEvolutionView OnclickBtn 1");
        Assert.Equal("RESTYLE!", View<NDAvatarAnimation>()._txtEnchant.text);
        // Fires the animation's end event by hand, and the tap after it closes the animation.
        Tap("_dAni OnAniEvent 0");   // the end of the animation clip
        Tap("NDAvatarAnimation OnPointerDown", 2f);

        // The costume keeps its uid but takes the next step's id.
        Assert.Equal("c1002", Inv.GetMyCostume("cu3").CostumeId);
        Assert.Equal("Star Top+", View<NDAvatarDetailView>()._txtName.text);
        Assert.Equal(500, User.Gold);
        Assert.Equal(2, Inv.GetMaterial("CASUAL", 1).Count);
    }

    [Fact]
    public void MaterialUpgradesTheLowerGradeButNotTheTopOne()
    {
        Hub(5);
        Tap("NDItemCell(Clone)#0 OnPointerClick");   // the star gem has no higher grade
        Assert.Null(View<NDAvatarMaterialEvoPopup>());
        // Cell #4 holds a lower-grade material that can be exchanged upward.
        Tap("NDItemCell(Clone)#4 OnPointerClick");
        Assert.Equal("(Ribbon 3個) を (Badge １つ) に交換しますか？", View<NDAvatarMaterialEvoPopup>()._txtDesc.text);
        Tap("NDAvatarMaterialEvoPopup OnClickBtn 1", 2f);
        Assert.Null(View<NDAvatarMaterialEvoPopup>());
        Assert.Equal(1, Inv.GetMaterial("CASUAL", 1).Count);
        Assert.Equal(1, Inv.GetMaterial("CASUAL", 2).Count);
    }

    [Fact]
    public void EnchantPreviewsTheFeedAndRaisesTheTargetsExperience()
    {
        Hub(1);
        // Cell 2 is cu1, the enchant target.
        TapCell(View<NDAvatarEnchantListView>()._tblView, 2, 2f);
        var enchant = View<NDAvatarEnchantView>();
        Assert.Equal("0/10", enchant._txtSelect.text);
        Tap("NDAvatarEnchantView OnClickBtn 2", 2f);
        TapCell(View<NDAvatarEnchantListView2>()._tblView, 1);
        var feed = View<NDAvatarEnchantListView2>();
        Assert.Equal("75", feed._txtExp.text);
        Assert.Equal("100", feed._txtCoin.text);
        // Button 2 confirms the chosen feed.
        Tap("NDAvatarEnchantListView2 OnClickBtn 2", 2f);
        Assert.Equal("1/10", enchant._txtSelect.text);

        Tap("NDAvatarEnchantView OnClickBtn 1");
        Assert.Equal("Stylish!", View<NDAvatarAnimation>()._txtEnchant.text);
        Tap("_dAni OnAniEvent 0");
        Tap("NDAvatarAnimation OnPointerDown", 4f);
        // The experience matches the preview, and gold falls from 1000 by the previewed 100.
        Assert.Equal(75, Inv.GetMyCostume("cu1").CurEXP);
        Assert.Null(Inv.GetMyCostume("cu4"));
        Assert.Equal(900, User.Gold);
    }

    [Fact]
    public void EnchantFeedChosenBeforeASortStaysChosenAfterIt()
    {
        Hub(1);
        TapCell(View<NDAvatarEnchantListView>()._tblView, 2, 2f);
        Tap("NDAvatarEnchantView OnClickBtn 2", 2f);
        var feed = View<NDAvatarEnchantListView2>();
        TapCell(feed._tblView, 1);
        // Keeps the chosen item itself, so the check below doesn't depend on cell order.
        NDItem chosen = feed._tblView.Cells[1].GetComponent<NDItemCell>().Item;
        Tap("NDAvatarEnchantListView2 OnClickBtn 1");
        Tap("NDAvatarRangePopup(Clone) OnClickDown 1", 2f);                     // another order: the table is made anew
        // A selection label of "1" marks a chosen cell.
        var marked = feed._tblView.Cells.Select(c => c.GetComponent<NDItemCell>()).Where(c => c._txtSelect.text == "1").ToArray();
        Assert.Same(chosen, Assert.Single(marked).Item);
        Tap("NDAvatarEnchantListView2 OnClickBtn 0");                            // reset: nothing chosen
        Assert.DoesNotContain(feed._tblView.Cells, c => c.GetComponent<NDItemCell>()._txtSelect.text == "1");
    }

    [Fact]
    public void SellTakesTheChosenCostumesButNotAnEquippedOne()
    {
        Hub(3);
        var sell = View<NDAvatarSellListView>();
        Tap("NDAvatarSellListView OnClickBtn 2");   // nothing chosen: nothing to sell
        Assert.Null(View<NDAvatarSellPopup>());
        TapCell(sell._tblView, 0);
        TapCell(sell._tblView, 1);
        TapCell(sell._tblView, 2);   // worn by the main unit
        Tap("NDAvatarSellListView OnClickBtn 2");
        Assert.Equal("2", View<NDAvatarSellPopup>()._txtCount.text);
        // Two costumes sell for 150, so gold goes from 1000 to 1150.
        Assert.Equal("150", View<NDAvatarSellPopup>()._txtGold.text);
        Tap("NDAvatarSellPopup OnClickBtn 1", 2f);

        // cu1 stays as the worn costume, along with the one costume left unchosen.
        Assert.Equal(new[] { "cu1", "cu2" }, Inv.Costumes.Keys.OrderBy(k => k));
        Assert.EndsWith("保有数 :  2 / 50", sell._txtDesc.text);
        Assert.Equal(1150, User.Gold);
    }

    [Fact]
    public void DollWearsTheMainUnitAndTheWorldTurnsFromDayToNight()
    {
        new GameSession();   // the start dresses the doll in the main unit the login brought
        Engine.Run(1f);
        var world = NDDataManager<NDWorldManager>.Instance;
        NDDoll doll = world.MainDoll;
        // Skipping Body itself finds a costume part nested beneath it.
        Assert.NotNull(doll.Body.GetComponentsInChildren<NDDollBody>().FirstOrDefault(p => p != doll.Body));   // the top
        Assert.NotNull(doll.Legs.GetComponentsInChildren<NDDollLegs>().FirstOrDefault(p => p != doll.Legs));   // the jeans
        Assert.False(doll.Body.GetComponent<SkinnedMeshRenderer>().enabled);   // the bare body under them

        NDDoll friend = Object.FindObjectsOfType<NDDoll>().First(d => d.IsNPC);   // a friend on the road
        Assert.NotNull(GameObject.Find(NDAccountManager.Instance.Friends.First().UserNameWithTag));
        Assert.NotNull(friend.Body.GetComponentsInChildren<NDDollBody>().FirstOrDefault(p => p != friend.Body));   // in the friend's top
        // Every road carries exactly two buildings.
        Assert.All(world.GetComponentsInChildren<NDWorldRoad>(), r => Assert.Equal(2, r.GetComponentsInChildren<NDWorldBuilding>().Length));
        Assert.Equal(world.LightColor[0], world.WorldLight.color);

        // Time 3 is night, and Near allows for a light colour still fading toward LightColor[2].
        world.ChangeTime(3);
        Engine.Run(2f);
        Assert.True(Near(world.LightColor[2], world.WorldLight.color));   // night
        // At night the windows sit on the World layer, and at time 2 they return to World
        // Environment.
        Assert.All(world.GetComponentsInChildren<NDWorldBuilding>(), b => Assert.Equal(LayerMask.NameToLayer("World"), b.Window.layer));
        world.ChangeTime(2);
        Engine.Run(2f);
        Assert.All(world.GetComponentsInChildren<NDWorldBuilding>(), b => Assert.Equal(LayerMask.NameToLayer("World Environment"), b.Window.layer));

        var stadium = world.Stadium.GetComponentInChildren<NDWorldStadium>();
        Assert.False(stadium.WorkFire);   // not the concert's last stage
        stadium.WorkFire = true;
        // Runs long enough for the stadium to spawn and show a firework.
        Engine.Run(6f);
        Assert.Contains(stadium.transform.Cast<Transform>(), t => t.name == "firework(Clone)" && t.gameObject.activeSelf);

        Tap("NDMainTopView btnMenuTouch");   // a login by e-mail from the account menu starts the world anew
        Tap("NDTopMenuView btnMenuTouch 11");
        Tap("NDLoginPopup btnLoginSignTouch 1");
        Tap("_editEmail set_text player@example.com");
        Tap("_editPass set_text secret");
        Tap("NDLoginSignPopup btnOkTouch", 3f);
        // The long run covers the new login and the world's rebuild.
        Tap("NDDefaultDialog(Clone) ButtonTapped true", 10f);
        // Single also shows the rebuild left no extra friend doll from before.
        Assert.Single(Object.FindObjectsOfType<NDDoll>(), d => d.IsNPC);   // the friend walks once
    }
}
