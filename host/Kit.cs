// The start's scene kit: objects by path, colliders, clips, sprites, and the one reflection pass that fills
// every unset reference field a scene file would have wired (fresh objects, blank named sprites).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>Stands for a button's persistent listener whose target is not at or above the button.</summary>
public class Listener : MonoBehaviour
{
	public MonoBehaviour target;
}

/// <summary>Marks a UI part that is off screen while it sits at its rest position (a slide-in notice).</summary>
public class Offstage : MonoBehaviour
{
	public Vector2 rest;
}

/// <summary>Stands for the scene's circular gravity field (/Planet/Planet_null/CGF): while it is on, every
/// non-kinematic body on the planet falls toward the centre until it rests on the surface.</summary>
public class PlanetGravity : MonoBehaviour
{
	public float g = 9.8f;
	readonly Dictionary<Rigidbody, float> speed = new Dictionary<Rigidbody, float>();

	void Update()
	{
		Transform planet = transform.parent;
		float surface = Params.PLANET_RADIUS * planet.localScale.x;
		foreach (Rigidbody b in planet.GetComponentsInChildren<Rigidbody>())
		{
			if (b.isKinematic || !b.useGravity) continue;
			Vector3 p = b.transform.position - planet.position;
			float r = p.magnitude;
			if (r <= surface) { speed.Remove(b); continue; }
			speed.TryGetValue(b, out float v);
			v += g * Time.deltaTime;
			float fall = Mathf.Min(v * Time.deltaTime, r - surface);
			b.transform.position = planet.position + p * ((r - fall) / r);
			if (r - fall <= surface) speed.Remove(b); else speed[b] = v;
		}
	}
}

public class Kit
{
	readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
	public readonly List<GameObject> Roots = new List<GameObject>();

	/// <summary>The object at an absolute path, created (with its missing parents) on first use; adds missing components.
	/// UI objects (RectTransform) are those under a Canvas root or asked for with typeof(RectTransform).</summary>
	public GameObject P(string path, params Type[] comps)
	{
		path = "/" + path.Trim('/');
		if (!paths.TryGetValue(path, out GameObject go))
		{
			int i = path.LastIndexOf('/');
			GameObject parent = i == 0 ? null : P(path.Substring(0, i));
			string name = path.Substring(i + 1);
			bool ui = comps.Contains(typeof(RectTransform)) || (parent == null ? name.StartsWith("Canvas") : IsUi(parent));
			go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			else Roots.Add(go);
			paths[path] = go;
		}
		foreach (Type t in comps) if (Get(go, t) == null) Add(go, t);
		return go;
	}

	public T C<T>(string path) where T : Component { return (T)Get(P(path), typeof(T)) ?? (T)Add(P(path), typeof(T)); }

	public static bool IsUi(GameObject go) { return go.GetComponent<RectTransform>() != null; }

