// The start: picks the save folder, loads the title scene and runs one player command per input line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string save = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PLANET_SAVE");
		if (string.IsNullOrEmpty(save)) save = "./save";

		Session session = Session.Start(save);
		Console.Write(session.StartOutput);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			Console.Write(session.Do(line));
		}
		Console.Write(session.Quit());
		return 0;
	}
}
