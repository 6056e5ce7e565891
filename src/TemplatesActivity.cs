/*
 * Keeps the direct children of the scene object /Templates as inactive templates, looked up by
 * name. Awake indexes and deactivates them. getTemplateGObyName turns one on and switches it off
 * again at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TemplatesActivity : Activity
{
	protected static TemplatesActivity _instance;
	private Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

	public static TemplatesActivity	getInstance(){
		if(_instance == null){
			_instance = new GameObject("TemplatesActivity").gameObject.AddComponent<TemplatesActivity>();

			ActivityManager.getInstance().register(_instance);

			moveToActivitiesGroup(_instance);

			ActivityManager.getInstance().addActivityToExceptionList(_instance);
		}

		return _instance;
	}

	public override bool init(){
		if(_state == State.OPENED || _state == State.NONE){
			return true;
		}

		setState = State.OPENED;

		return true;
	}

	public override bool finish(){
		if(_state == State.CLOSED || _state == State.CLOSING){
			return true;
		}

		setState = State.CLOSED;

		return true;
	}

	/// <summary>
	/// An unknown name throws KeyNotFoundException; the returned object stays active only until the
	/// end of the current frame.
	/// </summary>
	public GameObject getTemplateGObyName(string GO_name){

		templates[GO_name].SetActive(true);

		StartCoroutine (disableGO (templates [GO_name]));

		return (templates [GO_name]);
	}

	private IEnumerator disableGO(GameObject _GO){

		yield return new WaitForEndOfFrame ();

		if(_GO != null){
			_GO.SetActive(false);
		}
	}

	private void Awake(){

		Transform t_templates = GameObject.Find("/Templates").transform;

		// Dictionary.Add throws if two children share a name.
		foreach (Transform t in t_templates) {
			templates.Add (t.name,t.gameObject);
			t.gameObject.SetActive(false);
		}
	}
}
