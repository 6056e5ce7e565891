using UnityEngine;
using System.Collections;

/// <summary>
/// Árbol del planeta, capa 8 (templates Pine1-2, Encine1-3, Bush, Cherry_tree).
/// Plantado bajo "Trees" nace YOUNG y se hace ADULT tras el *_GROWING_TO_ADULT_TIME de su especie.
/// Un adulto madura su fruto cada TREE_FRUIT_TIME y lo suelta al tocarlo (Pinion, Acorn, Berry,
/// Cherry); talado suelta madera y queda en REGEN hasta volver a ADULT tras TREE_GROWING_TIME; el
/// fuego (capa 11, BurnController, meteoritos) lo quema y también lo deja en REGEN.
/// Fruto y madera caen como drop_element recogible, igual que el botín de los enemigos, de modo que
/// Character.pickObject los suma (y el primer Pinion desbloquea el hacha).
/// </summary>
public class TreeController : MonoBehaviour, ITouchableObject {

	public enum TREE_STATE {YOUNG, ADULT, REGEN};

	public TREE_STATE tree_state = TREE_STATE.ADULT;
	public int id_tree = -1;
	/// <summary>
	/// Template name, saved so TreesManager can rebuild the tree; the object's name when left empty.
	/// </summary>
	public string tree_type = string.Empty;
	/// <summary>
	/// Prefab with PickableData, Rigidbody and enableKinematic, like EnemyController.drop_element.
	/// </summary>
	public GameObject drop_element;
	/// <summary>
	/// Seconds spent in the current state; for an adult, since its last fruit.
	/// </summary>
	public float state_age;

	// Por especie (prefijo del nombre): fruto, frutos por cosecha y madera de un adulto talado.
	private static string[] species = {"Pine", "Encine", "Bush", "Cherry"};
	private static string[] fruit_keys = {"Pinion", "Acorn", "Berry", "Cherry"};
	private static int[] fruit_quantity = {2, 2, 3, 2};
	private static int[] wood_quantity = {4, 6, 2, 4};
	private const float SMALL_SCALE = 0.4f;
	private const float BURN_TIME = 3f;

	private Vector3 adult_scale;
	private bool b_burning;
	private GameObject tree_status;
	private GameObject CombatGUI;

	void Awake() {
		if(tree_type == string.Empty){
			tree_type = gameObject.name.Replace("(Clone)", string.Empty);
		}
	}

	void Start() {
		adult_scale = transform.localScale;
		if(id_tree != -1){
			// Rebuilt by TreesManager: the time away counts, as for the fields.
			state_age += MainActivity.getInstance().last_ini_seconds;
		}else if(transform.parent != null && transform.parent.name == "Trees"){
			// Just planted by Character.plantTree.
			tree_state = TREE_STATE.YOUNG;
			state_age = 0;
		}
		if(tree_state != TREE_STATE.ADULT){
			transform.localScale = adult_scale*SMALL_SCALE;
		}
		StartCoroutine(AddToTreelist());
	}

	IEnumerator AddToTreelist() {
		// Waits a frame like FlowerController; only children of "Trees" are tracked and saved.
		yield return new WaitForEndOfFrame();
		if(transform.parent.name == "Trees"){
			transform.parent.GetComponent<TreesManager>().AddTree(this);
		}
	}

	void Update() {
		state_age += Time.deltaTime;
		if(tree_state != TREE_STATE.ADULT && state_age >= getStateTime()){
			changeStateTo(TREE_STATE.ADULT);
		}
		if(tree_status != null){
			tree_status.GetComponent<TimeStatusController>().counter_txt.text = Params.getTime(Mathf.Max(getStateTime() - state_age, 0));
		}
	}

	/// <summary>
	/// Seconds the current state lasts: growing up, regrowing, or ripening the fruit.
	/// </summary>
	float getStateTime() {
		if(tree_state == TREE_STATE.REGEN){
			return Params.TREE_GROWING_TIME;
		}
		if(tree_state == TREE_STATE.ADULT){
			return Params.TREE_FRUIT_TIME;
		}
		int i = getSpecies();
		if(i == 1) return Params.ENCINE_GROWING_TO_ADULT_TIME;
		if(i == 2) return Params.BUST_GROWING_TO_ADULT_TIME;
		if(i == 3) return Params.CHERRY_TREE_GROWING_TO_ADULT_TIME;
		return Params.PINE_GROWING_TO_ADULT_TIME;
	}

