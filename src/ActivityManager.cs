using System.Collections.Generic;

/// <summary>
/// Opens every activity that registers with it. Activities on the exception list are only
/// recorded: nothing in the game closes activities in bulk.
/// </summary>
public class ActivityManager {

	protected static ActivityManager _instance;
	private List<Activity> exception_list = new List<Activity>();

	public static ActivityManager getInstance() {
		if(_instance == null) {
			_instance = new ActivityManager();
		}
		return _instance;
	}

	/// <summary>
	/// Nothing else calls init(), so this is where an activity becomes OPENED.
	/// </summary>
	public void register(Activity activity) {
		activity.init();
	}

	public void addActivityToExceptionList(Activity activity) {
		// Activities destroyed with their objects are dropped before the new one is added.
		exception_list.RemoveAll(a => a == null);
		exception_list.Add(activity);
	}
}
