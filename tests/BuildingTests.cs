// Jobs 20-23: building with the hammer, the special buildings, upgrading and destroying, crafting at the house.
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingTests
{
	/// <summary>
	/// Path under which the game places buildings; Build and the tap commands append an object name
	/// such as House or Campfire(Clone).
	/// </summary>
	const string B = "/Planet/Planet_null/Builds/";

	// A save past the intro and the first stock (first_init), started and past the title.
	static string Dir(params string[] kv) { return Play.Save(new[] { "First_ini", "1", "first_init", "1" }.Concat(kv).ToArray()); }

	/// <summary>
	/// Lets 5 s of the title pass before its start button is pressed, then 2 s more so play is
	/// running when the test goes on.
	/// </summary>
	static Session Start(string dir)
	{
		Session s = Play.Open(dir);
		s.Do("wait 5");
		s.Do("click /CanvasTitle/MainTitle/Menu/StartButton StartButton");
		s.Do("wait 2");
		return s;
	}

	/// <summary>
	/// Puts Hammer_level 1 ahead of the caller's pairs and holds tool 4, which CharacterTests show
	/// as the hammer that brings the Build button.
	/// </summary>
	static Session Hammer(params string[] kv) { return Play.Hold(Start(Dir(new[] { "Hammer_level", "1" }.Concat(kv).ToArray())), 4); }

	static string Panel(Session s) { s.Do("click /Canvas/MainGUI/Build_btn show"); return s.Do("screen"); }

	/// <summary>
	/// Gives null when no object of that name is under Builds, so a test can check that a building
	/// has not appeared yet.
	/// </summary>
	static BuildController Build(string name) { GameObject g = Session.Find(B + name); return g == null ? null : g.GetComponent<BuildController>(); }

	[Fact]
	public void HammerBuildsACampfireAtTheMarkerInBuildTimeOverHammerLevelAndItIsBackAfterARestart()
	{
		// With 7 stone and 3 wood the campfire entry shows its cost of 5 alone, being affordable,
		// while the well shows 3/10, held over needed, and its button is not interactable.
		string dir = Dir("Hammer_level", "2", "Stone", "7", "Wood", "3", "LEVEL", "30");
		Session s = Play.Hold(Start(dir), 4);
		string panel = Panel(s);
		Assert.Contains("/Canvas/BuildingsGUI/campfire/mat0: 5", panel);
		Assert.Contains("/Canvas/BuildingsGUI/well/mat0: 3/10", panel);
		Assert.Contains("not interactable", s.Do("click /Canvas/BuildingsGUI/well Build 1"));
		s.Do("click /Canvas/BuildingsGUI/campfire Build 0");
		Assert.DoesNotContain("panel /Canvas/BuildingsGUI", s.Do("screen"));
		// At 14 s the campfire is absent and the stone still 7; by 16 s it stands and 7 - 5 = 2
		// remain, so the cost is taken when the building appears.
		s.Do("wait 14");
		Assert.Null(Build("Campfire(Clone)"));
		Assert.Equal(7, Play.Count("Stone"));
		s.Do("wait 2");
		BuildController camp = Build("Campfire(Clone)");
		Assert.NotNull(camp);
		Assert.True(Vector3.Distance(Session.Find("/Planet/Planet_null/Character/model/plant_tree").transform.position, camp.transform.position) < 0.01f);
		Assert.Equal(2, Play.Count("Stone"));
		// Building it enables the torch, counts one campfire and saves type, level 1 and local
		// position in slot 5.
		Assert.Equal("1", Play.Value("Torch_enabled"));
		Assert.Equal(1, MainActivity.getInstance().builds_manager.num_Firecamp);
		Assert.Equal("Campfire", Play.Value("build_5_type"));
		Assert.Equal("1", Play.Value("build_5_level"));
		Vector3 saved = new Vector3(float.Parse(Play.Value("build_5_positionX")), float.Parse(Play.Value("build_5_positionY")), float.Parse(Play.Value("build_5_positionZ")));
		Assert.True(Vector3.Distance(saved, camp.transform.localPosition) < 0.01f);
		s.Quit();

		// After the restart only the direction of the local position is compared, so the reload
		// may change its distance from its parent's origin but must keep id and level.
		Start(dir);
		camp = Build("Campfire(Clone)");
		Assert.Equal(5, camp.id_build);
		Assert.Equal(1, camp.build_level);
		Assert.True(Vector3.Distance(saved.normalized, camp.transform.localPosition.normalized) < 0.01f);
		Assert.Equal(1, MainActivity.getInstance().builds_manager.num_Firecamp);
	}

	[Fact]
	public void ANewWellIsFullAndABridgeTakesItsWoodAndMetal()
	{
		// The well takes 10 wood and 10 stone (40 to 30, 10 to 0); the bridge then takes 25 wood
		// (30 to 5) and all 10 metal.
		Session s = Hammer("Hammer_level", "2", "Wood", "40", "Stone", "10", "Metal", "10", "LEVEL", "30");
		Panel(s);
		s.Do("click /Canvas/BuildingsGUI/well Build 1");
		s.Do("wait 16");
		BuildController well = Build("Well(Clone)");
		// A new well starts with 5 buckets, saved with the building under build_5_buckets; the
		// bridge then gets slot 6.
		Assert.Equal(5, well.GetComponent<WellController>().current_water_buckets);
		Assert.Equal("5", Play.Value("build_5_buckets"));
		Assert.Equal(30, Play.Count("Wood"));
		Assert.Equal(0, Play.Count("Stone"));
		s.Do("click /Canvas/MainGUI/Build_btn show");
		s.Do("click /Canvas/BuildingsGUI Build 2");
		s.Do("wait 16");
		Assert.NotNull(Build("Bridge(Clone)"));
		Assert.Equal("Bridge", Play.Value("build_6_type"));
		Assert.Equal(5, Play.Count("Wood"));
		Assert.Equal(0, Play.Count("Metal"));
	}

	[Fact]
	public void AtFiftyCampfiresAndWellsThePanelStaysShutWithBuildingsLimit()
	{
		// 45 saved wells (slots 5-49, all a reload brings back) on the far side; five campfires are built, each in
		// 1 s with the periapt.
		string[] kv = { "Hammer_level", "2", "Periapt", "1", "Stone", "25", "LEVEL", "30" };
		// Spaces the saved wells 4 units apart: for i = 5, x = (5 - 4) * 4 = 4 and y = (0 - 3) * 4
		// = -12; for i = 49, x = 0 and y = 8.
		for (int i = 5; i < 50; i++)
			kv = kv.Concat(new[] { "build_" + i + "_type", "Well", "build_" + i + "_positionX", ((i % 9 - 4) * 4).ToString(),
				"build_" + i + "_positionY", ((i / 9 - 3) * 4).ToString(), "build_" + i + "_positionZ", "20", "build_" + i + "_level", "1" }).ToArray();
		Session s = Hammer(kv);
		// Each pass checks that the panel still opens, then builds a campfire for 5 stone; the 25
		// stone pays for exactly five, taking the total from 45 to 50.
		for (int i = 0; i < 5; i++)
		{
			Assert.Contains("panel /Canvas/BuildingsGUI", Panel(s));
			s.Do("click /Canvas/BuildingsGUI/campfire Build 0");
			s.Do("wait 2");
		}
		Assert.Equal(50, MainActivity.getInstance().builds_manager.getNumTotalBuilds());
		Assert.DoesNotContain("panel /Canvas/BuildingsGUI", Panel(s));
		Assert.Contains("There is no room for more buildings.", s.Do("wait 4"));
	}

	[Fact]
	public void UnlockedSpecialBuildingsTakeTheirMaterialsAndEnableTheBuildingAndItsRecipes()
	{
		Session s = Hammer("LEVEL", "30", "Wish", "70", "build_0_type", "House", "build_0_level", "4", "Marmalade_enabled", "1",
			"Wood", "100", "Stone", "120", "Metal", "70", "Crystal", "30", "Pot", "2");
		string panel = Panel(s);
		foreach (string n in new[] { "mine", "barn", "oven", "garden", "capsule", "statue" })
		{
			Assert.Contains("/Canvas/BuildingsGUI/" + n + "/title", panel);
			Assert.False(Session.Find("/Canvas/BuildingsGUI/" + n + "/lock").activeSelf);
		}
		foreach (string n in new[] { "Mine", "Barn", "Oven", "Garden", "Capsule", "Statue" })
		{
			s.Do("click /Canvas/MainGUI/Build_btn show");
			// Each special has its own handler, build plus its name, on a lower-case entry;
			// pressing it sets the enabled flag at once, with no build wait.
			s.Do("click /Canvas/BuildingsGUI/" + n.ToLower() + " build" + n);
			Assert.Equal("1", Play.Value(n + "_enabled"));
		}
		// The oven is checked as a child of the house, not as a building of its own under the
		// planet.
		foreach (string n in new[] { "Mine", "Barn", "Capsule", "Statue", "Garden", "Builds/House/oven" })
			Assert.True(Session.Find("/Planet/Planet_null/" + n).activeInHierarchy, n);
		foreach (string r in new[] { "Straw", "Lollypop", "Croissant", "Stew", "Pot", "Jelly" })
			Assert.Equal("1", Play.Value(r + "_enabled"));
		Assert.Equal(1, Play.Count("Sheep"));
		Assert.Equal(1, Play.Count("Daisy_seed"));
		Assert.Equal("-1", Play.Value("current_prayer"));
		// The starting stock is the six buildings' summed cost plus 5 wood and 5 stone, so metal,
		// crystal and pots run out.
		Assert.Equal(new[] { 5, 5, 0, 0, 0 }, new[] { "Wood", "Stone", "Metal", "Crystal", "Pot" }.Select(Play.Count).ToArray());
		// Built specials leave the panel while the campfire entry stays.
		string after = Panel(s);
		Assert.Contains("/Canvas/BuildingsGUI/campfire/title", after);
		Assert.DoesNotContain("/Canvas/BuildingsGUI/mine/title", after);
		Assert.DoesNotContain("/Canvas/BuildingsGUI/garden/title", after);
	}

	[Fact]
	public void LockedShortOrHiddenSpecialBuildingsCannotBePressed()
	{
		// Wish 20 unlocks only the mine (short of wood here); the capsule is affordable but locked; the statue needs level 15.
		Session s = Hammer("LEVEL", "10", "Wish", "20", "Wood", "15", "Stone", "100", "Metal", "20");
		string panel = Panel(s);
		// The mine is short at 15 wood of 20; the capsule's second material shows its cost of 20
		// alone, being affordable, yet its lock is on.
		Assert.Contains("/Canvas/BuildingsGUI/mine/mat0: 15/20", panel);
		Assert.Contains("/Canvas/BuildingsGUI/capsule/mat1: 20", panel);
		Assert.DoesNotContain("/Canvas/BuildingsGUI/statue/title", panel);
		Assert.True(Session.Find("/Canvas/BuildingsGUI/capsule/lock").activeSelf);
		Assert.Contains("ignored", s.Do("click /Canvas/BuildingsGUI/mine buildMine"));
		Assert.Contains("ignored", s.Do("click /Canvas/BuildingsGUI/capsule buildCapsule"));
		Assert.Contains("ignored", s.Do("click /Canvas/BuildingsGUI/statue buildStatue"));
		// The enabled flags are read straight from the prefs as INT; neither they nor the
		// materials change.
		Assert.Equal(new[] { "0", "0", "0" }, new[] { "Mine", "Capsule", "Statue" }.Select(n => AppPlayerPrefs.getValue(n + "_enabled", AppPlayerPrefs.PARAM_TYPE.INT)).ToArray());
		Assert.Equal(new[] { 15, 100, 20 }, new[] { "Wood", "Stone", "Metal" }.Select(Play.Count).ToArray());
	}

	[Fact]
	public void UpgradingTheHouseTakesTheLevelsMaterialsAndBringsTheMerchantAndRecipes()
	{
		// Wood 25 and Stone 12 against the house's cost of 20 wood and 10 stone leave 5 and 2.
		// With the hammer held, reaching the house offers the upgrade, not the craft panel
		// CharacterTests see with the shovel.
		Session s = Hammer("Hammer_level", "2", "Wood", "25", "Stone", "12", "LEVEL", "30");
		s.Do("tap " + B + "House");
		string offer = s.Do("wait 6") + s.Do("screen");
		Assert.Contains("/Canvas/ActionsGUI/message: Upgrade this building?", offer);
		Assert.Contains("/Canvas/ActionsGUI/materials/Mat0/Text: 20", offer);
		Assert.DoesNotContain("panel /Canvas/CraftGUI", offer);
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("wait 16");
		Assert.Equal("2", Play.Value("build_0_level"));
		Assert.Equal(2, Build("House").build_level);
		Assert.Equal(new[] { 5, 2 }, new[] { "Wood", "Stone" }.Select(Play.Count).ToArray());
		// The merchant flag is read through Count, which gives 1 for it here.
		Assert.Equal(1, Play.Count("Merchant_enabled"));
		foreach (string r in new[] { "Fishing_Rod", "Thread", "Crystal_bottle" })
			Assert.Equal("1", Play.Value(r + "_enabled"));
	}

	[Fact]
	public void TheUpgradedAltarHoldsMoreCrystalAndTheUpgradedFieldGrowsFaster()
	{
		Session s = Hammer("Hammer_level", "2", "Hoe_level", "1", "build_4_level", "1", "Crystal", "150",
			"Metal", "50", "Stone", "50", "Wood", "20", "Wheat", "2", "LEVEL", "30");
		// Adding 10 crystal to 150 leaves 150, the most a level-1 altar holds.
		MainActivity.getInstance().addNumObject("Crystal", 10);
		Assert.Equal(150, Play.Count("Crystal"));
		s.Do("tap " + B + "Altar");
		s.Do("wait 6");
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("wait 17");
		Assert.Equal("2", Play.Value("build_4_level"));
		// The upgrade spends 50 crystal (150 to 100); then adding 500 stops at 300, the level-2
		// altar's limit.
		Assert.Equal(100, Play.Count("Crystal"));
		MainActivity.getInstance().addNumObject("Crystal", 500);
		Assert.Equal(300, Play.Count("Crystal"));

		s.Do("tap " + B + "Field1");
		s.Do("wait 6");
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("wait 17");
		FieldController field = Session.Find(B + "Field1").GetComponent<FieldController>();
		Assert.Equal("2", Play.Value("build_1_level"));
		Assert.Equal(2, field.field_level);
		Assert.True(field.fences1.activeSelf);
		// Wheat grows in 120 s on a level-1 field, half that on level 2.
		Play.Hold(s, 3);
		// Tool 3, the hoe in CharacterTests, is held so the tap opens the seed panel.
		s.Do("tap " + B + "Field1");
		s.Do("wait 3");
		s.Do("click /Canvas/SeedsGUI/layout/Wheat selectSeed Wheat");
		s.Do("wait 18");
		Assert.Equal(FieldController.FIELD_STATE.PLANT, field.field_state);
		s.Do("wait 62");
		Assert.Equal(FieldController.FIELD_STATE.GROWING, field.field_state);
	}

	[Fact]
	public void ShortMaterialsHideOkAndOfferTheShopAndTheTopLevelOnlyOffersDestroyWhichFreesTheSlot()
	{
		// Wood 5 is short of the house's 20; a level-2 campfire sits in slot 5 beside a tree saved
		// under the same id 5.
		Session s = Hammer("Wood", "5", "Stone", "60", "LEVEL", "30", "build_5_type", "Campfire", "build_5_positionX", "8",
			"build_5_positionY", "-3", "build_5_positionZ", "-18", "build_5_level", "2",
			"tree_5_type", "Pine1", "tree_5_positionX", "-10", "tree_5_positionY", "10", "tree_5_positionZ", "10", "tree_5_level", "1");
		s.Do("tap " + B + "House");
		string shortOf = s.Do("wait 6") + s.Do("screen");
		Assert.Contains("/Canvas/ActionsGUI/message: Not enough materials.", shortOf);
		Assert.Contains("/Canvas/ActionsGUI/materials/Mat0/Text: 5/20", shortOf);
		Assert.Contains("/Canvas/ActionsGUI/shop_Btn/Text: SHOP", shortOf);
		// Short of materials, the OK button is hidden, so its click reports hidden; the SHOP
		// button opens the in-app shop instead.
		Assert.Contains("hidden", s.Do("click /Canvas/ActionsGUI/ok_Btn doAction"));
		Assert.Contains("panel /Canvas/InAppShopGUI", s.Do("click /Canvas/ActionsGUI/shop_Btn show") + s.Do("screen"));
		s.Do("click /Canvas/InAppShopGUI/CloseButton hide");
		s.Do("click /Canvas/ActionsGUI/ko_Btn hide");

		s.Do("tap " + B + "Campfire(Clone)");
		s.Do("wait 6");
		string top = s.Do("screen");
		// At its top level the campfire lists no materials and offers DESTROY; OK keeps level 2
		// and spends nothing.
		Assert.Contains("/Canvas/ActionsGUI/message: This building is at its top level.", top);
		Assert.Contains("/Canvas/ActionsGUI/destroy_Btn/Text: DESTROY", top);
		Assert.DoesNotContain("/Canvas/ActionsGUI/materials/", top);
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		Assert.Equal("2", Play.Value("build_5_level"));
		Assert.Equal(new[] { 5, 60 }, new[] { "Wood", "Stone" }.Select(Play.Count).ToArray());

		s.Do("tap " + B + "Campfire(Clone)");
		s.Do("wait 6");
		// Destroying removes the object within 1 s, blanks the build_5 keys and brings the
		// campfire count to 0.
		s.Do("click /Canvas/ActionsGUI/destroy_Btn DestroyBuild");
		s.Do("wait 1");
		Assert.Null(Build("Campfire(Clone)"));
		Assert.Equal("", Play.Value("build_5_type"));
		Assert.Equal("", Play.Value("build_5_level"));
		Assert.Equal("Pine1", Play.Value("tree_5_type"));               // a tree's keys with the same id stay
		Assert.Equal(0, MainActivity.getInstance().builds_manager.num_Firecamp);
		// The freed slot is the next build's.
		Panel(s);
		// The new campfire reuses slot 5. At Hammer's default level 1 the test waits 31 s, about
		// twice the 16 s of the level-2 campfire in the first test.
		s.Do("click /Canvas/BuildingsGUI/campfire Build 0");
		s.Do("wait 31");
		Assert.Equal("Campfire", Play.Value("build_5_type"));
		Assert.Equal("1", Play.Value("build_5_level"));
	}

	[Fact]
	public void OnAFirstGameTheHouseCraftsTheHoeWhichThenWorksAField()
	{
		// A first game holds 6 wood and 5 stone; the recipe line shows held/needed, so Hoe 1 for 2
		// wood and 1 stone leaves 4 and 4.
		Session s = Play.Begin();
		s.Do("tap " + B + "House");
		string craft = s.Do("wait 4") + s.Do("screen");
		Assert.Contains("panel /Canvas/CraftGUI", craft);
		Assert.Contains("/Canvas/CraftGUI/recipes_text: Hoe 1: Wood 6/2, Stone 5/1", craft);
		s.Do("click /Canvas/CraftGUI craft Hoe");
		Assert.Equal("1", Play.Value("Hoe_level"));
		Assert.Equal(new[] { 4, 4 }, new[] { "Wood", "Stone" }.Select(Play.Count).ToArray());
		Assert.Contains("/Canvas/CraftGUI/recipes_text: Hoe 2: Wood 4/10, Metal 2/3", s.Do("screen"));
		s.Do("click /Canvas/CraftGUI hide");
		// Tool 3 is the hoe just made; with it a field tap opens the seed panel.
		Play.Hold(s, 3);
		s.Do("tap " + B + "Field1");
		Assert.Contains("panel /Canvas/SeedsGUI", s.Do("wait 4") + s.Do("screen"));
	}

	[Fact]
	public void ARecipeShortOfMaterialsIsRefusedAndAnItemRecipeMakesOne()
	{
		// With Hoe 1 made, crafting asks for Hoe 2's 10 wood against the 6 held; the message names
		// wood and nothing is spent.
		Session s = Play.Begin("Hoe_level", "1", "Thread_enabled", "1", "Cotton", "2");
		s.Do("tap " + B + "House");
		s.Do("wait 4");
		s.Do("click /Canvas/CraftGUI craft Hoe");
		Assert.Contains("/Canvas/CraftGUI/message_text: Not enough materials: Wood", s.Do("screen"));
		Assert.Equal("1", Play.Value("Hoe_level"));
		Assert.Equal(new[] { 6, 2, 5 }, new[] { "Wood", "Metal", "Stone" }.Select(Play.Count).ToArray());
		// A thread costs 2 cotton: the first craft turns 2 cotton into 1 thread, and the second,
		// with none left, adds nothing.
		s.Do("click /Canvas/CraftGUI craft Thread");
		Assert.Equal(new[] { 1, 0 }, new[] { "Thread", "Cotton" }.Select(Play.Count).ToArray());
		Assert.Contains("/Canvas/CraftGUI/message_text: Thread +1", s.Do("screen"));
		s.Do("click /Canvas/CraftGUI craft Thread");
		Assert.Equal(1, Play.Count("Thread"));
	}
}
