// Stand-in for the LeanTween tween plug-in: value, move, moveX and scale tweens, run each frame on the engine's clock.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInBounce, easeInOutQuad, easeInOutSine, easeOutCubic, easeOutElastic, easeOutSine, easeSpring }

public static class LeanTween {

	private static List<LTDescr> tweens = new List<LTDescr>();
	private static LeanTweenUpdater updater;
	private static int last_id;

	public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time) {
		return add(go, time, null, r => callback(lerp(from, to, r)));
	}

	public static LTDescr move(RectTransform rect, Vector2 to, float time) {
		Vector2 from = Vector2.zero;
		return add(rect, time, () => from = rect.anchoredPosition,
			r => rect.anchoredPosition = new Vector2(lerp(from.x, to.x, r), lerp(from.y, to.y, r)));
	}

	public static LTDescr moveX(RectTransform rect, float to, float time) {
		float from = 0f;
		return add(rect, time, () => from = rect.anchoredPosition.x,
			r => rect.anchoredPosition = new Vector2(lerp(from, to, r), rect.anchoredPosition.y));
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time) {
		Vector3 from = Vector3.zero;
		return add(go, time, () => from = go.transform.localScale,
			r => go.transform.localScale = new Vector3(lerp(from.x, to.x, r), lerp(from.y, to.y, r), lerp(from.z, to.z, r)));
	}

	// A cancelled tween stops where it is and never completes; 0 or an unknown id does nothing.
	public static void cancel(int id) {
		LTDescr tween = tweens.Find(t => t.id == id);
		if (tween != null) {
			tween.cancelled = true;
			tweens.Remove(tween);
		}
	}

	public static void cancelAll() {
		foreach (LTDescr tween in tweens) {
			tween.cancelled = true;
		}
		tweens.Clear();
	}

	public static void pause(int id) {
		LTDescr tween = tweens.Find(t => t.id == id);
		if (tween != null) {
			tween.paused = true;
		}
	}

	private static float lerp(float from, float to, float r) {
		return from + (to - from) * r;
	}

	private static LTDescr add(UnityEngine.Object target, float time, Action begin, Action<float> set) {
		// The updater lives on its own object; when the engine has destroyed it (a reset), the
		// tweens it was running go with it.
		if (updater == null) {
			tweens.Clear();
			GameObject go = new GameObject("LeanTween");
			GameObject.DontDestroyOnLoad(go);
			updater = go.AddComponent<LeanTweenUpdater>();
		}
		LTDescr tween = new LTDescr(++last_id, target, time, begin, set);
		tweens.Add(tween);
		return tween;
	}

	internal static void update(float dt) {
		foreach (LTDescr tween in tweens.ToArray()) {
			if (tween.cancelled) {
				continue;
			}
			bool done;
			try {
				done = tween.tick(dt);
			} catch (Exception e) {
				Debug.LogError("LeanTween: tween " + tween.id + " stopped: " + e.GetType().Name + ": " + e.Message);
				done = true;
			}
			if (!done) {
				continue;
			}
			tweens.Remove(tween);
			if (tween.finished && tween.onComplete != null) {
				try {
					tween.onComplete();
				} catch (Exception e) {
					Debug.LogError("LeanTween: onComplete of tween " + tween.id + " failed: " + e.GetType().Name + ": " + e.Message);
				}
			}
		}
	}
}

// Runs the tweens each frame; a timeScale of 0 freezes them.
internal class LeanTweenUpdater : MonoBehaviour {
	void Update() {
		LeanTween.update(Time.deltaTime);
	}
}

public class LTDescr {

	private const float EPSILON = 0.0001f;

	public readonly int id;
	private UnityEngine.Object target;
	private float time;
	private float delay;
	private float passed;
	private LeanTweenType ease;
	private Action begin;
	private Action<float> set;
	// Legs still to run (one leg is one way); -1 runs for ever.
	private int legs = 1;
	private bool ping_pong;
	private bool back;
	private bool started;
	internal bool paused;
	internal bool cancelled;
	internal bool finished;
	internal Action onComplete;

	internal LTDescr(int id, UnityEngine.Object target, float time, Action begin, Action<float> set) {
		this.id = id;
		this.target = target;
		this.time = Math.Max(time, EPSILON);
		this.begin = begin;
		this.set = set;
	}

	public int uniqueId {
		get { return id; }
	}

	public LTDescr setDelay(float delay) {
		this.delay = delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease) {
		this.ease = ease;
		return this;
	}

	// There and back `loops` times; no argument or -1 for ever.
	public LTDescr setLoopPingPong(int loops = -1) {
		ping_pong = true;
		legs = loops > 0 ? loops * 2 : -1;
		return this;
	}

	// Counts legs: after setLoopPingPong, 2 is one there-and-back.
	public LTDescr setLoopCount(int loops) {
		legs = loops > 0 ? loops : -1;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete) {
		this.onComplete = onComplete;
		return this;
	}

	// True when the tween is over: finished, or its target destroyed (dropped without completing).
	internal bool tick(float dt) {
		if (target == null) {
			return true;
		}
		if (paused) {
			return false;
		}
		if (!started) {
			delay -= dt;
			if (delay > EPSILON) {
				return false;
			}
			// The start values are taken, and the from value applied, once the delay is over.
			started = true;
			if (begin != null) {
				begin();
			}
			set(0f);
			dt = Math.Max(0f, -delay);
		}
		passed += dt;
		while (passed + EPSILON >= time) {
			if (legs > 0 && --legs == 0) {
				set(curve(back ? 0f : 1f));
				finished = true;
				return true;
			}
			passed = Math.Max(0f, passed - time);
			back = ping_pong && !back;
		}
		set(curve(back ? 1f - passed / time : passed / time));
		return false;
	}

	private float curve(float t) {
		switch (ease) {
			case LeanTweenType.easeInBounce:
				return 1f - bounceOut(1f - t);
			case LeanTweenType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case LeanTweenType.easeInOutSine:
				return (float)(1.0 - Math.Cos(Math.PI * t)) / 2f;
			case LeanTweenType.easeOutCubic:
				return 1f - (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeOutElastic:
				return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			case LeanTweenType.easeOutSine:
				return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeSpring:
				return (float)((Math.Sin(t * Math.PI * (0.2 + 2.5 * t * t * t)) * Math.Pow(1 - t, 2.2) + t) * (1 + 1.2 * (1 - t)));
			default:
				return t;
		}
	}

	private static float bounceOut(float t) {
		if (t < 1f / 2.75f) {
			return 7.5625f * t * t;
		}
		float shift = t < 2f / 2.75f ? 1.5f : t < 2.5f / 2.75f ? 2.25f : 2.625f;
		float top = t < 2f / 2.75f ? 0.75f : t < 2.5f / 2.75f ? 0.9375f : 0.984375f;
		t -= shift / 2.75f;
		return 7.5625f * t * t + top;
	}
}
