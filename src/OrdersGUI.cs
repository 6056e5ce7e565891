/*
 * Manages a customer order: newOrder picks a client from 1 to 4 and draws distinct dishes from
 * that client's menu, saving each to player prefs so loadOrder can rebuild them in Awake. The
 * panel first offers the order for acceptance, and AcceptOrder flips order_enabled so the next
 * call sends it, with checkOrder enabling the button only when one of each dish is in stock. While
 * an accepted order is visible, Update shows the capsule controller's remaining time, and TimeOver
 * drops the order. The count kept by IncreaseNumOrders decides how many dishes later orders get.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OrdersGUI : Gui 
{
	public ShopGUI Shop_GUI;
	public Image client_icon;
	public Image[] icons_dish;

	public Text time_text;
	public Text[] cnt_dish;
	public Text title_dish1;
	public Text title_dish2;
	public Text title_dish3;
	public Text accept_btn_text;
	public Text client_dialog;
	public Image background_btn_accept;
	public CapsuleController capsule_controller;
	public Sprite btn_enabled_sprite;
	public Sprite btn_disabled_sprite;
	public Button accept_btn;
	/// <summary>
	/// Persisted count of completed orders; newOrder gives 1 dish below 8, 2 below 15, then 3.
	/// </summary>
	int n_acomplish_orders;

	public bool order_enabled = false;
	public int id_client = 1;
	public int n_dishes = 1;
	public List<string> key_dishes = new List<string>();

	[System.NonSerialized]
	public string[] keys = {"Carrot", "Watermelon", "Fish",  "Milk", "Cherry", "Berry", "Cheese", "Bread", "Soup", "Cake", "Dessert", "Sandwitch", "Dish", "Marmalade", "Lollypop", "Jelly",  "Pie", "Croissant", "Tuck", "Thigh", "Sushi", "Stew" };

	/// <summary>
	/// Each filter lines up with keys by index, and a nonzero entry lets that client order the
	/// dish; the fourth client accepts every dish.
	/// </summary>
	[System.NonSerialized]
	public int[] client1_filter = { 0, 1, 0, 1, 1, 1, 0, 0, 0, 1, 1,  0, 1, 1, 1, 1, 1, 1, 1,  0, 0, 0 };
	[System.NonSerialized]
	public int[] client2_filter = { 0, 1, 0, 1, 0, 0, 1, 1, 0, 0, 0,  0, 1, 0, 0, 0, 1, 0, 0,  1, 0, 1 };
	[System.NonSerialized]
	public int[] client3_filter = { 0, 0, 1, 1, 1, 1, 1, 0, 1, 0, 0,  1, 1, 1, 0, 0, 1, 1, 1,  0, 1, 1 };
	[System.NonSerialized]
	public int[] client4_filter = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,  1, 1, 1, 1, 1, 1, 1, 1,  1, 1, 1 };

	public OrdersGUI()
	{ 

	}

	public void show()
	{
		base.show();
		icons_dish[0].sprite = MainActivity.getInstance().main_GUI.getIcon(key_dishes[0]);
		title_dish1.text = Language.Get(key_dishes[0], "Products");
		// Random.Range(1,4) picks dialog variant 1, 2 or 3.
		client_dialog.text = Language.Get("Client"+id_client+"_dialog"+Random.Range(1,4), "Arco_dialog");

		// Before acceptance every dish is shown as met, the button is enabled and the time is the
		// per-dish time times the dish count; after acceptance the real stock decides.
		if (!order_enabled)
		{
			accept_btn_text.text = Language.Get("accept", "General").ToUpper();
			checkOrder(true);
			time_text.text = Params.getTime(Params.ORDER_TIME_FOR_DISH * n_dishes);
		}
		else
		{
			accept_btn_text.text = Language.Get("send", "General").ToUpper();
			checkOrder();
		}

		if (n_dishes > 1)
		{
			icons_dish[1].sprite = MainActivity.getInstance().main_GUI.getIcon(key_dishes[1]); 
			title_dish2.text = Language.Get(key_dishes[1], "Products");
			title_dish2.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			title_dish2.transform.parent.gameObject.SetActive(false);
		}

		if (n_dishes > 2)
		{
			icons_dish[2].sprite = MainActivity.getInstance().main_GUI.getIcon(key_dishes[2]); 
			title_dish3.text = Language.Get(key_dishes[2], "Products");
			title_dish3.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			title_dish3.transform.parent.gameObject.SetActive(false);
		}

		// id_client is 1-based, so Client_sprite needs an entry for each client id in use.
		client_icon.sprite = Shop_GUI.Client_sprite[id_client - 1];
	}

	public void hide()
	{
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0f, false);
        base.hide();
	}

	void Awake()
	{
		n_acomplish_orders = int.Parse (AppPlayerPrefs.getValue("n_acomplish_orders", AppPlayerPrefs.PARAM_TYPE.INT));

		// An accepted order stored as "1" is rebuilt from its saved client and dishes.
		if (AppPlayerPrefs.getValue("order_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
		{
			order_enabled = true;
			loadOrder();
		}
		else
		{
			order_enabled = false;
		}

		
		base.hide();


	}

	void Update ()
	{
		if (order_enabled && is_visible)
		{
			time_text.text= Params.getTime(capsule_controller.change_state_time);
		}
	}

	public void newOrder ()
	{
		id_client = Random.Range(1,5);

		List<string> possible_keys = new List<string>();
		int[] filter = client1_filter;

		if (id_client == 2)
		{
			filter = client2_filter;
		}
		else if (id_client == 3)
		{
			filter = client3_filter;
		}
		else if (id_client == 4)
		{
			filter = client4_filter;
		}


		AppPlayerPrefs.recordValue("id_client", id_client.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);

		for (int i = 0; i < keys.Length; i++)
		{
			if (filter[i] != 0)
			{
				// The first six keys are always eligible; the rest only once checkCraftRecipe
				// allows them.
				if (i < 6  || MainActivity.getInstance().checkCraftRecipe(keys[i]))
				{
					possible_keys.Add (keys[i]);
				}
			}
		}

		// Example: client 2 with no later recipe allowed has only Watermelon and Milk, so at 20
		// completed orders the count of 3 drops to 2.
		if (n_acomplish_orders < 8)
		{
			n_dishes = 1;
		}
		else if (n_acomplish_orders < 15)
		{
			n_dishes = 2;
		}
		else
		{
			n_dishes = 3;
		}
		// No more dishes than the client's pool holds.
		n_dishes = Mathf.Min(n_dishes, possible_keys.Count);

		AppPlayerPrefs.recordValue("n_dishes", n_dishes.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);

		key_dishes.Clear();
		for (int i = 0; i < n_dishes; i++)
		{
			// Each pick is removed from the pool, so the dishes in one order never repeat.
			string key_dish = possible_keys[Random.Range(0,possible_keys.Count)];
			possible_keys.Remove(key_dish);
			key_dishes.Add(key_dish);

			AppPlayerPrefs.recordValue("key_dish"+(i+1).ToString(), key_dish, AppPlayerPrefs.PARAM_TYPE.STRING);
		}
	}

	public void loadOrder()
	{
		id_client = int.Parse(AppPlayerPrefs.getValue("id_client", AppPlayerPrefs.PARAM_TYPE.INT));
		n_dishes = int.Parse(AppPlayerPrefs.getValue("n_dishes", AppPlayerPrefs.PARAM_TYPE.INT));

		// Appends without clearing, so any entries already in key_dishes stay ahead of the loaded
		// dishes.
		for (int i = 0; i < n_dishes; i++)
		{
			key_dishes.Add (AppPlayerPrefs.getValue("key_dish"+(i+1).ToString(), AppPlayerPrefs.PARAM_TYPE.STRING));
		}
	}

	/// <summary>
	/// The first call accepts and starts the order on the capsule controller, the next sends it;
	/// the flag is saved each time so a restart resumes at the right step.
	/// </summary>
	public void AcceptOrder()
	{
		if (!order_enabled)
		{
			order_enabled = true;
			AppPlayerPrefs.recordValue("order_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
			capsule_controller.StartOrder();
			MainActivity.getInstance().TypeTextMessage(Language.Get("client_order", "Arco_dialog"),0,0);
			Shop_GUI.b_order_first = false;
		}
		else
		{
			order_enabled = false;
			AppPlayerPrefs.recordValue("order_enabled", "0", AppPlayerPrefs.PARAM_TYPE.INT);
			capsule_controller.SendOrder();
		}


		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0f, false, 0.2f);

		hide();
	}

	/// <summary>
	/// Each dish needs at least one unit; a missing dish shows 0/1 in the disable colour and turns
	/// the accept button off. force_enable marks every dish as met. cnt_dish needs n_dishes
	/// entries.
	/// </summary>
	public void checkOrder(bool force_enable = false)
	{
		bool enough = true;
		for (int i = 0; i < n_dishes; i++)
		{
			if (MainActivity.getInstance().getNumObject(key_dishes[i]) > 0 || force_enable)
			{
				cnt_dish[i].text = "1";
				cnt_dish[i].color = Params.color_enable;
			}
			else
			{
				cnt_dish[i].text = "0/1";
				cnt_dish[i].color = Params.color_disable;
				enough = false;
			}
		}

		if (enough)
		{
			background_btn_accept.sprite = btn_enabled_sprite;
			accept_btn.interactable = true;
		}
		else
		{
			background_btn_accept.sprite = btn_disabled_sprite;
			accept_btn.interactable = false;
		}
	}

	public void TimeOver()
	{
		MainActivity.getInstance().TypeTextMessage(Language.Get("Client"+id_client+"_no_order", "Arco_dialog"), 0, id_client + 4);

		AppPlayerPrefs.recordValue("order_enabled", "0", AppPlayerPrefs.PARAM_TYPE.INT);

		order_enabled = false;
		hide();
	}

	/// <summary>
	/// Saved at once so the dish count for later orders survives a restart.
	/// </summary>
	public void IncreaseNumOrders()
	{
		n_acomplish_orders++;
		AppPlayerPrefs.recordValue("n_acomplish_orders", n_acomplish_orders.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
	}
}
