/*
 * Runs one farm field through a crop cycle of EMPTY, PLANT, GROWING and COLLECT, with LOST for
 * burned or infected crops, and keeps it in AppPlayerPrefs under keys built from id_field. Start
 * restores the level, crop type, infection and state, and adds MainActivity's last_ini_seconds to
 * the saved crop age, so a field can skip phases it would have passed. changeStateTo is the one
 * place that swaps materials, crop models and border colour and records the state. For PLANT and
 * GROWING it starts waitNextPhase, which counts crop_age and calls changeStateTo for the next
 * phase. Burning, water and infection come in through triggers and public calls and change the
 * same fields that coroutine reads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FieldController : MonoBehaviour, ITouchableObject {

	public SeedsGUI seeds_GUI;
	/// <summary>
	/// Saved as its int value, so the order of these members decides how a stored state is read
	/// back in Start.
	/// </summary>
	public enum FIELD_STATE {EMPTY, PLANT, GROWING, COLLECT,LOST};
	public Material empty_material,crop_material,burn_material;
	/// <summary>
	/// Anchor points that crop models are parented under and destroyed from. At level 1 or 2 only
	/// the odd indices get a model (1, 3 and 5 for seven anchors); from level 3 on, every anchor
	/// does.
	/// </summary>
	public GameObject[] crop_null = new GameObject[7];
	public Image icon,border;
	public string crop_type = "Corn";
	public int field_level = 1;
	public int id_field = 1;
	public GameObject field,fences1,fences2,water,field_particle,fly;
	public bool b_infected;
	private GameObject CombatGUI;
	public FIELD_STATE field_state;
	private bool b_water_power;
	/// <summary>
	/// crop_age is seconds since planting, water bonus included. growing_time is the length of one
	/// phase in seconds, already divided by field_level. PLANT ends when crop_age reaches
	/// growing_time and GROWING when it reaches twice that.
	/// </summary>
	private float crop_age,growing_time;
	/// <summary>
	/// The TimeStatus panel made by TouchAction; waitNextPhase writes the countdown into it while
	/// it exists.
	/// </summary>
	public GameObject field_status;
	private float change_state_time;
	/// <summary>
	/// Extra seconds added to the timer and to crop_age per real second while b_water_power is on,
	/// so water makes the crop grow eleven times as fast.
	/// </summary>
	private float water_power_speed = 10;

	
	// Use this for initialization
	void Start () {
		fly.SetActive(false);
		seeds_GUI = GameObject.Find("/Canvas/SeedsGUI").GetComponent<SeedsGUI>();
		// A stored level of "0" is read as level 1; any other value is parsed as the level.
		if(AppPlayerPrefs.getValue("build_"+GetComponent<BuildController>().id_build+"_level",AppPlayerPrefs.PARAM_TYPE.INT)=="0"){
			setLevel(1);
		}else{
			setLevel(int.Parse(AppPlayerPrefs.getValue("build_"+GetComponent<BuildController>().id_build+"_level",AppPlayerPrefs.PARAM_TYPE.INT)));
		}
		crop_type = AppPlayerPrefs.getValue("field_"+id_field+"_crop_type",AppPlayerPrefs.PARAM_TYPE.STRING);
		setFieldIcon();
		// Infection is restored before the state. infectField only jumps to LOST when field_state
		// is already COLLECT, so a restored COLLECT field is turned LOST by the infection check
		// inside changeStateTo instead.
		if(AppPlayerPrefs.getValue("field_"+id_field+"_infected",AppPlayerPrefs.PARAM_TYPE.INT)=="1"){
			MainActivity.getInstance().infect_advice.SetActive(true);
			infectField();
		}
		FIELD_STATE new_field_state = (FIELD_STATE)int.Parse(AppPlayerPrefs.getValue("field_"+id_field+"_state",AppPlayerPrefs.PARAM_TYPE.INT));
		
		if(new_field_state==FIELD_STATE.PLANT||new_field_state==FIELD_STATE.GROWING){
			// Offline catch-up: with growing_time 60, a PLANT field saved at age 50 with 80
			// seconds added reaches 130, which is over 120, so it opens straight in COLLECT. The
			// remaining waits in changeStateTo are worked out from this larger age.
			crop_age = int.Parse(AppPlayerPrefs.getValue("field_"+id_field+"_age",AppPlayerPrefs.PARAM_TYPE.INT));
			crop_age += MainActivity.getInstance().last_ini_seconds;
			// Needs crop_type and field_level, both of which are already set above.
			setGrowingTime();
			if(new_field_state==FIELD_STATE.PLANT){
				if(crop_age>2*growing_time){
					new_field_state = FIELD_STATE.COLLECT;
				}else if(crop_age>growing_time){
					new_field_state = FIELD_STATE.GROWING;
				}
			}else if(new_field_state==FIELD_STATE.GROWING){
				if(crop_age>2*growing_time){
					new_field_state = FIELD_STATE.COLLECT;
				}
			}
		}
		changeStateTo(new_field_state);
	}

	void OnApplicationQuit(){
		// Only the age is saved here; the state is saved by every changeStateTo call.
		AppPlayerPrefs.recordValue("field_"+id_field+"_age",((int)crop_age).ToString(),AppPlayerPrefs.PARAM_TYPE.INT);
	}

	void OnApplicationPause(bool b_pause){
		if(b_pause){
			AppPlayerPrefs.recordValue("field_"+id_field+"_age",((int)crop_age).ToString(),AppPlayerPrefs.PARAM_TYPE.INT);
		}
	}

	/// <summary>
	/// Hides all upgrade parts, then shows them by level: fences1 from level 2, fences2 from level
	/// 3, and water from level 4. So level 3 shows both fences but no water. field_level also sets
	/// the crop count and divides the growing time.
	/// </summary>
	public void setLevel(int id_level){
		field_level = id_level;
		field.SetActive(true);
		fences1.SetActive(false);
		fences2.SetActive(false);
		water.SetActive(false);
		if(field_level>=2){
			fences1.SetActive(true);
		}
		if(field_level>=3){
			fences2.SetActive(true);
		}
		if(field_level>=4){
			water.SetActive(true);
		}
				
	}


	public void TouchAction(){
		Debug.Log("Touch field");
		// Makes the countdown panel only once, and only while a crop is timing. The panel gets
		// border as parent_GO and an offset of 20 on y, and waitNextPhase fills in its text.
		if(field_status==null){
			if(field_state==FIELD_STATE.PLANT||field_state==FIELD_STATE.GROWING){
				if(CombatGUI==null){
					CombatGUI = GameObject.Find("/Canvas/CombatGUI");
				}
				field_status = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("TimeStatus"));
				field_status.transform.SetParent(CombatGUI.transform);
				field_status.GetComponent<TimeStatusController>().parent_GO = border.gameObject;
				field_status.GetComponent<TimeStatusController>().offset = new Vector3(0,20,0);
			}
		}
	}
	/// <summary>
	/// Picks the base time by crop name and divides it by field_level, so a base of 120 seconds
	/// gives 60 at level 2 and 30 at level 4.
	/// </summary>
	void setGrowingTime(){
		if(crop_type=="Wheat"||crop_type=="Gabbage"){
			growing_time = Params.FIELD_GROWING_TIME1;
		}else if(crop_type=="Carrot"||crop_type=="Cotton"){
			growing_time = Params.FIELD_GROWING_TIME2;
		}else if(crop_type=="Pumpkin"||crop_type=="Corn"){
			growing_time = Params.FIELD_GROWING_TIME3;
		}else if(crop_type=="Sunflower"||crop_type=="Watermelon"){
			growing_time = Params.FIELD_GROWING_TIME4;
		}
		growing_time = growing_time / field_level;
	}

	/// <summary>
	/// Harvest size is 3 at levels 1 and 2, and 6 from level 3 on.
	/// </summary>
	public int getNumCrops(){
		if(field_level>2){
			return 6;
		}else{
			return 3;
		}
	}

	public void changeStateTo(FIELD_STATE new_field_state) {
		// A harvest happens only on the COLLECT to EMPTY step, so this check must run before
		// field_state is overwritten. An infected field yields nothing and only logs.
		if(field_state==FIELD_STATE.COLLECT && new_field_state == FIELD_STATE.EMPTY){
			if(!b_infected){
				MainActivity.getInstance().addNumObject(crop_type,getNumCrops(),true);
				Analytics.GetInstance().SendEvent("Field","Get crop "+crop_type);
			}else{
				Debug.Log("NO SE RECOGIÓ COSECHA PORQUE LA PLAGA HA ATACADO LOS CULTIVOS");
			}
		}
		// The particle shows when a field is cleared and is turned off again when it is planted.
		if(new_field_state==FIELD_STATE.EMPTY&&field_state!=FIELD_STATE.EMPTY){
			field_particle.SetActive(true);
		}
		field_state = new_field_state;
		if(field_state==FIELD_STATE.EMPTY){
			field.GetComponent<Renderer>().material = empty_material;
			// Destroy is deferred to the end of the frame, so childCount stays the same while this
			// loop runs and every child is reached.
			for(int i = 0; i<crop_null.Length;i++){
				if(crop_null[i].transform.childCount>0){
					for(int j = 0; j<crop_null[i].transform.childCount;j++){
						Destroy(crop_null[i].transform.GetChild(j).gameObject);
					}
				}
			}
			icon.gameObject.SetActive(false);
			border.enabled = false;
			border.color = new Color32(255, 255, 255, 50);
			// Resets the age so the next planting counts from zero.
			crop_age = 0;
		}else if(field_state==FIELD_STATE.PLANT){
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.tree_grow,0,false,0.1f);
			setGrowingTime();
			field_particle.SetActive(false);
			field.GetComponent<Renderer>().material = crop_material;
			// The first wait is growing_time minus the age, so a field restored in PLANT only
			// waits for the time that is left.
			StartCoroutine(waitNextPhase(growing_time - crop_age));
			icon.gameObject.SetActive(true);
			border.enabled = true;
			border.color = new Color32(255, 255, 255, 50);
			Analytics.GetInstance().SendEvent("Field","Plant "+crop_type);
		}else if(field_state==FIELD_STATE.GROWING){
			setGrowingTime();
			for (int i = 0; i<crop_null.Length;i++){
				if((field_level<=2 && (i+1)%2==0) || field_level>=3){
					// Child 0 of the crop template is the growing model and child 1 the ripe one.
					// GROWING shows child 0 with a random turn about y, while COLLECT and LOST
					// show child 1.
					GameObject crop_g_object = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(crop_type));
					crop_g_object.transform.SetParent(crop_null[i].transform);
					crop_g_object.transform.localPosition = new Vector3(0,0,0);
					crop_g_object.transform.localRotation = Quaternion.identity;
					crop_g_object.transform.GetChild(0).transform.localEulerAngles = new Vector3(0,Random.Range(0,360),0);
					float final_scale_crop = crop_g_object.transform.localScale.x;
					crop_g_object.transform.localScale=new Vector3(0,0,0);
					// Grows from scale 0 to the template's own x scale with an elastic ease over
					// 0.5 to 0.9 seconds, because the integer Random.Range(5,10) gives 5 to 9.
					LeanTween.scale(crop_g_object, new Vector3(final_scale_crop,final_scale_crop,final_scale_crop), Random.Range(5,10)/10f).setEase(LeanTweenType.easeOutElastic);
					crop_g_object.transform.GetChild(0).gameObject.SetActive(true);
				}
				
			}
			// crop_age keeps counting from planting, so the GROWING wait runs up to twice
			// growing_time: with 60 and an age of 70, it waits 50 more seconds.
			StartCoroutine(waitNextPhase(2*growing_time - crop_age));
			border.enabled = true;
			border.color = new Color32(255, 255, 255, 50);
		}
		else if(field_state==FIELD_STATE.COLLECT){
			for (int i = 0; i<crop_null.Length;i++){
				if((field_level<=2 && (i+1)%2==0) || field_level>=3){
					float crop_euler_angle = Random.Range(0,360);
					if(crop_null[i].transform.childCount>0){
						// The GROWING model's rotation is copied onto the ripe model, so the crop
						// keeps its facing when it is swapped. It goes at once, so that an infected
						// crop's LOST below replaces the ripe model and not this one again.
						crop_euler_angle = crop_null[i].transform.GetChild(0).transform.GetChild(0).localEulerAngles.y;
						DestroyImmediate(crop_null[i].transform.GetChild(0).gameObject);
					}
					GameObject crop_g_object = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(crop_type));
					crop_g_object.transform.SetParent(crop_null[i].transform);
					crop_g_object.transform.localPosition = new Vector3(0,0,0);
					crop_g_object.transform.localRotation = Quaternion.identity;
					crop_g_object.transform.GetChild(1).transform.localEulerAngles = new Vector3(0,crop_euler_angle,0);
					float final_scale_crop = crop_g_object.transform.localScale.x;
					// Ripe models start at half scale rather than at zero.
					crop_g_object.transform.localScale=new Vector3(0.5f,0.5f,0.5f);
					LeanTween.scale(crop_g_object, new Vector3(final_scale_crop,final_scale_crop,final_scale_crop), Random.Range(5,10)/10f).setEase(LeanTweenType.easeOutElastic);
					crop_g_object.transform.GetChild(1).gameObject.SetActive(true);
				}
				
			}
			border.enabled = true;
			// A full-opacity green border marks a crop ready to harvest; the faint white border
			// with alpha 50 is used while planted or growing.
			border.color = new Color32(51, 233, 180, 255);
			// This nested call records LOST. The record line at the end of this outer call then
			// writes field_state again, which is already LOST.
			if(b_infected){
				changeStateTo(FIELD_STATE.LOST);
			}
		}
		else if(field_state==FIELD_STATE.LOST){
			
			for (int i = 0; i<crop_null.Length;i++){
				
				if((field_level<=2 && (i+1)%2==0) || field_level>=3){
					float crop_euler_angle = Random.Range(0,360);
					if(crop_null[i].transform.childCount>0){
						crop_euler_angle = crop_null[i].transform.GetChild(0).transform.GetChild(0).localEulerAngles.y;
						// Here Destroy is deferred, so the old model is still under the anchor
						// when burn_material is applied below, and it is painted too until it
						// goes.
						Destroy(crop_null[i].transform.GetChild(0).gameObject);
					}
					GameObject crop_g_object = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(crop_type));
					crop_g_object.transform.SetParent(crop_null[i].transform);
					crop_g_object.transform.localPosition = new Vector3(0,0,0);
					crop_g_object.transform.localRotation = Quaternion.identity;
					crop_g_object.transform.GetChild(1).transform.localEulerAngles = new Vector3(0,crop_euler_angle,0);
					float final_scale_crop = crop_g_object.transform.localScale.x;
					crop_g_object.transform.localScale=new Vector3(0.5f,0.5f,0.5f);
					LeanTween.scale(crop_g_object, new Vector3(final_scale_crop,final_scale_crop,final_scale_crop), Random.Range(5,10)/10f).setEase(LeanTweenType.easeOutElastic);
					crop_g_object.transform.GetChild(1).gameObject.SetActive(true);
				}
				if(crop_null[i].transform.childCount>0){
					// Every renderer under the anchor, the new model included, gets burn_material;
					// anchors with no children are skipped.
					Transform[] renders = crop_null[i].transform.GetComponentsInChildren<Transform>();
					foreach (Transform render in renders)
					{
						if (render.GetComponent<Renderer>()){
							render.GetComponent<Renderer>().material = burn_material;
						}
					}
				}
			}
			
			border.enabled = true;
			// A red border marks a lost crop.
			border.color = new Color32(233, 51, 51, 255);
		}
		AppPlayerPrefs.recordValue("field_"+id_field+"_state",((int)field_state).ToString(),AppPlayerPrefs.PARAM_TYPE.INT);
	}

	IEnumerator waitNextPhase(float time_to_change){
		float ini_time = Time.time;
		// The state at the start is kept, so the wait ends early once something else changes the
		// state, such as a harvest or a burn.
		FIELD_STATE wait_state = field_state;
		while(Time.time-ini_time<time_to_change && field_state==wait_state){
			if(b_water_power){
				// Moving the start time back makes elapsed time grow by an extra water_power_speed
				// seconds for each second.
				ini_time -= water_power_speed*Time.deltaTime;
			}
			change_state_time = time_to_change - (Time.time-ini_time);
			if(field_status!=null){
				if(field_state==FIELD_STATE.PLANT){
					// In PLANT the panel shows the time until ripe, which adds the whole GROWING
					// phase: with 20 seconds left and growing_time 60, it shows 80.
					field_status.GetComponent<TimeStatusController>().counter_txt.text = Params.getTime(change_state_time+growing_time);
				}else{
					field_status.GetComponent<TimeStatusController>().counter_txt.text = Params.getTime(change_state_time);
				}
			}
			float before_all = Time.time;
			yield return new WaitForEndOfFrame();
			// crop_age follows real time measured across the yield, plus the same water bonus as
			// the timer, so the saved age agrees with the phase reached.
			crop_age += (Time.time - before_all);
			if(b_water_power){
				crop_age += water_power_speed*Time.deltaTime;
			}
		}
		// Only PLANT and GROWING move forward here. If the state changed while waiting, for
		// example to LOST, the wait ends there and nothing happens.
		if(field_state==FIELD_STATE.PLANT){
			changeStateTo(FIELD_STATE.GROWING);
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.tree_grow,0,false,0.3f);
		}else if(field_state==FIELD_STATE.GROWING){
			changeStateTo(FIELD_STATE.COLLECT);
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.tree_grow,0,false,0.3f);
		}
	}

	public void BurnObject(){
		// Acts on a growing or ripe crop, or on any infected field; a PLANT field that is not
		// infected is left alone.
		if(field_state==FIELD_STATE.GROWING||field_state==FIELD_STATE.COLLECT || b_infected){
			Debug.Log("Burn field");
			GameObject burn_flame = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("BurnFlame"));
			burn_flame.transform.SetParent(transform);
			burn_flame.transform.localEulerAngles = new Vector3(0,0,0);
			burn_flame.transform.localPosition = new Vector3(0,0,-3);
			// Only GROWING and COLLECT crops are lost, after the two second delay in
			// waitForLostField. An infected field is cured at once in any of these states.
			if(field_state==FIELD_STATE.GROWING||field_state==FIELD_STATE.COLLECT){
				StartCoroutine(waitForLostField());
			}
			if(b_infected){
				fly.SetActive(false);
				b_infected = false;
				AppPlayerPrefs.recordValue("field_"+id_field+"_infected","0",AppPlayerPrefs.PARAM_TYPE.INT);
				MainActivity.getInstance().SaneField();
			}
		}
	}

	IEnumerator waitForLostField(){
		yield return new WaitForSeconds(2);
		changeStateTo(FIELD_STATE.LOST);
	}

	void OnTriggerEnter(Collider col){
		// Reaching the selected field with the hammer opens the upgrade action.
		if(col.gameObject.name=="Character" && MainActivity.getInstance().actions_manager.selected_GO == gameObject && MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER){
			MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.UPDATE);
		}
		// Layer 11 burns the field; layer 4 starts water power, but only while a crop is timing.
		if(col.gameObject.layer==11){
			BurnObject();
		}else if(col.gameObject.layer==4){
			if(field_state == FIELD_STATE.PLANT || field_state == FIELD_STATE.GROWING){
				StartCoroutine(WaterPower());
			}
		}
	}

	IEnumerator WaterPower(){
		// A second call while water power is active does nothing, so effects and daily condition
		// counts don't stack.
		if(!b_water_power){
			WishActivity.getInstance().updateCondition(DailyRewardItem.COND_TYPE.USE_WATER,0,1);
			GameObject special_effect = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Special_effect"));
			special_effect.transform.SetParent(transform);
			special_effect.transform.localPosition = new Vector3(0,1,0);
			b_water_power = true;
			// Water power lasts Params.WATER_POWER_TIME seconds. The particles stop one second
			// early, and the effect object is removed at the end.
			yield return new WaitForSeconds(Params.WATER_POWER_TIME - 1);
			special_effect.GetComponent<ParticleSystem>().Stop();
			yield return new WaitForSeconds(1);
			Destroy(special_effect);
			b_water_power = false;
		}
	}

	/// <summary>
	/// Stores the flag and shows the fly. A ripe crop is lost at once; a planted or growing one is
	/// lost when it reaches COLLECT, through the check in changeStateTo.
	/// </summary>
	public void infectField(){
		b_infected = true;
		AppPlayerPrefs.recordValue("field_"+id_field+"_infected","1",AppPlayerPrefs.PARAM_TYPE.INT);
		fly.SetActive(true);
		if(field_state == FIELD_STATE.COLLECT){
			changeStateTo(FIELD_STATE.LOST);
		}
	}

	/// <summary>
	/// Only stores the name. growing_time picks it up on the next PLANT, and the icon needs a call
	/// to setFieldIcon.
	/// </summary>
	public void changeCropType(string new_crop_type){
		crop_type = new_crop_type;
		AppPlayerPrefs.recordValue("field_"+id_field+"_crop_type",crop_type,AppPlayerPrefs.PARAM_TYPE.STRING);
	}

	public void setFieldIcon(){
		// objects_keys and icons are read as parallel arrays; with no match, the sprite stays as
		// it was.
		for(int i=0;i<seeds_GUI.objects_keys.Length;i++){
			if(crop_type == seeds_GUI.objects_keys[i]){
				icon.sprite = seeds_GUI.icons[i];
				break;
			}
		}
	}
}
