using UnityEngine;

/// <summary>
/// Saved values, kept in PlayerPrefs under the key given. Every value is a string: an unset INT or
/// FLOAT reads "0" and an unset STRING reads "".
/// </summary>
public static class AppPlayerPrefs {

	public enum PARAM_TYPE { INT, STRING, FLOAT }

	private const string LANGUAGE_KEY = "language";

	public static string getValue(string key, PARAM_TYPE type) {
		return PlayerPrefs.GetString(key, type == PARAM_TYPE.STRING ? string.Empty : "0");
	}

	// Numbers are stored as the strings given, e.g. "-1" or "2.5".
	public static void recordValue(string key, string value, PARAM_TYPE type) {
		PlayerPrefs.SetString(key, value);
	}

	/// <summary>
	/// "EN" until a language is chosen; the choice is saved with the other values, so it survives a
	/// restart.
	/// </summary>
	public static string language {
		get {
			string lang = PlayerPrefs.GetString(LANGUAGE_KEY, string.Empty);
			return lang == string.Empty ? "EN" : lang;
		}
		set {
			PlayerPrefs.SetString(LANGUAGE_KEY, value);
		}
	}
}
