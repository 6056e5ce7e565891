// Jobs 36-41: meteors, rain, infection, day and night, the living planet, sound.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests
{
	/// <summary>
	/// Alert panels show up in the transcript as "+ alert" and "- alert" followed by this prefix.
	/// </summary>
	const string Alerts = "/Canvas/AlertsGUI/";

	// Waits in steps until the transcript shows text; returns the transcript.
	static string WaitFor(Session s, string text, float max)
	{
		string seen = "";
		// Play moves on in 5 s steps until the text appears or max runs out, so it can overshoot
		// by up to 5 s. For example, max 320 allows up to 64 steps.
		for (float t = 0; t < max && !seen.Contains(text); t += 5) seen += s.Do("wait 5");
		Assert.Contains(text, seen);
		return seen;
	}

	/// <summary>
	/// First throws if the screen has no "sky: " line, so a missing summary fails the test.
	/// </summary>
	static string Sky(Session s) { return s.Do("screen").Split('\n').First(l => l.StartsWith("sky: ")); }

	static FieldController Field(int i) { return Session.Find("/Planet/Planet_null/Builds/Field" + i).GetComponent<FieldController>(); }

	static Transform Child(Transform t, string name) { return Session.Children(t).FirstOrDefault(c => c.name == name); }

	/// <summary>
	/// The season runs from 6 December through 6 January.
	/// </summary>
	static bool InSeason(DateTime d) { return (d.Month == 12 && d.Day > 5) || (d.Month == 1 && d.Day < 7); }

	// What the engine does when the falling meteor's trigger meets that collider.
	static void MeteorMeets(Collider col)
	{
		// The weather object is switched on, then the meteor's private OnTriggerEnter is called by
		// reflection with the collider, as a trigger contact would call it.
		Session.Find("/Weather/Meteo").SetActive(true);
		MeteoController m = Session.Find("/Weather/Meteo/meteor").GetComponent<MeteoController>();
		typeof(MeteoController).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m, new object[] { col });
	}

	/// <summary>
	/// The second music channel is private, so it is read by reflection from the singleton.
	/// </summary>
	static AudioSource Music2() { return (AudioSource)typeof(SoundManagerActivity).GetField("channelMusic2", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundManagerActivity.getInstance()); }

	[Fact]
	public void AMeteorFallsOnItsTimerAndLeavesAMeteoRockTheHammerMines()
	{
		Session s = Play.Begin("Hammer_level", "2");
		// The meteor alert is awaited for up to 320 s, and the time must already be past
		// METEO_TIME_MIN.
		WaitFor(s, "+ alert " + Alerts + "MeteoAdvice", 320);
		Assert.True(Time.time > Params.METEO_TIME_MIN);
		string log = WaitFor(s, "COLLISION", 10);
		GameObject rock = Session.Find("Meteo(Clone)");
		Assert.Equal("Meteo", rock.GetComponent<CrystalRockController>().type);
		// Once the rock has landed, the falling meteor's weather object is off again.
		Assert.False(Session.Find("/Weather/Meteo").activeSelf);
		Assert.Contains("- alert " + Alerts + "MeteoAdvice", log + s.Do("wait 5"));

		Play.Hold(s, 4);
		// Hammer level 2 with Play.Hold set to 4 lets the rock be tapped and mined.
		Assert.DoesNotContain("hidden", s.Do("tap " + Session.PathOf(rock.transform)));
		WaitFor(s, "Break Crystal", 30);
		s.Do("wait 10");
		Assert.Equal(3, Play.Count("Crystal"));
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True(rock == null);
	}

	[Fact]
	public void TheImpactBurnsWhatTheMeteorHitsAndNoEventStartsWhileOneHoldsTheLock()
	{
		Session s = Play.Begin("field_1_state", "3", "field_1_crop_type", "Wheat");
		GameObject field = Session.Find("/Planet/Planet_null/Builds/Field1");
		MeteorMeets(field.GetComponent<Collider>());
		Assert.Contains("Burn field", s.Do("wait 3"));
		Assert.Equal("4", Play.Value("field_1_state"));
		Transform rock = Child(field.transform, "Meteo(Clone)");
		Assert.Null(Child(rock, "impact"));                        // it burnt its target and went; its explosion stays
		Assert.NotNull(Child(rock, "explosion"));

		// On bare ground (far below the builds) it only smokes.
		Session.Find("/Weather/Meteo/meteor").transform.position = Kit.Dir(0, -75) * 7f;
		MeteorMeets(Session.Find("/Planet/Planet_null").GetComponent<Collider>());
		s.Do("wait 1");
		// The rock is now a child of the planet, and its impact part shows smoke.
		Transform impact = Child(Child(Session.Find("/Planet/Planet_null").transform, "Meteo(Clone)"), "impact");
		Assert.True(Child(impact, "smoke").gameObject.activeSelf);

		// A running event (a raid holds the lock) keeps meteors and rain away.
		Params.METEO_TIME_MIN = Params.METEO_TIME_MAX = Params.RAIN_TIME_MIN = Params.RAIN_TIME_MAX = 10;
		string log = s.Do("wait 300");                          // the first timers still run from the start
		Assert.Contains("MeteoAdvice", log);
		while (MainActivity.getInstance().b_events_locked) Engine.Frame();
		MainActivity.getInstance().b_events_locked = true;
		log = s.Do("wait 30");
		Assert.DoesNotContain("+ alert " + Alerts + "MeteoAdvice", log);
		Assert.DoesNotContain("+ alert " + Alerts + "RainAdvice", log);
	}

	[Fact]
	public void RainComesOnItsTimerAndOnlyTheFirstTimeArcoExplainsIt()
	{
		Session s = Play.Begin();
		// The explanation is matched by its dialog text, localized with Language.Get.
		string rainText = "Dialog_text: " + Language.Get("rain_descrip", "Arco_dialog");
		WaitFor(s, "+ alert " + Alerts + "RainAdvice", 320);
		ParticleSystem rain = Session.Find("/Weather/Rain").GetComponent<ParticleSystem>();
		// The rain's start time is taken from when its alert appeared.
		float from = Time.time;
		WaitFor(s, rainText, 5);
		// The first rain sets Rain_enabled to 1, which marks Arco's explanation as given.
		Assert.Equal(1, Play.Count("Rain_enabled"));
		s.Do("wait 3");
		Assert.True(rain.isPlaying);
		Assert.Contains(", rain", Sky(s));
		WaitFor(s, "- alert " + Alerts + "RainAdvice", 20);
		// The rain lasts about 3 s of lead-in plus its duration. With a 30 s duration the window
		// is 32 to 34 s.
		Assert.InRange(Time.time - from, 3 + Params.RAIN_TIME_DURATION - 1, 3 + Params.RAIN_TIME_DURATION + 1);
		Assert.False(rain.isPlaying);
		s.Do("wait 2");
		Assert.False(rain.gameObject.activeSelf);

		// The next rain alert, up to 310 s later plus 6 s more, comes without the explanation.
		Assert.DoesNotContain(rainText, WaitFor(s, "+ alert " + Alerts + "RainAdvice", 310) + s.Do("wait 6"));
	}

	[Fact]
	public void AnInfectedFieldLosesItsRipeCropShowsTheAdviceAndFireCuresIt()
	{
		// Fields 1 and 2 are ripe and infected; field 3 is ripe and healthy.
		Session s = Play.Begin("field_1_state", "3", "field_1_crop_type", "Wheat", "field_1_infected", "1",
			"field_2_state", "3", "field_2_crop_type", "Wheat", "field_2_infected", "1", "field_3_state", "3", "field_3_crop_type", "Wheat");
		Assert.Contains("alert " + Alerts + "InfectAdvice", s.Do("screen"));
		// An infected ripe field loses its crop at once (state 4) and shows its fly.
		Assert.Equal("4", Play.Value("field_1_state"));
		Assert.True(Field(1).fly.activeSelf);

		// Fire (a layer-11 contact) cures field 1; field 2 still keeps the advice up.
		GameObject fire = new GameObject("fire");
		// The game object is put on layer 11 with a collider and moved onto field 1.
		fire.layer = 11;
		fire.AddComponent<SphereCollider>().radius = 0.5f;
		fire.transform.position = Field(1).transform.position;
		s.Do("wait 1");
		Assert.Equal("0", Play.Value("field_1_infected"));
		Assert.False(Field(1).fly.activeSelf);
		// Field 2 is still infected, so the advice stays up until the fire reaches it too.
		Assert.Contains("InfectAdvice", s.Do("screen"));
		fire.transform.position = Field(2).transform.position;
		s.Do("wait 1");
		Assert.DoesNotContain("InfectAdvice", s.Do("screen"));
		UnityEngine.Object.Destroy(fire);

		// The loop infects a field only while insects exist (nothing in the game sets it).
		MainActivity.getInstance().exist_insects = true;
		// The infection alert is awaited for up to 600 s once insects exist.
		WaitFor(s, "+ alert " + Alerts + "InfectAdvice", 600);
		Assert.Contains(Enumerable.Range(1, 3), i => Field(i).b_infected);
		// Every infected field must be in the LOST state.
		Assert.All(Enumerable.Range(1, 3).Where(i => Field(i).b_infected), i => Assert.Equal(FieldController.FIELD_STATE.LOST, Field(i).field_state));
	}

	[Fact]
	public void DayTurnsToNightAndBackWithTheLightsColoursAndSounds()
	{
		Session s = Play.Begin();
		DayNightCycleManager dn = Session.Find("/DayNight").GetComponent<DayNightCycleManager>();
		SoundManagerActivity sm = SoundManagerActivity.getInstance();
		Assert.True(sm.IsPlayingSound(SoundManagerActivity.day_ambient));
		// A cloudy day shows the clouds (and snow in the season) with its own music; a clear one the ambient music.
		bool cloudy = Session.Find("/Clouds").activeSelf, xmas = MainActivity.getInstance().b_christmas;
		// b_christmas must agree with the calendar season for today.
		Assert.Equal(InSeason(DateTime.Today), xmas);
		Assert.Equal(cloudy && xmas, Session.Find("/Weather/Snow").activeSelf);
		// A clear day plays the ambient music. A cloudy one plays the Christmas track in the
		// season and ambient2 otherwise.
		AudioClip music = !cloudy ? SoundManagerActivity.music_ambient : xmas ? SoundManagerActivity.music_crhistmas : SoundManagerActivity.music_ambient2;
		Assert.True(sm.IsPlayingMusic(music));
		GameObject planet = Session.Find("/Planet/Planet_null");
		// The planet wears the snow material exactly when it is the season.
		Assert.Equal(xmas, planet.GetComponent<Renderer>().material == planet.GetComponent<PlanetRotation>().snow_mat);

		string log = WaitFor(s, "START NIGHT", 420);
		float night = Time.time;
		Assert.InRange(night, 3 + 400, 3 + 400 + 15);                    // after the 3 s lead-in, a 400 s day
		s.Do("wait 20");
		// Near compares the light and rim colours loosely, since they blend over time.
		Assert.True(Near(dn.sun_light.color, dn.SUN_LIGHT_NIGHT) && Near(dn.rim_color_Aux, dn.NIGHT_RIM_COLOR));
		Assert.True(sm.IsPlayingSound(SoundManagerActivity.night_ambient) && !sm.IsPlayingSound(SoundManagerActivity.day_ambient));
		Assert.Contains("night_ambient", Sky(s));
		// Night hides both the clouds and the snow.
		Assert.False(Session.Find("/Clouds").activeSelf || Session.Find("/Weather/Snow").activeSelf);
		log += WaitFor(s, "START DAY", 200);
		Assert.InRange(Time.time - night, 200 - 5, 200 + 5);              // a 200 s night
		s.Do("wait 20");
		Assert.True(Near(dn.sun_light.color, dn.SUN_LIGHT_DAY) && Near(dn.rim_color_Aux, dn.DAY_RIM_COLOR));
		Assert.True(sm.IsPlayingSound(SoundManagerActivity.day_ambient) && !sm.IsPlayingSound(SoundManagerActivity.night_ambient));
		Assert.DoesNotContain("InfectAdvice", log);                 // no insects: the infection loop never strikes
	}

	/// <summary>
	/// This gives the angle turned from one value to another in the range [0, 360). For example,
	/// from 350 to 10: -340 % 360 is -340, +360 gives 20, and % 360 keeps it at 20.
	/// </summary>
	static float Turned(float from, float to) { return ((to - from) % 360 + 360) % 360; }

	/// <summary>
	/// Only r, g and b are compared, and alpha is ignored. The colours count as near when the
	/// summed differences are under 0.35.
	/// </summary>
	static bool Near(Color a, Color b) { return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) < 0.35f; }

	[Fact]
	public void InTheSeasonTheSnowMonsterJoinsRaidsAndTheTitleShowsItsOverlay()
	{
		Session title = Play.Open(Play.Save());
		// The title screen shows the snowflake overlay only during the season.
		Assert.Equal(InSeason(DateTime.Today), title.Do("wait 1").Contains("/CanvasTitle/Christmas/Snowflakes"));
		title.Do("wait 6");
		Assert.DoesNotContain("Christmas", title.Do("screen"));                      // it fades after five seconds

		Play.Begin("LEVEL", "9");
		EnemiesManager em = MainActivity.getInstance().enemies_manager;
		// met[0] records a snow monster outside the season, and met[1] one in the season.
		bool[] met = new bool[2];
		for (int seed = 0; seed < 40; seed++)
			foreach (bool xmas in new[] { false, true })
			{
				MainActivity.getInstance().b_christmas = xmas;
				// The same seed is used both ways, so only the season flag differs between the two
				// draws.
				UnityEngine.Random.InitState(seed);
				em.IniEnemiesIncursion();
				foreach (EnemyController e in em.enemies_controllers)
				{
					if (e.enemy_type == EnemyController.ENEMY_TYPE.SNOW_MONSTER) met[xmas ? 1 : 0] = true;
					// Each raid's enemies are destroyed at once, so the next draw starts with
					// none.
					UnityEngine.Object.DestroyImmediate(e.gameObject);
				}
			}
		Assert.False(met[0]);
		Assert.True(met[1]);
	}

	[Fact]
	public void ThePlanetLivesGrassTurningPlanetAndRingMushroomsCloudsAndLabels()
	{
		Session s = Play.Begin("field_1_state", "1", "field_1_crop_type", "Wheat");
		Transform grass = Session.Find("/Planet/Planet_null/Grass/grass_parent").transform;
		// The planet has 20 grass pieces, all on the surface between radius 6.3 and 6.5.
		Assert.Equal(20, grass.childCount);
		Assert.All(Session.Children(grass), g => Assert.InRange(g.position.magnitude, 6.3f, 6.5f));
		Transform planet = Session.Find("/Planet/Planet_null").transform, ring = Session.Find("/Planet/Ring").transform;
		float p0 = planet.localEulerAngles.y, r0 = ring.localEulerAngles.y, t0 = Time.time;
		GameObject clouds = Session.Find("/Clouds");
		// The last cloud's position is recorded only when clouds are shown, so their drift can be
		// checked later.
		Vector3 c0 = clouds.activeSelf ? Session.Children(clouds.transform).Last().position : Vector3.zero;

		// The field's timer label (character not selected: a touch on the field).
		s.Do("click /Canvas/MainGUI touchCharacterButton");
		s.Do("tap /Planet/Planet_null/Builds/Field1");
		// Only the first two characters of the formatted time are compared, so a small timing
		// difference still matches.
		Assert.Contains("counter_txt: " + Params.getTime(2 * Params.FIELD_GROWING_TIME1 - 3).Substring(0, 2), s.Do("wait 0.5"));
		Assert.Contains("- /Canvas/CombatGUI/TimeStatus(Clone)", s.Do("wait 4"));  // it fades after a while
		float t = Time.time - t0;
		Assert.InRange(Turned(p0, planet.localEulerAngles.y), t - 0.2f, t + 0.2f);           // 1 degree a second
		Assert.InRange(Turned(r0, ring.localEulerAngles.y), 10 * t - 2, 10 * t + 2);         // 10 degrees a second
		if (clouds.activeSelf)
		{
			Assert.Equal(3 + 1, clouds.transform.childCount);              // the generated clouds beside the template
			Assert.True(Session.Children(clouds.transform).Last().position.x < c0.x);
		}

		// A mushroom grows on the planet; picked, its counter shows.
		GameObject mush = null;
		// The planet is checked every 5 s, up to 62 times (310 s), for a mushroom.
		for (int i = 0; i < 62 && mush == null; i++) { s.Do("wait 5"); mush = Session.Children(Session.Find("/Planet/Planet_null/Grass/mushroom_parent").transform).FirstOrDefault()?.gameObject; }
		Assert.NotNull(mush);
		Assert.InRange(mush.transform.position.magnitude, 6.3f, 6.5f);
		string key = mush.GetComponent<PickableData>().key;
		s.Do("click /Canvas/MainGUI touchCharacterButton");
		s.Do("tap " + Session.PathOf(mush.transform));
		// Tapping the mushroom picks it, adds one to its key's count and shows the element
		// counter.
		string log = s.Do("wait 15");
		Assert.Equal(1, Play.Count(key));
		Assert.Contains("+ /Canvas/ElementCounter/icon: [" + key + "]", log);
	}

	[Fact]
	public void MushroomsStopAtThree()
	{
		Session s = Play.Open(Play.Save("First_ini", "1"));
		// With a 5 s spawn timer, 40 s could grow about eight mushrooms, yet only 3 are ever
		// present.
		Params.MUSHROOM_TIME_MIN = Params.MUSHROOM_TIME_MAX = 5;
		s.Do("wait 4");
		s.Do("click /CanvasTitle StartButton");
		s.Do("wait 40");
		Assert.Equal(3, Session.Find("/Planet/Planet_null/Grass/mushroom_parent").transform.childCount);
	}

	[Fact]
	public void ButtonsClickAndTheDaysMusicPlays()
	{
		Session s = Play.Begin();
		SoundManagerActivity sm = SoundManagerActivity.getInstance();
		Assert.True(sm.channelMusic1.isPlaying && sm.channelMusic1.volume > 0);
		// The click sound plays only after the button is pressed.
		Assert.False(sm.IsPlayingSound(SoundManagerActivity.click));
		s.Do("click /Canvas/MainGUI touchCharacterButton");
		Assert.True(sm.IsPlayingSound(SoundManagerActivity.click));
		Assert.Contains("click", Sky(s));
	}

	[Fact]
	public void SoundsWaitHalfASecondTakeAFreeChannelOfEightAndMusicCrossFades()
	{
		Play.Save();
		SoundManagerActivity sm = SoundManagerActivity.getInstance();
		// Every public static AudioClip field must be loaded.
		foreach (FieldInfo f in typeof(SoundManagerActivity).GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => f.FieldType == typeof(AudioClip)))
			Assert.NotNull(f.GetValue(null));
		sm.PlaySound(SoundManagerActivity.click);                      // the first half second drops sounds
		Engine.Run(0.6f);
		Assert.False(sm.IsPlayingSound(SoundManagerActivity.click));
		// Eight bells fill every channel, and the ninth sound, a click, finds no free channel.
		for (int i = 0; i < 9; i++) sm.PlaySound(i < 8 ? SoundManagerActivity.bell : SoundManagerActivity.click, 0, true);
		Engine.Run(0.1f);
		Assert.All(sm.channels, c => Assert.Equal(SoundManagerActivity.bell, c.clip));
		Assert.False(sm.IsPlayingSound(SoundManagerActivity.click));    // all eight busy: dropped
		sm.StopAllSounds();
		sm.MuteSounds(true);
		// A muted sound still plays, but at volume 0.
		sm.PlaySound(SoundManagerActivity.click);
		Engine.Run(0.1f);
		Assert.True(sm.IsPlayingSound(SoundManagerActivity.click));
		Assert.Equal(0f, sm.channels[0].volume);

		// The music fades in to 0.5 within 1 s.
		sm.PlayMusic(SoundManagerActivity.music_ambient, 0, true, 0.5f);
		Engine.Run(1f);
		Assert.Equal(0.5f, sm.channelMusic1.volume);
		sm.PlayMusic(SoundManagerActivity.music_enemies, 0, true, 0.5f);
		Engine.Run(0.2f);
		// During the cross-fade, channel 1 falls while the second channel rises with the new
		// track. After 1 s more, channel 1 has stopped.
		Assert.True(sm.channelMusic1.volume < 0.5f && Music2().volume > 0f && Music2().clip == SoundManagerActivity.music_enemies);
		Engine.Run(1f);
		Assert.False(sm.channelMusic1.isPlaying);
		Assert.True(sm.IsPlayingMusic(SoundManagerActivity.music_enemies) && Music2().volume == 0.5f);

		// A track asked for mid-fade stops only the fades: a delayed sound still comes; muting ends the fade-in.
		sm.PlayMusic(SoundManagerActivity.music_ambient, 0, true, 0.5f);
		// A new track is asked for in the middle of a fade while a bell is queued for 0.5 s later,
		// and then the music is muted.
		Engine.Run(0.2f);
		sm.PlaySound(SoundManagerActivity.bell, 0.5f);
		sm.PlayMusic(SoundManagerActivity.music_crhistmas, 0, true, 0.5f);
		Engine.Run(0.1f);
		sm.MuteMusic(true);
		Engine.Run(0.5f);
		Assert.True(sm.IsPlayingSound(SoundManagerActivity.bell));
		Engine.Run(1f);
		Assert.True(sm.IsPlayingMusic(SoundManagerActivity.music_crhistmas));
		// The requested track plays, but muting leaves its fade-in at volume 0.
		Assert.Equal(0f, Music2().volume);
	}
}
