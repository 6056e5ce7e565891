// Jobs 13-19: planting, fields, water, garden pots, barn and kiwis, the mine wheel, fishing and the water lily.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests seed a save with key/value pairs, play through Session commands, and check saved values
/// and scene objects; Away stands for real time passing between launches.
/// </summary>
public class FarmingTests
{
	/// <summary>
	/// Root of the planet's scene objects, prefixed to every path tapped or looked up here.
	/// </summary>
	const string PN = "/Planet/Planet_null";
	// A well a few steps from where the character starts (Builds' local space).
	static readonly string[] NearWell = { "build_5_type", "Well", "build_5_positionX", "4", "build_5_positionY", "-3", "build_5_positionZ", "-19", "build_5_level", "1" };

	// Opens the tools panel from the tool button and picks the tool, as a player does.
	static string Say(string key) { return Language.Get(key, "Arco_dialog"); }

	/// <summary>
	/// Joins several key/value arrays in order, so blocks like NearWell can be combined; a key
	/// given in two parts appears twice.
	/// </summary>
	static string[] With(params string[][] parts) { return parts.SelectMany(p => p).ToArray(); }

	/// <summary>
	/// Counts direct children only, not deeper descendants.
	/// </summary>
	static int Children(string path) { return Session.Find(path).transform.childCount; }

	// Quits, lets the given seconds pass away from the game (the save's last connection time moves back) and starts
	// the game again past the title.
	static Session Away(Session s, int seconds)
	{
		string dir = Engine.SaveFolder;
		s.Quit();
		// A missing key counts as 0. For example, 1800 moves the last session 30 minutes back, so
		// the next launch sees that much time gone.
		PlayerPrefs.SetString("last_ini_time", (int.Parse(PlayerPrefs.GetString("last_ini_time", "0")) - seconds).ToString());
		// Writes the change to disk before the save is reopened.
		PlayerPrefs.Save();
		Session s2 = Play.Open(dir);
		s2.Do("wait 4");
		// Clicking past the title starts play; the 2 s wait lets the scene load.
		s2.Do("click /CanvasTitle StartButton");
		s2.Do("wait 2");
		return s2;
	}

	[Fact]
	public void Job13_ThePlantButtonPlantsATreeAndAFlowerThatComeBackAfterARestart()
	{
		Session s = Play.Begin("first_init", "1", "Hoe_level", "1", "Pinion", "2", "Daisy", "1", "EXP_POINTS", "100");
		Play.Hold(s, 3);
		// The tree seed panel shows the two Pinion seeds from the save.
		s.Do("click /Canvas/MainGUI/TreeSeed_btn show");
		Assert.Contains("/Canvas/SeedsTreeGUI/layout/Pinion/count/Text: 2", s.Do("screen"));
		// Pinion and Daisy are planted from the same panel with different plantTree arguments.
		s.Do("click /Canvas/SeedsTreeGUI/layout/Pinion plantTree 0");
		s.Do("wait 4");
		s.Do("click /Canvas/MainGUI/TreeSeed_btn show");
		s.Do("click /Canvas/SeedsTreeGUI/layout/Daisy plantTree 10");
		s.Do("wait 4");
		Assert.Equal(1, Play.Count("Pinion"));
		Assert.Equal(0, Play.Count("Daisy"));
		// The two plantings give 20 experience between them, 100 to 120.
		Assert.Equal(120, Play.Count("EXP_POINTS"));
		// Only the prefix is checked, so any Pine variant passes.
		Assert.StartsWith("Pine", Play.Value("tree_0_type"));
		Assert.Equal("Daisy", Play.Value("flower_0_type"));
		string dir = Engine.SaveFolder;
		s.Quit();
		Session s2 = Play.Open(dir);
		s2.Do("wait 3");
		// After reopening, the tree and flower are rebuilt from the saved keys.
		Assert.StartsWith("Pine", Session.Find(PN + "/Trees").transform.GetChild(0).name);
		Assert.Equal(1, Children(PN + "/Trees"));
		Assert.Equal("Daisy(Clone)", Session.Find(PN + "/Flowers").transform.GetChild(0).name);
	}

