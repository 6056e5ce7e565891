using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Árboles plantados (/Planet/Planet_null/Trees), como FlowersManager con las flores: los recrea
/// al despertar desde "tree_&lt;id&gt;_type/positionX/positionY/positionZ/level" (level = TREE_STATE)
/// y les da un id libre al registrarse. Los árboles puestos en la escena fuera de "Trees" no cuentan.
/// </summary>
public class TreesManager : MonoBehaviour {

	private List<TreeController> trees = new List<TreeController>();
	private List<int> trees_id = new List<int>();

	void Awake () {
		// Slots with an empty saved type are free; a saved tree gets its id, state and age back so
		// AddTree does not write it again.
		for(int i = 0;i<Params.MAX_NUMBER_TREES;i++){
			if(AppPlayerPrefs.getValue("tree_"+i+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)!=string.Empty){
				GameObject new_tree = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(AppPlayerPrefs.getValue("tree_"+i+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)));
				new_tree.transform.SetParent(transform);
				new_tree.transform.localPosition = new Vector3(float.Parse(AppPlayerPrefs.getValue("tree_"+i+"_positionX",AppPlayerPrefs.PARAM_TYPE.FLOAT)),
				                                               float.Parse(AppPlayerPrefs.getValue("tree_"+i+"_positionY",AppPlayerPrefs.PARAM_TYPE.FLOAT)),
				                                               float.Parse(AppPlayerPrefs.getValue("tree_"+i+"_positionZ",AppPlayerPrefs.PARAM_TYPE.FLOAT)));
				Vector3 p_up = new_tree.transform.position.normalized;
				new_tree.transform.up = p_up;
				new_tree.transform.position = p_up*Params.PLANET_RADIUS*transform.parent.localScale.x;
				TreeController tree = new_tree.GetComponent<TreeController>();
				tree.id_tree = i;
				tree.tree_state = (TreeController.TREE_STATE)int.Parse(AppPlayerPrefs.getValue("tree_"+i+"_level",AppPlayerPrefs.PARAM_TYPE.INT));
				tree.state_age = int.Parse(AppPlayerPrefs.getValue("tree_"+i+"_age",AppPlayerPrefs.PARAM_TYPE.INT));
			}
		}
	}

	/// <summary>
	/// Planted trees, compared by the seed panels with MAX_NUMBER_TREES and with the wells'
	/// allowance (TREES_WELL_RELATION per well plus one).
	/// </summary>
	public int getNumTotalTrees(){
		return trees.Count;
	}

	public void AddTree (TreeController tree) {
		if(tree.id_tree==-1){
			tree.id_tree = getFreeId();
		}
		trees_id.Add(tree.id_tree);
		trees.Add(tree);
		if(AppPlayerPrefs.getValue("tree_"+tree.id_tree+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)==string.Empty){
			AppPlayerPrefs.recordValue("tree_"+tree.id_tree+"_type",tree.tree_type,AppPlayerPrefs.PARAM_TYPE.STRING);
			AppPlayerPrefs.recordValue("tree_"+tree.id_tree+"_positionX",tree.transform.localPosition.x.ToString(),AppPlayerPrefs.PARAM_TYPE.FLOAT);
			AppPlayerPrefs.recordValue("tree_"+tree.id_tree+"_positionY",tree.transform.localPosition.y.ToString(),AppPlayerPrefs.PARAM_TYPE.FLOAT);
			AppPlayerPrefs.recordValue("tree_"+tree.id_tree+"_positionZ",tree.transform.localPosition.z.ToString(),AppPlayerPrefs.PARAM_TYPE.FLOAT);
			AppPlayerPrefs.recordValue("tree_"+tree.id_tree+"_level",((int)tree.tree_state).ToString(),AppPlayerPrefs.PARAM_TYPE.INT);
		}
	}

	int getFreeId(){
		for(int i = 0;i<Params.MAX_NUMBER_TREES;i++){
			if(!trees_id.Contains(i)){
				return i;
			}
		}
		return 0;
	}
}
