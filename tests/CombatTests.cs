// Jobs 31-35: wishes, the statue's prayers, raids and melee, spells with the staff, special states.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a fresh game from preset save values with Play.Begin, drives it through
/// Session.Do text commands (tap, click, key, wait), and then checks saved values, scene objects
/// and the printed log.
/// </summary>
public class CombatTests
{
	/// <summary>
	/// The list is read again on every call, so loops that test its Count see enemies disappear as
	/// they die.
	/// </summary>
	static EnemiesManager Enemies() { return MainActivity.getInstance().enemies_manager; }
	static Character Arco() { return MainActivity.getInstance().actions_manager.character_movement; }
	/// <summary>
	/// Straight-line world distance from the character, used as an OrderBy key to pick the nearest
	/// or farthest enemy.
	/// </summary>
	static float Dist(EnemyController e) { return Vector3.Distance(Arco().transform.position, e.transform.position); }
	/// <summary>
	/// Gives the scene path string that the tap command expects.
	/// </summary>
	static string Path(EnemyController e) { return Session.PathOf(e.transform); }
	/// <summary>
	/// Tests compare dialog and log text against this localised string rather than a literal, so
	/// the checks follow the current language table.
	/// </summary>
	static string Say(string key) { return Language.Get(key, "Arco_dialog"); }

	// Lets play run until a raid is on the planet (its timer is 120-600 s); returns what was printed meanwhile.
	static string WaitForRaid(Session s)
	{
		string log = "";
		// At most 80 waits of 10 s, 800 s of play in all, which covers the 600 s upper end of the
		// raid timer; the loop stops as soon as any enemy exists.
		for (int i = 0; i < 80 && Enemies().enemies_controllers.Count == 0; i++) log += s.Do("wait 10");
		// Fails the test if no raid came within those 800 s.
		Assert.NotEmpty(Enemies().enemies_controllers);
		return log;
	}

	// Lets play run (at most the given seconds) until done; returns what was printed meanwhile.
	static string Until(Session s, float seconds, Func<bool> done)
	{
		string log = "";
		// done is checked before each half-second step, so if it is already true nothing is waited
		// and the log is empty; 30 seconds allows at most 60 steps.
		for (float t = 0; t < seconds && !done(); t += 0.5f) log += s.Do("wait 0.5");
		return log;
	}

	// The character's dialog box shows the whole text.
	static bool Shows(string key)
	{
		Text dialog = MainActivity.getInstance().main_GUI.Dialog_text;
		// A box that is hidden but still holds the text counts as not shown.
		return dialog.gameObject.activeInHierarchy && dialog.text == Say(key);
	}

	/// <summary>
	/// Checks once more after the wait loop ends, so a timeout returns false rather than throwing.
	/// </summary>
	static bool Said(Session s, string key, float seconds) { Until(s, seconds, () => Shows(key)); return Shows(key); }

	[Fact]
	public void BuildingTheWellTheActiveWishAsksForLightsTheWishStar()
	{
		// The game starts at level 1 with 20 wood and 20 stone for the well, and with the active
		// wish of type 0 set to index 3.
		Session s = Play.Begin("first_init", "1", "LEVEL", "1", "EXP_POINTS", "100", "Hammer_level", "1", "Wood", "20", "Stone", "20", "type0_current_wish", "3");
		Play.Hold(s, 4);
		s.Do("click /Canvas/MainGUI/Build_btn show");
		s.Do("click /Canvas/BuildingsGUI/well Build 1");
		// 32 s of play lets the well finish; the wish message must appear in the log of that wait.
		string log = s.Do("wait 32");
		Assert.Contains("Deseo cumplido", log);
		// The counter for type 0 rises to 1 while the wish index stays at 3, so fulfilling a wish
		// does not by itself move the chain on.
		Assert.Equal("1", Play.Value("type0_current_wish_counter"));
		Assert.Equal("3", Play.Value("type0_current_wish"));
		string screen = s.Do("screen");
		Assert.Contains("/Canvas/MainGUI/wishes_Btn/wish_star: [Wish_star]", screen);
		Assert.Contains("/Canvas/MainGUI/wishes_Btn/tuto_wish_hand", screen);
		// Hiding the star (play goes on past the well's level-up) stops its own pulse, not the other tweens in play.
		s.Do("click /Canvas/LevelUpGUI improveHability 5");
		float faded = 0f;
		// A separate one-second tween on MainGUI writes into faded; if hiding the star cancelled
		// every tween, faded would stay below 1.
		LeanTween.value(Session.Find("/Canvas/MainGUI"), v => faded = v, 0f, 1f, 1f);
		Session.Find("/Canvas/MainGUI/wishes_Btn/wish_star").SetActive(false);
		// 1.5 s is longer than the tween's 1 s, so it must have reached its end value.
		s.Do("wait 1.5");
		Assert.Equal(1f, faded);
		// Nothing claims it: the chain stays on that wish, and a restart keeps the count.
		string dir = Engine.SaveFolder;
		s.Quit();
		Play.Open(dir);
		Assert.Equal(1, WishActivity.getInstance().types_current_wish_counter[0]);
	}

