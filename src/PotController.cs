/*
 * Runs one garden pot: a seed planted through the garden dialog grows for a fixed time, then a
 * flower model appears and can be picked into the inventory. The planted key and the elapsed grow
 * time are saved under per-pot keys built from id_pot, so growth resumes after a restart. Start
 * (for a saved planting) and startWait launch waitToReady, which drives the status canvas, the
 * timer label made by TouchAction and the ready flag that OnTriggerEnter checks. Water contact
 * speeds up a running wait.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PotController : MonoBehaviour
{
	public Transform flower_point;

	public GameObject canvas;
	public Image border;
	public Image icon;

	public int id_pot;

	/// <summary>
	/// The spawned flower model, kept so takeFlower can destroy it.
	/// </summary>
	private GameObject flower;
	/// <summary>
	/// True once waitToReady has finished and spawned the flower; it routes the next character
	/// contact to picking.
	/// </summary>
	private bool b_ready;

	/// <summary>
	/// Seconds of growth so far; saved as a whole number on pause or quit and reset to 0 by
	/// startWait.
	/// </summary>
	private float pot_time;
	private GameObject CombatGUI;
	private GameObject pot_status;
	private Color32 in_process = new Color32(255,255,255,50);
	private Color32 end = new Color32(51,233,180,255);
	/// <summary>
	/// Name of the planted item, empty when the pot is bare; it selects the seed icon, the flower
	/// icon and the flower template.
	/// </summary>
	private string key = string.Empty;

	/// <summary>
	/// Set by WaterPower while its effect runs; waitToReady reads it every frame.
	/// </summary>
	private bool b_water_power;
	private float change_state_time;
	private float water_power_speed = 10;

	// Use this for initialization
	void Start ()
	{
		canvas.SetActive (false);
		border.color = in_process;

		pot_time = int.Parse (AppPlayerPrefs.getValue ("pot" + id_pot + "_time", AppPlayerPrefs.PARAM_TYPE.INT));

		// MainActivity's last_ini_seconds is added to the saved count, so growth also covers that
		// span.
		pot_time = pot_time + MainActivity.getInstance ().last_ini_seconds;

		key = AppPlayerPrefs.getValue ("pot" + id_pot + "_key", AppPlayerPrefs.PARAM_TYPE.STRING);

		if (key != string.Empty) {
			// Waits only the remaining time, clamped to [0, FIELD_GROWING_TIME3]: with a 300 s
			// grow time and 180 s counted it waits 120 s, and a count past 300 gives 0, so the
			// flower appears at once.
			StartCoroutine(waitToReady (Mathf.Clamp(Params.FIELD_GROWING_TIME3 - pot_time, 0, Params.FIELD_GROWING_TIME3)));
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.name == "Character" 
			&& MainActivity.getInstance().actions_manager.selected_GO == this.gameObject) {
			
			// Bare pot: stop the character, give the garden dialog this pot's id, open it and
			// clear the selection.
			if(key == string.Empty) {
				
				col.gameObject.GetComponent<Character>().stopCharacter();
				MainActivity.getInstance().Garden_GUI.id_pot = id_pot;
				MainActivity.getInstance().Garden_GUI.show();
				MainActivity.getInstance().actions_manager.selected_GO = null;
			}
			else if(!b_ready) {
				TouchAction();
			}
			else
			{
				takeFlower();
				
			}
		}

		// Layer 4 is Unity's built-in Water layer; water starts the speed-up whatever is selected.
		if(col.gameObject.layer == 4) {
			StartCoroutine(WaterPower());
		}
	}
	
	public void plantFlower(int _id_flower) {
		// Ids 1 to 3 choose the flower; any other id leaves the key unchanged.
		if (_id_flower == 1) {
			setKey("Rose");
		} else if (_id_flower == 2) {
			setKey("Daisy");
		} else if (_id_flower == 3) {
			setKey("Blue_tear" );
		}

		startWait ();		//activa igualmente la barra de estado
	}
	
	public void takeFlower() {
		
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.pick, 0, false, 0.2f);
		MainActivity.getInstance().addNumObject(key, 1, true);
		canvas.SetActive(false);
		Destroy(flower);
		// With the key cleared and saved, the next contact opens the garden dialog again; pot_time
		// stays until startWait resets it.
		setKey(string.Empty);
		b_ready = false;
	}
	
	void OnApplicationQuit() {
		AppPlayerPrefs.recordValue ("pot"+id_pot+"_time", ((int)pot_time).ToString (), AppPlayerPrefs.PARAM_TYPE.INT);
		
	}

	void OnApplicationPause(bool b_pause)
	{
		if(b_pause) {
			AppPlayerPrefs.recordValue ("pot"+id_pot+"_time", ((int)pot_time).ToString (), AppPlayerPrefs.PARAM_TYPE.INT);

		}
	}

	public void startWait() {
		
		// Resets both the live and the saved count, so a restart does not resume the previous
		// growth.
		pot_time = 0;
		AppPlayerPrefs.recordValue ("pot" + id_pot + "_time", "0", AppPlayerPrefs.PARAM_TYPE.INT);
		StartCoroutine(waitToReady (Params.FIELD_GROWING_TIME3));
	}

	public void TouchAction()
	{
		Debug.Log ("Touch Pot");

		// A label is created only when none exists and the flower is not ready.
		if (pot_status == null && b_ready == false) {
						
			if (CombatGUI == null) {
				CombatGUI = GameObject.Find ("/Canvas/CombatGUI");
			}
						
			pot_status = Instantiate (TemplatesActivity.getInstance ().getTemplateGObyName ("TimeStatus"));
			pot_status.transform.SetParent (CombatGUI.transform);
			// The label follows the border image 20 units above it; waitToReady fills in its text
			// each frame.
			pot_status.GetComponent<TimeStatusController> ().parent_GO = border.gameObject;
			pot_status.GetComponent<TimeStatusController> ().offset = new Vector3 (0, 20, 0);
			
		}
	}
	
	IEnumerator waitToReady(float time_to_ready)
	{
		canvas.SetActive (true);

		border.color = in_process;
		icon.sprite = MainActivity.getInstance().main_GUI.getIcon(key + "_seed");

		float ini_time = Time.time;

		while (Time.time - ini_time < time_to_ready) {

						
			if(b_water_power) {
				// Moving the start back 10 s per real second makes the measured time run about 11
				// times faster during water power.
				ini_time -= water_power_speed * Time.deltaTime;
			}
			
						change_state_time = time_to_ready - (Time.time - ini_time);
						if (pot_status != null) {
								pot_status.GetComponent<TimeStatusController> ().counter_txt.text = Params.getTime (change_state_time);
						}
						float frame_time = Time.time;
						yield return new WaitForEndOfFrame ();

			// pot_time gets the real frame time plus the same water bonus, so the saved count
			// keeps pace with the faster countdown.
			pot_time += (Time.time - frame_time);

			if(b_water_power) {
				pot_time += water_power_speed * Time.deltaTime;
			}
				}
				
				//Listo
				SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.tree_grow, 0f,false, 0.3f);
				border.color = end;
		icon.sprite = MainActivity.getInstance().main_GUI.getIcon(key);

		// The flower template shares the key's name.
		flower = Instantiate (TemplatesActivity.getInstance ().getTemplateGObyName (key));
		flower.transform.SetParent (flower_point);
		flower.transform.localPosition = Vector3.zero;
		flower.transform.localEulerAngles = Vector3.zero;
		flower.tag = "Untagged";
		flower.GetComponent<BoxCollider> ().enabled = false;
		
		b_ready = true;
		
	}

	void setKey(string _key) {
		key = _key;
		AppPlayerPrefs.recordValue ("pot" + id_pot + "_key", key, AppPlayerPrefs.PARAM_TYPE.STRING);
	}

	IEnumerator WaterPower()
	{
		// Ignored while a boost is running or the flower is ready, so effects do not stack.
		if(!b_water_power && !b_ready)
		{
			GameObject effect = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Special_effect"));
			effect.transform.SetParent(transform);
			effect.transform.localPosition = new Vector3(0,1,0);
			
			b_water_power = true;
			// Particles stop emitting one second early and fade during that second; the boost
			// lasts WATER_POWER_TIME seconds in all.
			yield return new WaitForSeconds(Params.WATER_POWER_TIME - 1);
			
			effect.GetComponent<ParticleSystem>().Stop();
			
			yield return new WaitForSeconds(1);
			
			Destroy(effect);
			b_water_power = false;
		}
	}
}
