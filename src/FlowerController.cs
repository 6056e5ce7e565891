/*
 * Registers the flower with the FlowersManager under /Planet/Planet_null/Flowers when its parent
 * is named Flowers, and unregisters it in RemoveFlower.
 */
using UnityEngine;
using System.Collections;

public class FlowerController : MonoBehaviour {

	private FlowersManager flowers_manager;
	public int id_flower = -1;
	public string flower_type = string.Empty;
	// Use this for initialization
	void Start () {
		StartCoroutine(AddToFlowerlist());
	}

	IEnumerator AddToFlowerlist(){
		// The parent check waits until the end of the first frame, so a parent assigned after
		// Instantiate in that frame is seen.
		yield return new WaitForEndOfFrame();
		if(transform.parent.name=="Flowers"){
			flowers_manager = GameObject.Find("/Planet/Planet_null/Flowers/").GetComponent<FlowersManager>();
			flowers_manager.AddFlower(this);
		}
	}

	public void RemoveFlower(){
		if(transform.parent.name=="Flowers"){
			flowers_manager.removeFlower(this);
		}
	}
}
