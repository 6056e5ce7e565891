using UnityEngine;

/// <summary>
/// Base of the long-lived singletons (MainActivity, SoundManagerActivity...): a state that init()
/// and finish() move between opened and closed, and a host object that survives scene loads.
/// </summary>
public class Activity : MonoBehaviour {

	public enum State { NONE, OPENING, OPENED, CLOSING, CLOSED, ERROR }

	public enum Condition { CONDITION_NONE }

	// Every activity starts unopened; ActivityManager.register opens it through init().
	protected State _state = State.NONE;
	protected Condition _condition = Condition.CONDITION_NONE;

	public State setState {
		set { _state = value; }
	}

	public State state {
		get { return _state; }
	}

	// Nothing sets another condition, so drag and pinch in Visor3DActivity always pass this check.
	public Condition condition {
		get { return _condition; }
	}

	public virtual bool init() {
		return true;
	}

	public virtual bool finish() {
		return true;
	}

	/// <summary>
	/// Keeps the activity's object across scene loads, like the rest of its singleton.
	/// </summary>
	public static void moveToActivitiesGroup(Activity activity) {
		DontDestroyOnLoad(activity.gameObject);
	}
}
