using System.Collections.Generic;
using System.IO;

/// <summary>
/// Localised texts from the embedded "Texts.tsv": a header "sheet key EN ES ..." and one row per
/// sheet and key. Missing texts fall back to English, then to the key itself, so Get never
/// returns null.
/// </summary>
public static class Language {

	private static Dictionary<string, string[]> rows;
	private static List<string> languages = new List<string>();

	public static string Get(string key, string sheet) {
		load();

		string[] row;
		if(!rows.TryGetValue(sheet + "\t" + key, out row)) {
			return key;
		}

		// The language is read on every call, so a change shows on the next text asked for.
		string text = cell(row, AppPlayerPrefs.language);
		if(text == string.Empty) {
			text = cell(row, "EN");
		}
		return text == string.Empty ? key : text;
	}

	private static string cell(string[] row, string lang) {
		int i = languages.IndexOf(lang);
		return i >= 0 && i + 2 < row.Length ? row[i + 2] : string.Empty;
	}

	// Read once; without the resource every text is its key.
	private static void load() {
		if(rows != null) {
			return;
		}
		rows = new Dictionary<string, string[]>();

		Stream stream = typeof(Language).Assembly.GetManifestResourceStream("Texts.tsv");
		if(stream == null) {
			return;
		}

		using(StreamReader reader = new StreamReader(stream)) {
			string line = reader.ReadLine();
			if(line == null) {
				return;
			}
			string[] header = line.TrimEnd('\r').Split('\t');
			for(int i = 2; i < header.Length; i++) {
				languages.Add(header[i].Trim());
			}

			while((line = reader.ReadLine()) != null) {
				string[] row = line.TrimEnd('\r').Split('\t');
				if(row.Length < 3) {
					continue;
				}
				for(int i = 2; i < row.Length; i++) {
					row[i] = row[i].Replace("\\n", "\n");
				}
				rows[row[0] + "\t" + row[1]] = row;
			}
		}
	}
}
