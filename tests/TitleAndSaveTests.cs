/*
 * Drives the title scene and save handling end to end through Session commands, checking the log
 * and screen dumps each command returns. Each test builds a save folder with Play.Save and starts
 * the game over it with Play.Open or Launch. A restart is Quit followed by Open on the same
 * folder, so anything read afterwards comes from what the earlier run wrote. The tests cover the
 * first-launch intro, the menu and options fade-ins, the banner and rating-alert counter, quit and
 * reset, and restoring stock, buildings and timers after time away.
 */
using System;
using UnityEngine;
using Xunit;

// Jobs 1-4: the title menu, options, quit/reset/rate, saving and loading.
public class TitleAndSaveTests
{
	/// <summary>
	/// Both roots must match the hierarchy paths that the screen dump prints.
	/// </summary>
	const string M = "/CanvasTitle/MainTitle", A = "/CanvasTitle/AlertsGUI";
	/// <summary>
	/// The StartButton click is ignored while the menu is not interactable, so callers wait for the
	/// fade-in first.
	/// </summary>
	const string Start = "click " + M + "/Menu/StartButton StartButton";

	static MainLoadScene Title() { return Session.Find("/CanvasTitle").GetComponent<MainLoadScene>(); }
	/// <summary>
	/// Unix seconds in UTC, the same form saved as last_ini_time, so asserts allow a five-second
	/// window.
	/// </summary>
	static int Now() { return (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds; }
	static void NoErrors(string log) { Assert.DoesNotContain("ERROR", log); Assert.DoesNotContain("Exception", log); }

	// A later launch over the save in dir, the menu's StartButton pressed once it has faded in.
	static Session Launch(string dir, out string log)
	{
		Session s = Play.Open(dir);
		// Four seconds is enough for the menu fade-in and three is not (see the next tests). The
		// log joins the start output, the screen before Start, the click's output and the screen
		// three seconds later, so banner and alerts before and after Start are all searchable in
		// one string.
		log = s.StartOutput + s.Do("wait 4") + s.Do("screen") + s.Do(Start) + s.Do("wait 3") + s.Do("screen");
		return s;
	}

	[Fact]
	public void FirstLaunchRunsTheIntroAndStartUnlocksThePlanet()
	{
		Session s = Play.Open(Play.Save());
		// An empty save makes this a first launch; 37 s lets the whole intro play, and StartOutput
		// keeps text shown at startup.
		string log = s.StartOutput + s.Do("wait 37");
		// The mana bar is empty (not infinite) while the altar has no level yet.
		Assert.Equal(0f, MainActivity.getInstance().main_GUI.PM_bar.GetComponent<RectTransform>().sizeDelta.x);
		// Texts are compared through Language.Get, so the test holds in the save's default
		// language.
		for (int i = 1; i <= 4; i++) Assert.Contains("IniText/Text: " + Language.Get("intro" + i, "General"), log);
		Assert.Equal("1", Play.Value("First_ini"));
		// Input stays locked and the planet does not turn until Start is pressed.
		Assert.True(MainActivity.getInstance().b_events_locked);
		Assert.False(Session.Find("/Planet/Planet_null").GetComponent<PlanetRotation>().enabled);
		log += s.Do("wait 3");
		Assert.Contains("group " + M + "/Menu", s.Do("screen"));
		log += s.Do(Start) + s.Do("wait 4");
		string screen = s.Do("screen");
		Assert.Contains("panel /Canvas/MainGUI", screen);
		// With no Presentation_done saved, the presentation dialog opens after Start; only its
		// opening characters are compared.
		Assert.Contains("Dialog_text: " + Language.Get("presentation", "Arco_dialog").Substring(0, 8), screen);
		Assert.DoesNotContain("alert ", screen);
		Assert.DoesNotContain("/CanvasTitle/Banner", screen);
		Assert.False(MainActivity.getInstance().b_events_locked);
		Assert.True(Session.Find("/Planet/Planet_null").GetComponent<PlanetRotation>().enabled);
		// The title menu object is gone once the game has started.
		Assert.Null(Session.Find(M));
		Assert.Equal("1", Play.Value("Num_inits"));
		Assert.Equal("1", Play.Value("Presentation_done"));
		NoErrors(log + screen);
	}

	[Fact]
	public void TheMenuIgnoresClicksUntilItsFadeInEnds()
	{
		// A save past the intro goes straight to the menu fade-in.
		Session s = Play.Open(Play.Save("First_ini", "1"));
		Assert.Contains("click ignored: " + M + "/Menu is not interactable", s.Do(Start));
		s.Do("wait 3");
		// The menu is already visible, with alpha above 0.1, yet clicks are still refused: it
		// becomes interactable only when the fade ends.
		Assert.True(Title().menu_canvas_group.alpha > 0.1f);
		Assert.Contains("click ignored: " + M + "/Menu is not interactable", s.Do(Start) + s.Do("click " + M + "/Menu/OptionsButton showOptions"));
		// Ignored clicks count nothing.
		Assert.Equal("", Play.Value("Num_inits"));
		Assert.True(MainActivity.getInstance().b_events_locked);
		s.Do("wait 1");
		// One more second, four in all, and Start is accepted; Num_inits is written within the
		// next three seconds.
		Assert.DoesNotContain("ignored", s.Do(Start));
		s.Do("wait 3");
		Assert.Equal("1", Play.Value("Num_inits"));
	}

	[Fact]
	public void TheBannerShowsOnLaunches2To10AndTheReviewAlertFromTheFifth()
	{
		// Num_inits as saved by the launches before; the banner reads it before this start counts.
		foreach ((string n, bool banner, bool review, string next) in new[] {
			("2", true, false, "3"), ("4", false, false, "5"), ("5", true, true, "6"), ("10", true, true, "11"), ("-1", false, false, "-1") })
		{
			// Each row gives the saved Num_inits, then whether the banner and the rating alert
			// show, then the value saved after Start. For example, "5" shows both and saves "6",
			// while "-1" shows neither and stays "-1". Presentation_done is set so the
			// presentation dialog never opens.
			Launch(Play.Save("First_ini", "1", "Presentation_done", "1", "Num_inits", n), out string log);
			// Comparing against the bool checks both presence and absence in a single assert.
			Assert.True(banner == log.Contains("/CanvasTitle/Banner: [Banner]"), "banner at " + n);
			Assert.True(review == log.Contains("alert " + A + "/ReviewPanel"), "review at " + n);
			Assert.Equal(next, Play.Value("Num_inits"));
			Assert.DoesNotContain("Dialog_text: " + Language.Get("presentation", "Arco_dialog").Substring(0, 8), log);
			NoErrors(log);
		}
	}

	[Fact]
	public void OptionsChangeLanguageAndQualityShowCreditsAndOpenLinks()
	{
		string dir = Play.Save("First_ini", "1");
		Session s = Play.Open(dir);
		// The menu needs four seconds and the options panel about one more to fade in.
		string log = s.Do("wait 4") + s.Do("click " + M + "/Menu/OptionsButton showOptions") + s.Do("wait 1.1");
		Assert.Contains("Options/QualityButton/Icon: [quality_on]", s.Do("screen"));
		MainLoadScene t = Title();
		log += s.Do("click " + M + "/Options/Flags/ES changeLanguage ES");
		// Choosing ES moves selected_flag onto flag2.
		Assert.Equal(t.flag2.anchoredPosition, t.selected_flag.anchoredPosition);
		string screen = s.Do("screen");
		Assert.Contains(M + "/Options/Title: .OPCIONES", screen);
		// The language change reaches the game GUIs that are already loaded behind the title, not
		// just the title itself.
		Assert.Equal("DESEOS", MainActivity.getInstance().main_GUI.text_wishes_btn.text);
		Assert.Equal("RECOMPENSA DIARIA", Session.Find("/Canvas/RewardGUI").GetComponent<RewardsGUI>().title.text);
		log += s.Do("click " + M + "/Options/Flags/RU changeLanguage RU");
		Assert.Equal(t.flag8.anchoredPosition, t.selected_flag.anchoredPosition);
		// Back to ES, so the restart below can check that Spanish was kept.
		log += s.Do("click " + M + "/Options/Flags/ES changeLanguage ES");

		log += s.Do("click " + M + "/Options/QualityButton toggleQuality");
		Assert.Equal("1", Play.Value("Quality_low"));
		// The first toggle saves Quality_low as 1 and sets quality level 0; the second sets it
		// back to 1.
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Contains("Options/QualityButton/Icon: [quality_off]", s.Do("screen"));
		log += s.Do("click " + M + "/Options/QualityButton toggleQuality");
		Assert.Equal("0", Play.Value("Quality_low"));
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		// A third toggle leaves low quality on, which the restart checks at level 0.
		log += s.Do("click " + M + "/Options/QualityButton toggleQuality");

		log += s.Do("click " + M + "/Options/BackButton backMainMenu") + s.Do("wait 1.1");
		Assert.Contains(M + "/Menu/StartButton/Text: .EMPEZAR", s.Do("screen"));
		log += s.Do("click " + M + "/Menu/CreditsButton showCredits") + s.Do("wait 1.1");
		Assert.Contains(M + "/Credits/Title: .CRÉDITOS", s.Do("screen"));
		string links = s.Do("click " + M + "/Credits/SocialButton goToFacebook") + s.Do("click " + M + "/Credits/StudioButton goToGallezo")
			+ s.Do("click " + M + "/Credits/StoreButton goToAnkora");
		// Each of the three buttons logs one OpenURL; three matches split the string into four
		// pieces.
		Assert.Equal(3, links.Split("OpenURL: http").Length - 1);
		log += s.Do("click " + M + "/Credits/BackButton backFromCredits") + s.Do("wait 1.1");
		Assert.DoesNotContain("Credits/Title", s.Do("screen"));

		// The choices hold after a restart.
		s.Quit();
		// Opening the same folder after Quit is a restart.
		s = Play.Open(dir);
		log += s.Do("wait 4");
		Assert.Contains(M + "/Menu/StartButton/Text: .EMPEZAR", s.Do("screen"));
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		log += s.Do("click " + M + "/Menu/OptionsButton showOptions") + s.Do("wait 1.1");
		// Title is fetched again because the earlier MainLoadScene belonged to the closed session.
		Assert.Equal(Title().flag2.anchoredPosition, Title().selected_flag.anchoredPosition);
		Assert.Contains("Options/QualityButton/Icon: [quality_off]", s.Do("screen"));
		NoErrors(log + links);
	}

	[Fact]
	public void BackIsIgnoredWhileTheOptionsFadeInAndAnUnknownLanguageKeepsTheFlag()
	{
		Session s = Play.Open(Play.Save("First_ini", "1"));
		s.Do("wait 4");
		s.Do("click " + M + "/Menu/OptionsButton showOptions");
		s.Do("wait 0.7");
		Assert.True(Title().options_canvas_group.alpha < 1);
		// Back is clicked at 0.7 s, while the options are still fading in, so it is ignored: even
		// 1.5 s later the options show and the menu does not.
		s.Do("click " + M + "/Options/BackButton backMainMenu");
		s.Do("wait 1.5");
		string screen = s.Do("screen");
		Assert.Contains("group " + M + "/Options", screen);
		Assert.DoesNotContain(M + "/Menu/StartButton", screen);

		MainLoadScene t = Title();
		Vector2 flag = t.selected_flag.anchoredPosition;
		// An unknown code logs no error, leaves the flag where it was and keeps the English title.
		NoErrors(s.Do("click " + M + "/Options/Flags/EN changeLanguage XX"));
		Assert.Equal(flag, t.selected_flag.anchoredPosition);
		Assert.Contains(M + "/Options/Title: .OPTIONS", s.Do("screen"));

		// Once the options are fully shown, Back works.
		s.Do("click " + M + "/Options/BackButton backMainMenu");
		s.Do("wait 1.1");
		Assert.Contains(M + "/Menu/StartButton", s.Do("screen"));
	}

	[Fact]
	public void EscapeOpensTheExitAlertAndQuitEndsTheRun()
	{
		Session s = Play.Begin();
		s.Do("key Escape");
		string screen = s.Do("screen");
		Assert.Contains("alert " + A + "/QuitPanel", screen);
		Assert.Contains(A + "/QuitPanel/Text: " + Language.Get("quit_confirmation", "General"), screen);
		// No hides the alert without quitting.
		s.Do("click " + A + "/QuitPanel/NoButton hide");
		Assert.DoesNotContain("alert " + A, s.Do("screen"));
		Assert.False(Engine.QuitRequested);
		s.Do("key Escape");
		string log = s.Do("click " + A + "/QuitPanel/YesButton Quit");
		Assert.True(Engine.QuitRequested);
		// Quitting saves last_ini_time as the current Unix seconds.
		Assert.InRange(int.Parse(Play.Value("last_ini_time")), Now() - 5, Now());
		NoErrors(log);
	}

	[Fact]
	public void ResetDeletesTheSaveAndTheNextStartIsAFirstLaunch()
	{
		// The save carries progress, a counter and a non-default language, so the reset below has
		// something to delete.
		string dir = Play.Save("First_ini", "1", "first_init", "1", "Stone", "40", "LEVEL", "4", "Num_inits", "3", "language", "FR");
		Session s = Play.Open(dir);
		s.Do("wait 4");
		s.Do("click " + M + "/Menu/OptionsButton showOptions");
		s.Do("wait 1.1");
		s.Do("click " + M + "/Options/ResetButton showResetAlert");
		Assert.Contains("alert " + A + "/ResetPanel", s.Do("screen"));
		s.Do("click " + A + "/ResetPanel/YesButton Reset");
		Assert.True(Engine.QuitRequested);
		// Play.Value reads a missing key as "", so every listed key has been removed.
		foreach (string key in new[] { "First_ini", "first_init", "Stone", "LEVEL", "Num_inits", "language" }) Assert.Equal("", Play.Value(key));

		s = Play.Open(dir);
		// The intro plays again in the default language, because the language key is gone too.
		string log = s.StartOutput + s.Do("wait 5");
		Assert.Contains("IniText/Text: Far away", log);
		// Stone 5 and LEVEL 1 are the starting stock, the same values the seeding test expects.
		Assert.Equal(5, Play.Count("Stone"));
		Assert.Equal(1, Play.Count("LEVEL"));
		NoErrors(log);
	}

	[Fact]
	public void RateAndNeverRateStopTheReviewCount()
	{
		string dir = Play.Save("First_ini", "1", "Presentation_done", "1", "Num_inits", "5");
		Session s = Launch(dir, out string log);
		Assert.Contains("alert " + A + "/ReviewPanel", log);
		string rate = s.Do("click " + A + "/ReviewPanel/RateButton Rate");
		// Rate opens a link and saves Num_inits as -1, which stops the counter.
		Assert.Contains("OpenURL: market://", rate);
		Assert.Equal("-1", Play.Value("Num_inits"));
		Assert.DoesNotContain("alert ", s.Do("screen"));
		s.Quit();
		Launch(dir, out string again);
		// After a restart the -1 holds, so the alert stays away.
		Assert.DoesNotContain("alert ", again);
		Assert.Equal("-1", Play.Value("Num_inits"));

		s = Launch(Play.Save("First_ini", "1", "Presentation_done", "1", "Num_inits", "8"), out string never);
		Assert.Contains("alert " + A + "/ReviewPanel", never);
		// NeverRate stops the counter the same way, here from a count of 8.
		never += s.Do("click " + A + "/ReviewPanel/NeverButton NeverRate");
		Assert.Equal("-1", Play.Value("Num_inits"));
		Assert.DoesNotContain("alert ", s.Do("screen"));
		NoErrors(log + rate + again + never);
	}

	[Fact]
	public void FirstStartSeedsTheStockEveryChangeIsSavedAndARestartKeepsIt()
	{
		string dir = Play.Save("First_ini", "1");
		Session s = Play.Open(dir);
		string log = s.Do("wait 4") + s.Do(Start) + s.Do("wait 2");
		// First start with First_ini already set writes the starting stock and stats straight to
		// the save.
		foreach ((string key, int n) in new[] { ("Pinion", 3), ("Wheat", 2), ("Carrot", 3), ("Wood", 6), ("Metal", 2), ("Stone", 5),
			("FORCE", 1), ("INTELLIGENCE", 1), ("AGILITY", 1), ("RESISTENCE", 1), ("LEVEL", 1) })
			Assert.Equal(n.ToString(), Play.Value(key));
		// Crafting the hoe at the house costs 2 wood and 1 stone: wood goes from 6 to 4 and stone
		// from 5 to 4. The 15 s wait covers the walk to the house.
		log += s.Do("tap /Planet/Planet_null/Builds/House") + s.Do("wait 15") + s.Do("click /Canvas/CraftGUI craft Hoe");
		Assert.Equal("1", Play.Value("Hoe_level"));
		Assert.Equal("4", Play.Value("Wood"));
		Assert.Equal("4", Play.Value("Stone"));
		// Quitting saves the current time and the field age.
		log += s.Quit();
		Assert.InRange(int.Parse(Play.Value("last_ini_time")), Now() - 5, Now());
		Assert.Equal("0", Play.Value("field_1_age"));

		s = Play.Open(dir);
		log += s.Do("wait 4") + s.Do(Start) + s.Do("wait 2");
		Assert.Equal(4, Play.Count("Wood"));
		Assert.Equal(4, Play.Count("Stone"));
		Assert.Equal(3, Play.Count("Pinion"));
		Assert.Equal("1", Play.Value("Hoe_level"));
		// last_ini_seconds is the time since the last quit, a few seconds here.
		Assert.InRange(MainActivity.getInstance().last_ini_seconds, 0, 5);
		NoErrors(log);
	}

	[Fact]
	public void ARestartRestoresBuildingsFlowersAndFieldsAndTheTimeAwayAdvancesTheTimers()
	{
		int away = 500;
		// The save quits 500 s ago. The mine, barn, pot1 and order timers are each set 300 s short
		// of their end, so the time away completes them. pot2 and field ages start at 0.
		string dir = Play.Save("First_ini", "1", "first_init", "1", "LEVEL", "2", "Presentation_done", "1", "Num_inits", "1",
			"last_ini_time", (Now() - away).ToString(),
			"build_5_type", "Campfire", "build_5_positionX", "0", "build_5_positionY", "10", "build_5_positionZ", "-17", "build_5_level", "2",
			"flower_0_type", "Rose", "flower_0_positionX", "10", "flower_0_positionY", "0", "flower_0_positionZ", "-17",
			"field_1_state", "1", "field_1_crop_type", "Wheat", "field_1_age", "0",
			"field_2_state", "1", "field_2_crop_type", "Carrot", "field_2_age", "0",
			"field_3_state", "3", "field_3_crop_type", "Carrot",
			"Mine_enabled", "1", "mine_time", (Params.MINE_TIME - 300).ToString(),
			"Barn_enabled", "1", "barn_straw", "True", "barn_time", (Params.BARN_TIME - 300).ToString(), "Sheep", "2",
			"Garden_enabled", "1", "pot1_key", "Rose", "pot1_time", (Params.FIELD_GROWING_TIME3 - 300).ToString(),
			"pot2_key", "Daisy", "pot2_time", "0",
			"b_lily_seeds", "1", "lily_time", "0",
			"Capsule_enabled", "1", "order_enabled", "1", "id_client", "1", "n_dishes", "1", "key_dish1", "Bread",
			"order_time", (Params.ORDER_TIME_FOR_DISH - 300).ToString());
		Session s = Launch(dir, out string log);
		// The time away is computed as now minus the saved last_ini_time.
		Assert.InRange(MainActivity.getInstance().last_ini_seconds, away, away + 5);

		Transform builds = Session.Find("/Planet/Planet_null/Builds").transform;
		// Id 5 comes from the build_5_ keys.
		BuildController fire = Array.Find(builds.GetComponentsInChildren<BuildController>(), b => b.id_build == 5);
		Assert.NotNull(fire);
		Assert.Equal("Campfire", fire.build_type);
		Assert.Equal(2, fire.build_level);
		Assert.Single(Session.Find("/Planet/Planet_null/Flowers").GetComponentsInChildren<FlowerController>(), f => f.id_flower == 0);

		FieldController f1 = Session.Find("/Planet/Planet_null/Builds/Field1").GetComponent<FieldController>();
		FieldController f2 = Session.Find("/Planet/Planet_null/Builds/Field2").GetComponent<FieldController>();
		FieldController f3 = Session.Find("/Planet/Planet_null/Builds/Field3").GetComponent<FieldController>();
		Assert.Equal(FieldController.FIELD_STATE.COLLECT, f1.field_state);  // 500 s > 2 x 120 s
		Assert.Equal(FieldController.FIELD_STATE.GROWING, f2.field_state);  // 300 s < 500 s < 2 x 300 s
		Assert.Equal(FieldController.FIELD_STATE.COLLECT, f3.field_state);

		Assert.Contains("Mine/MineAdvice/Label/Text: " + Language.Get("to_mine", "General"), log);
		Assert.True(Session.Find("/Planet/Planet_null/Barn").GetComponent<BarnController>().alert.activeSelf);
		// Pot1's timer ran out, so its rose has grown; pot2 started at 0 and holds no daisy yet.
		Assert.NotNull(Session.Find("/Planet/Planet_null/Garden/Pot1/flower_point/Rose(Clone)"));
		Assert.Null(Session.Find("/Planet/Planet_null/Garden/Pot2/flower_point/Daisy(Clone)"));
		Assert.True(Session.Find("/Planet/Planet_null/Lake").GetComponent<LakeController>().b_ready_lily_flower);
		// With 200 s past ORDER_TIME_FOR_DISH, the order is saved as off.
		Assert.Equal("0", Play.Value("order_enabled"));

		s.Quit();
		// On quit, pot2_time and field_2_age hold the 500 s away plus the play time, so the time
		// away was added to these timers and saved.
		Assert.InRange(int.Parse(Play.Value("pot2_time")), away, away + 15);
		Assert.InRange(int.Parse(Play.Value("field_2_age")), away, away + 15);
		NoErrors(log);
	}

	[Fact]
	public void LoadingCapsExperienceAndLevelAndRestoresHealth()
	{
		Session s = Play.Begin("EXP_POINTS", "99999999", "LEVEL", "45", "Arco_PV", "0", "Periapt", "0");
		// Over-large saved experience and level are cut down on load to these caps.
		Assert.Equal(12783410, Play.Count("EXP_POINTS"));
		Assert.Equal(30, Play.Count("LEVEL"));
		Character c = Session.Find("/Planet/Planet_null/Character").GetComponent<Character>();
		// At level 30, MAX_PV is 100 + 30 × 25 = 850; a saved 0 health loads as 100.
		Assert.Equal(100 + 30 * 25, c.MAX_PV);
		Assert.Equal(100, c.current_PV);
		s.Quit();

		Play.Begin("LEVEL", "3", "Arco_PV", "120");
		c = Session.Find("/Planet/Planet_null/Character").GetComponent<Character>();
		// At level 3, MAX_PV is 100 + 3 × 25 = 175, and the saved 120 is kept.
		Assert.Equal(175, c.MAX_PV);
		Assert.Equal(120, c.current_PV);
	}
}