	[Fact]
	public void APrayerAtTheStatueTakesItsMaterialsLightsItsFlameAndEnds()
	{
		// current_prayer -1 means no prayer is running; 40 PV leaves room for the statue's healing
		// to show.
		Session s = Play.Begin("first_init", "1", "LEVEL", "3", "EXP_POINTS", "230", "Statue_enabled", "1", "current_prayer", "-1",
			"Bat_wings", "1", "Limucus", "1", "Water_lily", "1", "Alga", "1", "Arco_PV", "40");
		StatueController statue = MainActivity.getInstance().Prayer_GUI.statue_controller;
		s.Do("tap /Planet/Planet_null/Statue");
		Assert.Contains("+ panel /Canvas/PrayerGUI", s.Do("wait 2"));
		// The button for Prayer3 passes 3 but the saved value is 2: the stored index is one less
		// than the button's number.
		s.Do("click /Canvas/PrayerGUI/Prayer3 prayerFor 3");
		Assert.Equal("2", Play.Value("current_prayer"));
		Assert.True(statue.flamme.activeSelf);
		// The flame colour is looked up in prayers_colors by that stored index, 2.
		Assert.Equal(statue.prayers_colors[2], statue.flamme.GetComponent<ParticleSystem>().startColor);
		Assert.True(Params.pray_for_enemies);
		// A sum of 0 means both materials were taken, not just one of them.
		Assert.Equal(0, Play.Count("Bat_wings") + Play.Count("Limucus"));
		Assert.True(Said(s, "prayer3_dialog", 6));
		// Standing at the statue heals 15 every 3 s.
		int pv = Play.Count("Arco_PV");
		// How long the dialog took decides how many heals landed, so any value of 40 plus a
		// multiple of 15 (55, 70, ...) passes.
		Assert.True(pv > 40 && (pv - 40) % 15 == 0, "PV " + pv);
		// Tapping the statue while a prayer runs offers the end button instead of the prayer list.
		s.Do("tap /Planet/Planet_null/Statue");
		s.Do("wait 2");
		Assert.Contains("/Canvas/PrayerGUI/end_prayer_btn", s.Do("screen"));
		s.Do("click /Canvas/PrayerGUI/end_prayer_btn endPrayer");
		Assert.Equal("-1", Play.Value("current_prayer"));
		Assert.False(statue.flamme.activeSelf);
		Assert.False(Params.pray_for_enemies);
		// The prayer for rain brings it twice as often.
		s.Do("tap /Planet/Planet_null/Statue");
		s.Do("wait 2");
		// Prayer1 follows the same rule and is stored as 0; the rain bounds are then read straight
		// from the static Params fields.
		s.Do("click /Canvas/PrayerGUI/Prayer1 prayerFor 1");
		Assert.Equal("0", Play.Value("current_prayer"));
		Assert.Equal(new[] { 45f, 150f }, new[] { Params.RAIN_TIME_MIN, Params.RAIN_TIME_MAX });
	}

