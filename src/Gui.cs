using UnityEngine;

/// <summary>
/// Base of every panel: hide() switches off the panel's parts but keeps its own object active, so
/// a hidden panel can still be found by path and run coroutines; show() switches the parts on again.
/// </summary>
public class Gui : MonoBehaviour {

	public bool is_visible;

	public virtual void show() {
		is_visible = true;
		setParts(true);
	}

	public virtual void hide() {
		is_visible = false;
		setParts(false);
	}

	// Only the direct children; a panel switches its own sub-parts off after base.show().
	private void setParts(bool active) {
		foreach (Transform part in transform) {
			part.gameObject.SetActive(active);
		}
	}
}
