// Jobs 5-8: the character button and taps that walk the character, the planet view, the tools panel,
// breaking or finishing a locked action.
using UnityEngine;
using Xunit;

public class CharacterTests
{
	/// <summary>
	/// Click target and handler for the character button, which toggles whether the character is
	/// selected.
	/// </summary>
	const string Char = "/Canvas/MainGUI/character_state touchCharacterButton";

	static Character Ch() { return Session.Find("/Planet/Planet_null/Character").GetComponent<Character>(); }

	// Where the last planet tap sent the character, in the planet's own space (it turns under both).
	static Vector3 Dest() { return Session.Find("/Planet/Planet_null/dest_point").transform.localPosition; }

	/// <summary>
	/// Compares local positions, so a turn of the planet between two readings does not change the
	/// result.
	/// </summary>
	static float Away(Vector3 local) { return Vector3.Distance(Ch().transform.localPosition, local); }

	// Lets play run until the lock's counter ticks, so a press lands well before its next 1 s tick (End's reward,
	// granted 0.5 s later, races the release of the lock at that tick: the first commit's timing, kept).
	static void JustAfterATick(Session s)
	{
		UnityEngine.UI.Text counter = Session.Find("/Canvas/MainGUI/lock_character/Text").GetComponent<UnityEngine.UI.Text>();
		string was = counter.text;
		// Polls every 0.05 s for at most 40 steps, 2 s of play, and stops once the counter text
		// changes.
		for (int i = 0; i < 40 && counter.text == was; i++) s.Do("wait 0.05");
	}

	[Fact]
	public void TheCharacterButtonSelectsAndATapWalksTheCharacterToThePlanetOrToAnObject()
	{
		// A new game starts with the character selected: the first click hides the status bars and
		// tool button, and the second brings them back with the shovel as tool.
		Session s = Play.Begin();
		Assert.Contains("/Canvas/MainGUI/status_bars/PV_bar", s.Do("screen"));
		s.Do("click " + Char);
		string off = s.Do("screen");
		Assert.DoesNotContain("status_bars", off);
		Assert.DoesNotContain("Tool_btn", off);
		s.Do("click " + Char);
		string on = s.Do("screen");
		Assert.Contains("/Canvas/MainGUI/status_bars/PV_bar", on);
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Shovel]", on);

		// Turn the planet so the character is off the middle, then tap the middle of the planet.
		s.Do("drag 300 0");
		s.Do("tap /Planet/Planet_null");
		Vector3 target = Dest();
		Assert.True(Ch().b_movement);
		// Right after the tap the character is moving and more than 3 units short of where it was
		// sent.
		Assert.True(Away(target) > 3f);
		s.Do("wait 8");
		Assert.False(Ch().b_movement);
		Assert.True(Away(target) < 1.6f);          // stopped within 0.5 world units (planet scale 0.32)