	int getSpecies() {
		for(int i=0;i<species.Length;i++){
			if(tree_type.StartsWith(species[i])){
				return i;
			}
		}
		return 0;
	}

	void changeStateTo(TREE_STATE new_state) {
		tree_state = new_state;
		state_age = 0;
		if(new_state == TREE_STATE.ADULT){
			LeanTween.scale(gameObject, adult_scale, 1f).setEase(LeanTweenType.easeOutElastic);
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.tree_grow,0,false,0.3f);
		}else{
			transform.localScale = adult_scale*SMALL_SCALE;
		}
		if(id_tree != -1){
			AppPlayerPrefs.recordValue("tree_"+id_tree+"_level",((int)tree_state).ToString(),AppPlayerPrefs.PARAM_TYPE.INT);
		}
	}

	/// <summary>
	/// A ripe adult drops its fruit; otherwise the time left to grow, regrow or ripen pops up, as
	/// fields and the mine do.
	/// </summary>
	public void TouchAction() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.foliage,0f,false,0.3f);
		if(tree_state == TREE_STATE.ADULT && !b_burning && state_age >= Params.TREE_FRUIT_TIME){
			dropElement(fruit_keys[getSpecies()], fruit_quantity[getSpecies()]);
			state_age = 0;
		}else if(tree_status == null){
			if(CombatGUI == null){
				CombatGUI = GameObject.Find("/Canvas/CombatGUI");
			}
			tree_status = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("TimeStatus"));
			tree_status.transform.SetParent(CombatGUI.transform);
			tree_status.GetComponent<TimeStatusController>().parent_GO = gameObject;
			tree_status.GetComponent<TimeStatusController>().offset = new Vector3(0,20,0);
		}
	}

	/// <summary>
	/// Called by Character once the axe is done (never on a REGEN tree): a young tree gives 1 wood.
	/// </summary>
	public void TreeCuted() {
		if(tree_state != TREE_STATE.REGEN){
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.wood,0f,false,0.3f);
			dropElement("Wood", tree_state == TREE_STATE.ADULT ? wood_quantity[getSpecies()] : 1);
			changeStateTo(TREE_STATE.REGEN);
		}
	}

	public void BurnObject() {
		// A regrowing stump has nothing left to burn.
		if(!b_burning && tree_state != TREE_STATE.REGEN){
			StartCoroutine(Burn());
		}
	}

	IEnumerator Burn() {
		b_burning = true;
		GameObject burn_flame = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("BurnFlame"));
		burn_flame.transform.SetParent(transform);
		burn_flame.transform.localPosition = new Vector3(0,0.72f,0);
		burn_flame.transform.localEulerAngles = new Vector3(90,0,0);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.torch,0f,false,0.2f);
		yield return new WaitForSeconds(BURN_TIME);
		Destroy(burn_flame);
		changeStateTo(TREE_STATE.REGEN);
		b_burning = false;
	}

	void OnTriggerEnter(Collider col) {
		// Fire (torch flame, lit campfire, burning neighbour) sets the tree alight, as with fields.
		if(col.gameObject.layer == 11){
			BurnObject();
		}
	}

	void dropElement(string key, int quantity) {
		// Same drop as AnimalController: placed above the tree, then moved two levels up so it
		// stays on the planet, and left to fall before it turns kinematic.
		GameObject new_drop_element = Instantiate(drop_element);
		new_drop_element.transform.SetParent(transform);
		new_drop_element.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
		new_drop_element.transform.localRotation = Quaternion.identity;
		new_drop_element.transform.SetParent(transform.parent.parent);
		new_drop_element.GetComponent<PickableData>().key = key;
		new_drop_element.GetComponent<PickableData>().quantity = quantity;
		new_drop_element.GetComponent<Rigidbody>().isKinematic = false;
		new_drop_element.GetComponent<enableKinematic>().ActiveKinematics();
		new_drop_element.SetActive(true);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.drop_bag,0.0f,false,0.2f);
	}

	void OnApplicationQuit() {
		saveAge();
	}

	void OnApplicationPause(bool b_pause) {
		if(b_pause){
			saveAge();
		}
	}

	void saveAge() {
		if(id_tree != -1){
			AppPlayerPrefs.recordValue("tree_"+id_tree+"_age",((int)state_age).ToString(),AppPlayerPrefs.PARAM_TYPE.INT);
		}
	}
}
