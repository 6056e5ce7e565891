/*
 * Turns off the campfire two levels up when a collider on layer 4 enters this trigger.
 */
using UnityEngine;

public class FireController : MonoBehaviour {
	void OnTriggerEnter(Collider col){
		Debug.Log("Collision with "+col.gameObject.name);
		if(col.gameObject.layer==4){
			transform.parent.parent.GetComponent<CampfireController>().TurnOffCampFire();
		}
	}
}