	[Fact]
	public void Job14_AFieldSownWithTheHoeGrowsOnItsTimerAndIsHarvestedForSixAtLevelThree()
	{
		// The field is at level 3, which sets both its growth time and its harvest.
		Session s = Play.Begin("first_init", "1", "Hoe_level", "1", "Wheat", "1", "build_1_type", "Field", "build_1_level", "3", "EXP_POINTS", "100");
		Play.Hold(s, 3);
		s.Do("tap " + PN + "/Builds/Field1");
		s.Do("wait 4");
		Assert.Contains("/Canvas/SeedsGUI/layout/Wheat/count/Text: 1", s.Do("screen"));
		s.Do("click /Canvas/SeedsGUI/layout/Wheat selectSeed Wheat");
		s.Do("wait 18");
		Assert.Equal("1", Play.Value("field_1_state"));            // PLANT
		Assert.Equal(0, Play.Count("Wheat"));
		// Sowing gives 10 experience.
		Assert.Equal(110, Play.Count("EXP_POINTS"));
		s.Do("wait 40");                                             // 120 s / level 3 = 40 s a phase
		Assert.Equal("2", Play.Value("field_1_state"));            // GROWING
		s.Do("wait 40");
		Assert.Equal("3", Play.Value("field_1_state"));            // COLLECT
		// Tapping a field in COLLECT state harvests it and resets it to 0.
		s.Do("tap " + PN + "/Builds/Field1");
		s.Do("wait 18");
		Assert.Equal("0", Play.Value("field_1_state"));
		// One seed in, six wheat out at level 3; the harvest gives 5 experience, 110 to 115.
		Assert.Equal(6, Play.Count("Wheat"));
		Assert.Equal(115, Play.Count("EXP_POINTS"));
	}

