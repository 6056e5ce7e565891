/*
 * Checks three shared helpers used across the game. AppPlayerPrefs returns defaults for unset keys
 * and keeps recorded values across a quit and reset. Language.Get follows AppPlayerPrefs.language
 * and falls back to the key. Params computes experience per level and formats durations.
 */
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void UnsetValuesReadAsZeroOrEmptyAndRecordedOnesSurviveARestart()
	{
		string dir = Play.Save();
		// An unset key reads back as "0" when asked for as INT, and as an empty string when asked
		// for as STRING.
		Assert.Equal("0", AppPlayerPrefs.getValue("Never_written", AppPlayerPrefs.PARAM_TYPE.INT));
		Assert.Equal("", AppPlayerPrefs.getValue("Never_written", AppPlayerPrefs.PARAM_TYPE.STRING));
		AppPlayerPrefs.recordValue("Num_inits", "-1", AppPlayerPrefs.PARAM_TYPE.INT);
		// The float goes in as its ToString text and comes back through float.Parse, both in the
		// current culture; 1.25 is exact in binary, so equality holds.
		AppPlayerPrefs.recordValue("build_5_positionX", (1.25f).ToString(), AppPlayerPrefs.PARAM_TYPE.FLOAT);
		// Quit and then Reset act as a restart, so the two asserts below can only pass if
		// recordValue stored the values in the save folder.
		Engine.Quit();
		Engine.Reset();
		Assert.Equal("-1", AppPlayerPrefs.getValue("Num_inits", AppPlayerPrefs.PARAM_TYPE.INT));
		Assert.Equal(1.25f, float.Parse(AppPlayerPrefs.getValue("build_5_positionX", AppPlayerPrefs.PARAM_TYPE.FLOAT)));
	}

	[Fact]
	public void TextsFollowTheChosenLanguageAndNeverComeBackNull()
	{
		Play.Save();
		// A fresh save starts in EN.
		Assert.Equal("EN", AppPlayerPrefs.language);
		string en = Language.Get("start", "General");
		AppPlayerPrefs.language = "ES";
		string es = Language.Get("start", "General");
		Assert.NotEqual(en, es);
		Assert.False(string.IsNullOrEmpty(es));
		// An unknown key comes back as the key itself, not null or empty.
		Assert.Equal("no_such_key", Language.Get("no_such_key", "General"));
	}

	[Fact]
	public void LevelsAndTimesFollowTheirFormulas()
	{
		Assert.Equal(225, Params.calculateExp(3));
		// 3725 s is 3600 + 120 + 5, so with an hour part the seconds are dropped.
		Assert.Equal("1h 2m", Params.getTime(3725));
		// At exactly 3600 s the minute form is kept, so hours appear only above an hour.
		Assert.Equal("60m 0s", Params.getTime(3600));
		Assert.Equal("1m 5s", Params.getTime(65));
		// The fractional second is dropped, and under a minute only seconds show.
		Assert.Equal("9s", Params.getTime(9.5f));
	}
}
