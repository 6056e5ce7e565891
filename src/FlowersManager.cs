/*
 * Keeps the planted flowers in AppPlayerPrefs under flower_<id> keys for type and local position,
 * and rebuilds them in Awake. Each FlowerController then registers itself through AddFlower, which
 * hands out ids, stores new flowers and refreshes the per-type counts that getNumTotalFlowers adds
 * up.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowersManager : MonoBehaviour {

	private List<FlowerController> flowers = new List<FlowerController>();
	private List<int> flowers_id = new List<int>();
	public int num_Daisy,num_Rose,num_Blue_tear;
	// Use this for initialization
	void Awake () {
		// Slots run from 0 to Params.MAX_NUMBER_FLOWERS - 1, and a slot with an empty type is
		// unused.
		for(int i = 0;i<Params.MAX_NUMBER_FLOWERS;i++){
			if(AppPlayerPrefs.getValue("flower_"+i+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)!=string.Empty){
				GameObject new_flower = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(AppPlayerPrefs.getValue("flower_"+i+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)));
				new_flower.transform.SetParent(transform);
				new_flower.transform.localPosition = new Vector3(float.Parse(AppPlayerPrefs.getValue("flower_"+i+"_positionX",AppPlayerPrefs.PARAM_TYPE.FLOAT)),
				                                                 			float.Parse(AppPlayerPrefs.getValue("flower_"+i+"_positionY",AppPlayerPrefs.PARAM_TYPE.FLOAT)),
				                                                 			float.Parse(AppPlayerPrefs.getValue("flower_"+i+"_positionZ",AppPlayerPrefs.PARAM_TYPE.FLOAT)));
				// Places the flower on the planet surface: the direction is taken from the world
				// origin, the flower's up is turned along it, and the distance is PLANET_RADIUS
				// times the parent's x scale.
				Vector3 p_up = new_flower.transform.position.normalized;
				new_flower.transform.up = p_up;
				new_flower.transform.position = p_up*Params.PLANET_RADIUS*transform.parent.localScale.x;
				// Setting the id here makes AddFlower keep it and find the type key already
				// stored, so the saved position is not written again.
				new_flower.GetComponent<FlowerController>().id_flower = i;
			}
		}
	}

	public int getNumTotalFlowers(){
		return (num_Daisy + num_Rose + num_Blue_tear);
	}
	
	public void AddFlower (FlowerController flower) {
		if(flower.id_flower==-1){
			flower.id_flower = getFreeId();
		}

		flowers_id.Add (flower.id_flower);
		flowers.Add (flower);
		// Only a flower whose slot is still empty is written to storage; restored flowers skip
		// this.
		if(AppPlayerPrefs.getValue("flower_"+flower.id_flower+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)==string.Empty){
			AppPlayerPrefs.recordValue ("flower_" + flower.id_flower + "_type",flower.flower_type , AppPlayerPrefs.PARAM_TYPE.STRING);
			AppPlayerPrefs.recordValue ("flower_" + flower.id_flower + "_positionX", flower.transform.localPosition.x.ToString(), AppPlayerPrefs.PARAM_TYPE.FLOAT);
			AppPlayerPrefs.recordValue ("flower_" + flower.id_flower + "_positionY", flower.transform.localPosition.y.ToString(), AppPlayerPrefs.PARAM_TYPE.FLOAT);
			AppPlayerPrefs.recordValue ("flower_" + flower.id_flower + "_positionZ", flower.transform.localPosition.z.ToString(), AppPlayerPrefs.PARAM_TYPE.FLOAT);
		}
		checkNumberOfFlowers ();

	}

	public void removeFlower(FlowerController flower){
		flowers_id.Remove(flower.id_flower);
		// Deletes the keys straight through PlayerPrefs and saves at once, which frees the slot
		// for getFreeId and for the next Awake.
		PlayerPrefs.DeleteKey("flower_" + flower.id_flower + "_type");
		PlayerPrefs.DeleteKey("flower_" + flower.id_flower + "_positionX");
		PlayerPrefs.DeleteKey("flower_" + flower.id_flower + "_positionY");
		PlayerPrefs.DeleteKey("flower_" + flower.id_flower + "_positionZ");
		PlayerPrefs.Save ();
		flowers.Remove (flower);
		checkNumberOfFlowers ();
	}

	int getFreeId(){
		
		// Returns the lowest id not in use, or 0 when every id is taken.
		for(int i = 0;i<Params.MAX_NUMBER_FLOWERS;i++){
			if(!flowers_id.Contains(i)){
				return i;
			}
		}
		return 0;
	}

	void checkNumberOfFlowers(){
		int NUMDaisy = 0,NUMRose=0,NUM_Blue_tear=0;
		for(int i=0;i<flowers.Count;i++){
			// Daisy must match exactly, while Rose and Blue_tear match any type name containing
			// them; other types are not counted.
			if(flowers[i].flower_type == "Daisy"){
				NUMDaisy++;
			}else if(flowers[i].flower_type.Contains("Rose")){
				NUMRose++;
			}else if(flowers[i].flower_type.Contains("Blue_tear")){
				NUM_Blue_tear++;
			}
		}
		num_Daisy = NUMDaisy;
		num_Rose = NUMRose;
		num_Blue_tear = NUM_Blue_tear;
	}
}
