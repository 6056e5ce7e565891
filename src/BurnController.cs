/*
 * Burns the attached tree when a collider on layer 8 enters its trigger.
 */
using UnityEngine;

public class BurnController : MonoBehaviour 
{

	void OnTriggerEnter(Collider col){
		if(col.gameObject.layer == 8){
			Debug.Log("hoguera burn tree");
			this.GetComponent<TreeController>().BurnObject();
		}
	}
}