	[Fact]
	public void APrayerShortOfMaterialsCannotBeChosenAndTheSavedPrayerKeepsRaidsAway()
	{
		// The save holds prayer 2 and a single Water_lily, which is not enough for Prayer1.
		Session s = Play.Begin("first_init", "1", "LEVEL", "3", "EXP_POINTS", "230", "Statue_enabled", "1", "current_prayer", "2", "Water_lily", "1");
		StatueController statue = MainActivity.getInstance().Prayer_GUI.statue_controller;
		// The stored 2 comes back as statue index 3, the reverse of the minus-one rule above.
		Assert.Equal(3, statue.current_prayer);
		Assert.True(statue.flamme.activeSelf);
		// Nine waits of 100 s, 900 s in all, go past the 600 s upper end of the raid timer, so a
		// raid would be expected without the saved prayer.
		for (int i = 0; i < 9; i++) s.Do("wait 100");
		Assert.Empty(Enemies().enemies_controllers);
		// NotEqual rather than Equal "0" also accepts a key that was never written.
		Assert.NotEqual("1", Play.Value("Enemies_enabled"));
		s.Do("tap /Planet/Planet_null/Statue");
		s.Do("wait 2");
		// The running prayer is ended first so that the prayer list is shown on the next tap.
		s.Do("click /Canvas/PrayerGUI/end_prayer_btn endPrayer");
		s.Do("tap /Planet/Planet_null/Statue");
		string screen = s.Do("screen");
		Assert.Contains("/Canvas/PrayerGUI/Prayer1/mat1: 1", screen);
		// mat2 shows have/need as 0/1; that shortfall is what leaves the button not interactable.
		Assert.Contains("/Canvas/PrayerGUI/Prayer1/mat2: 0/1", screen);
		// The click command reports the button's state instead of invoking it.
		Assert.Contains("not interactable", s.Do("click /Canvas/PrayerGUI/Prayer1 prayerFor 1"));
		Assert.Equal("-1", Play.Value("current_prayer"));
		// The material that was present is not taken by the refused prayer.
		Assert.Equal(1, Play.Count("Water_lily"));
	}

	[Fact]
	public void ARaidComesFromLevelThreeAndEndsWhenTheSwordHasKilledItsLastEnemy()
	{
		// FORCE 20 and a level 1 sword; each enemy must die within 20 s of being tapped.
		Session s = Play.Begin("first_init", "1", "LEVEL", "3", "EXP_POINTS", "230", "Sword_level", "1", "FORCE", "20");
		string log = WaitForRaid(s);
		Assert.Contains("+ alert /Canvas/AlertsGUI/EnemyAdvice", log);
		// The alert's counter reads 3 at the start of the raid.
		Assert.Contains("/Canvas/AlertsGUI/EnemyAdvice/Counter: 3", log);
		Assert.Equal("1", Play.Value("Enemies_enabled"));
		Assert.All(Enemies().enemies_controllers, e => Assert.True(e.enemy_type == EnemyController.ENEMY_TYPE.LYME || e.enemy_type == EnemyController.ENEMY_TYPE.BAT));
		Play.Hold(s, 6);
		// Each pass must remove exactly one enemy or an assert fails, so the loop cannot spin on
		// an enemy that stays alive.
		while (Enemies().enemies_controllers.Count > 0)
		{
			EnemyController e = Enemies().enemies_controllers[0];
			// Experience and enemy count are noted before the attack so the change can be checked.
			int exp = Play.Count("EXP_POINTS"), left = Enemies().enemies_controllers.Count;
			s.Do("tap " + Path(e));
			// e != null uses Unity's overloaded equality, which turns true once the enemy's object
			// is destroyed even though the C# reference remains.
			for (int i = 0; i < 20 && e != null; i++) s.Do("wait 1");
			Assert.True(e == null, "the enemy still lives");
			// Each kill gives 25 experience.
			Assert.Equal(exp + 25, Play.Count("EXP_POINTS"));
			Assert.Equal(left - 1, Enemies().enemies_controllers.Count);
		}
		// When the last enemy dies, the raid flag is cleared, events are unlocked and the alert is
		// gone.
		Assert.Equal("0", Play.Value("Enemies_enabled"));
		Assert.False(MainActivity.getInstance().b_events_locked);
		Assert.DoesNotContain("EnemyAdvice", s.Do("screen"));
	}

