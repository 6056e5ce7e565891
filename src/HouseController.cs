/*
 * Shows the oven from the Oven_enabled flag, and opens the craft or upgrade GUI when the character
 * reaches the selected house.
 */
using UnityEngine;

public class HouseController : MonoBehaviour {
	public GameObject oven;
	// Use this for initialization
	void Start () {
		updateOven();
	}
	
	void OnTriggerEnter(Collider col){
		// The bucket tool does nothing here. For any other tool the character stops, and the
		// hammer opens the upgrade action while other tools open crafting.
		if(col.gameObject.name=="Character" && MainActivity.getInstance().actions_manager.selected_GO == gameObject && MainActivity.getInstance().tool_selected != (int)ToolsGUI.TOOLS.TOOL_BUCKET){
			col.gameObject.GetComponent<Character>().stopCharacter();
			if(MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER){
				MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.UPDATE);
			}else{
				MainActivity.getInstance().Craft_GUI.show();
				// Clears the selection after crafting opens, so entering the trigger again does
				// nothing until the house is selected again.
				MainActivity.getInstance().actions_manager.selected_GO = null;
			}

		}
	}

	public void updateOven(){
		if(AppPlayerPrefs.getValue("Oven_enabled",AppPlayerPrefs.PARAM_TYPE.INT) == "1"){
			oven.SetActive(true);
		}else{
			oven.SetActive(false);
		}
	}

	public void enableOven(){
		AppPlayerPrefs.recordValue("Oven_enabled","1",AppPlayerPrefs.PARAM_TYPE.INT);
		oven.SetActive(true);
	}
	
}
