// Jobs 9-12: cutting trees, picking things up, breaking rocks, mining crystals, played through the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class GatheringTests
{
	const string PN = "/Planet/Planet_null";

	// Shows the tools panel and holds the tool, as a player does with the tool button.
	// Taps a pickable and lets the character walk there and pick it up.
	static string Pick(Session s, GameObject go)
	{
		string log = s.Do("tap " + Session.PathOf(go.transform));
		for (int i = 0; i < 40 && !log.Contains("Pick"); i++) log += s.Do("wait 0.5");
		Assert.Contains("Pick", log);
		return log + s.Do("wait 1");
	}

	static string Screen(Session s) { return s.Do("screen"); }

	static GameObject Drop(string key)
	{
		return Engine.Roots().Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<PickableData>())
			.Where(p => p.gameObject.activeInHierarchy && p.key == key && p.name.EndsWith("(Clone)")).Select(p => p.gameObject).FirstOrDefault();
	}

	// A saved, planted pine (TreesManager rebuilds it) near the character: state 1 ADULT (ripe at 600 s), 2 REGEN.
	static string[] Pine(int state, int age)
	{
		return new[] { "tree_0_type", "Pine1", "tree_0_positionX", "5.1", "tree_0_positionY", "-3.47", "tree_0_positionZ", "-19.03",
			"tree_0_level", state.ToString(), "tree_0_age", age.ToString() };
	}

	[Fact]
	public void Job9_TheAxeCutsATreeIntoWoodAndExperience()
	{
		Session s = Play.Begin("Axe_level", "1");
		Play.Hold(s, 2);
		string log = s.Do("tap " + PN + "/Forest/Pine1") + s.Do("wait 10");
		Assert.Contains("Cut tree", log);
		Assert.Contains("/Canvas/MainGUI/lock_character/Text: 15s", log);
		Assert.Equal(100, Play.Count("EXP_POINTS"));
		s.Do("wait 10");
		Assert.Equal(105, Play.Count("EXP_POINTS"));
		Assert.Equal(TreeController.TREE_STATE.REGEN, Session.Find(PN + "/Forest/Pine1").GetComponent<TreeController>().tree_state);
		GameObject wood = Drop("Wood");
		Assert.NotNull(wood);
		Assert.Equal(4, wood.GetComponent<PickableData>().quantity);
		Pick(s, wood);
		Assert.Equal(10, Play.Count("Wood"));
		Assert.Equal("10", Play.Value("Wood"));
	}

	[Fact]
	public void Job10_PickingUpAddsTheKeyAndRemovesTheObject()
	{
		// A planted daisy and a ripe pine from the save; the character holds the shovel.
		Session s = Play.Begin(Pine(1, 600).Concat(new[] {
			"flower_0_type", "Daisy", "flower_0_positionX", "-5.1", "flower_0_positionY", "-3.47", "flower_0_positionZ", "-19.03" }).ToArray());
		Pick(s, Session.Find(PN + "/Flowers/Daisy(Clone)"));
		Assert.Equal(1, Play.Count("Daisy"));
		Assert.Null(Session.Find(PN + "/Flowers/Daisy(Clone)"));
		Assert.Equal("", Play.Value("flower_0_type"));
		// The ripe tree, touched with the shovel, lets its pinions fall; the first pinion picked teaches the axe.
		s.Do("tap " + PN + "/Trees/Pine1(Clone)");
		s.Do("wait 3");
		GameObject pinion = Drop("Pinion");
		Assert.NotNull(pinion);
		Assert.Equal("0", AppPlayerPrefs.getValue("Axe_enabled", AppPlayerPrefs.PARAM_TYPE.INT));
		string log = Pick(s, pinion);
		Assert.Equal(5, Play.Count("Pinion"));
		Assert.Equal("1", Play.Value("Axe_enabled"));
		Assert.Null(Drop("Pinion"));
		Assert.Contains("/Canvas/MainGUI/RecipesNotify/notify_panel/icon: [Axe]", log + Screen(s));
		// Mushrooms grow on the grass now and then (one to five minutes apart).
		Transform mushrooms = Session.Find(PN + "/Grass/mushroom_parent").transform;
		for (int i = 0; i < 12 && mushrooms.childCount == 0; i++) s.Do("wait 30");
		GameObject mushroom = mushrooms.GetChild(0).gameObject;
		string key = mushroom.GetComponent<PickableData>().key;
		Pick(s, mushroom);
		Assert.Equal(1, Play.Count(key));
		Assert.Equal(0, mushrooms.childCount);
	}

	[Fact]
	public void Job11_TheHammerBreaksARockIntoStoneAndSometimesAMineral()
	{
		Session s = Play.Begin("Hammer_level", "2");
		Play.Hold(s, 4);
		string log = s.Do("tap " + PN + "/Rocks/Rock1") + s.Do("wait 12");
		Assert.Contains("Break Stone", log);
		Assert.Contains("/Canvas/MainGUI/lock_character/Text: 7s", log);
		Assert.Equal(8, Play.Count("Stone"));
		Assert.Equal(105, Play.Count("EXP_POINTS"));
		// The rock stays; a mineral is found one break in four (Hammer_level 2): break again until it is.
		int breaks = 1;
		while (!Screen(s).Contains("panel /Canvas/ActionsGUI") && breaks < 25)
		{
			s.Do("tap " + PN + "/Rocks/Rock1");
			s.Do("wait 9");
			breaks++;
			Assert.Equal(5 + 3 * breaks, Play.Count("Stone"));
		}
		string panel = Screen(s);
		Assert.Contains("/Canvas/ActionsGUI/message: You found a mineral in the rock!", panel);
		// The mineral shown (gold 20 %, silver 30 %, metal 50 %) is the one OK gives.
		string mineral = System.Text.RegularExpressions.Regex.Match(panel, @"Mat0/Icon: \[(\w+)\]").Groups[1].Value;
		Assert.Contains(mineral, new[] { "Gold_Stone", "Silver_Stone", "Metal" });
		int before = Play.Count(mineral);
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		Assert.Equal(before + 1, Play.Count(mineral));
		Assert.DoesNotContain("panel /Canvas/ActionsGUI", Screen(s));
	}

	[Fact]
	public void Job12_AStrongHammerMinesCrystalsAndTeachesTheStaff()
	{
		Session s = Play.Begin("Hammer_level", "2");
		Play.Hold(s, 4);
		string log = s.Do("tap " + PN + "/Rocks/CrystalRock2") + s.Do("wait 25");
		Assert.Contains("Break Crystal", log);
		Assert.Contains("/Canvas/MainGUI/lock_character/Text: 7s", log);
		Assert.Equal(3, Play.Count("Crystal"));
		Assert.Equal(105, Play.Count("EXP_POINTS"));
		Assert.Equal("1", Play.Value("Staff_enabled"));
		Assert.Contains("/Canvas/MainGUI/RecipesNotify/notify_panel/icon: [Staff]", log);
		Assert.Equal(100, Play.Count("Crystal_Unique_Rock"));
	}

	[Fact]
	public void ARegrowingTreeAWeakHammerAndARaidStopThePeacefulActions()
	{
		// A planted pine regrowing after a cut; an axe and a level-1 hammer made; level 3 (225 exp), so raids come.
		Session s = Play.Begin(Pine(2, 0).Concat(new[] { "Axe_level", "1", "Hammer_level", "1", "LEVEL", "3", "EXP_POINTS", "225" }).ToArray());
		Play.Hold(s, 2);
		int exp = Play.Count("EXP_POINTS");
		string log = s.Do("tap " + PN + "/Trees/Pine1(Clone)") + s.Do("wait 3");
		Assert.Contains("Cut tree", log);
		Assert.DoesNotContain("lock_character", log);
		Assert.Null(Drop("Wood"));
		Assert.Equal(exp, Play.Count("EXP_POINTS"));
		Play.Hold(s, 4);
		log = s.Do("tap " + PN + "/Rocks/CrystalRock1") + s.Do("wait 10");
		Assert.Contains("Dialog_text: I need a better hammer to break crystals.", log);
		Assert.DoesNotContain("Break Crystal", log);
		Assert.Equal(0, Play.Count("Crystal"));
		for (int i = 0; i < 25 && MainActivity.getInstance().enemies_manager.enemies_controllers.Count == 0; i++) s.Do("wait 30");
		Assert.NotEmpty(MainActivity.getInstance().enemies_manager.enemies_controllers);
		log = s.Do("tap " + PN + "/Rocks/Rock1") + s.Do("wait 5");
		Play.Hold(s, 2);
		log += s.Do("tap " + PN + "/Forest/Pine1") + s.Do("wait 5");
		Assert.Contains("Dialog_text: Too dangerous! There are enemies around.", log);
		Assert.DoesNotContain("Break Stone", log);
		Assert.DoesNotContain("Cut tree", log);
		Assert.Equal(5, Play.Count("Stone"));
	}

	[Fact]
	public void AnObjectGoneDuringThePickUpAddsNothing()
	{
		Session s = Play.Begin(Pine(1, 600));
		s.Do("tap " + PN + "/Trees/Pine1(Clone)");
		s.Do("wait 3");
		GameObject pinion = Drop("Pinion");
		string log = s.Do("tap " + Session.PathOf(pinion.transform));
		for (int i = 0; i < 40 && !log.Contains("Pick"); i++) log += s.Do("wait 0.1");
		Assert.Contains("Pick", log);
		// Eaten by a kiwi, say, while the character crouches.
		Object.Destroy(pinion);
		s.Do("wait 2");
		Assert.Equal(3, Play.Count("Pinion"));
		Assert.Equal("0", AppPlayerPrefs.getValue("Axe_enabled", AppPlayerPrefs.PARAM_TYPE.INT));
	}

	[Fact]
	public void CrystalsComeFromMeteorsAndTheUniqueRocksPoolUpToTheAltarsCap()
	{
		// The altar at level 1 holds 150 crystals; the unique rock has 2 left.
		Session s = Play.Begin("first_init", "1", "Hammer_level", "2", "Crystal", "143", "Crystal_Unique_Rock", "2", "build_4_level", "1");
		Play.Hold(s, 4);
		for (int i = 0; i < 12 && Session.Find("Meteo(Clone)") == null; i++) s.Do("wait 30");
		string meteo = Session.PathOf(Session.Find("Meteo(Clone)").transform);
		string log = s.Do("tap " + meteo);
		Assert.DoesNotContain("Break Crystal", log);                    // the walk comes first, so the end is timed below
		for (int i = 0; i < 600 && !log.Contains("Break Crystal"); i++) log += s.Do("wait 0.05");
		// Tapped again as the mining ends (its time over the hammer's level, then half a second): pressed and released
		// in the two frames before the one in which the rock goes, so its collider is back on for that frame's contacts.
		float end = Time.time + Params.BREAK_ROCK_TIME / 2 + 0.5f;
		while (Time.time < end - 0.175f) log += s.Do("wait 0.05");
		log += s.Do("tap " + meteo) + s.Do("wait 25");
		Assert.DoesNotContain("ERROR", log);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "Break Crystal"));
		Assert.Equal(146, Play.Count("Crystal"));
		Assert.Null(Session.Find("Meteo(Clone)"));
		Assert.Equal("1", Play.Value("Staff_enabled"));
		// One meteor crystal in three holds a seed, given on OK.
		string panel = Screen(s);
		if (panel.Contains("panel /Canvas/ActionsGUI"))
		{
			Assert.Contains("/Canvas/ActionsGUI/message: You found a seed in the meteorite!", panel);
			string seed = System.Text.RegularExpressions.Regex.Match(panel, @"Mat0/Icon: \[(\w+)\]").Groups[1].Value;
			s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
			Assert.Equal(1, Play.Count(seed));
		}
		s.Do("tap " + PN + "/Rocks/CrystalRock1");
		s.Do("wait 25");
		Assert.Equal(148, Play.Count("Crystal"));
		Assert.Equal(0, Play.Count("Crystal_Unique_Rock"));
		s.Do("tap " + PN + "/Rocks/CrystalRock2");
		s.Do("wait 25");
		Assert.Equal(150, Play.Count("Crystal"));
		log = s.Do("tap " + PN + "/Rocks/CrystalRock2") + s.Do("wait 10");
		Assert.Contains("Break Crystal", log);
		Assert.DoesNotContain("ElementCounter", log);
		Assert.Equal(150, Play.Count("Crystal"));
		Assert.Equal(120, Play.Count("EXP_POINTS"));
	}
}