	[Fact]
	public void WithTheShovelTheCharacterCannotFightAndItsDeathEndsTheRaidAndLosesLoot()
	{
		// 15 PV and no resistance let the raid kill the character.
		Session s = Play.Begin("first_init", "1", "LEVEL", "3", "EXP_POINTS", "230", "Arco_PV", "15", "RESISTENCE", "0");
		string[] keys = MainActivity.getInstance().Craft_GUI.keys.Concat(new[] { "Coin" }).ToArray();
		// Every craft material and Coin is set to 9 so that any loss shows as a shrunken stack.
		foreach (string k in keys) AppPlayerPrefs.recordValue(k, "9", AppPlayerPrefs.PARAM_TYPE.INT);
		WaitForRaid(s);
		s.Do("tap " + Path(Enemies().enemies_controllers.OrderBy(Dist).First()));
		bool hands = false;
		// hands |= latches, because the empty_hands dialog may be gone by the time the enemies
		// are; the |= runs before the && on every step, and the extra second lets the fade show.
		string log = Until(s, 30, () => (hands |= Shows("empty_hands")) && Enemies().enemies_controllers.Count == 0) + s.Do("wait 1");
		Assert.True(hands);
		Assert.Contains("Die!", log);
		Assert.Contains("+ group /Canvas/Fade", log);
		Assert.Empty(Enemies().enemies_controllers);
		Assert.Equal("0", Play.Value("Enemies_enabled"));
		Assert.Contains("/Canvas/ActionsGUI/message: " + Language.Get("enemies_loot", "Actions"), s.Do("screen"));
		// A third (at least one) of up to three random stacks is gone.
		List<int> lost = keys.Select(k => 9 - Play.Count(k)).Where(n => n != 0).ToList();
		Assert.InRange(lost.Count, 1, 3);
		// Only 3, 5 or 6 taken from a stack of 9 passes.
		Assert.All(lost, n => Assert.Contains(n, new[] { 3, 5, 6 }));
		s.Do("wait 10");
		// 10 s after the death, PV is back at MAX_PV.
		Assert.Equal(Arco().MAX_PV, Play.Count("Arco_PV"));
	}

	[Fact]
	public void QuittingDuringARaidLosesLootAtTheNextLaunch()
	{
		Session s = Play.Begin("first_init", "1", "LEVEL", "3", "EXP_POINTS", "230", "Wood", "9", "Stone", "9", "Coin", "9");
		WaitForRaid(s);
		string dir = Engine.SaveFolder;
		s.Quit();
		// The raid flag is still 1 in the save after Quit; the next launch reads it.
		Assert.Equal("1", Play.Value("Enemies_enabled"));
		Session s2 = Play.Open(dir);
		s2.Do("wait 5");
		s2.Do("click /CanvasTitle/MainTitle/Menu/StartButton StartButton");
		s2.Do("wait 2");
		// Starting from the title clears the flag and leaves the loot action pending in
		// ActionsGUI.
		Assert.Equal("0", Play.Value("Enemies_enabled"));
		Assert.Equal(ActionsGUI.ACTION_TYPE.ENEMIES_LOOT, MainActivity.getInstance().actions_GUI.current_action_type);
	}

	[Fact]
	public void TheStaffCastsItsSpellWithinReachForItsCrystal()
	{
		Session s = Play.Begin("first_init", "1", "LEVEL", "3", "EXP_POINTS", "230", "Staff_level", "1", "INTELLIGENCE", "2",
			"Crystal", "1", "build_4_level", "1");
		WaitForRaid(s);
		// The same Hold call is used below to take the staff again.
		Play.Hold(s, 7);
		EnemyController far = Enemies().enemies_controllers.OrderBy(Dist).Last();
		// The farthest enemy must be at least 5 away for the refused cast to be a real test of
		// reach.
		Assert.True(Dist(far) >= 5f);
		s.Do("tap " + Path(far));
		Assert.True(Said(s, "closer_to_target", 5));
		// The refused cast does not spend the crystal.
		Assert.Equal(1, Play.Count("Crystal"));
		// Walk toward the nearest with the shovel, and take the staff again short of it.
		EnemyController e = Enemies().enemies_controllers.OrderBy(Dist).First();
		// The walk stops inside 4.5, half a unit nearer than the 5 the far enemy was refused at.
		if (Dist(e) >= 4.5f)
		{
			Play.Hold(s, 1);
			s.Do("tap " + Path(e));
			// At most 200 steps of 0.05 s, 10 s in all; the distance is measured again at each
			// step.
			for (int i = 0; i < 200 && Dist(e) >= 4.5f; i++) s.Do("wait 0.05");
			Play.Hold(s, 7);
		}
		int pv = e.current_PV;
		s.Do("tap " + Path(e));
		s.Do("wait 2");
		// The drop is 80 + 10 + 5 = 95 in all; the same total is checked again after the refused
		// cast.
		Assert.Equal(pv - (80 + 5 * 2 + 5 * 1), e.current_PV);
		Assert.Equal(0, Play.Count("Crystal"));
		// The cast leaves an ElectricSpell instance as a child of the enemy.
		Assert.Contains(Session.Children(e.transform), c => c.name == "ElectricSpell(Clone)");
		s.Do("tap " + Path(e));
		Assert.True(Said(s, "no_crystal", 5));
		// With no crystal left, the cast deals no damage.
		Assert.Equal(pv - 95, e.current_PV);
	}

