/*
 * Runs the capsule's order timer, lets the selected character open the order panel, and handles
 * delivery and the reward that follows. Elapsed order time is kept in order_time, saved to prefs
 * on pause or quit, and reloaded in Start, so a countdown continues across sessions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CapsuleController : MonoBehaviour 
{
	public OrdersGUI orders_GUI;
	float order_time;
	public CapsuleAnimation capsule_animation;
	public float change_state_time;
	void Start () 
	{
		if(AppPlayerPrefs.getValue("Capsule_enabled", AppPlayerPrefs.PARAM_TYPE.INT)=="1") 
		{
			if(orders_GUI.order_enabled) 
			{
				// The remaining wait is the full order time minus the elapsed time, clamped to the
				// full range. With 60 per dish, 3 dishes and 100 seconds elapsed it waits 80; past
				// 180 it waits 0, and TimeOver fires at once if the order is still enabled.
				order_time=int.Parse(AppPlayerPrefs.getValue("order_time", AppPlayerPrefs.PARAM_TYPE.INT));
				order_time+=MainActivity.getInstance().last_ini_seconds;
				StartCoroutine(waitToReady(Mathf.Clamp(Params.ORDER_TIME_FOR_DISH*orders_GUI.n_dishes-order_time,0.0f,Params.ORDER_TIME_FOR_DISH*orders_GUI.n_dishes)));
			}
			this.gameObject.SetActive(true);
		}else{
			this.gameObject.SetActive(false);
		}
	}


	public void enableCapsule(){
		this.gameObject.SetActive(true);
		AppPlayerPrefs.recordValue("Capsule_enabled","1", AppPlayerPrefs.PARAM_TYPE.INT);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert,0.0f,false,0.2f);
	}

	void OnApplicationQuit(){
		// The value is cast to int, so fractional seconds are dropped on save.
		AppPlayerPrefs.recordValue("order_time",((int)order_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
	}
	void OnApplicationPause(bool b_pause){
		if(b_pause)
			AppPlayerPrefs.recordValue("order_time",((int)order_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
	}
	
	public void StartOrder(){
		order_time=0;
		StartCoroutine(waitToReady(Params.ORDER_TIME_FOR_DISH*orders_GUI.n_dishes));
	}

	public void SendOrder(){
		for (int i = 0; i < orders_GUI.n_dishes; i++) {
			MainActivity.getInstance().removeNumObject(orders_GUI.key_dishes[i],1,true);
		}
		// The capsule takes off only if its fire is not toggled on.
		if(!capsule_animation.b_fire){
			capsule_animation.TakeOffSpaceShip();
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.name=="Character" && MainActivity.getInstance().actions_manager.selected_GO==this.gameObject && MainActivity.getInstance().actions_manager.b_character_selected){
			if(orders_GUI.order_enabled){
				orders_GUI.show();
			}else{
				MainActivity.getInstance().TypeTextMessage(Language.Get("no_order","Arco_dialog"),0,0);
			}
			
		}
	}

	IEnumerator waitToReady(float time_to_ready){
		float ini_time=Time.time;
		// The loop stops early if the order is disabled. change_state_time holds the seconds left,
		// and order_time grows by each frame's duration.
		while (Time.time-ini_time<time_to_ready && orders_GUI.order_enabled) {
			float frame_time=Time.time;
			change_state_time=time_to_ready-(Time.time-ini_time);
			yield return new WaitForEndOfFrame();
			order_time+=Time.time-frame_time;
		}
		if(orders_GUI.order_enabled){
			orders_GUI.TimeOver();
		}
	}

	public void orderGiven(){
		if(orders_GUI.id_client==1){
			MainActivity.getInstance().enableCraftRecipe("Tuck");
		}else if(orders_GUI.id_client==2){
			MainActivity.getInstance().enableCraftRecipe("Thigh");
		}else if(orders_GUI.id_client==3){
			MainActivity.getInstance().enableCraftRecipe("Sushi");
		}
		// Passes id_client+4 as the last argument; a recipe is unlocked above only for clients 1
		// to 3.
		MainActivity.getInstance().TypeTextMessage(Language.Get("Client"+orders_GUI.id_client+"_order_given","Arco_dialog"),0,orders_GUI.id_client+4);
		orders_GUI.IncreaseNumOrders();
		orders_GUI.newOrder();
		StartCoroutine(waitForReward());
	}

	IEnumerator waitForReward(){
		yield return new WaitForSeconds(5.0f);
		MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.ORDER_REWARD);
		yield return new WaitForSeconds(5.0f);
		// Grants one fifth of the experience between the current and next level, using integer
		// division: if they are 100 and 600, it adds 100.
		int base_exp=Params.calculateExp(MainActivity.getInstance().getNumObject("LEVEL"));
		int exp_next_level=Params.calculateExp(MainActivity.getInstance().getNumObject("LEVEL")+1)-base_exp;
		Params.increaseExp(exp_next_level/5);
	}

}