	static readonly MethodInfo addT = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethod);
	static readonly MethodInfo getT = typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethod && m.GetParameters().Length == 0);
	public static Component Add(GameObject go, Type t) { return (Component)addT.MakeGenericMethod(t).Invoke(go, null); }
	public static Component Get(GameObject go, Type t) { return (Component)getT.MakeGenericMethod(t).Invoke(go, null); }

	// ---- world geometry: the planet is a sphere of local radius Params.PLANET_RADIUS at the origin ----

	/// <summary>Unit direction for a longitude (degrees, 0 = facing the camera, + = to the right) and latitude.</summary>
	public static Vector3 Dir(float lon, float lat)
	{
		float a = lon * Mathf.Deg2Rad, b = lat * Mathf.Deg2Rad;
		return new Vector3(Mathf.Sin(a) * Mathf.Cos(b), Mathf.Sin(b), -Mathf.Cos(a) * Mathf.Cos(b));
	}

	/// <summary>Stands the object on the planet surface at (lon, lat), its up along the normal.</summary>
	public GameObject Surface(string path, float lon, float lat, params Type[] comps)
	{
		GameObject go = P(path, comps);
		Vector3 d = Dir(lon, lat);
		go.transform.localPosition = d * Params.PLANET_RADIUS;
		go.transform.up = d;
		return go;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = true)
	{
		BoxCollider b = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		b.size = size;
		b.center = new Vector3(0, size.y / 2, 0);
		b.isTrigger = trigger;
		return b;
	}

	public static SphereCollider Sphere(GameObject go, float radius, bool trigger = true)
	{
		SphereCollider s = go.GetComponent<SphereCollider>() ?? go.AddComponent<SphereCollider>();
		s.radius = radius;
		s.isTrigger = trigger;
		return s;
	}

	public static GameObject Tagged(GameObject go, string tag, int layer = 0) { go.tag = tag; if (layer != 0) go.layer = layer; return go; }

	// ---- animation -------------------------------------------------------------------------------

	/// <summary>Clip spec "Name:length[:loop][;time=Event...]", e.g. "Run:0.8:loop;0.2=playSoundStep1".</summary>
	public static AnimationClip Clip(string spec)
	{
		string[] parts = spec.Split(';');
		string[] head = parts[0].Split(':');
		AnimationClip clip = new AnimationClip { name = head[0], length = float.Parse(head[1], System.Globalization.CultureInfo.InvariantCulture) };
		clip.wrapMode = head.Length > 2 && head[2] == "loop" ? WrapMode.Loop : WrapMode.Once;
		foreach (string ev in parts.Skip(1))
		{
			string[] e = ev.Split('=');
			clip.AddEvent(new AnimationEvent { time = float.Parse(e[0], System.Globalization.CultureInfo.InvariantCulture), functionName = e[1] });
		}
		return clip;
	}

	/// <summary>An Animation holding the clips; the first is the default one.</summary>
	public static Animation Anim(GameObject go, bool autoPlay, params object[] clips)
	{
		Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (object o in clips)
		{
			AnimationClip clip = o as AnimationClip ?? Clip((string)o);
			a.AddClip(clip, clip.name);
			if (a.clip == null) a.clip = clip;
		}
		a.playAutomatically = autoPlay;
		return a;
	}

	// ---- assets ----------------------------------------------------------------------------------

	public static Sprite Spr(string name) { return new Sprite(name); }

	public static Material Mat(string name)
	{
		Material m = new Material { name = name };
		m.SetColor("_RimColor", Color.white);
		m.SetColor("_TintColor", Color.white);
		return m;
	}

	public static Sprite[] Sprites(IEnumerable<string> names) { return names.Select(Spr).ToArray(); }

	// ---- the reflection pass ---------------------------------------------------------------------

	/// <summary>Fields left null on purpose: the code assigns them and tests them against null.</summary>
	public static readonly HashSet<string> Skip = new HashSet<string> {
		"ActionsManager.selected_GO", "BarnController.barn_status", "FieldController.field_status", "ShopSlot.gameobject_slot",
		"TimeStatusController.parent_GO", "EnemyStatusController.enemy_controller", "Character.break_rock", "Character.cam1",
		"Character.cam2", "LakeController.canvas_gradient", "ShopGUI.seller_inventory_slots", "CampfireController.my_build_controller",
	};

	/// <summary>Minimum array lengths, as the code indexes them.</summary>
	public static readonly Dictionary<string, int> MinLen = new Dictionary<string, int> {
		{ "MainGUI.Arco_emotions", 3 }, { "MainGUI.tool_sprites", 9 }, { "MainGUI.spell_sprites", 4 }, { "MainGUI.Merchant_sprites", 8 },
		{ "ShopGUI.Merchant_sprite", 4 }, { "ShopGUI.Client_sprite", 4 }, { "SeedsGUI.icons", 8 }, { "SeedsGUI.seeds_names", 8 },
		{ "SeedsTreeGUI.seeds_names", 7 }, { "GardenGUI.seeds_names", 3 }, { "OrdersGUI.icons_dish", 3 }, { "OrdersGUI.cnt_dish", 3 },
		{ "MineGUI.cnt", 8 }, { "PrayerGUI.prayers_mat1", 3 }, { "PrayerGUI.prayers_mat2", 3 }, { "PrayerGUI.prayers_title", 3 },
		{ "PrayerGUI.prayers_icons", 3 }, { "EnemyController.mat_levels", 4 }, { "AnimalController.mat_levels", 4 },
		{ "BarnController.sheeps", 3 }, { "FieldController.crop_null", 7 },
	};

	/// <summary>Sprite names by field (the code reads sprite.name back as an item key).</summary>
	public static readonly Dictionary<string, string[]> SpriteNames = new Dictionary<string, string[]>();

	/// <summary>Components a fresh GameObject field needs, by field name.</summary>
	public static readonly Dictionary<string, Type[]> FieldComps = new Dictionary<string, Type[]> {
		{ "character_mesh", new[] { typeof(Renderer) } }, { "enemy_mesh", new[] { typeof(Renderer) } }, { "animal_mesh", new[] { typeof(Renderer) } },
		{ "field", new[] { typeof(Renderer) } }, { "poison_cloud", new[] { typeof(ParticleSystem) } }, { "flamme", new[] { typeof(ParticleSystem) } },
		{ "Tool_btn", new[] { typeof(Button) } }, { "btn1", new[] { typeof(Button) } }, { "btn2", new[] { typeof(Button) } },
		{ "btn3", new[] { typeof(Button) } }, { "btn4", new[] { typeof(Button) } }, { "order_btn", new[] { typeof(Button) } },
		{ "end_prayer_btn", new[] { typeof(Button) } }, { "effect", new[] { typeof(ParticleSystem) } },
	};

	static readonly Assembly game = typeof(MainActivity).Assembly;
	static readonly Assembly engine = typeof(GameObject).Assembly;

	/// <summary>Gives every unset reference field of the game's components a fresh object of its type.</summary>
	public static void Fill(IEnumerable<GameObject> roots)
	{
		Queue<GameObject> todo = new Queue<GameObject>(roots);
		while (todo.Count > 0)
		{
			GameObject go = todo.Dequeue();
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (mb != null && mb.GetType().Assembly == game) FillFields(mb);
			for (int i = 0; i < go.transform.childCount; i++) todo.Enqueue(go.transform.GetChild(i).gameObject);
		}
	}

	static void FillFields(MonoBehaviour mb)
	{
		for (Type ty = mb.GetType(); ty != null && ty.Assembly == game; ty = ty.BaseType)
			foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
				string key = mb.GetType().Name + "." + f.Name;
				if (Skip.Contains(key) || Skip.Contains(ty.Name + "." + f.Name)) continue;
				Type ft = f.FieldType;
				if (ft.IsArray && Fillable(ft.GetElementType()))
				{
					Array arr = (Array)f.GetValue(mb);
					int n = Math.Max(arr == null ? 0 : arr.Length, MinLen.TryGetValue(key, out int m) ? m : 0);
					SpriteNames.TryGetValue(key, out string[] names);
					if (names != null) n = Math.Max(n, names.Length);
					Array full = Array.CreateInstance(ft.GetElementType(), n);
					if (arr != null) Array.Copy(arr, full, arr.Length);
					for (int i = 0; i < n; i++)
						if (full.GetValue(i) == null || full.GetValue(i).Equals(null))
							full.SetValue(Fresh(ft.GetElementType(), mb.gameObject, names != null && i < names.Length ? names[i] : f.Name + i), i);
					f.SetValue(mb, full);
				}
				else if (Fillable(ft))
				{
					object v = f.GetValue(mb);
					if (v == null || v.Equals(null)) f.SetValue(mb, Fresh(ft, mb.gameObject, f.Name));
				}
			}
	}

	static bool Fillable(Type t)
	{
		return t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(Material)
			|| (typeof(Component).IsAssignableFrom(t) && t.Assembly == engine && (t.Namespace ?? "").StartsWith("UnityEngine"));
	}

	static object Fresh(Type t, GameObject owner, string name)
	{
		if (t == typeof(Sprite)) return Spr(name);
		if (t == typeof(Material)) return Mat(name);
		bool ui = IsUi(owner) || t == typeof(RectTransform) || typeof(Graphic).IsAssignableFrom(t) || t == typeof(Button)
			|| t == typeof(CanvasGroup) || t == typeof(GridLayoutGroup);
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		if (FieldComps.TryGetValue(name, out Type[] extra)) foreach (Type e in extra) Add(go, e);
		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform) || t == typeof(RectTransform)) return go.transform;
		if (t.IsAbstract) t = engine.GetTypes().First(x => t.IsAssignableFrom(x) && !x.IsAbstract);
		return Get(go, t) ?? Add(go, t);
	}
}

/// <summary>Plain vector maths the host needs (world centre of a collider, angles).</summary>
public static class Geometry
{
	public static Vector3 Centre(Collider c)
	{
		if (c is BoxCollider b) return c.transform.TransformPoint(b.center);
		if (c is SphereCollider s) return c.transform.TransformPoint(s.center);
		return c.transform.position;
	}

	public static float Wrap(float deg) { deg %= 360f; return deg > 180f ? deg - 360f : deg < -180f ? deg + 360f : deg; }
}