	[Fact]
	public void Job15_ABucketFromTheWellMakesAFieldGrowTenTimesFaster()
	{
		// The field is already sown, with 60 s of age, next to a well holding 5 buckets.
		Session s = Play.Begin(With(NearWell, new[] { "first_init", "1", "build_5_buckets", "5", "field_1_state", "1", "field_1_crop_type", "Wheat", "field_1_age", "60" }));
		s.Do("tap " + PN + "/Builds/Well(Clone)");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/materials/Mat0/Text: 5/5", s.Do("screen"));
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		// Taking one bucket lowers the well's count from 5 to 4.
		Assert.Equal("4", Play.Value("build_5_buckets"));
		// The held tool becomes the bucket until it is used.
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Bucket]", s.Do("screen"));
		s.Do("tap " + PN + "/Builds/Field1");
		s.Do("wait 8");
		// 60 s of 120 left: in a few seconds only the water's boost can have ripened it to GROWING.
		Assert.Equal("2", Play.Value("field_1_state"));
		// Watering uses the bucket up, and the held tool is the shovel again.
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Shovel]", s.Do("screen"));
	}

	[Fact]
	public void Job16_APotPlantedFromTheGardenPanelFlowersAndIsPicked()
	{
		// The garden is enabled and the save holds a single daisy seed.
		Session s = Play.Begin("first_init", "1", "Garden_enabled", "1", "Daisy_seed", "1", "EXP_POINTS", "100");
		s.Do("tap " + PN + "/Garden/Pot1");
		s.Do("wait 3");
		Assert.Contains("panel /Canvas/GardenGUI", s.Do("screen"));
		// Planting stores the flower's key in the pot's save entry.
		s.Do("click /Canvas/GardenGUI/layout/Daisy_seed plantFlower 2");
		Assert.Equal(0, Play.Count("Daisy_seed"));
		Assert.Equal("Daisy", Play.Value("pot1_key"));
		// Planting in a pot gives 10 experience.
		Assert.Equal(110, Play.Count("EXP_POINTS"));
		// 30 minutes away; the session is replaced by the new one.
		s = Away(s, 1800);
		// The grown flower sits under the pot's flower_point.
		Assert.Equal(1, Children(PN + "/Garden/Pot1/flower_point"));
		s.Do("tap " + PN + "/Garden/Pot1");
		s.Do("wait 4");
		Assert.Equal(1, Play.Count("Daisy"));
		// Picking the flower empties the pot's key.
		Assert.Equal("", Play.Value("pot1_key"));
	}

	[Fact]
	public void Job17_StrawStartsTheBarnWhichGivesMilkWhenReadyAndKiwisComeToFiveTrees()
	{
		string[] kv = { "first_init", "1", "Barn_enabled", "1", "Straw", "1", "Sheep", "2" };
		for (int i = 0; i < 5; i++)
			kv = With(kv, new[] { "tree_" + i + "_type", "Pine1", "tree_" + i + "_positionX", (5 * i - 10).ToString(), "tree_" + i + "_positionY", "10", "tree_" + i + "_positionZ", "10", "tree_" + i + "_level", "1" });
		Session s = Play.Begin(kv);
		s.Do("tap " + PN + "/Barn");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/message: " + Language.Get("use_straw", "Actions"), s.Do("screen"));
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		Assert.Equal(0, Play.Count("Straw"));
		// Using straw starts the barn and saves the flag as True.
		Assert.Equal("True", Play.Value("barn_straw"));
		// The 7190 s away plus the 15 s of play below make 7205 s since the straw.
		s = Away(s, 7190);
		s.Do("wait 15");                                             // ready during play, and still ready after a restart
		Assert.True(Session.Find(PN + "/Barn").GetComponent<BarnController>().alert.activeSelf);
		// A second restart must keep the barn ready.
		s = Away(s, 10);
		Assert.True(Session.Find(PN + "/Barn").GetComponent<BarnController>().alert.activeSelf);
		s.Do("tap " + PN + "/Barn");
		s.Do("wait 3");
		// The barn gives 2 milk with 2 sheep in the save and clears its straw flag.
		Assert.Equal(2, Play.Count("Milk"));
		Assert.Equal("False", Play.Value("barn_straw"));
		// No animal is present before the wait.
		Assert.Equal(0, Children(PN + "/Animals"));
		s.Do("wait 180");
		Transform kiwi = Session.Find(PN + "/Animals").transform.GetChild(0);
		Assert.Equal("KIWI(Clone)", kiwi.name);
		// After 180 s a kiwi has come and its mesh is shown.
		Assert.True(kiwi.GetComponent<AnimalController>().animal_mesh.activeSelf);
	}

	[Fact]
	public void Job18_AReadyMineSpinsTheWheelForTheOreOfItsSectorThenWaits()
	{
		// mine_time is set high so the mine starts ready.
		Session s = Play.Begin("first_init", "1", "Mine_enabled", "1", "mine_time", "10800");
		s.Do("tap " + PN + "/Mine");
		s.Do("wait 3");
		Assert.Contains("panel /Canvas/MineGUI", s.Do("screen"));
		s.Do("click /Canvas/MineGUI/wheel_button iniWheel");
		s.Do("wait 15");
		// The panel closes on its own once the wheel has spun.
		Assert.DoesNotContain("panel /Canvas/MineGUI", s.Do("screen"));
		// The wheel rests at its sector's centre; the sector decides the ore and how much.
		int sector = Mathf.RoundToInt(Session.Find("/Canvas/MineGUI/wheel").transform.localEulerAngles.z / 45f) % 8;
		string[] keys = { "Gold", "Silver", "Silver_Stone", "Gold_Stone", "Metal", "Gold_Stone", "Metal", "Silver_Stone" };
		// nums matches keys entry by entry, by sector.
		int[] nums = { 2, 2, 4, 5, 4, 4, 10, 5 };
		Assert.Equal(nums[sector], Play.Count(keys[sector]));
		// Spinning resets mine_time to 0.
		Assert.Equal("0", Play.Value("mine_time"));
		s.Do("tap " + PN + "/Mine");
		// A second tap is refused with the wait message.
		Assert.Contains(Say("mine_wait"), s.Do("wait 6"));
	}

	[Fact]
	public void Job19_AFishIsCaughtWhenTheHookIsInTheZoneAndTheWaterLilyGrowsInTheLake()
	{
		Session s = Play.Begin("first_init", "1", "Fishing_Rod_level", "4", "Larva", "2", "Water_lily_seed", "2", "EXP_POINTS", "100");
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/message: " + Language.Get("start_fishing", "Actions"), s.Do("screen"));
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("wait 6");
		Assert.Contains("panel /Canvas/FishingGUI", s.Do("screen"));
		// The character's model is hidden while fishing.
		Assert.False(Session.Find(PN + "/Character/model").activeSelf);
		// Starting to fish uses one larva as bait.
		Assert.Equal(1, Play.Count("Larva"));
		// The player taps while the hook shows over the zone (the highlight is on).
		FishingGUI fishing = Session.Find("/Canvas/FishingGUI").GetComponent<FishingGUI>();
		// Polls every 0.02 s, up to 200 steps (4 s), until the border shows, then taps.
		for (int i = 0; i < 200 && !fishing.border.activeSelf; i++) s.Do("wait 0.02");
		s.Do("click /Canvas/FishingGUI/fish_btn onFishAction");
		Assert.Contains("/Canvas/FishingGUI/capture_panel/fish_counter: 2", s.Do("screen"));
		s.Do("click /Canvas/FishingGUI/capture_panel EndFish");
		s.Do("wait 3");
		Assert.Equal(2, Play.Count("Fish"));               // two with a level 4 rod
		// A catch gives 5 experience.
		Assert.Equal(105, Play.Count("EXP_POINTS"));
		Assert.True(Session.Find(PN + "/Character/model").activeSelf);
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/water_lily_btn/Text", s.Do("screen"));
		s.Do("click /Canvas/ActionsGUI/water_lily_btn PlantWaterLily");
		Assert.Equal(1, Play.Count("Water_lily_seed"));
		// Planting a lily takes a seed and sets b_lily_seeds to 1.
		Assert.Equal("1", Play.Value("b_lily_seeds"));
		// Five minutes away lets the lily grow.
		s = Away(s, 300);
		Assert.True(Session.Find(PN + "/Lake/water_lily").activeSelf);
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		Assert.Equal(1, Play.Count("Water_lily"));
		// Harvesting the lily also gives one alga.
		Assert.Equal(1, Play.Count("Alga"));
		// A lily planted before a fishing trip grows on while the player fishes.
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		s.Do("click /Canvas/ActionsGUI/water_lily_btn PlantWaterLily");
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		// The wait log and the screen are joined, so the panel is found whether it opens during
		// the wait or is still open after it.
		Assert.Contains("panel /Canvas/FishingGUI", s.Do("wait 6") + s.Do("screen"));
		s.Do("wait 300");                                            // 300 s from the planting
		Assert.True(Session.Find(PN + "/Lake/water_lily").activeSelf);
	}

	// ---- error paths ----

	static string[] Trees(int n)
	{
		string[] kv = new string[0];
		// Rows of ten: X runs from -5 to 4 by i % 10, and Y starts at 8 and rises by one every ten
		// trees, so 80 trees take Y 8 to 15.
		for (int i = 0; i < n; i++)
			kv = With(kv, new[] { "tree_" + i + "_type", "Pine1", "tree_" + i + "_positionX", (i % 10 - 5).ToString(), "tree_" + i + "_positionY", (i / 10 + 8).ToString(), "tree_" + i + "_positionZ", "10", "tree_" + i + "_level", "1" });
		return kv;
	}

	// Opens the hoe's seed panel and returns what Arco says meanwhile.
	static string PlantPanel(Session s)
	{
		Play.Hold(s, 3);
		s.Do("click /Canvas/MainGUI/TreeSeed_btn show");
		// The seed panel must not open; the refusal is read from the next 8 s of log.
		Assert.DoesNotContain("panel /Canvas/SeedsTreeGUI", s.Do("screen"));
		return s.Do("wait 8");
	}

	[Fact]
	public void SeedPanelsRefuseWithoutSeedsPastTheTreeLimitAndBeyondWhatTheWellsWater()
	{
		// 20 trees and no well: the limit that applies is water.
		Session s = Play.Begin(With(Trees(20), new[] { "first_init", "1", "Hoe_level", "1", "Pinion", "1", "Garden_enabled", "1" }));
		Assert.Contains(Say("another_well2"), PlantPanel(s));
		s.Do("tap " + PN + "/Garden/Pot0");
		Assert.Contains(Say("no_seeds"), s.Do("wait 8"));
		Assert.DoesNotContain("panel /Canvas/GardenGUI", s.Do("screen"));
		s.Quit();
		// With 80 trees and a well nearby, the tree limit applies instead.
		s = Play.Begin(With(Trees(80), NearWell, new[] { "first_init", "1", "Hoe_level", "1", "Pinion", "1" }));
		Assert.Contains(Say("trees_limit"), PlantPanel(s));
		s.Quit();
		// With neither seeds nor trees, the panel refuses for lack of seeds.
		s = Play.Begin("first_init", "1", "Hoe_level", "1");
		Assert.Contains(Say("no_seeds"), PlantPanel(s));
	}

	[Fact]
	public void FieldsBeyondTheWellsAreRefusedAndAnInfectedCropPaysNothing()
	{
		Session s = Play.Begin("first_init", "1", "Hoe_level", "3", "Wheat", "1", "field_1_state", "3", "field_1_crop_type", "Wheat", "field_1_infected", "1");
		// An infected field saved as COLLECT loads as LOST.
		Assert.Equal("4", Play.Value("field_1_state"));             // LOST
		Play.Hold(s, 3);
		s.Do("tap " + PN + "/Builds/Field2");
		// A second field with no well for it is refused, and its seed panel stays shut.
		Assert.Contains(Say("another_well"), s.Do("wait 8"));
		Assert.DoesNotContain("panel /Canvas/SeedsGUI", s.Do("screen"));
		s.Do("tap " + PN + "/Builds/Field1");
		s.Do("wait 10");
		Assert.Equal("0", Play.Value("field_1_state"));
		// Clearing the lost field gives no wheat: the count stays at 1.
		Assert.Equal(1, Play.Count("Wheat"));
	}

	[Fact]
	public void ADryWellOffersNoBucketAndWaterPutsOutACampfire()
	{
		// Well 5 is dry, well 6 holds one bucket, and a campfire stands between them.
		Session s = Play.Begin(With(NearWell, new[] { "first_init", "1", "build_5_buckets", "0", "Wood", "3",
			"build_6_type", "Well", "build_6_positionX", "-4", "build_6_positionY", "-3", "build_6_positionZ", "-19", "build_6_level", "1", "build_6_buckets", "1",
			"build_7_type", "Campfire", "build_7_positionX", "0", "build_7_positionY", "-6", "build_7_positionZ", "-19", "build_7_level", "1" }));
		// The [0] suffix picks the first of the same-named wells, which the test expects to be the
		// dry one.
		s.Do("tap " + PN + "/Builds/Well(Clone)[0]");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/message: " + Language.Get("well_dry", "Actions"), s.Do("screen"));
		// The dry well hides its OK button, so nothing can be taken.
		Assert.Contains("hidden", s.Do("click /Canvas/ActionsGUI/ok_Btn doAction"));
		s.Do("click /Canvas/ActionsGUI/ko_Btn hide");
		s.Do("tap " + PN + "/Builds/Campfire(Clone)");
		s.Do("wait 3");
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		CampfireController fire = Session.Find(PN + "/Builds/Campfire(Clone)").GetComponent<CampfireController>();
		// The campfire is lit before the water is brought.
		Assert.True(fire.b_is_fire);
		s.Do("tap " + PN + "/Builds/Well(Clone)[1]");
		s.Do("wait 3");
		// One bucket is taken from the second well.
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("tap " + PN + "/Builds/Campfire(Clone)");
		s.Do("wait 4");
		// Tapping the fire with the bucket puts it out and hides its flame object.
		Assert.False(fire.b_is_fire);
		Assert.False(fire.fire1.activeSelf);
	}

	[Fact]
	public void TheBarnWithoutStrawSaysSoAndOffersNoOk()
	{
		Session s = Play.Begin("first_init", "1", "Barn_enabled", "1");
		s.Do("tap " + PN + "/Barn");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/message: " + Language.Get("need_straw", "Actions"), s.Do("screen"));
		// With no straw the OK button is hidden and the barn's flag stays False.
		Assert.Contains("hidden", s.Do("click /Canvas/ActionsGUI/ok_Btn doAction"));
		Assert.Equal("False", Play.Value("barn_straw"));
	}

	[Fact]
	public void FishingNeedsARodAndABaitCatchesNothingOnAMissAndNotDuringARaid()
	{
		Session s = Play.Begin("first_init", "1", "Larva", "1");
		s.Do("tap " + PN + "/Lake");
		// Without a rod, the lake refuses before asking for bait.
		Assert.Contains(Say("need_fishing_rod"), s.Do("wait 8"));
		s.Quit();
		// Level 3 lets a raid come later in this test.
		s = Play.Begin("first_init", "1", "Fishing_Rod_level", "1", "Larva", "1", "EXP_POINTS", "300", "LEVEL", "3");
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("wait 6");
		FishingGUI fishing = Session.Find("/Canvas/FishingGUI").GetComponent<FishingGUI>();
		// Waits while the border shows, the reverse of the catching test, so the tap lands outside
		// the zone.
		for (int i = 0; i < 200 && fishing.border.activeSelf; i++) s.Do("wait 0.02");
		s.Do("click /Canvas/FishingGUI/fish_btn onFishAction");
		Assert.Contains(Say("no_fish"), s.Do("wait 8"));
		// A miss gives no fish, and the only larva was spent as bait.
		Assert.Equal(0, Play.Count("Fish"));
		s.Do("tap " + PN + "/Lake");
		s.Do("wait 3");
		Assert.Contains("/Canvas/ActionsGUI/message: " + Language.Get("bait_fishing", "Actions"), s.Do("screen"));
		// With no bait left, the OK button is hidden.
		Assert.Contains("hidden", s.Do("click /Canvas/ActionsGUI/ok_Btn doAction"));
		s.Do("click /Canvas/ActionsGUI/ko_Btn hide");
		// The enemies manager is found by its scene path.
		EnemiesManager raid = Session.Find(PN + "/Enemies").GetComponent<EnemiesManager>();
		// Up to 40 waits of 20 s, 800 s in all, for a raid to start.
		for (int i = 0; i < 40 && raid.enemies_controllers.Count == 0; i++) s.Do("wait 20");
		s.Do("tap " + PN + "/Lake");
		// During a raid the lake refuses to fish.
		Assert.Contains(Say("no_fishing"), s.Do("wait 8"));
	}
}
