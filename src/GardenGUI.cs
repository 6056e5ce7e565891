using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Seed picker for one pot. On show it lists only the seeds the player holds. It then refuses and
/// closes, with a dialog, when the tree cap is reached, when no seeds are held, or when the wells
/// can't support another tree; otherwise it localizes the labels. plantFlower spends one seed,
/// plants it in pot id_pot, grants experience and closes.
/// </summary>
public class GardenGUI : Gui {
	
	
	private GameObject[] layout_objects;
	private Text[] objects_counter;
	
	public PotController[] pot_controller;
	
	public int id_pot;
	
	public RectTransform background_panel;
	public GridLayoutGroup layout;
	
	public Text Title;
	public Text[] seeds_names;
	
	private int num_active_elements;
	
	private string[] objects_keys = {"Rose_seed","Daisy_seed","Blue_tear_seed"};
	
	private float padding = 20;
	
	public void show() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.show ();
		UpdateLayoutObjects();
		if(MainActivity.getInstance().trees_manager.getNumTotalTrees() >= Params.MAX_NUMBER_TREES){
			MainActivity.getInstance().TypeTextMessage( Language.Get( "trees_limit", "Arco_dialog" ), 0 , 0 );
			hide();
		}else if (num_active_elements == 0) {
			MainActivity.getInstance().TypeTextMessage( Language.Get( "no_seeds", "Arco_dialog" ), 0 , 0 );
			hide();
		}else if(MainActivity.getInstance().trees_manager.getNumTotalTrees() >= (MainActivity.getInstance().builds_manager.num_Well + 1)*Params.TREES_WELL_RELATION){
			MainActivity.getInstance().TypeTextMessage( Language.Get( "another_well2", "Arco_dialog" ), 0 , 0 );
			hide();
		}else{
			Title.text = Language.Get( "Seeds" , "Products" ).ToUpper();
			for(int i=0;i<objects_keys.Length;i++){
				seeds_names[i].text = Language.Get( objects_keys[i] , "Products" );
			}
			
		}
		
	}
	
	public void hide() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.hide ();
	}
	
	void Awake() {
		// The slots are the children of child 1 after its first child, so slot i is child i+1,
		// with its counter at GetChild(2).GetChild(0). There can be no more slots than
		// objects_keys, which is read by the same index.
		layout_objects = new GameObject[transform.GetChild(1).childCount-1];
		objects_counter = new Text[layout_objects.Length];
		for(int i=0;i<layout_objects.Length;i++) {
			layout_objects[i] = transform.GetChild(1).GetChild(i+1).gameObject;
			objects_counter[i] = transform.GetChild(1).GetChild(i+1).GetChild(2).GetChild(0).GetComponent<Text>();
		}
		// base.hide is used so no click sound plays when the scene loads.
		base.hide();
	}
	
	private void UpdateLayoutObjects() {
		num_active_elements = 0;
		for(int i=0;i<layout_objects.Length;i++) {
			int num_resource = MainActivity.getInstance().getNumObject(objects_keys[i]);
			if(num_resource != 0) {
				layout_objects[i].SetActive(true);
				objects_counter[i].text = num_resource.ToString();
				num_active_elements++;
			}else{
				layout_objects[i].SetActive(false);
			}
		}
	}
	
	public void plantFlower( int id_flower ) {
		// An id_flower from 1 to 3 chooses the seed key; any other id spends nothing but still
		// goes on to plant.
		if(id_flower==1) {
			MainActivity.getInstance().removeNumObject("Rose_seed",1,true);
		}else if(id_flower==2) {
			MainActivity.getInstance().removeNumObject("Daisy_seed",1,true);
		}else if(id_flower==3) {
			MainActivity.getInstance().removeNumObject("Blue_tear_seed",1,true);
		}
		pot_controller[id_pot].plantFlower(id_flower);
		
		Params.increaseExp(Params.PLANT_TREE_ACTION);
		
		hide();
	}
}
