/*
 * Shows or hides the garden from the Garden_enabled flag, and enableGarden turns it on, stores the
 * flag and plays the alert sound.
 */
using UnityEngine;

public class GardenController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Any value other than "1" hides the garden.
		if(AppPlayerPrefs.getValue("Garden_enabled",AppPlayerPrefs.PARAM_TYPE.INT) == "1"){
			gameObject.SetActive(true);
		}else{
			gameObject.SetActive(false);
		}
	}

	public void enableGarden(){
		gameObject.SetActive(true);
		AppPlayerPrefs.recordValue("Garden_enabled","1",AppPlayerPrefs.PARAM_TYPE.INT);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert,0,false,0.2f);
	}
}
