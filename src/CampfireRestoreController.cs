/*
 * Heals the character while the linked campfire is lit and no enemies remain, starting either on
 * entering the trigger or when the fire is lit. Leaving the trigger stops healing, and if enemies
 * are present a message is shown instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CampfireRestoreController : MonoBehaviour 
{
	public CampfireController campfire_controller;
	public int level=1;
	void OnTriggerEnter(Collider col){
		if(campfire_controller.b_is_fire && col.gameObject.name=="Character"){
			if(MainActivity.getInstance().enemies_manager.enemies_controllers.Count==0){
				Debug.Log("Cure  "+col.gameObject.name);
				StartCoroutine(cureCharacter(col.GetComponent<Character>()));
			}else{
				MainActivity.getInstance().TypeTextMessage(Language.Get("no_campfire","Arco_dialog"),1,0);
			}
		}
	}

	public void IniCure(){
		if(MainActivity.getInstance().enemies_manager.enemies_controllers.Count==0){
			StartCoroutine(cureCharacter(MainActivity.getInstance().actions_manager.character_movement));
			// The "Campfire_first" counter makes this hint appear only the first time the fire
			// heals.
			if(MainActivity.getInstance().getNumObject("Campfire_first")==0){
				MainActivity.getInstance().TypeTextMessage(Language.Get("campfire_restore","Arco_dialog"),2,0);
				MainActivity.getInstance().setNumObject("Campfire_first",1);
			}
		}else{
			MainActivity.getInstance().TypeTextMessage(Language.Get("no_campfire","Arco_dialog"),1,0);
		}
	}

	/// <summary>
	/// Heals 5 × level² every 3 seconds until the fire goes out: 5 at level 1, 20 at level 2, 45 at
	/// level 3. The wish bonus is counted once per start.
	/// </summary>
	IEnumerator cureCharacter(Character character){
		WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,1,1);
		while(this.campfire_controller.b_is_fire){
			character.cureCharacter(5*level*level);
			yield return new WaitForSeconds(3.0f);
		}
	}

	void OnTriggerExit(Collider col){
		if(col.gameObject.name=="Character"){
			this.StopAllCoroutines();
		}
	}
}