		// A tap on the house walks there; the contact opens the craft panel (shovel in hand).
		s.Do("tap /Planet/Planet_null/Builds/House");
		// The 8 s wait covers the walk, and the craft panel shows in its output.
		Assert.Contains("panel /Canvas/CraftGUI", s.Do("wait 8"));
		s.Quit();
	}

	[Fact]
	public void TapsNearTheCharacterLongPressesAndTapsWithTheCharacterUnselectedDoNotWalk()
	{
		Session s = Play.Begin();
		Vector3 start = Ch().transform.localPosition;
		s.Do("tap /Planet/Planet_null");           // the character stands in the middle
		Assert.True(Away(start) < 0.01f);
		s.Do("drag 300 0");
		// A drag leaves the planet-space position nearly unchanged (under 0.5), so turned is where
		// the character should stay.
		Vector3 turned = Ch().transform.localPosition;
		Assert.True(Vector3.Distance(start, turned) < 0.5f);
		s.Do("drag 0 0");                          // a press held over a second at the middle
		Assert.False(Ch().b_movement);
		// With the character deselected, a planet tap starts no walk; 3 s later it is still within
		// 0.1 of its place.
		s.Do("click " + Char);
		s.Do("tap /Planet/Planet_null");
		Assert.False(Ch().b_movement);
		s.Do("wait 3");
		Assert.True(Away(turned) < 0.1f);
		s.Quit();
	}

	[Fact]
	public void DragTurnsThePlanetAndPinchZoomsBetween12And18WithTheFog()
	{
		Session s = Play.Begin();
		Transform cam = Session.Find("/Camera_null").transform;
		Vector3 before = Ch().transform.position;
		s.Do("drag 300 0");
		// The same drag moves the character over 3 world units, since the planet turns under the
		// camera.
		Assert.True(Vector3.Distance(before, Ch().transform.position) > 3f);
		// Pinching in zooms to 12: camera z -12, fog 6.5 to 9.5, far clip 11. Pinching out reaches
		// 18 with fog from 12.5, each fog start 5.5 short of the view distance.
		s.Do("pinch 900");
		s.Do("wait 2");
		Assert.Equal(-12f, cam.position.z, 1);
		Assert.Equal(6.5f, RenderSettings.fogStartDistance, 1);
		Assert.Equal(9.5f, RenderSettings.fogEndDistance, 1);
		Assert.Equal(11f, Camera.main.farClipPlane, 1);
		Assert.Contains("; view at 12.0;", s.Do("screen"));               // the player sees the zoom
		s.Do("pinch -900");
		s.Do("wait 2");
		Assert.Equal(-18f, cam.position.z, 1);
		Assert.Equal(12.5f, RenderSettings.fogStartDistance, 1);
		Assert.Contains("; view at 18.0;", s.Do("screen"));
		s.Quit();
	}

	[Fact]
	public void WhileFishingADragOrAPinchDoesNotMoveTheViewAndAfterItDoes()
	{
		// Tapping the lake, walking 6 s and confirming starts fishing with the rod and larva.
		Session s = Play.Begin("Fishing_Rod_level", "1", "Larva", "1");
		Transform cam = Session.Find("/Camera_null").transform;
		s.Do("tap /Planet/Planet_null/Lake");
		Assert.Contains("panel /Canvas/ActionsGUI", s.Do("wait 6"));
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		s.Do("wait 2");
		// A pinch during the cast leaves the camera at -18, and once the fishing panel is up
		// neither a pinch nor a drag moves the view (the house shifts under 1 unit).
		s.Do("pinch 900");
		s.Do("wait 2");
		Assert.Equal(-18f, cam.position.z, 1);
		Assert.Contains("panel /Canvas/FishingGUI", s.Do("wait 3"));
		s.Do("pinch 900");
		s.Do("wait 1");
		Assert.Equal(-18f, cam.position.z, 1);
		Transform house = Session.Find("/Planet/Planet_null/Builds/House").transform;
		Vector3 before = house.position;
		s.Do("drag 300 0");
		Assert.True(Vector3.Distance(before, house.position) < 1f);
		// No tap on the fish: the line comes back empty and the view is given back.
		Assert.Contains("panel /Canvas/MainGUI", s.Do("wait 20"));
		// Back on the main GUI, the same pinch zooms in to -12.
		s.Do("pinch 900");
		s.Do("wait 2");
		Assert.Equal(-12f, cam.position.z, 1);
		s.Quit();
	}

	[Fact]
	public void TheToolsPanelOffersMadeToolsAndEachSetsTheIconAndTheMainButtons()
	{
		// Only made tools are listed, so no axe appears among hoe, hammer and staff.
		Session s = Play.Begin("Hoe_level", "1", "Hammer_level", "1", "Staff_level", "1");
		s.Do("click /Canvas/MainGUI/Tool_btn show");
		string panel = s.Do("screen");
		Assert.Contains("/Canvas/ToolsGUI/Tool3: [Hoe]", panel);
		Assert.DoesNotContain("[Axe]", panel);
		// Choosing tool 3, the hoe, closes the panel and shows PLANT; tool 4, the hammer, shows
		// BUILD instead, and tool 7, the staff, shows SPELLS.
		s.Do("click /Canvas/ToolsGUI/Tool3 selectTool 3");
		string hoe = s.Do("screen");
		Assert.DoesNotContain("panel /Canvas/ToolsGUI", hoe);
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Hoe]", hoe);
		Assert.Contains("/Canvas/MainGUI/TreeSeed_btn/Text: PLANT", hoe);
		Play.Hold(s, 4);
		string hammer = s.Do("screen");
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Hammer]", hammer);
		Assert.Contains("/Canvas/MainGUI/Build_btn/Text: BUILD", hammer);
		Assert.DoesNotContain("TreeSeed_btn", hammer);
		Play.Hold(s, 7);
		string staff = s.Do("screen");
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Staff]", staff);
		Assert.Contains("/Canvas/MainGUI/Magic_btn/Text: SPELLS", staff);
		Assert.DoesNotContain("Build_btn", staff);
		Assert.Equal(7, MainActivity.getInstance().tool_selected);
		s.Quit();
	}

	[Fact]
	public void AToolNotMadeCannotBeChosenAndTheBucketDisablesTheToolButton()
	{
		// A well (id 5) in front, with water.
		Vector3 at = Kit.Dir(12, -8) * Params.PLANET_RADIUS;
		Session s = Play.Begin("build_5_type", "Well", "build_5_level", "1", "build_5_buckets", "3",
			"build_5_positionX", at.x.ToString(), "build_5_positionY", at.y.ToString(), "build_5_positionZ", at.z.ToString());
		s.Do("click /Canvas/MainGUI/Tool_btn show");
		// Tool 2 is not made: its entry ignores the click, and sending the same selection to the
		// panel itself still leaves tool_selected at 1.
		Assert.Contains("click ignored", s.Do("click /Canvas/ToolsGUI/Tool2 selectTool 2"));
		s.Do("click /Canvas/ToolsGUI selectTool 2");
		Assert.Equal(1, MainActivity.getInstance().tool_selected);
		s.Do("click /Canvas/ToolsGUI/CloseButton hide");

		s.Do("tap /Planet/Planet_null/Builds/Well(Clone)");
		Assert.Contains("panel /Canvas/ActionsGUI", s.Do("wait 6"));
		// Confirming at the well draws a bucket, 3 to 2, puts the bucket in hand and makes the
		// tool button not interactable, so the tools panel stays shut.
		s.Do("click /Canvas/ActionsGUI/ok_Btn doAction");
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Bucket]", s.Do("screen"));
		Assert.Contains("not interactable", s.Do("click /Canvas/MainGUI/Tool_btn show"));
		Assert.DoesNotContain("panel /Canvas/ToolsGUI", s.Do("screen"));
		Assert.Equal("2", Play.Value("build_5_buckets"));
		s.Quit();
	}

	[Fact]
	public void BreakStopsALockedActionWithNoRewardAndEndFinishesItForACrystal()
	{
		// A rock tap with the hammer held starts a locked action; with one crystal and a level-1
		// altar both STOP and FINISH are offered.
		Session s = Play.Begin("Hammer_level", "1", "Crystal", "1", "build_4_level", "1");
		Play.Hold(s, 4);
		int stone = Play.Count("Stone");
		s.Do("tap /Planet/Planet_null/Rocks/Rock1");
		string locked = s.Do("wait 6");
		Assert.Contains("/Canvas/MainGUI/break_action_Btn/Text: STOP", locked);
		Assert.Contains("/Canvas/MainGUI/end_action_Btn/Text: FINISH", locked);
		// Within 2 s STOP drops the lock counter and shows the hammer again; 12 s later the stone
		// count is unchanged, so breaking gives no reward.
		s.Do("click /Canvas/MainGUI/break_action_Btn BreakAction");
		string broken = s.Do("wait 2");
		Assert.Contains("- /Canvas/MainGUI/lock_character/Text", broken);
		Assert.Contains("+ /Canvas/MainGUI/Tool_btn/tool: [Hammer]", broken);
		Assert.False(Ch().is_doingLockAction());
		s.Do("wait 12");
		Assert.Equal(stone, Play.Count("Stone"));

		s.Do("tap /Planet/Planet_null/Rocks/Rock1");
		Assert.Contains("FINISH", s.Do("wait 3"));
		JustAfterATick(s);
		// FINISH gives the rock's 3 stone within 2 s and spends the one crystal.
		s.Do("click /Canvas/MainGUI/end_action_Btn EndAction");
		s.Do("wait 2");
		Assert.Equal((stone + 3).ToString(), Play.Value("Stone"));
		Assert.Equal("0", Play.Value("Crystal"));
		Assert.Contains("/Canvas/MainGUI/Tool_btn/tool: [Hammer]", s.Do("screen"));
		s.Quit();
	}

	[Fact]
	public void WithNoCrystalEndIsNotOfferedAndSelectingDuringTheLockSaysDontDisturb()
	{
		Session s = Play.Begin("Hammer_level", "1");
		Play.Hold(s, 4);
		int stone = Play.Count("Stone");
		s.Do("tap /Planet/Planet_null/Rocks/Rock1");
		string locked = s.Do("wait 6");
		Assert.Contains("STOP", locked);
		// With no crystal FINISH is not shown and its button ignores clicks.
		Assert.DoesNotContain("FINISH", locked);
		Assert.Contains("click ignored", s.Do("click /Canvas/MainGUI/end_action_Btn EndAction"));
		// A click on the character during the lock answers Don't disturb me! and the lock goes on,
		// with no stone yet.
		s.Do("click " + Char);
		Assert.Contains("Don't disturb me!", s.Do("wait 4"));
		Assert.True(Ch().is_doingLockAction());
		Assert.Equal(stone, Play.Count("Stone"));
		s.Quit();
	}
}
