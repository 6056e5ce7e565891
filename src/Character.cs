/*
 * Moves the player character across the surface of a spherical planet and runs its timed actions:
 * attacking, spells, picking up, chopping trees, breaking rocks and crystals, hoeing fields,
 * planting and building. Update steers toward dest_point each frame. When the character's trigger
 * touches the object selected in actions_manager, DoAction uses the current tool and the object's
 * layer, tag or name to pick a coroutine. Each action raises a private flag while it runs. The
 * long actions poll is_doingLockAction, so endActions can cut their loops short. Most actions
 * finish through SelectCharacter, which stops all coroutines and clears every flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Needs a CharacterSpecialStates component on the same GameObject, fetched in Start. Its parent's
/// localScale.x scales the planet radius that every surface projection here uses.
/// </summary>
public class Character : MonoBehaviour {

	/// <summary>
	/// Movement target. Update moves toward it only while b_movement is set. stopCharacter snaps it
	/// onto the character's surface position and hides it together with dest_point2.
	/// </summary>
	public Transform dest_point;
	public Transform dest_point2;

	public Animation anim;
	public Transform character_GO;
	/// <summary>
	/// Helper transform used for facing. It is turned toward a target and lifted 5 units above the
	/// surface radius, and character_GO then looks at the position of its first child.
	/// </summary>
	public Transform dummy_GO;
	public Transform break_rock;
	public Transform trees_parent, flowers_parent, builds_parent;
	/// <summary>
	/// Spawn point for planted trees and flowers and for new buildings. Objects placed there get
	/// their up axis set along the planet normal.
	/// </summary>
	public Transform plant_tree;
	public GameObject selected_base, Hit_effect;
	public GameObject magic_aura;
	public TorchController torch_controller;

	public ActionsManager actions_manager;

	/// <summary>
	/// Pause between swings in Attack, reduced by 0.1 s per AGILITY point; with AGILITY 5 the pause
	/// is 1.5 s.
	/// </summary>
	public float ATTACK_WAITING_TIME = 2f;
	/// <summary>
	/// current_PV is written back to the "Arco_PV" saved number whenever damage or healing changes
	/// it. calculateMaxPV sets MAX_PV to 100 plus 25 per LEVEL.
	/// </summary>
	public int current_PV=100, MAX_PV=100;
	/// <summary>
	/// Start replaces this with 3.1 plus 0.05 per AGILITY point, so AGILITY 4 gives 3.3.
	/// </summary>
	public float MAX_SPEED=3.1f;
	public bool b_movement=false;
	/// <summary>
	/// Set while cropObject or freeField runs. It is one of the five flags is_doingLockAction
	/// checks, and DoAction refuses new field work while it is set.
	/// </summary>
	private bool b_crop_enable=false;
	public GameObject cam1, cam2;
	public CharacterSpecialStates character_special_states;
	public int ATTACK_DAMAGE=20;
	public int ELECTRO_SPELL_DAMAGE=80;
	public int ICE_SPELL_TIME=20;
	/// <summary>
	/// Ramped in Update and kept between 1.1 and MAX_SPEED while moving; stopCharacter resets it to
	/// 0.
	/// </summary>
	private float speed=0;
	private bool b_picking_object=false;
	private bool b_using_torch=false, b_spell=false;
	private bool b_using_bucket=false;
	/// <summary>
	/// Attack sets b_atack and damaging_enemy together and refuses to start while either is set.
	/// b_atack also blocks stopCharacter. Update clears b_atack on each moving frame outside the
	/// 0.5 stopping distance.
	/// </summary>
	public bool b_atack=false;
	public bool damaging_enemy=false;
	private bool b_cutting_tree=false;
	private bool b_break_Rock=false, b_break_Crystal=false, b_planting_tree=false;
	private bool b_build=false;
	/// <summary>
	/// Crystal cost per spell, indexed by spell_selected minus 1, so spell_selected must lie
	/// between 1 and 4. For example, spell_selected 3 costs 10 crystals.
	/// </summary>
	private int[] spells_cost={1,3,10,5};
    public bool b_died=false;
    /// <summary>
    /// Created on the first cureCharacter call, parented to the character, and kept for later
    /// calls.
    /// </summary>
    GameObject cure_effect;
	
	// Use this for initialization
	void Start () {
		character_special_states=GetComponent<CharacterSpecialStates>();
		// LEVEL 0 is treated as a fresh save: health, experience and level get starting values,
		// and MAX_PV keeps its serialized value. Otherwise MAX_PV is rebuilt from the saved level
		// before saved health is loaded, so the clamps in damage and cure use the right ceiling.
		if(MainActivity.getInstance().getNumObject ("LEVEL")==0){
			MainActivity.getInstance().setNumObject("Arco_PV",current_PV);
			MainActivity.getInstance().setNumObject("EXP_POINTS",100);
			MainActivity.getInstance().setNumObject("LEVEL",1);
		}else{
			calculateMaxPV();
			current_PV=MainActivity.getInstance().getNumObject ("Arco_PV");
		}
		MainActivity.getInstance().main_GUI.updateCharacterStatus();
		// A saved health of 0 comes back as 100. This runs after the status GUI refresh and is not
		// written back to "Arco_PV" here.
		if(current_PV==0){
			current_PV=100;
		}
		// The actions manager is looked up by the scene path "/Main", replacing any value assigned
		// in the inspector.
		actions_manager=GameObject.Find ("/Main").GetComponent<ActionsManager>();
		MAX_SPEED=3.1f+(MainActivity.getInstance().getNumObject ("AGILITY")*0.05f);
		// The character therefore starts selected, with the character GUI shown and the camera
		// zoomed in.
		SelectCharacter();
	}

	/// <summary>
	/// Does not touch current_PV, so health above a lowered ceiling stays until the next clamp. For
	/// example, LEVEL 3 gives 175.
	/// </summary>
	public void calculateMaxPV(){
		MAX_PV=100+MainActivity.getInstance().getNumObject ("LEVEL")*25;
	}
	
	// Update is called once per frame
	void Update () {
		if(b_movement){
			// The ramp counts per frame, not per second. Within 1 unit of the target, speed drops
			// 0.15 each frame. Farther away it rises 0.05 per frame below 1.5 and 0.1 per frame
			// above. Starting from 0, the clamp below lifts it straight to 1.1.
			if(Vector3.Distance(transform.position,dest_point.position)<1.0f){
				speed-=0.15f;
			}else if(speed<1.5f){
				speed+=0.05f;
			}else{
				speed+=0.1f;
			}
			// Clamp to the 1.1 to MAX_SPEED band. Because of this floor, speed equals exactly 1.1
			// only on the first moving frame or while braking near the target.
			if(speed<1.1f){
				speed=1.1f;
			}else if(speed>MAX_SPEED){
				speed=MAX_SPEED;
			}
			// Only the last CrossFade issued in a frame takes effect. The Idle check below
			// therefore overrides the run or walk clip whenever speed sits at the floor.
			if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_SHOVEL){
				anim.CrossFade("Run2");
			}else if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_BUCKET){
				anim.CrossFade("Walk");
			}else{
				anim.CrossFade("Run");
			}
			if(speed==1.1f){
				anim.CrossFade("Idle");
			}
			// Carrying the bucket pins speed at the minimum, whatever the ramp computed; it is
			// pinned after the check above, so the bucket walks.
			if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_BUCKET){
				speed=1.1f;
			}
			// MoveTowards steps in a straight line, which cuts below the curved surface. The next
			// lines push the position back out to PLANET_RADIUS times the parent scale and aim
			// transform.forward along the surface normal.
			transform.position= Vector3.MoveTowards(transform.position,dest_point.position,(speed)*Time.deltaTime);

			Vector3 normalized_vector=transform.position.normalized;
			transform.position=normalized_vector*Params.PLANET_RADIUS*transform.parent.localScale.x;
			transform.forward=normalized_vector;
			// The dummy looks at the destination and is lifted 5 units above the surface. Its
			// child then gives a point ahead on the surface for the model to face.
			dummy_GO.LookAt(dest_point);
			normalized_vector=dummy_GO.position.normalized;
			dummy_GO.position=normalized_vector*(Params.PLANET_RADIUS+5)*transform.parent.localScale.x;

			// Only the local z rotation is kept, so the model turns about the surface normal. The
			// rotation is blended from the previous z at 10 times deltaTime so the turn is smooth.
			float current_z=character_GO.transform.localEulerAngles.z;
			character_GO.transform.LookAt(dummy_GO.GetChild(0).position,character_GO.forward);
			character_GO.transform.localEulerAngles=new Vector3(0,0,character_GO.transform.localEulerAngles.z);
			character_GO.transform.localRotation=Quaternion.Lerp(Quaternion.Euler(new Vector3(0,0,current_z)),character_GO.transform.localRotation,10.0f*Time.deltaTime);
			// With no selection the character stops within 0.5 units. With a selection it keeps
			// walking until OnTriggerEnter fires on contact with that object.
			if(Vector3.Distance(transform.position,dest_point.position)<0.5f && actions_manager.selected_GO==null){
				stopCharacter();
			}else{
				b_atack=false;
			}
		}
	}

	public void SelectCharacter (){
		// stopCharacter runs while the action flags still hold their old values. Callers therefore
		// clear their own flag before calling here; otherwise the stop would be skipped.
		stopCharacter();
		selected_base.SetActive(true);
		actions_manager.b_character_selected=true;
		// Cancels every running coroutine on this component, so selecting the character aborts any
		// action still in progress. The flag resets below match that.
		StopAllCoroutines();
		b_break_Rock=false;
		b_break_Crystal=false;
		b_cutting_tree=false;
		b_crop_enable=false;
		b_atack=false;
		damaging_enemy=false;
		b_build=false;
		b_planting_tree=false;
		b_using_torch=false;
		b_spell=false;
		b_picking_object=false;
		b_using_bucket=false;
		MainActivity.getInstance().main_GUI.showCharacterGUI();
		Visor3DActivity.getInstance().setZoomIn();
	}

	public void UnSelectCharacter (){
		// Also hides the character GUI and zooms out. Several actions call this when they start,
		// so the camera pulls back while the character works.
		stopCharacter();
		selected_base.SetActive(false);
		actions_manager.b_character_selected=false;
		MainActivity.getInstance().main_GUI.hideCharacterGUI();
		Visor3DActivity.getInstance().setZoomOut();
		Visor3DActivity.getInstance().b_zoom_enable=true;
	}

	public void stopCharacter(){
		// Does nothing while an attack, pick-up, chop or break is flagged, so movement and step
		// sounds continue in that case.
		if(!b_atack && !b_picking_object && !b_cutting_tree && !b_break_Crystal && !b_break_Rock){
            SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.step1);
			SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.step2);
			SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.step3);
			SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.step4);
			b_movement=false;
			anim.CrossFade("Idle");
			speed=0;
			// The hidden destination is moved onto the character's own surface position, so
			// nothing is left to walk toward if it is shown again.
			dest_point.transform.position=transform.position.normalized*Params.PLANET_RADIUS*transform.parent.localScale.x;
			dest_point.gameObject.SetActive(false);
			dest_point2.gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider col) {
		// Reaching the selected object is what triggers an action. Both checks run independently,
		// so one contact can start an action and also deal damage.
		if(col.gameObject==actions_manager.selected_GO){
			stopCharacter();
			DoAction(col.gameObject);
		}
		// Objects on layer 11, except one named "TorchFlame", deal a twentieth of MAX_PV with the
		// hurt sound forced. With MAX_PV 150 that is 7, since integer division drops the
		// remainder.
		if(col.gameObject.layer==11 && col.gameObject.name!="TorchFlame"){
			damageCharacter(MAX_PV/20,true);
		}
	}

	/// <summary>
	/// Uses the same dummy and child technique as Update, but snaps the facing at once without
	/// blending. It does not move the character.
	/// </summary>
	void lookToTarget(GameObject _target){
		dummy_GO.LookAt(_target.transform.position);
		dummy_GO.position=dummy_GO.position.normalized*(Params.PLANET_RADIUS+5)*transform.parent.localScale.x;
		character_GO.transform.LookAt(dummy_GO.GetChild(0).position,character_GO.forward);
		character_GO.transform.localEulerAngles=new Vector3(0,0,character_GO.transform.localEulerAngles.z);
	}

	public void throwSpell(GameObject spell_target){
		// Straight-line distance must be under 5 units. The crystal cost is only checked here;
		// Spell removes it when the cast ends.
		if(Vector3.Distance(transform.position,spell_target.transform.position)<5.0f){
			if(MainActivity.getInstance().getNumObject("Crystal")>=spells_cost[MainActivity.getInstance().spell_selected-1]){
				lookToTarget(spell_target);
				StartCoroutine(Spell(spell_target));
			}else{
				MainActivity.getInstance().TypeTextMessage(Language.Get("no_crystal","Arco_dialog"),(int)StringsMessagesController.MESSAGE_TYPE.WARNING);						
			}
		}else{
			MainActivity.getInstance().TypeTextMessage(Language.Get("closer_to_target","Arco_dialog"),(int)StringsMessagesController.MESSAGE_TYPE.WARNING);						
		}
	}

	public bool is_doingLockAction(){
		// Only these five flags count. Picking, torch, bucket, spell, attack and planting are not
		// polled this way, so endActions does not shorten them.
		if(b_break_Crystal || b_break_Rock || b_cutting_tree || b_crop_enable || b_build){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears flags only. It neither stops coroutines nor changes animations. The lock-action loops
	/// then exit on their next check and still go on to hand out their rewards.
	/// </summary>
	public void endActions(){
		b_break_Crystal=false;
		b_break_Rock=false;
		b_cutting_tree=false;
		b_crop_enable=false;
		b_build=false;
		b_picking_object=false;
		b_using_torch=false;
		b_planting_tree=false;
		b_spell=false;
		b_atack=false;
		damaging_enemy=false;
		b_using_bucket=false;
	}

	private void DoAction(GameObject other_object){
		if(actions_manager.b_character_selected){
			// Torch and bucket coroutines start for any target before the layer and tag chain
			// runs. A torch or bucket use can therefore start alongside one of the branches below.
			lookToTarget(other_object);
			if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_TORCH){
				StartCoroutine(UseTorch());
			}
            if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_BUCKET)
            {
                StartCoroutine(UseBucket());
            }
            // Layer 13 leads to an attack unless the shovel is selected, which only shows a
            // message, or the torch, which already started UseTorch above.
            if (other_object.layer == 13)
            {
				Debug.Log("ATTACK");
				if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_SHOVEL){
					MainActivity.getInstance().TypeTextMessage(Language.Get("empty_hands","Arco_dialog"),(int)StringsMessagesController.MESSAGE_TYPE.INFO);
				}else if(MainActivity.getInstance().tool_selected!=(int)ToolsGUI.TOOLS.TOOL_TORCH){
					StartCoroutine(Attack(other_object.GetComponent<EnemyController>()));
				}
            }
            else if (other_object.layer == 8 && !existEnemy())
            {
                if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_AXE)
                {
                    actionTree(other_object);
                }
                else
                {
                	// Without the axe, a tree only receives its own TouchAction.
                	other_object.GetComponent<TreeController>().TouchAction();
                }

			}else if (other_object.tag == "Rock" && !existEnemy())
            {
                if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER)
                {
                    actionBreakStone(other_object);
                }
            }else if(other_object.tag=="Crystal" && !existEnemy()){
            	if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER){
            		// Crystals require Hammer_level above 1; a level 1 hammer gets a warning
            		// instead.
            		if(int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT))>1){
                    	actionBreakCrystal(other_object);
            		}else{
						MainActivity.getInstance().TypeTextMessage(Language.Get("better_hammer","Arco_dialog"),(int)StringsMessagesController.MESSAGE_TYPE.WARNING);
					
            		}
                }
            }
            else if (other_object.tag == "Pickable")
            {
				Debug.Log("Pick");
				anim.Stop();
				StartCoroutine(pickObject(other_object));
            }
			else if (other_object.tag == "Talkable")
            {
				Debug.Log("Talk");
				StartCoroutine(talkObject(other_object));
            }
            else if (other_object.name.Contains("Field") && !existEnemy())
            {
                if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HOE)
                {
                	if (other_object.GetComponent <FieldController>().field_state == FieldController.FIELD_STATE.EMPTY && !b_crop_enable)
                	{
						// Fields in use are capped at one more than the number of wells. With 2
						// wells, the warning appears once GetNumUsedFields reaches 3.
						if(MainActivity.getInstance().GetNumUsedFields()>=MainActivity.getInstance().builds_manager.num_Well+1){
							MainActivity.getInstance().TypeTextMessage(Language.Get("another_well","Arco_dialog"),(int)StringsMessagesController.MESSAGE_TYPE.WARNING);
						}else{
							MainActivity.getInstance().Seeds_GUI.loadSeeds(other_object.GetComponent<FieldController>().id_field);
						}

                    }else if(other_object.GetComponent <FieldController>().field_state == FieldController.FIELD_STATE.COLLECT || 
                    		(other_object.GetComponent <FieldController>().field_state == FieldController.FIELD_STATE.LOST && !b_crop_enable)){
                        if (!b_crop_enable)
                        {
                        	StartCoroutine(freeField(other_object));
                        }
                    }
                }
                // Runs for any object whose name contains "Field", whatever tool is selected.
                other_object.GetComponent<FieldController>().TouchAction();
            }
        }
	}

	private bool existEnemy(){
		// Showing the danger message is a side effect of every call, not just a query.
		if(MainActivity.getInstance().enemies_manager.enemies_controllers.Count>0){
			MainActivity.getInstance().TypeTextMessage(Language.Get("danger","Arco_dialog"),(int)StringsMessagesController.MESSAGE_TYPE.INFO);
			return true;
		}
		return false;
	}

	public void crop(GameObject field) {
		// Unselecting first hides the character GUI and zooms out before the hoe work starts. This
		// entry does not check b_crop_enable.
		UnSelectCharacter();
		Debug.Log("Crop");
		StartCoroutine(cropObject (field));
	}

	IEnumerator pickObject(GameObject pickable_object){
		// A second pick while one is running is ignored. PickUp2 is first played backwards from
		// its end for 0.5 s, then forwards, with Idle queued after.
		if(!b_picking_object){
			b_picking_object=true;
			anim["PickUp2"].speed=-1;
			anim["PickUp2"].time=anim["PickUp2"].length;
			anim.CrossFade ("PickUp2");
			yield return new WaitForSeconds (0.5f);
			anim["PickUp2"].speed=1;
			anim["PickUp2"].time=0.0f;
			anim.CrossFade ("PickUp2");
			anim.CrossFadeQueued ("Idle");
			b_picking_object=false;
			SelectCharacter();
			// The object may be destroyed during the wait. The destroyed-object null check then
			// skips the whole reward.
			if(pickable_object!=null){
				MainActivity.getInstance().addNumObject (pickable_object.GetComponent<PickableData>().key,pickable_object.GetComponent<PickableData>().quantity);
                if (pickable_object.GetComponent<FlowerController>())
                {
                    pickable_object.GetComponent<FlowerController>().RemoveFlower();
                }
				// Picking a Pinion unlocks the Axe recipe. Picking Limucus unlocks Alcohol only
				// once Crystal_bottle is already unlocked.
				if (pickable_object.GetComponent<PickableData>().key == "Pinion" && !MainActivity.getInstance().checkCraftRecipe("Axe")){
					MainActivity.getInstance().enableCraftRecipe("Axe");
				}
				if (pickable_object.GetComponent<PickableData>().key == "Limucus" && MainActivity.getInstance().checkCraftRecipe("Crystal_bottle") && !MainActivity.getInstance().checkCraftRecipe("Alcohol")){
					MainActivity.getInstance().enableCraftRecipe("Alcohol");
				}
				String key=pickable_object.GetComponent<PickableData>().key;
				int quantity=pickable_object.GetComponent<PickableData>().quantity;
				// Each key feeds fixed wish conditions of type 2. Wood and Berry pass the picked
				// quantity; the other keys pass 1.
				if(key=="Pinion"){
					WishActivity.getInstance().updateCondition(2,6,1);
				}else if(key=="Wood"){
					WishActivity.getInstance().updateCondition(2,3,quantity);
					WishActivity.getInstance().updateCondition(2,10,quantity);
					WishActivity.getInstance().updateCondition(2,25,quantity);
				}else if(key=="Champignon"){
					WishActivity.getInstance().updateCondition(2,4,1);
				}else if(key=="Berry"){
					WishActivity.getInstance().updateCondition(2,11,quantity);
				}else if(key=="Mushroom"){
					WishActivity.getInstance().updateCondition(2,16,1);
				}else if(key=="Acorn"){
					WishActivity.getInstance().updateCondition(2,21,1);
				}
				Destroy(pickable_object);
			}
		}
	}

	IEnumerator UseTorch(){
		if(!b_using_torch){
			b_using_torch=true;
			anim.Stop();
			anim.CrossFade("UseTorch");
			// The campfire check waits one full clip, then waits another before returning to Idle.
			// The selection is re-read after the wait, because it can change or be destroyed
			// meanwhile.
			yield return new WaitForSeconds (anim["UseTorch"].length);
			if(actions_manager.selected_GO!=null && actions_manager.selected_GO.name.Contains("Campfire") && actions_manager.selected_GO.GetComponent<CampfireController>().b_is_fire){
				torch_controller.BurnTorch();
			}
			yield return new WaitForSeconds (anim["UseTorch"].length);
			anim.Stop();
			anim.CrossFade("Idle");
			b_using_torch=false;
		}

	}

	IEnumerator Spell(GameObject spell_target){
		// A cast started while another runs is ignored. The effect lands 80 percent into the Fire
		// clip, after the full Magic clip has played.
		if(!b_spell){
			b_spell=true;
			magic_aura.SetActive(true);
			anim.CrossFade("Magic");
			yield return new WaitForSeconds (anim["Magic"].length);
			anim.Play("Fire");
			yield return new WaitForSeconds (anim["Fire"].length*0.8f);
			if(spell_target!=null){
				if(MainActivity.getInstance().spell_selected==(int)MainActivity.SPELLS.SPELL_ELECTRO){
                    GameObject fx = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("ElectricSpell"));
                    fx.transform.SetParent(spell_target.transform);
                    fx.transform.localPosition = new Vector3(0, 0.72f, 0);
                    fx.transform.localEulerAngles = new Vector3(0, 0, 0);
					spell_target.GetComponent<EnemyController>().damageEnemy(getMagicDamage());
					WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,9,1);
				}else if(MainActivity.getInstance().spell_selected==(int)MainActivity.SPELLS.SPELL_FIRE){
					GameObject fx=Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("BurnFlame"));
					fx.transform.SetParent(spell_target.transform);
					fx.transform.localPosition=new Vector3(0,0.72f,0);
					fx.transform.localEulerAngles=new Vector3(90,0,0);
					// Fire damage is a whole-number eighth of magic damage times the enemy's
					// FIRE_DAMAGE. A magic damage of 100 gives 12 times FIRE_DAMAGE.
					spell_target.GetComponent<EnemyController>().damageEnemy((getMagicDamage()/8)*spell_target.GetComponent<EnemyController>().FIRE_DAMAGE);
					WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,18,1);
				}else if(MainActivity.getInstance().spell_selected==(int)MainActivity.SPELLS.SPELL_FROG){
					spell_target.GetComponent<EnemyController>().toFrog();
					WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter,15,1);
				}else if(MainActivity.getInstance().spell_selected==(int)MainActivity.SPELLS.SPELL_ICE){
					spell_target.GetComponent<EnemyController>().toIce(ICE_SPELL_TIME);
					WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter,19,1);
				}
			}
			// The crystal cost is charged even when the target disappeared during the cast. The
			// cost is looked up from spell_selected at this moment.
			MainActivity.getInstance().removeNumObject("Crystal",spells_cost[MainActivity.getInstance().spell_selected-1]);
			anim.CrossFade("Idle");
			magic_aura.SetActive(false);
			b_spell=false;
		}
	}
    IEnumerator UseBucket()
    {
        // The selection is tested again after the first quarter of the clip. Water is still
        // spawned if the selection vanished, but it is then left unmoved.
        if (!b_using_bucket && MainActivity.getInstance().actions_manager.selected_GO!=null)
        {
            b_using_bucket = true;
            anim.Stop();
            anim.CrossFade("UseBucket");
            yield return new WaitForSeconds(anim["UseBucket"].length / 4);
            GameObject new_water = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Water"));
            // Parented to the planet and oriented along the surface normal, like other spawned
            // objects.
            new_water.transform.SetParent(transform.parent);
            if (MainActivity.getInstance().actions_manager.selected_GO != null)
            {
                new_water.transform.position = MainActivity.getInstance().actions_manager.selected_GO.transform.position;
                new_water.transform.up=new_water.transform.position.normalized;
            }
            yield return new WaitForSeconds(anim["UseBucket"].length * 3 / 4);
            anim.CrossFade("Idle");
            // After one use the tool switches back to the shovel through the ToolsGUI found by
            // scene path.
            GameObject.Find("/Canvas/ToolsGUI").GetComponent<ToolsGUI>().selectTool((int)ToolsGUI.TOOLS.TOOL_SHOVEL);
            b_using_bucket = false;
        }
    }

    IEnumerator Attack(EnemyController enemy){
		if(!b_atack && !damaging_enemy){
			damaging_enemy=true;
			b_atack=true;
			anim.Stop();
			// Swings continue while the enemy lives, the character lives and the enemy stays
			// selected. Changing the selection ends the loop after the current swing.
			while(enemy!=null && enemy.current_PV>0 && current_PV>0 && MainActivity.getInstance().actions_manager.selected_GO==enemy.gameObject){
				// Integer Random.Range excludes its upper bound, so the clip picked is Attack3-1,
				// Attack3-2 or Attack3-3.
				int id_attack=UnityEngine.Random.Range(1,4);
				anim.CrossFade ("Attack3-"+id_attack);
				// The hit lands a quarter of the way into the clip. A giant character deals ten
				// times normal damage, for example 600 instead of 60.
				yield return new WaitForSeconds (anim["Attack3-"+id_attack].length*0.25f);
				if (isGiant()){
					enemy.damageEnemy(getAttackDamage()*10);
				}else{
					enemy.damageEnemy(getAttackDamage());
				}
				yield return new WaitForSeconds (anim["Attack3-"+id_attack].length*0.75f);
				anim.CrossFade ("AttackReady");
				yield return new WaitForSeconds (ATTACK_WAITING_TIME-MainActivity.getInstance().getNumObject("AGILITY")*0.1f);
			}
			b_atack=false;
			damaging_enemy=false;
			// Idle is skipped after death so the Death clip from Die is not replaced.
			if(current_PV>0){
				anim.CrossFade ("Idle");
			}
		}
	}

	IEnumerator talkObject(GameObject talkable_object){
		yield return new WaitForSeconds(0.5f);
	}

	IEnumerator cropObject(GameObject crop_object){
		b_crop_enable=true;
		// Both the total time and the hoe strokes are measured with Time.time.
		float ini_time=Time.time;
		// Hoe level divides the work time. With CROP_ACTION_TIME 15 and level 3, that is 5 s. Level
		// 0 would divide by zero.
		float action_time=Params.CROP_ACTION_TIME/int.Parse(AppPlayerPrefs.getValue("Hoe_level",AppPlayerPrefs.PARAM_TYPE.INT));
		MainActivity.getInstance().main_GUI.LockCharacter(action_time);
		anim.Stop();
		// Each cycle plays UseHoe forward, then in reverse, polling every frame so endActions can
		// break in. The outer time check runs only between cycles, so the work can overrun
		// action_time by up to two clip lengths.
		while(Time.time-ini_time<action_time && is_doingLockAction()){
			anim["UseHoe"].normalizedTime=0;
			anim["UseHoe"].speed=1;
			anim.CrossFade("UseHoe");
			float ini_time2=Time.time;
			while(Time.time-ini_time2<anim["UseHoe"].length && is_doingLockAction()){
				yield return new WaitForEndOfFrame();
			}
			anim["UseHoe"].normalizedTime=1;
			anim["UseHoe"].speed=-1;
			anim.CrossFade("UseHoe");
			ini_time2=Time.time;
			while(Time.time-ini_time2<anim["UseHoe"].length && is_doingLockAction()){
				yield return new WaitForEndOfFrame();
			}
		}
		anim.CrossFade("Idle");
		// One unit of the field's crop_type item is spent when the field turns to PLANT. An
		// interrupted hoeing gets the same result.
		crop_object.GetComponent<FieldController>().changeStateTo(FieldController.FIELD_STATE.PLANT);
		// checkEmptyFields is read after the change. A result of 0 or 1 feeds a different bonus
		// wish.
		if(MainActivity.getInstance().checkEmptyFields()==0){
			WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,26,1);
		}
		if(MainActivity.getInstance().checkEmptyFields()==1){
			WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,6,1);
		}
		MainActivity.getInstance().removeNumObject(crop_object.GetComponent<FieldController>().crop_type,1);
		b_crop_enable=false;
		SelectCharacter();
		Params.increaseExp(Params.CROP_FIELD_ACTION);
        if (!MainActivity.getInstance().checkCraftRecipe("Hammer"))
        {
        	MainActivity.getInstance().enableCraftRecipe("Hammer");
        }
    }

	IEnumerator freeField(GameObject crop_object){
		b_crop_enable=true;
		// Unlike cropObject, this unselects itself. The flag is set first, so stopCharacter inside
		// UnSelectCharacter is not affected by it.
		UnSelectCharacter();
		float ini_time=Time.time;
		float action_time=Params.CROP_ACTION_TIME/int.Parse(AppPlayerPrefs.getValue("Hoe_level",AppPlayerPrefs.PARAM_TYPE.INT));
		MainActivity.getInstance().main_GUI.LockCharacter(action_time);
		anim.Stop();
		while(Time.time-ini_time<action_time && is_doingLockAction()){
			anim["UseHoe"].normalizedTime=0;
			anim["UseHoe"].speed=1;
			anim.CrossFade("UseHoe");
			float ini_time2=Time.time;
			while(Time.time-ini_time2<anim["UseHoe"].length && is_doingLockAction()){
				yield return new WaitForEndOfFrame();
			}
			anim["UseHoe"].normalizedTime=1;
			anim["UseHoe"].speed=-1;
			anim.CrossFade("UseHoe");
			ini_time2=Time.time;
			while(Time.time-ini_time2<anim["UseHoe"].length && is_doingLockAction()){
				yield return new WaitForEndOfFrame();
			}
		}
		anim.CrossFade("Idle");
		
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.poof,0.0f,false,1.0f);
		Params.increaseExp(Params.CRAFTING_ACTION_EXP);
		b_crop_enable=false;
		SelectCharacter();
		// Crop type and crop count are stored for the reward GUI before the field is reset to
		// EMPTY at the end.
		MainActivity.getInstance().actions_GUI.reward_crop_type=crop_object.GetComponent<FieldController>().crop_type;
		MainActivity.getInstance().actions_GUI.reward_crop_num=crop_object.GetComponent<FieldController>().getNumCrops();
		String crop_type=crop_object.GetComponent<FieldController>().crop_type;
		// Each crop type feeds fixed wish conditions of type 2, one count per cleared field.
		if(crop_type=="Wheat"){
			WishActivity.getInstance().updateCondition(2,0,1);
			WishActivity.getInstance().updateCondition(2,9,1);
		}else if(crop_type=="Carrot"){
			WishActivity.getInstance().updateCondition(2,2,1);
		}else if(crop_type=="Watermelon"){
			WishActivity.getInstance().updateCondition(2,24,1);
		}else if(crop_type=="Pumpkin"){
			WishActivity.getInstance().updateCondition(2,26,1);
		}else if(crop_type=="Cotton"){
			WishActivity.getInstance().updateCondition(2,18,1);
		}else if(crop_type=="Sunflower"){
			WishActivity.getInstance().updateCondition(2,23,1);
		}else if(crop_type=="Gabbage"){
			WishActivity.getInstance().updateCondition(2,12,1);
			WishActivity.getInstance().updateCondition(2,20,1);
		}else if(crop_type=="Corn"){
			WishActivity.getInstance().updateCondition(2,14,1);
		}
		// The crop reward offer appears only when a rewarded video is ready, and then with a 1 in
		// 4 chance, because Range(0,4) returns 0 to 3.
		if(UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo") && UnityEngine.Random.Range(0,4)==0){
			MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.CROP_REWARD);
		}
		crop_object.GetComponent <FieldController>().changeStateTo(FieldController.FIELD_STATE.EMPTY);
	}

	void actionTree(GameObject Tree){
		if(!b_cutting_tree){
			Debug.Log("Cut tree");
			anim.Stop();
			StartCoroutine(cutTree(Tree));
		}
	}

	IEnumerator cutTree(GameObject Tree){
		// Trees in REGEN state are ignored. This check runs inside the coroutine, after actionTree
		// has already stopped the animation.
		if(Tree.GetComponent<TreeController>().tree_state!=TreeController.TREE_STATE.REGEN){
			UnSelectCharacter();
			b_cutting_tree=true;
			float ini_time=Time.time;
			// Work time is CUT_TREE_TIME divided by Axe_level. The Cut clip is re-issued each
			// frame until the time is up or the lock is cleared.
			float action_time=Params.CUT_TREE_TIME/int.Parse(AppPlayerPrefs.getValue("Axe_level",AppPlayerPrefs.PARAM_TYPE.INT));
			MainActivity.getInstance().main_GUI.LockCharacter(action_time);
			while(Time.time-ini_time<action_time && is_doingLockAction()){
				yield return new WaitForEndOfFrame();
				anim.CrossFade ("Cut");
			}
			anim.CrossFadeQueued ("Idle");
			yield return new WaitForSeconds (0.5f);
			// The TreeController is checked again in case it was removed during the wait.
			if(Tree.GetComponent<TreeController>()){
				Tree.GetComponent<TreeController>().TreeCuted();
			}
			Params.increaseExp(Params.CRAFTING_ACTION_EXP);
			b_cutting_tree=false;
			SelectCharacter();
		}
	}

	void actionBreakStone(GameObject Rock){
		if(!b_break_Rock){
			Debug.Log("Break Stone");
			anim.Stop();
			// The coroutine runs up to its first yield before UnSelectCharacter, so b_break_Rock
			// is already set. The stopCharacter call inside UnSelectCharacter then does nothing,
			// and movement was already stopped on contact.
			StartCoroutine(breakRock(Rock));
			UnSelectCharacter();
		}
	}

	IEnumerator breakRock(GameObject Rock){
		b_break_Rock=true;
		float ini_time=Time.time;
		float action_time=Params.BREAK_ROCK_TIME/int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT));
		MainActivity.getInstance().main_GUI.LockCharacter(action_time);
		while(Time.time-ini_time<action_time && is_doingLockAction()){
			yield return new WaitForEndOfFrame();
			anim.CrossFade ("Cut");
		}
		anim.CrossFadeQueued ("Idle");
		yield return new WaitForSeconds (0.5f);
		// A rock always yields 3 Stone, even if the work was cut short through endActions.
		MainActivity.getInstance().addNumObject("Stone",3);
		WishActivity.getInstance().updateCondition(2,5,3);
		WishActivity.getInstance().updateCondition(2,15,3);
		WishActivity.getInstance().updateCondition(2,22,3);
		Params.increaseExp(Params.CRAFTING_ACTION_EXP);
		b_break_Rock=false;
		SelectCharacter();
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.rock_drop,0.0f,false,0.2f);
		// Minerals show with chance 1 in (6 minus Hammer_level). Level 1 gives 1 in 5; level 3
		// gives 1 in 3.
		if(UnityEngine.Random.Range(0,6-int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT)))==0){
			MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.MINERALS_FOUND);
		}
	}

	void actionBreakCrystal(GameObject Crystal){
		if(!b_break_Crystal){
			Debug.Log("Break Crystal");
			anim.Stop();
			StartCoroutine(breakCrystal(Crystal));
			UnSelectCharacter();
		}
	}

	IEnumerator breakCrystal(GameObject Crystal){
		b_break_Crystal=true;
		float ini_time=Time.time;
		// Crystals use the same BREAK_ROCK_TIME and hammer divisor as rocks.
		float action_time=Params.BREAK_ROCK_TIME/int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT));
		MainActivity.getInstance().main_GUI.LockCharacter(action_time);
		while(Time.time-ini_time<action_time && is_doingLockAction()){
			yield return new WaitForEndOfFrame();
			anim.CrossFade ("Cut");
		}
		anim.CrossFadeQueued ("Idle");
		yield return new WaitForSeconds (0.5f);
		// A unique crystal decides how many of the 3 requested crystals it yields; any other
		// crystal gives a flat 3.
		if(Crystal.GetComponent<UniqueCrystalRockController>()!=null){
			MainActivity.getInstance().addNumObject("Crystal",Crystal.GetComponent<UniqueCrystalRockController>().ExtractCrystal(3));
		}else{
			MainActivity.getInstance().addNumObject("Crystal",3);
		}
		WishActivity.getInstance().updateCondition(2,7,1);
		WishActivity.getInstance().updateCondition(2,19,3);
		Params.increaseExp(Params.CRAFTING_ACTION_EXP);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.break_crystal,0.0f,false,0.2f);
		b_break_Crystal=false;
		SelectCharacter();
		// Reads CrystalRockController without a null check. Only the "Meteo" type is destroyed
		// after mining, and it shows found seeds with a 1 in 3 chance.
		if(Crystal.GetComponent<CrystalRockController>().type=="Meteo"){
			if(UnityEngine.Random.Range(0,3)==0){
				MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.SEEDS_FOUND);
			}
			Destroy(Crystal);
		}
		if(!MainActivity.getInstance().checkCraftRecipe("Staff")){
			MainActivity.getInstance().enableCraftRecipe("Staff");
		}
	}

	public void plantTree(int id_tree){
		// Refused while a planting runs or enemies exist.
		if(!b_planting_tree && !existEnemy()){
			StartCoroutine (waitPlantTree(id_tree));
		}
	}

	IEnumerator waitPlantTree(int id_tree){
		b_planting_tree=true;
		UnSelectCharacter();
		anim.Stop();
		anim["UseHoe"].time=0.0f;
		anim["UseHoe"].speed=1;
		anim.CrossFade ("UseHoe");
		// The lock covers the hoe clip plus one second, enough for the 0.5 s pick-up motion that
		// follows it.
		MainActivity.getInstance().main_GUI.LockCharacter(anim["UseHoe"].length+1.0f);
		yield return new WaitForSeconds (anim["UseHoe"].length);
		anim["PickUp2"].speed=-1;
		anim["PickUp2"].time=anim["PickUp2"].length;
		anim.CrossFade ("PickUp2");
		yield return new WaitForSeconds (0.5f);
		anim["PickUp2"].speed=1;
		anim["PickUp2"].time=0.0f;
		anim.CrossFade ("PickUp2");
		anim.CrossFadeQueued ("Idle");
		String tree_name=string.Empty;
		if(id_tree==(int)SeedsTreeGUI.TREES.PINE){
			// The template name gets a random variant number: Pine1 or Pine2, and Encine1 to
			// Encine3 below. One seed item of the matching kind is spent.
			tree_name="Pine"+UnityEngine.Random.Range(1,3);
			MainActivity.getInstance().removeNumObject("Pinion",1);
			WishActivity.getInstance().updateCondition(2,1,1);
			WishActivity.getInstance().updateCondition(2,17,1);
		}else if(id_tree==(int)SeedsTreeGUI.TREES.ENCINE){
			tree_name="Encine"+UnityEngine.Random.Range(1,4);
			MainActivity.getInstance().removeNumObject("Acorn",1);
			WishActivity.getInstance().updateCondition(2,8,1);
		}else if(id_tree==(int)SeedsTreeGUI.TREES.BUSH){
			tree_name="Bush";
			MainActivity.getInstance().removeNumObject("Berry",1);
			WishActivity.getInstance().updateCondition(2,13,1);
		}else if(id_tree==(int)SeedsTreeGUI.TREES.CHERRY){
			tree_name="Cherry_tree";
			MainActivity.getInstance().removeNumObject("Cherry",1);
			// The Pie recipe unlocks on planting a cherry only when the saved "Oven_enabled" value
			// is "1".
			if(!MainActivity.getInstance().checkCraftRecipe("Pie") && AppPlayerPrefs.getValue("Oven_enabled",AppPlayerPrefs.PARAM_TYPE.INT)=="1"){
				MainActivity.getInstance().enableCraftRecipe("Pie");
			}
		}
		else if(id_tree == (int)SeedsTreeGUI.FLOWERS.DAISY)
		{
            tree_name = "Daisy";
            MainActivity.getInstance().removeNumObject("Daisy", 1);
        }
        else if (id_tree == (int)SeedsTreeGUI.FLOWERS.ROSE)
        {
            tree_name = "Rose";
            MainActivity.getInstance().removeNumObject("Rose", 1);
        }
        else if (id_tree == (int)SeedsTreeGUI.FLOWERS.BLUE_TEAR)
        {
            tree_name = "Blue_tear";
            MainActivity.getInstance().removeNumObject("Blue_tear", 1);
        }
        GameObject new_tree = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(tree_name));
        // Trees and flowers are told apart only by id: ids below FLOWERS.DAISY go under
        // trees_parent.
        if (id_tree < (int)SeedsTreeGUI.FLOWERS.DAISY)
        {
            new_tree.transform.SetParent(trees_parent);
        }
        else
        {
            new_tree.transform.SetParent(flowers_parent);
        }
        new_tree.transform.position = plant_tree.transform.position;
		new_tree.transform.up=new_tree.transform.position.normalized;
		Params.increaseExp(Params.PLANT_TREE_ACTION);
		b_planting_tree = false;
		SelectCharacter();
	}

	public void Build(int id_build){
		// Refused while another build runs or enemies exist. waitBuild unselects again after this
		// call.
		if(!b_build && !existEnemy()){
			UnSelectCharacter();
			StartCoroutine(waitBuild(id_build));
		}
	}

	public void UpdateBuild(){
		if(!b_build && !existEnemy()){
			UnSelectCharacter();
			StartCoroutine(waitUpdateBuild());
		}
	}

	IEnumerator waitUpdateBuild(){
		// The building is captured at the start, so a later change of selection does not change
		// which building is upgraded.
		BuildController build_updated=MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>();
		b_build=true;
		float ini_time=Time.time;
		float action_time=Params.BUILD_ACTION_TIME/int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT));
		MainActivity.getInstance().main_GUI.LockCharacter(action_time);
		anim.Stop();
		anim["UseHoe"].speed=1;
		while(Time.time-ini_time<action_time && is_doingLockAction()){
			anim.CrossFade ("UseHoe");
			yield return new WaitForEndOfFrame();
		}
		String key=build_updated.build_type;
		int current_level=build_updated.build_level;
		// Costs come from the materials list for the building's current level, read before
		// UpdateBuilding raises it. They are charged only after the work time.
		int num_materials=MainActivity.getInstance().builds_manager.getBuild(key).materials[current_level].Count;
		for(int i=0;i<num_materials;i++){
			MainActivity.getInstance().removeNumObject(MainActivity.getInstance().builds_manager.getBuild(key).materials[current_level][i].key, MainActivity.getInstance().builds_manager.getBuild(key).materials[current_level][i].number);
		}
		Analytics.GetInstance().SendEvent("Character","Build "+build_updated.build_type);
		build_updated.UpdateBuilding();
		b_build = false;
		SelectCharacter();		
	}

	IEnumerator waitBuild(int id_build){
		b_build=true;
		UnSelectCharacter();
		float ini_time=Time.time;
		float action_time=Params.BUILD_ACTION_TIME/int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT));
		MainActivity.getInstance().main_GUI.LockCharacter(action_time);
		anim.Stop();
		anim["UseHoe"].speed=1;
		while(Time.time-ini_time<action_time && is_doingLockAction()){
			anim.CrossFade ("UseHoe");
			yield return new WaitForEndOfFrame();
		}
		String build_name=string.Empty;
		// Each building type pays its level 0 materials. A Campfire also feeds a wish condition
		// and unlocks the Torch recipe; a Well feeds another wish condition.
		if(id_build==(int)BuildingsGUI.BUILDS.CAMPFIRE){
			build_name="Campfire";
			WishActivity.getInstance().updateCondition(0,7,1);
			for(int i=0;i<MainActivity.getInstance().builds_manager.Campfire.materials[0].Count;i++){
				MainActivity.getInstance().removeNumObject(MainActivity.getInstance().builds_manager.Campfire.materials[0][i].key, MainActivity.getInstance().builds_manager.Campfire.materials[0][i].number);
			}
			if(!MainActivity.getInstance().checkCraftRecipe("Torch")){
				MainActivity.getInstance().enableCraftRecipe("Torch");
			}
		}else if(id_build==(int)BuildingsGUI.BUILDS.WELL){
			build_name="Well";
			WishActivity.getInstance().updateCondition(0,3,1);
			for(int i=0;i<MainActivity.getInstance().builds_manager.Well.materials[0].Count;i++){
				MainActivity.getInstance().removeNumObject(MainActivity.getInstance().builds_manager.Well.materials[0][i].key, MainActivity.getInstance().builds_manager.Well.materials[0][i].number);
			}
		}else if(id_build==(int)BuildingsGUI.BUILDS.BRIDGE){
			build_name="Bridge";
			for(int i=0;i<MainActivity.getInstance().builds_manager.Bridge.materials[0].Count;i++){
				MainActivity.getInstance().removeNumObject(MainActivity.getInstance().builds_manager.Bridge.materials[0][i].key, MainActivity.getInstance().builds_manager.Bridge.materials[0][i].number);
			}
		}
		Analytics.GetInstance().SendEvent("Character","Build "+build_name);
	
		GameObject new_build = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(build_name));
		new_build.transform.SetParent (builds_parent);
		// New buildings use the same spawn point as planting, under builds_parent, with up set
		// along the surface normal.
		new_build.transform.position=plant_tree.transform.position;
		new_build.transform.up=new_build.transform.position.normalized;
		Params.increaseExp(Params.BUILDING_ACTION_EXP);
		b_build = false;
		SelectCharacter();
	}

	void Die(){
		b_died=true;
		// Stops any running action first. DeathCoroutine is started afterwards, so it is not
		// cancelled by this call.
		StopAllCoroutines();
		UnSelectCharacter();
		Debug.Log("Die!");
		anim.Stop();
		Analytics.GetInstance().SendEvent("Character","Die");
		StartCoroutine(DeathCoroutine());
	}

	IEnumerator DeathCoroutine(){
		anim.CrossFade("Death");
		yield return new WaitForSeconds(2);
		MainActivity.getInstance().fade(0.0f);
		yield return new WaitForSeconds(0.5f);
		// Dying clears all enemies and offers their loot, but only if any are present.
		if(MainActivity.getInstance().enemies_manager.enemies_controllers.Count>0){
			MainActivity.getInstance().enemies_manager.DestroyAllEnemies();
			MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.ENEMIES_LOOT);
		}
		if(character_special_states.FindState (CharacterSpecialStates.SPECIAL_STATE.POISONED)){
			character_special_states.removePoisonedState();
		}
		// The 10 s lock and wait form the respawn delay, with the break and end buttons hidden.
		// Healing 10000 is clamped to MAX_PV, so the character returns at full health.
		MainActivity.getInstance().main_GUI.LockCharacter(10.0f);
		MainActivity.getInstance().main_GUI.break_action_Btn.SetActive(false);
		MainActivity.getInstance().main_GUI.end_action_Btn.SetActive(false);
		yield return new WaitForSeconds(10);
        cureCharacter(10000);
        anim.CrossFade("Idle");
		b_died=false;
		SelectCharacter();
	}

	public void damageCharacter(int damage, bool b_force_au=false){
        // Hits on a character already at 0 are ignored, so Die runs only once per death.
        if(current_PV>0)
        {
            // RESISTENCE is subtracted and the result clamped to 0..10000, then a giant takes a
            // tenth. For example, 30 damage with RESISTENCE 5 gives 25, or 2 for a giant through
            // integer division.
            damage = Mathf.Clamp(damage - MainActivity.getInstance().getNumObject("RESISTENCE"), 0, 10000);
            if (isGiant())
            {
				damage/=10;
            }
            // Turning the hit effect off and on restarts it on every hit, including hits reduced
            // to 0 damage.
            Hit_effect.SetActive(false);
            Hit_effect.SetActive(true);
            current_PV = Mathf.Clamp(current_PV - damage, 0, MAX_PV);
            MainActivity.getInstance().setNumObject("Arco_PV", current_PV);
            MainActivity.getInstance().main_GUI.updateCharacterStatus();
            anim.Blend("Wound");
            // At or below 10 percent of MAX_PV the heartbeat loops; with MAX_PV 150 that starts at
            // 15 health. It is stopped first so repeated hits do not stack it.
            if ((float)(current_PV) / (float)(MAX_PV) <= 0.1f)
            {
                SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.heart);
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.heart, 0, true, 0.3f);
            }
            if (current_PV == 0)
            {
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.character_au, 0, false, 0.1f);
                Die();
            }
            else if (UnityEngine.Random.Range(0, 2) == 0 || b_force_au)
            {
                if (!SoundManagerActivity.getInstance().IsPlayingSound(SoundManagerActivity.character_au))
                {
                    SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.character_au, 0, false, 0.1f);
                }
            }
         }
    }

	public void cureCharacter(int cure_pv){
        if (cure_effect == null)
        {
            cure_effect = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Cure_effect"));
            cure_effect.transform.SetParent(transform);
            cure_effect.transform.localPosition = new Vector3(0, 1, 0);
        }
		// Health is clamped to MAX_PV, saved and shown. The heartbeat stops once health rises
		// above 10 percent.
		current_PV=Mathf.Clamp(current_PV+cure_pv,0,MAX_PV);
		MainActivity.getInstance().setNumObject("Arco_PV",current_PV);
		MainActivity.getInstance().main_GUI.updateCharacterStatus();
		if((float)(current_PV)/(float)(MAX_PV)>0.1f){
			SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.heart);
		}
	}

	public bool isInvisible(){
		return character_special_states.FindState(CharacterSpecialStates.SPECIAL_STATE.INVISIBLE);
	}
	
	public bool isGiant(){
		return character_special_states.FindState(CharacterSpecialStates.SPECIAL_STATE.GIANT);
	}

	private int getAttackDamage(){
		// Damage is ATTACK_DAMAGE plus 5 per FORCE point plus a tool bonus per tool level. Axe and
		// hammer add 4, hoe 2, sword 10, staff 3; other tools add nothing. FORCE 2 with
		// Sword_level 3 gives 20 plus 10 plus 30, so 60.
		int fuerza = MainActivity.getInstance().getNumObject ("FORCE")*5;
		int armament_force = 0;
		if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_AXE) {
			armament_force = 4*int.Parse(AppPlayerPrefs.getValue("Axe_level",AppPlayerPrefs.PARAM_TYPE.INT));
		} else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HOE) {
			armament_force = 2*int.Parse(AppPlayerPrefs.getValue("Hoe_level",AppPlayerPrefs.PARAM_TYPE.INT));
		} else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER) {
			armament_force = 4*int.Parse(AppPlayerPrefs.getValue("Hammer_level",AppPlayerPrefs.PARAM_TYPE.INT));
		}else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_SWORD){
			armament_force = 10*int.Parse(AppPlayerPrefs.getValue("Sword_level",AppPlayerPrefs.PARAM_TYPE.INT));
		}else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_STAFF){
			armament_force = 3*int.Parse(AppPlayerPrefs.getValue("Staff_level",AppPlayerPrefs.PARAM_TYPE.INT));
		}
		return ATTACK_DAMAGE+fuerza+armament_force;
	}

	private int getMagicDamage(){
		// Damage is ELECTRO_SPELL_DAMAGE plus 5 per INTELLIGENCE point plus 5 per Staff_level.
		// INTELLIGENCE 2 with Staff_level 2 gives 80 plus 10 plus 10, so 100.
		int inteligencia = MainActivity.getInstance().getNumObject ("INTELLIGENCE")*5;
		int armament_inteligencia = 5*int.Parse(AppPlayerPrefs.getValue("Staff_level",AppPlayerPrefs.PARAM_TYPE.INT));
		return ELECTRO_SPELL_DAMAGE+inteligencia+armament_inteligencia;
	}
}
