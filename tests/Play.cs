// Starts the game through the start (host/) over a save folder, the way a player's run does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	/// <summary>A fresh save folder holding the given key/value pairs (as the game would have saved them).</summary>
	public static string Save(params string[] keyValues)
	{
		string dir = Path.Combine(Path.GetTempPath(), "planet-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Engine.SaveFolder = dir;
		Engine.Reset();
		for (int i = 0; i + 1 < keyValues.Length; i += 2) PlayerPrefs.SetString(keyValues[i], keyValues[i + 1]);
		PlayerPrefs.Save();
		return dir;
	}

	// Params' tunables as a new process has them (a Periapt or a prayer changes them for the rest of a process).
	static readonly System.Collections.Generic.Dictionary<System.Reflection.FieldInfo, object> tunables =
		typeof(Params).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
			.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));

	/// <summary>Starts the title over that folder, with Params' tunables back to a new process's values.</summary>
	public static Session Open(string dir)
	{
		foreach (var t in tunables) t.Key.SetValue(null, t.Value);
		Session s = Session.Start(dir);
		UnityEngine.Random.InitState(7);
		return s;
	}

	/// <summary>A game past the title: a save already past the intro, the menu's start pressed, the planet unlocked.</summary>
	public static Session Begin(params string[] keyValues)
	{
		string[] kv = new string[keyValues.Length + 2];
		kv[0] = "First_ini"; kv[1] = "1";
		Array.Copy(keyValues, 0, kv, 2, keyValues.Length);
		Session s = Open(Save(kv));
		s.Do("wait 5");
		Assert.DoesNotContain("ignored", s.Do("click /CanvasTitle/MainTitle/Menu/StartButton StartButton"));
		s.Do("wait 2");
		return s;
	}

	/// <summary>Picks a tool on the tools panel, as a player does.</summary>
	public static Session Hold(Session s, int tool)
	{
		s.Do("click /Canvas/MainGUI/Tool_btn show");
		s.Do("click /Canvas/ToolsGUI/Tool" + tool + " selectTool " + tool);
		Assert.Equal(tool, MainActivity.getInstance().tool_selected);
		return s;
	}

	public static int Count(string key) { return MainActivity.getInstance().getNumObject(key); }
	public static string Value(string key) { return PlayerPrefs.GetString(key, ""); }
}