	[Fact]
	public void KeysIAndGMakeTheCharacterInvisibleAndGiantForTheirTime()
	{
		Session s = Play.Begin("first_init", "1", "LEVEL", "1", "EXP_POINTS", "100", "INTELLIGENCE", "0");
		CharacterSpecialStates st = Arco().character_special_states;
		// Both keys are pressed before a single wait, so the two states run side by side.
		s.Do("key G");
		s.Do("key I");
		string log = s.Do("wait 2");
		Assert.Contains("+ alert /Canvas/AlertsGUI/GiantAlert", log);
		Assert.Contains("+ alert /Canvas/AlertsGUI/InvisibleAlert", log);
		// Giant scale is twice the normal (1, 1, 0.9) checked below.
		Assert.Equal(new Vector3(2f, 2f, 1.8f), Arco().transform.localScale);
		// A reference check: the renderer must hold the invisible_mat object itself.
		Assert.Same(st.invisible_mat, st.character_mesh.GetComponent<Renderer>().material);
		// Giant ends within this 20 s while invisible is still on, so invisible lasts longer.
		Assert.Contains("- alert /Canvas/AlertsGUI/GiantAlert", s.Do("wait 20"));
		Assert.Equal(new Vector3(1f, 1f, 0.9f), Arco().transform.localScale);
		Assert.Contains("- alert /Canvas/AlertsGUI/InvisibleAlert", s.Do("wait 20"));
		Assert.Same(st.normal_mat, st.character_mesh.GetComponent<Renderer>().material);
		// Both states leave the list when they end.
		Assert.Empty(st.special_states);
	}

	[Fact]
	public void AStateAlreadyOnIsNotStackedAndPoisonTakesAShareOfHealthEveryFiveSeconds()
	{
		Session s = Play.Begin("first_init", "1", "LEVEL", "1", "EXP_POINTS", "100", "INTELLIGENCE", "0", "RESISTENCE", "3", "Arco_PV", "100");
		CharacterSpecialStates st = Arco().character_special_states;
		s.Do("key G");
		s.Do("wait 10");
		// Pressing G again while giant is on must not add a second entry.
		s.Do("key G");
		Assert.Single(st.special_states);
		// These 11 s add to the 10 s above; the alert must leave within that span.
		Assert.Contains("- alert /Canvas/AlertsGUI/GiantAlert", s.Do("wait 11"));
		// What an enemy's poisoning hit calls: MAX_PV/20 - RESISTENCE (125/20 - 3 = 3) every 5 s for 30 - 2*RESISTENCE s.
		st.setSpecialState(CharacterSpecialStates.SPECIAL_STATE.POISONED);
		// A second poisoning while poisoned is ignored in the same way.
		st.setSpecialState(CharacterSpecialStates.SPECIAL_STATE.POISONED);
		Assert.Single(st.special_states);
		// The first tick comes after 5 s: 125/20 - 3 = 3, so 100 becomes 97.
		Assert.Contains("+ alert /Canvas/AlertsGUI/PoisonedAlert", s.Do("wait 5.2"));
		Assert.Equal(97, Play.Count("Arco_PV"));
		// With RESISTENCE 3 the poison lasts 30 - 6 = 24 s, inside the 27.2 s waited so far.
		Assert.Contains("- alert /Canvas/AlertsGUI/PoisonedAlert", s.Do("wait 22"));
		// Five ticks of 3 have been taken by the end: 100 - 15 = 85.
		Assert.Equal(100 - 5 * 3, Play.Count("Arco_PV"));
		// Death cures the poison; a giant state beside it still ends on its time.
		s.Do("key G");
		st.setSpecialState(CharacterSpecialStates.SPECIAL_STATE.POISONED);
		// 10000 damage is far beyond any PV here, so the character dies.
		Arco().damageCharacter(10000, false);
		Assert.Contains("- alert /Canvas/AlertsGUI/GiantAlert", s.Do("wait 22"));
		Assert.Empty(st.special_states);
		// Both states are gone and the scale is back to normal.
		Assert.Equal(new Vector3(1f, 1f, 0.9f), Arco().transform.localScale);
	}
}
