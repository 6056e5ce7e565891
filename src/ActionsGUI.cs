/*
 * Shows a confirmation popup for the action the player picked and applies that action when it is
 * confirmed. showAction first stores the action type and resets the shared widgets: the OK and
 * cancel buttons, three material slots and the extra buttons. It then fills the panel for that
 * action type, reading the inventory through MainActivity and removing the OK button when
 * something is missing. doAction later reads current_action_type and the keys and amounts that
 * showAction or outside code stored, applies the effect, and closes the panel. Enemy loot and
 * order rewards change the inventory while the panel is being shown; the other actions change it
 * only on confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ActionsGUI : Gui
{
	/// <summary>
	/// Selects both the content built by showAction and the branch taken by doAction; NONE and
	/// ORDER_REWARD have no doAction branch, so OK only closes the panel.
	/// </summary>
	public enum ACTION_TYPE
	{
		NONE,
		TURN_ON_FIRECAMP,
		UPDATE,
		GET_WATER_BUCKET,
		FISH,
		MINERALS_FOUND,
		SEEDS_FOUND,
		ENEMIES_LOOT,
		CROP_REWARD,
		MINE_REWARD,
		BARN_REFILL,
		ORDER_REWARD		
	}

	/// <summary>
	/// Slots indexed from 0 to 2 by the fixed cases and up to the material count in UPDATE; child 0
	/// holds the amount Text, child 1 the icon Image.
	/// </summary>
	public GameObject[] materials;

	public Button ok_Btn;
	public Button ko_Btn;
	public Button destroy_Btn;
	public Button play_Btn;
	public Button shop_Btn;

	public Text message;
	public Text destroy_text;
	public Text shop_text;
	public Text no_build_text;
	public Text plant_text;

	public ToolsGUI Tools_GUI;

	public LakeController lake_controller;
	public BarnController barn_controller;
	public HouseController house_controller;
	public OrdersGUI orders_gui;

	public GameObject star;
	public GameObject water_lily_btn;

	/// <summary>
	/// Set by outside code before showAction is called with CROP_REWARD or MINE_REWARD, and read
	/// again in doAction to grant the items.
	/// </summary>
	public int reward_crop_num;
	public int mine_reward_num;

	/// <summary>
	/// Rolled in showAction and granted in doAction, so the rolled value is kept between the two
	/// calls.
	/// </summary>
	public string key_mineral = "";
	public string key_seed = "";
	public string reward_crop_type = "";
	public string mine_reward_type = "";

	public ACTION_TYPE current_action_type;

	/// <summary>
	/// The SEEDS_FOUND pool; Random.Range with an int maximum excludes that maximum, so each of the
	/// 11 entries is equally likely.
	/// </summary>
	private string [] seeds_key = {"Pinion", "Acorn", "Berry", "Wheat", "Gabbage", "Carrot", "Pumpkin", "Sunflower", "Corn", "Watermelon", "Cotton"};

	/// <summary>
	/// Does nothing while the character is in a locked action; otherwise it resets the panel, shows
	/// it, and then builds the content for new_action.
	/// </summary>
	public void showAction(ACTION_TYPE new_action)
	{
		if (!MainActivity.getInstance().actions_manager.character_movement.is_doingLockAction())
		{
			SoundManagerActivity.getInstance().PlaySound (SoundManagerActivity.click, 0f, false, 1f);

			current_action_type = new_action;
			ok_Btn.interactable = true;
			ok_Btn.gameObject.SetActive(true);
			ko_Btn.gameObject.SetActive(true);
			// The default two-button layout puts the buttons at x = ±90; every single-button case
			// moves the remaining button to x = 0.
			ok_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(90f, 0f);
			ko_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(-90f, 0f);
			// Restores the enabled colour, because an earlier call may have left a slot in the
			// disabled colour after a shortfall.
			materials[0].transform.GetChild (0).GetComponent<Text>().color = Params.color_enable;
			materials[1].transform.GetChild (0).GetComponent<Text>().color = Params.color_enable;
			materials[2].transform.GetChild (0).GetComponent<Text>().color = Params.color_enable;

			show ();
			materials[0].SetActive(false);
			materials[1].SetActive(false);
			materials[2].SetActive(false);

			plant_text.text = Language.Get ("Plant", "General").ToUpper ();

			// Hides the water lily button if the action is not fishing, if no Water_lily_seed is
			// owned, or if the lake already has lily seeds; this method never turns it on.
			if (new_action != ACTION_TYPE.FISH || MainActivity.getInstance().getNumObject("Water_lily_seed") == 0 || lake_controller.b_lily_seeds)
			{
				water_lily_btn.SetActive(false);
			}

			no_build_text.gameObject.SetActive (false);
			destroy_text.text = Language.Get ("destroy", "General").ToUpper ();
			shop_text.text = Language.Get ("shop", "General").ToUpper ();


			destroy_Btn.gameObject.SetActive(false);
			shop_Btn.gameObject.SetActive(false);
			star.SetActive(false);
			play_Btn.gameObject.SetActive(false);

			if (current_action_type == ACTION_TYPE.TURN_ON_FIRECAMP)
			{
				message.text = Language.Get("campfire_light", "Actions");

				// A level 1 campfire costs 2 wood and any other level costs 3; doAction removes
				// the same amounts, so these numbers must stay in step with it.
				if (MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_level == 1)
				{
					materials[0].transform.GetChild(0).GetComponent<Text>().text = "2";
				}
				else
				{
					materials[0].transform.GetChild(0).GetComponent<Text>().text = "3";
				}
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon("Wood");

				materials[0].SetActive(true);

				// The required amount is parsed back from the label; on a shortfall the label
				// becomes owned/required, so 1 wood against a need of 3 reads "1/3".
				if (MainActivity.getInstance().getNumObject("Wood") < int.Parse(materials[0].transform.GetChild(0).GetComponent<Text>().text))
				{
					materials[0].transform.GetChild(0).GetComponent<Text>().text = MainActivity.getInstance().getNumObject("Wood").ToString() + "/" + materials[0].transform.GetChild(0).GetComponent<Text>().text;
					materials[0].transform.GetChild(0).GetComponent<Text>().color = Params.color_disable;
					ok_Btn.gameObject.SetActive(false);

					ko_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

					message.text = Language.Get("no_wood", "Actions");
					shop_Btn.gameObject.SetActive(true);
				}
			}
			else if (current_action_type == ACTION_TYPE.GET_WATER_BUCKET)
			{
				message.text = Language.Get("get_bucket", "Actions");
				
				// The label shows current/max buckets, where the max is indexed by build_level -
				// 1, so a level 1 well reads max_water_buckets[0].
				materials[0].transform.GetChild(0).GetComponent<Text>().text = MainActivity.getInstance().actions_manager.selected_GO.GetComponent<WellController>().current_water_buckets.ToString() + "/" + MainActivity.getInstance().actions_manager.selected_GO.GetComponent<WellController>().max_water_buckets[MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_level - 1];
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon("Bucket");

				materials[0].SetActive(true);
				
				// A dry well leaves only the cancel button, centred, and no shop button.
				if (MainActivity.getInstance().actions_manager.selected_GO.GetComponent<WellController>().current_water_buckets == 0)
				{
					materials[0].transform.GetChild(0).GetComponent<Text>().color = Params.color_disable;
					ok_Btn.gameObject.SetActive(false);

					ko_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

					message.text = Language.Get("well_dry", "Actions");
				}
			}
			else if (current_action_type == ACTION_TYPE.BARN_REFILL)
			{
				message.text = Language.Get("use_straw", "Actions");
				
				materials[0].transform.GetChild(0).GetComponent<Text>().text = "1";
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon("Straw");
				
				materials[0].SetActive(true);
				
				// A refill needs one straw, and the panel blocks it only when the count is zero.
				if (MainActivity.getInstance().getNumObject("Straw") == 0)
				{
					materials[0].transform.GetChild(0).GetComponent<Text>().text = MainActivity.getInstance().getNumObject("Straw").ToString() + "/" + materials[0].transform.GetChild(0).GetComponent<Text>().text;
					materials[0].transform.GetChild(0).GetComponent<Text>().color = Params.color_disable;
					ok_Btn.gameObject.SetActive(false);
					
					ko_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
					
					message.text = Language.Get("need_straw", "Actions");
				}
			}
			else if (current_action_type == ACTION_TYPE.CROP_REWARD)
			{
				message.text = Language.Get("crop_reward", "Actions");
				
				if (reward_crop_type == "Milk")
				{
					message.text = Language.Get("milk_reward", "Actions");
				}
				// The label shows the stored count with an "x 2" suffix next to the play button;
				// doAction starts a rewarded ad and then adds reward_crop_num.
				materials[0].transform.GetChild(0).GetComponent<Text>().text = reward_crop_num.ToString() + " x 2";
				
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(reward_crop_type);
				
				materials[0].SetActive(true);

				play_Btn.gameObject.SetActive(true);
			}
			else if (current_action_type == ACTION_TYPE.MINE_REWARD)
			{
				message.text = Language.Get("mine_reward", "Actions");
				
				materials[0].transform.GetChild(0).GetComponent<Text>().text = mine_reward_num.ToString() + " x 2";
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(mine_reward_type);
				
				materials[0].SetActive(true);

				play_Btn.gameObject.SetActive(true);
			}
			else if (current_action_type == ACTION_TYPE.FISH)
			{
				message.text = Language.Get("start_fishing", "Actions");
				
				materials[0].transform.GetChild(0).GetComponent<Text>().text = "1";
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon("Larva");
				
				materials[0].SetActive(true);
				
				// Fishing needs one Larva as bait; this method only checks the count and removes
				// nothing.
				if (MainActivity.getInstance().getNumObject("Larva") == 0)
				{
					materials[0].transform.GetChild(0).GetComponent<Text>().text = MainActivity.getInstance().getNumObject("Larva").ToString() + "/" + materials[0].transform.GetChild(0).GetComponent<Text>().text;
					materials[0].transform.GetChild(0).GetComponent<Text>().color = Params.color_disable;
					ok_Btn.gameObject.SetActive(false);
					
					ko_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
					
					message.text = Language.Get("bait_fishing", "Actions");
				}
			}
			else if (current_action_type == ACTION_TYPE.MINERALS_FOUND)
			{
				message.text = Language.Get("minerals_found", "Actions");
				
				materials[0].transform.GetChild(0).GetComponent<Text>().text = "1";

				// rand falls between 0 and 9: 8–9 gives gold (20%), 5–7 gives silver (30%), and
				// 0–4 gives metal (50%); the two rarer results also report Bonus progress to
				// WishActivity.
				int rand = Random.Range(0,10);
				
				if (rand >= 8)
				{
					key_mineral = "Gold_Stone";
					WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 14, 1);
				}
				else if (rand >= 5)
				{
					key_mineral = "Silver_Stone";
					WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 3, 1);
				}
				else
				{
					key_mineral = "Metal";
				}
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(key_mineral);

				materials[0].SetActive(true);

				// Found items can only be accepted, so only the centred OK button remains.
				ko_Btn.gameObject.SetActive(false);
				
				ok_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			}
			else if (current_action_type == ACTION_TYPE.SEEDS_FOUND)
			{
				message.text = Language.Get("meteo_seeds", "Actions");
				materials[0].transform.GetChild(0).GetComponent<Text>().text = "1";

				key_seed = seeds_key[Random.Range(0,seeds_key.Length)];
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(key_seed);

				materials[0].SetActive(true);
				
				ko_Btn.gameObject.SetActive(false);
				
				ok_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			}
			else if (current_action_type == ACTION_TYPE.ENEMIES_LOOT)
			{
				message.text = Language.Get("enemies_loot", "Actions");

				// Up to three random inventory items are looted. For each one the player owns, a
				// third of the stack is removed at once, with a minimum of 1: 10 owned gives 3,
				// and 2 owned gives 0, which is clamped to 1.
				int numLoots = 0;

				for (int i=0; i<3; i++)
				{
					string object_key = MainActivity.getInstance().Craft_GUI.getRandomInventoryObject();

					// Any draw of Periapt is swapped for Stone before the count is checked.
					if (object_key == "Periapt")
						object_key = "Stone";

					int numObjects = MainActivity.getInstance().getNumObject(object_key);

					if (numObjects > 0)
					{
						materials[i].transform.GetChild(0).GetComponent<Text>().text = Mathf.Clamp(numObjects / 3, 1, 10000).ToString();
						MainActivity.getInstance().removeNumObject(object_key, Mathf.Clamp(numObjects/3, 1, 10000), true);

						materials[i].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(object_key);

						materials[i].SetActive(true);

						numLoots ++;
					}

					// Setting i to 3 ends the loop after this slot when the draw was Coin and
					// coins are still left after the removal.
					if (object_key == "Coin" && MainActivity.getInstance().getNumObject("Coin") > 0)
						i = 3;
				}

				ko_Btn.gameObject.SetActive(false);				
				ok_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

				// When the player owned none of the drawn items, nothing was taken and the panel
				// closes straight away.
				if (numLoots == 0)
				{
					hide ();
				}
			}
			else if (current_action_type == ACTION_TYPE.ORDER_REWARD)
			{
				message.text = Language.Get("order_reward", "Actions");
				
				// Coins are ORDER_COINS_REWARD times the dish count, and they are granted here,
				// together with the bonus below, rather than in doAction.
				materials[0].transform.GetChild(0).GetComponent<Text>().text = (Params.ORDER_COINS_REWARD * orders_gui.n_dishes).ToString();
				
				materials[0].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon("Coin");
				
				materials[0].SetActive(true);

				MainActivity.getInstance().addNumObject("Coin", Params.ORDER_COINS_REWARD * orders_gui.n_dishes, true);

				List<string> crystals = new List<string>();
				crystals.Add("Crystal"); crystals.Add("Metal"); crystals.Add("Gold"); crystals.Add("Silver");

				string key = crystals[Random.Range(0, crystals.Count)];
				// The bonus is 0 to 4 plus the dish count, so an order of 3 dishes grants between
				// 3 and 7 of the drawn item.
				int bonus_num = Random.Range(0,5) + orders_gui.n_dishes;

				materials[1].transform.GetChild(0).GetComponent<Text>().text = bonus_num.ToString();
				
				materials[1].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(key);
				
				materials[1].SetActive(true);

				MainActivity.getInstance().addNumObject(key, bonus_num, true);

				ok_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
				ko_Btn.gameObject.SetActive(false);
			}
			else if (current_action_type == ACTION_TYPE.UPDATE)
			{
				// An upgrade is offered while build_level is below the number of model levels; the
				// cost list is read at index build_level, which is the cost of the next level.
				int actual_level = MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_level;

				no_build_text.gameObject.SetActive (true);
				no_build_text.text = Language.Get("no_build", "General");

				if (actual_level < MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().model_levels.Length)
				{
					bool enable_improvement = true;
					string build_type = MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_type;

					message.text = Language.Get("improve_build", "Actions");

					// Only wells and campfires get a destroy button next to the upgrade prompt.
					if (build_type == "Well" || build_type == "Campfire")
					{
						destroy_Btn.gameObject.SetActive(true);
						destroy_Btn.transform.GetChild (0).GetComponent<Text>().text = Language.Get("destroy", "General").ToUpper ();
					}

					int num_materials = MainActivity.getInstance().builds_manager.getBuild(build_type).materials[actual_level].Count;
					for (int i=0; i<num_materials; i++)
					{
						Text num_text = materials[i].transform.GetChild(0).GetComponent<Text>();
						Mat mat = MainActivity.getInstance().builds_manager.getBuild(build_type).materials[actual_level][i];
						num_text.text = mat.number.ToString();

						materials[i].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(MainActivity.getInstance().builds_manager.getBuild(build_type).materials[actual_level][i].key);

						materials[i].SetActive(true);

						// Each material is checked on its own; a single shortfall turns that label
						// into owned/required, shows the shop button and blocks the upgrade.
						if (MainActivity.getInstance().getNumObject(MainActivity.getInstance().builds_manager.getBuild(build_type).materials[actual_level][i].key) < int.Parse(materials[i].transform.GetChild(0).GetComponent<Text>().text))
						{
							materials[i].transform.GetChild(0).GetComponent<Text>().text = MainActivity.getInstance().getNumObject(MainActivity.getInstance().builds_manager.getBuild(build_type).materials[actual_level][i].key).ToString() + "/" + materials[i].transform.GetChild(0).GetComponent<Text>().text;
							materials[i].transform.GetChild(0).GetComponent<Text>().color = Params.color_disable;
							enable_improvement = false;

							message.text = Language.Get("no_materials", "Actions");
							shop_Btn.gameObject.SetActive(true);
						}
						else
						{
							materials[i].transform.GetChild(0).GetComponent<Text>().color = Params.color_enable;
						}

					}

					// Turns the OK button off when any material was short, in addition to hiding
					// it below.
					ok_Btn.interactable = enable_improvement;

					if (!enable_improvement)
					{
						ok_Btn.gameObject.SetActive(false);
						ko_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
					}
				}
				else
				{
					// At the top level the panel shows a star and a single OK button that only
					// closes the panel.
					message.text = Language.Get("no_improve", "Actions");

					star.SetActive (true);

					ko_Btn.gameObject.SetActive(false);
					
					ok_Btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

					string build_type = MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_type;
					
					if (build_type == "Well" || build_type == "Campfire")
					{
						destroy_Btn.gameObject.SetActive(true);
						destroy_Btn.transform.GetChild (0).GetComponent<Text>().text = Language.Get("destroy", "General").ToUpper ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Plays the click sound before the base class hides the panel; showAction calls this for an
	/// empty loot result, and so does every action button.
	/// </summary>
	public void hide()
	{
		SoundManagerActivity.getInstance().PlaySound (SoundManagerActivity.click, 0f, false, 1f);

		base.hide ();
	}

	/// <summary>
	/// Calls the base hide directly, so the panel starts hidden without a click sound.
	/// </summary>
	void Awake()
	{
		base.hide();
	}

	/// <summary>
	/// Applies the action chosen in the last showAction call, then always closes the panel.
	/// </summary>
	public void doAction()
	{
		if (current_action_type == ACTION_TYPE.UPDATE)
		{
			int actual_level = MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_level;
			// Checks the same level limit as showAction before asking the character to carry out
			// the upgrade.
			if (actual_level < MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().model_levels.Length)
			{
				MainActivity.getInstance().actions_manager.character_movement.UpdateBuild();
			}
		}
		else if (current_action_type == ACTION_TYPE.TURN_ON_FIRECAMP)
		{
			MainActivity.getInstance().actions_manager.selected_GO.GetComponent<CampfireController>().TurnOnCampFire();

			// Removes the same wood amounts that showAction displayed as the cost: 2 at level 1
			// and 3 otherwise.
			if (MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().build_level == 1)
			{
				MainActivity.getInstance().removeNumObject("Wood", 2, true);
			}
			else
			{
				MainActivity.getInstance().removeNumObject("Wood", 3, true);
			}
		}
		else if (current_action_type == ACTION_TYPE.GET_WATER_BUCKET)
		{
			// Selects the bucket tool before taking water from the selected well.
			Tools_GUI.selectTool((int)ToolsGUI.TOOLS.TOOL_BUCKET);
			MainActivity.getInstance().actions_manager.selected_GO.GetComponent<WellController>().TakeWaterBucket();
		}
		else if (current_action_type == ACTION_TYPE.FISH)
		{
			lake_controller.StartFishing();
		}
		else if (current_action_type == ACTION_TYPE.MINERALS_FOUND)
		{
			MainActivity.getInstance().addNumObject(key_mineral, 1, true);
		}
		else if (current_action_type == ACTION_TYPE.SEEDS_FOUND)
		{
			MainActivity.getInstance().addNumObject(key_seed, 1, true);
		}
		else if (current_action_type == ACTION_TYPE.CROP_REWARD)
		{
			// The reward amount is added right after the ad call, in the same frame.
			MainActivity.getInstance().ShowRewardedAd(0);
			MainActivity.getInstance().addNumObject(reward_crop_type, reward_crop_num, true);
		}
		else if (current_action_type == ACTION_TYPE.MINE_REWARD)
		{
			MainActivity.getInstance().ShowRewardedAd(0);
			MainActivity.getInstance().addNumObject(mine_reward_type, mine_reward_num, true);
		}
		else if (current_action_type == ACTION_TYPE.BARN_REFILL)
		{
			// Uses up one straw and starts the barn's wait.
			MainActivity.getInstance().removeNumObject("Straw", 1, true);
			barn_controller.startWait();
		}
		
		hide ();
	}

	/// <summary>
	/// Called from the water lily button: it plants the seeds in the lake, shows a dialog line and
	/// closes the panel.
	/// </summary>
	public void PlantWaterLily()
	{
		lake_controller.plantLilySeeds();

		MainActivity.getInstance().TypeTextMessage(Language.Get("water_lily_lake", "Arco_dialog"), 0, 0);

		hide ();
	}

	/// <summary>
	/// Destroys the currently selected build and closes the panel.
	/// </summary>
	public void DestroyBuild()
	{
		MainActivity.getInstance().actions_manager.selected_GO.GetComponent<BuildController>().Destroy();

		hide ();
	}
}
