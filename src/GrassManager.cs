/*
 * Scatters 20 grass objects over the planet at start, then keeps adding mushrooms at random
 * intervals while fewer than MAX_MUSHROOMS are present.
 */
using UnityEngine;
using System.Collections;

public class GrassManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SpawnVegetation();
		StartCoroutine(MushroomRoutine());
	}

	void SpawnVegetation(){
		for(int i=0;i<20;i++){
			// The integer Random.Range(1,3) picks Grass1 or Grass2; for mushrooms, (1,4) picks
			// Mushroom1 to Mushroom3.
			GameObject new_object = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Grass"+Random.Range(1,3).ToString()));
			new_object.transform.SetParent(grass_parent);
			setRandomPosition(new_object);
		}
	}

	void SpawnMushroom(){
		GameObject new_object = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Mushroom"+Random.Range(1,4).ToString()));
		new_object.transform.SetParent(mushroom_parent);
		float final_scale_mushroom = new_object.transform.localScale.x;
		new_object.transform.localScale=new Vector3(0,0,0);
		LeanTween.scale(new_object, new Vector3(final_scale_mushroom,final_scale_mushroom,final_scale_mushroom), 1).setEase(LeanTweenType.easeOutElastic);
		setRandomPosition(new_object);
	}

	public void setRandomPosition(GameObject the_object){
		// A random point in a cube, normalized, gives the outward direction; the object is put at
		// PLANET_RADIUS times PLANET_SCALE along it with its up facing outward.
		Vector3 p_up = new Vector3(Random.Range(-100,100)/100f,Random.Range(-100,100)/100f,Random.Range(-100,100)/100f).normalized;
		the_object.transform.position = p_up*Params.PLANET_RADIUS*Params.PLANET_SCALE;
		the_object.transform.up = p_up;
	}

	IEnumerator MushroomRoutine(){
		while(true){
			yield return new WaitForSeconds(Random.Range(Params.MUSHROOM_TIME_MIN,Params.MUSHROOM_TIME_MAX));
			// The count is the number of children under mushroom_parent, so removing a mushroom
			// from there makes room for another.
			if(mushroom_parent.childCount<MAX_MUSHROOMS){
				SpawnMushroom ();
			}
		}
	}
	public Transform grass_parent,mushroom_parent,flowers_parent;
	private int MAX_MUSHROOMS = 3;
}
