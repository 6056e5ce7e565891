/*
 * Restores and records the statue's unlocked state and the active prayer, and lights the flame in
 * the prayer's colour.
 */
using UnityEngine;

public class StatueController : MonoBehaviour
{
	public GameObject flamme;
	public Color[] prayers_colors = new Color[3];
	/// <summary>
	/// The 1-based id of the prayer in play, as PrayerGUI reads it; it is saved as the index (id
	/// minus 1). -1 means no prayer is active.
	/// </summary>
	public int current_prayer = -1;

	// Use this for initialization
	void Start ()
	{
		// A saved value other than "1" hides the statue.
		if(AppPlayerPrefs.getValue("Statue_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1") {
						
			current_prayer = int.Parse(AppPlayerPrefs.getValue("current_prayer", AppPlayerPrefs.PARAM_TYPE.INT));

						gameObject.SetActive (true);

						// Saved values below 0 or above the colour count are reset to no prayer.
						if (current_prayer < 0 || current_prayer > prayers_colors.Length) {
								current_prayer = -1;
						}

						if (current_prayer != -1) {

							// The save holds the index, so 1 is added to get the id back.
							iniPray(current_prayer + 1);
						}
				} else {

						gameObject.SetActive (false);	
				}
	}

	public void enableStatue() {
	
		gameObject.SetActive (true);
		AppPlayerPrefs.recordValue("Statue_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
		// A newly enabled statue starts with no prayer.
		AppPlayerPrefs.recordValue("current_prayer", "-1", AppPlayerPrefs.PARAM_TYPE.INT);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0f,false, 0.2f);
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.name == "Character"
			&& MainActivity.getInstance().actions_manager.selected_GO == this.gameObject) {

			MainActivity.getInstance().Prayer_GUI.show();
			MainActivity.getInstance().actions_manager.selected_GO = null;
		}
	}

	public void iniPray(int id_pray)
	{
		current_prayer = id_pray;

		flamme.SetActive (true);
		// Id 2 takes colour index 1; ids start at 1.
		flamme.GetComponent<ParticleSystem> ().startColor = prayers_colors [id_pray - 1];

		Params.pray (id_pray);
		AppPlayerPrefs.recordValue("current_prayer", (id_pray - 1).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
	}

	public void endPray()
	{
		current_prayer = -1;
		flamme.SetActive (false);
		// Params.pray gets -1 to end the prayer.
		Params.pray (-1);
		AppPlayerPrefs.recordValue("current_prayer", "-1", AppPlayerPrefs.PARAM_TYPE.INT);
	}
}
