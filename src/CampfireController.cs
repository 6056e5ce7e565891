/*
 * Switches the campfire's fire visuals and lit flag, and starts healing through whichever restore
 * child is active when the fire is lit. When the selected character walks in, it offers the
 * upgrade or light action depending on the tool held.
 */
using UnityEngine;

public class CampfireController : MonoBehaviour 
{
	public bool b_is_fire=false;
	public GameObject fire1;
	public GameObject fire2;
	public GameObject bonfire2;
	public BuildController my_build_controller;

	public void TurnOnCampFire(){
		fire1.SetActive(true);
		fire2.SetActive(true);
		bonfire2.SetActive(true);
		b_is_fire=true;
		// Child 0 is used when it is active, otherwise child 1; only that child's restore zone
		// starts healing.
		if(this.transform.GetChild(0).gameObject.activeSelf){
			this.transform.GetChild(0).GetComponent<CampfireRestoreController>().IniCure();
		}
		else{
			this.transform.GetChild(1).GetComponent<CampfireRestoreController>().IniCure();
		}
	}

	public void TurnOffCampFire(){
		fire1.SetActive(false);
		fire2.SetActive(false);
		bonfire2.SetActive(false);
		b_is_fire=false;
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.torch_off,0.0f,false,0.2f);
	}

	/// <summary>
	/// Every campfire starts unlit, and this call also plays the torch-off sound.
	/// </summary>
	void Start () {
		TurnOffCampFire();
	}
	void OnTriggerEnter(Collider col){
		if(col.gameObject.name=="Character" && MainActivity.getInstance().actions_manager.selected_GO==this.gameObject){
			if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_HAMMER){
				MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.UPDATE);
			}else if(!b_is_fire && MainActivity.getInstance().tool_selected!=(int)ToolsGUI.TOOLS.TOOL_SWORD){ 
				MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.TURN_ON_FIRECAMP);
			}
		}
	}
}
