// The start's player side: one command a line (tap, drag, pinch, click, key, wait, screen, quit) run on the simulated clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Session
{
	public const string Usage = "commands: tap PATH | drag DX DY | pinch D | click PATH METHOD [ARG] | key NAME | wait SECONDS | screen | quit";

	/// <summary>What the title scene printed while loading.</summary>
	public string StartOutput = "";

	// What `wait` last reported as on screen (or `screen` showed): path (with kind) -> line.
	Dictionary<string, string> reported = new Dictionary<string, string>();

	public static Session Start(string saveFolder)
	{
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		Session s = new Session();
		s.StartOutput = Capture(() =>
		{
			Directory.CreateDirectory(saveFolder);
			Engine.SaveFolder = Path.GetFullPath(saveFolder);
			Engine.Reset();
			Engine.RegisterScene("LoadingScene", Scenes.BuildTitle);
			Engine.RegisterScene("Planet", Scenes.BuildPlanet);
			Engine.LoadScene("LoadingScene");
		});
		return s;
	}

	/// <summary>Runs one command line and returns what it printed.</summary>
	public string Do(string line)
	{
		return Capture(() => Run(line.Trim()));
	}

	/// <summary>Quits the application the way the engine does (OnApplicationQuit) unless the game already did.</summary>
	public string Quit()
	{
		return Capture(() => { if (!Engine.QuitRequested) Engine.Quit(); });
	}

	static string Capture(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { action(); }
		catch (Exception e) { Console.WriteLine(Describe(e)); }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}

	static string Describe(Exception e)
	{
		while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
		string frame = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
		return "Exception: " + e.GetType().Name + ": " + e.Message + " " + frame;
	}

	void Run(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return;
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string cmd = w[0].ToLowerInvariant();
		switch (cmd)
		{
			case "tap": if (w.Length < 2) break; Tap(Arg(line, 1)); Frames(2); return;
			case "drag": if (w.Length < 3 || !F(w[1], out float dx) || !F(w[2], out float dy)) break; Drag(dx, dy); Frames(2); return;
			case "pinch": if (w.Length < 2 || !F(w[1], out float d)) break; Pinch(d); Frames(2); return;
			case "click": if (w.Length < 3) break; Click(w[1], w[2], w.Length > 3 ? Arg(line, 3) : null); Frames(2); return;
			case "key": if (w.Length < 2 || !Enum.TryParse(w[1], true, out KeyCode key)) break; Input.PressKey(key); Frames(2); return;
			case "wait": if (w.Length < 2 || !F(w[1], out float t) || t < 0) break; Wait(t); return;
			case "screen": Screen(); return;
			case "quit": if (!Engine.QuitRequested) Engine.Quit(); return;
		}
		Console.WriteLine(Usage);
	}

	static bool F(string s, out float v) { return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v); }

	// The rest of the line after n words (so an argument may hold spaces).
	static string Arg(string line, int n)
	{
		string rest = line.Trim();
		for (int i = 0; i < n; i++)
		{
			int k = rest.IndexOfAny(new[] { ' ', '\t' });
			rest = k < 0 ? "" : rest.Substring(k).TrimStart();
		}
		return rest;
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

	// ---- finding objects ------------------------------------------------------------------

	/// <summary>Object at an absolute path (inactive ones too; "name[i]" is the i-th sibling of that name);
	/// a bare name finds any object with it.</summary>
	public static GameObject Find(string path)
	{
		string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return null;
		if (!path.StartsWith("/") && parts.Length == 1)
			return Engine.Roots().Select(r => Named(r.transform, parts[0])).FirstOrDefault(g => g != null);
		List<Transform> level = Engine.Roots().Where(r => r != null).Select(r => r.transform).ToList();
		Transform found = null;
		foreach (string part in parts)
		{
			string name = part;
			int index = -1;
			if (part.EndsWith("]") && part.LastIndexOf('[') > 0 && int.TryParse(part.Substring(part.LastIndexOf('[') + 1).TrimEnd(']'), out int n))
			{
				name = part.Substring(0, part.LastIndexOf('['));
				index = n;
			}
			List<Transform> match = level.Where(t => t != null && t.name == name).ToList();
			found = index >= 0 ? (index < match.Count ? match[index] : null) : match.FirstOrDefault(t => t.gameObject.activeSelf) ?? match.FirstOrDefault();
			if (found == null) return null;
			level = Children(found);
		}
		return found.gameObject;
	}

	static GameObject Named(Transform t, string name)
	{
		if (t.name == name) return t.gameObject;
		foreach (Transform c in Children(t)) { GameObject g = Named(c, name); if (g != null) return g; }
		return null;
	}

	public static List<Transform> Children(Transform t)
	{
		List<Transform> l = new List<Transform>();
		for (int i = 0; i < t.childCount; i++) l.Add(t.GetChild(i));
		return l;
	}

	/// <summary>Absolute path; a name shared by siblings gets its index among them, as in "Slot(Clone)[2]".</summary>
	public static string PathOf(Transform t)
	{
		string p = "";
		for (; t != null; t = t.parent)
		{
			List<Transform> same = (t.parent == null ? Engine.Roots().Where(r => r != null).Select(r => r.transform).ToList() : Children(t.parent))
				.Where(x => x.name == t.name).ToList();
			p = "/" + t.name + (same.Count > 1 ? "[" + same.IndexOf(t) + "]" : "") + p;
		}
		return p;
	}

	public static bool ActiveInHierarchy(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent) if (!t.gameObject.activeSelf) return false;
		return true;
	}

	// A Gui panel at or above t that is hidden (its is_visible is false).
	static bool GuiHidden(Transform t)
	{
		for (; t != null; t = t.parent)
			foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
				if (mb != null && IsGui(mb) && !Visible(mb)) return true;
		return false;
	}

	static bool IsGui(MonoBehaviour mb)
	{
		for (Type ty = mb.GetType(); ty != null; ty = ty.BaseType) if (ty.Name == "Gui") return true;
		return false;
	}

	static bool Visible(MonoBehaviour gui)
	{
		for (Type ty = gui.GetType(); ty != null; ty = ty.BaseType)
		{
			FieldInfo f = ty.GetField("is_visible", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return (bool)f.GetValue(gui);
			PropertyInfo p = ty.GetProperty("is_visible", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p != null) return (bool)p.GetValue(gui);
		}
		return true;
	}

	// ---- touches --------------------------------------------------------------------------

	// A finger on the view lands on the GUI instead while the fade or the fishing panel covers the screen.
	static void Touching()
	{
		GameObject fade = Find("/Canvas/Fade"), fishing = Find("/Canvas/FishingGUI");
		CanvasGroup g = fade == null ? null : fade.GetComponent<CanvasGroup>();
		UnityEngine.EventSystems.EventSystem.PointerOverUI = (g != null && ActiveInHierarchy(fade) && g.blocksRaycasts && g.alpha > 0)
			|| (fishing != null && ActiveInHierarchy(fishing) && Visible(fishing.GetComponent<FishingGUI>()));
	}

	/// <summary>A finger tap on the collider of the object at path, where the main camera shows it.</summary>
	void Tap(string path)
	{
		GameObject go = Find(path);
		if (go == null || !ActiveInHierarchy(go) || Camera.main == null) { Console.WriteLine("tap: no visible object at " + path); return; }
		Collider col = go.GetComponent<Collider>();
		if (col == null || !col.enabled) { Console.WriteLine("tap: " + path + " has no enabled collider"); return; }
		// Turns the planet (one-finger drags, as a player would) until the object faces the camera; the planet
		// itself (centred at the origin) is tapped unturned, at the middle of its disc.
		bool whole = Geometry.Centre(col).sqrMagnitude < 1e-6f;
		for (int i = 0; i < 3 && !whole && col != null && !(Facing(Geometry.Centre(col)) && Picked(Geometry.Centre(col)) == go); i++)
			TurnToward(Geometry.Centre(col));
		if (col == null) { Console.WriteLine("tap: no visible object at " + path); return; }
		Vector3 c = Geometry.Centre(col);
		GameObject picked = Picked(c);
		if (picked != go) Console.WriteLine("tap: " + path + " is hidden behind " + (picked == null ? "nothing" : PathOf(picked.transform)));
		Vector3 sp = Camera.main.WorldToScreenPoint(c);
		Touching();
		Input.SetTouches(new Vector2(sp.x, sp.y));
		Engine.Frame();
		Input.SetTouches();
		Engine.Frame();
	}

	// True when the point is on the camera's side of the planet, well inside the visible disc.
	static bool Facing(Vector3 p)
	{
		Vector3 cam = Camera.main.transform.position;
		return Vector3.Dot(p.normalized, cam.normalized) > 0.55f;
	}

	// What the game's own tap raycast would pick at the point (ActionsManager's rules: water, the character and
	// "No action" are skipped; with the character selected a pickable or an enemy wins, otherwise the nearest hit).
	static GameObject Picked(Vector3 p)
	{
		Camera cam = Camera.main;
		Ray ray = cam.ScreenPointToRay(cam.WorldToScreenPoint(p));
		float len = Vector3.Distance(cam.transform.position, Vector3.zero);
		GameObject main = Find("/Main");
		bool selected = main != null && main.GetComponent<ActionsManager>() != null && main.GetComponent<ActionsManager>().b_character_selected;
		GameObject best = null;
		float bestD = float.MaxValue;
		foreach (RaycastHit h in Physics.RaycastAll(ray, len))
		{
			GameObject g = h.collider.gameObject;
			if (g.layer == 4 || g.name == "Character" || g.tag == "No action") continue;
			if (selected && (g.tag == "Pickable" || g.layer == 13)) return g;
			float d = Vector3.Distance(h.point, cam.transform.position);
			if (d < bestD) { bestD = d; best = g; }
		}
		return best;
	}

	// Two one-finger drags: first around the vertical axis, then around the horizontal one.
	void TurnToward(Vector3 p)
	{
		Vector3 cam = Camera.main.transform.position;
		float yaw = Geometry.Wrap(Mathf.Atan2(cam.x, cam.z) * Mathf.Rad2Deg - Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg);
		Drag(-yaw / DegPerPixel(), 0);
		Frames(2);
		Vector3 d = (p = RotatedY(p, yaw)).normalized;
		float lat = Mathf.Asin(Mathf.Clamp(d.y, -1f, 1f)) * Mathf.Rad2Deg;
		Drag(0, -lat / DegPerPixel());
		Frames(2);
	}

	static Vector3 RotatedY(Vector3 p, float deg)
	{
		float a = deg * Mathf.Deg2Rad;
		return new Vector3(p.x * Mathf.Cos(a) + p.z * Mathf.Sin(a), p.y, -p.x * Mathf.Sin(a) + p.z * Mathf.Cos(a));
	}

	// Degrees the view turns per pixel of finger motion (the viewer's drag gain at this frame time).
	static float DegPerPixel() { return Engine.FrameTime * Mathf.Max(Time.timeScale, 0.0001f) * 4f * 1.5f * 1024f / UnityEngine.Screen.width; }

	/// <summary>One finger pressed, moved by (dx, dy) pixels over a few frames, held still, released.</summary>
	void Drag(float dx, float dy)
	{
		const int steps = 10;
		float w = UnityEngine.Screen.width, h = UnityEngine.Screen.height;
		Vector2 start = new Vector2(Mathf.Clamp(w / 2 - dx / 2, 0, w), Mathf.Clamp(h / 2 - dy / 2, 0, h));
		Touching();
		Input.SetTouches(start);
		Engine.Frame();
		for (int i = 1; i <= steps; i++)
		{
			Input.SetTouches(start + new Vector2(dx * i / steps, dy * i / steps));
			Engine.Frame();
		}
		Frames(14);
		Input.SetTouches();
		Engine.Frame();
	}

	/// <summary>Two fingers whose distance changes by d pixels over a few frames.</summary>
	void Pinch(float d)
	{
		const int steps = 10;
		Vector2 c = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
		float r0 = Mathf.Max(150f, -d / 2 + 20f);
		Touching();
		for (int i = 0; i <= steps; i++)
		{
			float r = r0 + d / 2 * i / steps;
			Input.SetTouches(c - new Vector2(r, 0), c + new Vector2(r, 0));
			Engine.Frame();
		}
		Frames(10);
		Input.SetTouches();
		Engine.Frame();
	}

	// ---- buttons --------------------------------------------------------------------------

	/// <summary>A button press: METHOD(ARG) on the component that has it at or above path.</summary>
	void Click(string path, string method, string arg)
	{
		GameObject go = Find(path);
		if (go == null) { Console.WriteLine("click: no object at " + path); return; }
		string typeName = null;
		int dot = method.LastIndexOf('.');
		if (dot > 0) { typeName = method.Substring(0, dot); method = method.Substring(dot + 1); }
		if (!ActiveInHierarchy(go) || GuiHidden(go.transform)) { Console.WriteLine("click ignored: " + path + " is hidden"); return; }
		Button b = go.GetComponent<Button>();
		if (b != null && (!b.interactable || !b.enabled)) { Console.WriteLine("click ignored: " + path + " is not interactable"); return; }
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			CanvasGroup g = t.GetComponent<CanvasGroup>();
			if (g != null && !g.interactable) { Console.WriteLine("click ignored: " + PathOf(t) + " is not interactable"); return; }
		}
		// The button's own listener target first, then the components at or above the button.
		List<MonoBehaviour> candidates = new List<MonoBehaviour>();
		Listener l = go.GetComponent<Listener>();
		if (l != null && l.target != null) candidates.AddRange(l.target.GetComponents<MonoBehaviour>());
		for (Transform t = go.transform; t != null; t = t.parent) candidates.AddRange(t.GetComponents<MonoBehaviour>());
		foreach (MonoBehaviour mb in candidates)
		{
			if (mb == null || (typeName != null && mb.GetType().Name != typeName)) continue;
			MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => x.Name == method && x.GetParameters().Length <= 1)
				.OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1)
				.ThenBy(x => x.DeclaringType == mb.GetType() ? 0 : 1).FirstOrDefault();
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0] : new[] { Convert(arg, ps[0]) };
			try { m.Invoke(mb, args); }
			catch (Exception e) { Console.WriteLine(Describe(e)); }
			return;
		}
		Console.WriteLine("click: no " + method + " at or above " + path);
	}

	static object Convert(string arg, ParameterInfo p)
	{
		Type t = p.ParameterType;
		if (arg == null) return p.HasDefaultValue ? p.DefaultValue : (t.IsValueType ? Activator.CreateInstance(t) : null);
		if (t == typeof(string)) return arg;
		if (t.IsEnum) return int.TryParse(arg, out int n) ? Enum.ToObject(t, n) : Enum.Parse(t, arg, true);
		return System.Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	// ---- looking --------------------------------------------------------------------------

	/// <summary>Lets play run; prints what comes into view ("+") or leaves it ("-") meanwhile, sampled every
	/// half second: a new line shows once it has stayed the same for two samples (typed text, fades).</summary>
	void Wait(float seconds)
	{
		Dictionary<string, string> prev = null;
		float left = seconds;
		while (left > 1e-4f && !Engine.QuitRequested)
		{
			float step = Mathf.Min(0.5f, left);
			Engine.Run(step);
			left -= step;
			Dictionary<string, string> now = Keyed(ScreenLines(false));
			string t = "[" + Time.time.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "] ";
			foreach (string gone in reported.Keys.Where(key => !now.ContainsKey(key)).ToList())
			{
				Console.WriteLine(t + "- " + reported[gone]);
				reported.Remove(gone);
			}
			foreach (KeyValuePair<string, string> e in now)
				if (!reported.ContainsKey(e.Key) && (left <= 1e-4f || (prev != null && prev.TryGetValue(e.Key, out string v) && v == e.Value)))
				{
					Console.WriteLine(t + "+ " + e.Value);
					reported[e.Key] = e.Value;
				}
			prev = now;
		}
	}

	// A screen line's key: the part before the text, so a changing text keeps its key.
	static Dictionary<string, string> Keyed(List<string> lines)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		foreach (string l in lines)
		{
			int i = l.IndexOf(": ");
			d[i < 0 ? l : l.Substring(0, i)] = l;
		}
		return d;
	}

	void Screen()
	{
		List<string> lines = ScreenLines(true);
		foreach (string l in lines) Console.WriteLine(l);
		reported = Keyed(lines.Where(l => !l.StartsWith("world:") && !l.StartsWith("sky:")).ToList());
	}

	/// <summary>What a player sees: visible panels, alerts, usable menu groups, texts, icons (an image's sprite name,
	/// in brackets) and, optionally, the world objects with colliders on the camera's side of the planet.</summary>
	public static List<string> ScreenLines(bool world)
	{
		List<string> lines = new List<string>();
		List<string> seen = new List<string>();
		// The title (while it is opaque) covers the planet's canvas.
		GameObject title = Find("/CanvasTitle/MainTitle");
		CanvasGroup cover = title == null ? null : title.GetComponent<CanvasGroup>();
		bool covered = cover != null && title.activeInHierarchy && cover.alpha > 0.5f;
		foreach (GameObject root in Engine.Roots())
			if (root != null && root.name != "Templates" && !(covered && root.name == "Canvas")) Walk(root.transform, lines, seen, false, false);
		if (world && seen.Count > 0 && !covered) lines.Add("world: " + string.Join(" ", seen));
		if (world && !covered && Find("/Sun") != null) lines.Add(Sky());
		return lines;
	}

	/// <summary>What the sky and the speakers give: the sun's colour, the weather that is out, the camera's distance from
	/// the planet (the zoom), what plays.</summary>
	static string Sky()
	{
		Color sun = Find("/Sun").GetComponent<Light>().color;
		string weather = string.Join(" ", new[] { "/Weather/Meteo", "/Weather/Rain", "/Weather/Snow", "/Clouds" }
			.Select(Find).Where(g => g != null && ActiveInHierarchy(g)).Select(g => g.name.ToLowerInvariant()));
		GameObject sound = Find("SoundManagerActivity");
		string playing = sound == null ? "" : string.Join(", ", sound.GetComponents<AudioSource>().Where(a => a.isPlaying && a.volume > 0).Select(a => a.clip.name));
		float view = Vector3.Distance(Camera.main.transform.position, Find("/Planet").transform.position);
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "sky: sun ({0:0.00} {1:0.00} {2:0.00}){3}; view at {5:0.0}; playing: {4}",
			sun.r, sun.g, sun.b, weather.Length > 0 ? ", " + weather : "", playing, view);
	}

	static void Walk(Transform t, List<string> lines, List<string> seen, bool faded, bool hiddenGui)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf) return;
		string path = null;
		foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
			if (mb != null && IsGui(mb))
			{
				if (!Visible(mb)) hiddenGui = true;
				else if (!faded && !hiddenGui) lines.Add("panel " + (path = PathOf(t)));
			}
		CanvasGroup g = t.GetComponent<CanvasGroup>();
		if (g != null && g.alpha <= 0.01f) faded = true;
		Offstage off = t.GetComponent<Offstage>();
		if (off != null && t is RectTransform rt && Vector2.Distance(rt.anchoredPosition, off.rest) < 1f) faded = true;
		else if (g != null && g.interactable && !faded && !hiddenGui && t.GetComponents<MonoBehaviour>().All(m => !IsGui(m))
			&& Children(t).All(c => c.GetComponent<CanvasGroup>() == null))
			lines.Add("group " + (path ?? (path = PathOf(t))));
		if (t.parent != null && t.parent.name == "AlertsGUI" && t.parent.parent != null && t.parent.parent.parent == null && !faded && !hiddenGui)
			lines.Add("alert " + (path ?? (path = PathOf(t))));
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled && !faded && !hiddenGui && !string.IsNullOrEmpty(text.text))
			lines.Add((path ?? (path = PathOf(t))) + ": " + text.text.Replace("\n", " / "));
		Image image = t.GetComponent<Image>();
		if (image != null && image.enabled && image.sprite != null && !faded && !hiddenGui && PathOf(t).StartsWith("/Canvas"))
			lines.Add((path ?? (path = PathOf(t))) + ": [" + image.sprite.name + "]");
		Collider col = t.GetComponent<Collider>();
		if (col != null && col.enabled && go.layer != 4 && go.tag != "No action" && go.name != "Planet_null" && PathOf(t).StartsWith("/Planet/") && Facing(Geometry.Centre(col)))
			seen.Add(PathOf(t).Substring("/Planet/Planet_null/".Length));
		foreach (Transform c in Children(t)) Walk(c, lines, seen, faded, hiddenGui);
	}
}
