// Stand-in for the Google Analytics plug-in: every hit is written to the log instead of being sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {

	/// <summary>
	/// Unlike the plug-in, which starts a session with the analytics service, this only writes a
	/// log line.
	/// </summary>
	public void StartSession() {
		Debug.Log("Analytics: session started");
	}

	public void StopSession() {
		Debug.Log("Analytics: session stopped");
	}

	public void LogScreen(string screen) {
		Debug.Log("Analytics: screen " + screen);
	}

	public void LogEvent(EventHitBuilder hit) {
		Debug.Log("Analytics: event " + hit);
	}
}

public class EventHitBuilder {

	private string category = string.Empty;
	private string action = string.Empty;
	private string label = string.Empty;
	private long value;

	public EventHitBuilder SetEventCategory(string category) {
		this.category = category;
		return this;
	}

	public EventHitBuilder SetEventAction(string action) {
		this.action = action;
		return this;
	}

	public EventHitBuilder SetEventLabel(string label) {
		this.label = label;
		return this;
	}

	public EventHitBuilder SetEventValue(long value) {
		this.value = value;
		return this;
	}

	public override string ToString() {
		return category + " / " + action + " / " + label + " / " + value;
	}
}
