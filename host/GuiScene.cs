// The start's "Planet" scene, GUI side: the /Canvas panels, their child-index chains, buttons and shared references.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Gui(Kit k, MainGUI main, CraftGUI craft, ToolsGUI tools, Purchaser purchaser)
	{
		const string M = C + "/MainGUI", A = C + "/ActionsGUI", S = C + "/ShopGUI", O = C + "/OrdersGUI", Pr = C + "/PrayerGUI",
			Bg = C + "/BuildingsGUI", F = C + "/FishingGUI", Al = C + "/AlertsGUI";
		ActionsGUI actions = k.C<ActionsGUI>(A);
		ShopGUI shop = k.C<ShopGUI>(S);
		OrdersGUI orders = k.C<OrdersGUI>(O);
		k.C<LevelUpGUI>(C + "/LevelUpGUI");
		MineGUI mineGui = k.C<MineGUI>(C + "/MineGUI");
		PrayerGUI prayer = k.C<PrayerGUI>(Pr);
		RewardsGUI rewards = k.C<RewardsGUI>(C + "/RewardGUI");
		// Each day's "get it" label sits on that day's button, so only the day due shows it.
		for (int i = 1; i <= 4; i++) Set(rewards, "get" + i, Label(k, C + "/RewardGUI/btn" + i));
		for (int i = 1; i <= 4; i++) Set(rewards, "btn" + i, k.P(C + "/RewardGUI/btn" + i));
		BuildingsGUI buildings = k.C<BuildingsGUI>(Bg);
		SeedsTreeGUI seedsTree = k.C<SeedsTreeGUI>(C + "/SeedsTreeGUI");
		FishingGUI fishing = k.C<FishingGUI>(F);
		InAppShopGUI inApp = k.C<InAppShopGUI>(C + "/InAppShopGUI");
		k.P(C + "/CombatGUI");
		k.P(C + "/Fade", typeof(Image));
		Group(k, C + "/Fade", 1, false);

		LakeController lake = k.C<LakeController>(PN + "/Lake");
		CapsuleController capsule = k.C<CapsuleController>(PN + "/Capsule");
		MineController mine = k.C<MineController>(PN + "/Mine");
		StatueController statue = k.C<StatueController>(PN + "/Statue");

		// ToolsGUI: one button per tool id (Tool1..Tool9, index id-1), each showing its tool's icon.
		string[] toolNames = { "Shovel", "Axe", "Hoe", "Hammer", "Torch", "Sword", "Staff", "Tool8", "Bucket" };
		tools.tool_buttons = Enumerable.Range(1, 9).Select(i => Button(k, C + "/ToolsGUI/Tool" + i)).ToArray();
		for (int i = 0; i < 9; i++) tools.tool_buttons[i].GetComponent<Image>().sprite = Kit.Spr(toolNames[i]);
		Button(k, C + "/ToolsGUI/CloseButton");
		// The craft panel's hint hand for a new player: it points at the hoe until Hoe_level is not 0.
		k.C<Image>(C + "/CraftGUI/tuto_hoe_hand").sprite = Kit.Spr("Hand");
		k.C<HandAnimation>(C + "/CraftGUI/tuto_hoe_hand").key = "Hoe";

		// MainGUI: buttons with their labels at child 0, bars, the typed dialog box, the recipe notice.
		// The recipe notice slides in from its rest position (300, 100), which is off screen.
		RecipeNotifyController notify = k.C<RecipeNotifyController>(M + "/RecipesNotify");
		notify.notify_panel = k.P(M + "/RecipesNotify/notify_panel", typeof(Image)).GetComponent<RectTransform>();
		k.C<Offstage>(M + "/RecipesNotify/notify_panel").rest = new Vector2(300, 100);
		notify.icon = k.C<Image>(M + "/RecipesNotify/notify_panel/icon");
		notify.notify_text = k.C<Text>(M + "/RecipesNotify/notify_panel/notify_text");
		main.Tool_btn = Button(k, M + "/Tool_btn", tools);
		main.tool = k.C<Image>(M + "/Tool_btn/tool");
		main.character_state = Button(k, M + "/character_state");
		main.Level_counter = k.C<Text>(M + "/character_state/Level_counter");
		main.status_bars = k.P(M + "/status_bars");
		main.PV_bar = k.C<Image>(M + "/status_bars/PV_bar");
		main.PM_bar = k.C<Image>(M + "/status_bars/PM_bar");
		main.Exp_bar = k.C<Image>(M + "/status_bars/Exp/Exp_bar");
		foreach (Image bar in new[] { main.PV_bar, main.PM_bar, main.Exp_bar }) bar.sprite = Kit.Spr(bar.name);
		main.text_plant_btn = Label(k, M + "/TreeSeed_btn", seedsTree);
		main.TreeSeed_btn = k.P(M + "/TreeSeed_btn");
		main.text_build_btn = Label(k, M + "/Build_btn", buildings);
		main.Build_btn = k.P(M + "/Build_btn");
		main.text_magic_btn = Label(k, M + "/Magic_btn");
		main.Magic_btn = k.P(M + "/Magic_btn");
		main.text_wishes_btn = Label(k, M + "/wishes_Btn");
		main.wishes_Btn = k.P(M + "/wishes_Btn");
		// A met wish lights its star on the wishes button (and the hint hand beside it for a new player).
		main.wish_star = k.P(M + "/wishes_Btn/wish_star", typeof(Image), typeof(StarAnimation));
		main.wish_star.GetComponent<Image>().sprite = Kit.Spr("Wish_star");
		main.tuto_wish_hand = k.P(M + "/wishes_Btn/tuto_wish_hand", typeof(Image));
		main.tuto_wish_hand.GetComponent<Image>().sprite = Kit.Spr("Hand");
		k.C<HandAnimation>(M + "/wishes_Btn/tuto_wish_hand").key = "Wish 1";
		Label(k, M + "/break_action_Btn");
		main.break_action_Btn = k.P(M + "/break_action_Btn");
		Label(k, M + "/end_action_Btn");
		main.end_action_Btn = k.P(M + "/end_action_Btn");
		main.lock_character = k.P(M + "/lock_character");
		main.character_lock_counter = k.C<Text>(M + "/lock_character/Text");
		main.Character_dialog = k.P(M + "/Character_dialog");
		main.box_dialog = Group(k, M + "/Character_dialog", 1, false);
		main.Arco_emotion_icon = k.C<Image>(M + "/Character_dialog/Arco_emotion_icon");
		main.character_icon_dialog = k.P(M + "/Character_dialog/character_icon_dialog", typeof(Image));
		main.Dialog_text = k.C<Text>(M + "/Character_dialog/Dialog_text");
		main.element_counter = k.C<ElementCounterAnim>(C + "/ElementCounter");
		Group(k, C + "/ElementCounter", 1, false);

		// ActionsGUI: three material slots (child 0 count text, child 1 icon), OK/cancel/destroy/play/shop buttons.
		actions.message = k.C<Text>(A + "/message");
		actions.materials = Enumerable.Range(0, 3).Select(i =>
		{
			k.C<Text>(A + "/materials/Mat" + i + "/Text");
			k.C<Image>(A + "/materials/Mat" + i + "/Icon");
			return k.P(A + "/materials/Mat" + i);
		}).ToArray();
		actions.ok_Btn = Button(k, A + "/ok_Btn").GetComponent<Button>();
		actions.ko_Btn = Button(k, A + "/ko_Btn").GetComponent<Button>();
		actions.destroy_text = Label(k, A + "/destroy_Btn");
		actions.destroy_Btn = k.P(A + "/destroy_Btn").GetComponent<Button>();
		actions.play_Btn = Button(k, A + "/play_Btn").GetComponent<Button>();
		actions.shop_text = Label(k, A + "/shop_Btn", inApp);
		actions.shop_Btn = k.P(A + "/shop_Btn").GetComponent<Button>();
		actions.plant_text = Label(k, A + "/water_lily_btn");
		actions.water_lily_btn = k.P(A + "/water_lily_btn");
		actions.Tools_GUI = tools;
		actions.lake_controller = lake;
		actions.barn_controller = k.C<BarnController>(PN + "/Barn");
		actions.house_controller = k.C<HouseController>(PN + "/Builds/House");
		actions.orders_gui = orders;

		// Seed pickers: child 1 is the grid, its child 0 a header, then one entry per key (child 2 / child 0 = count).
		SeedsGUI seeds = k.C<SeedsGUI>(C + "/SeedsGUI");
		seeds.seeds_names = Grid(k, C + "/SeedsGUI", Crops);
		seeds.background_panel = k.P(C + "/SeedsGUI/background_panel").GetComponent<RectTransform>();
		seeds.layout = k.C<GridLayoutGroup>(C + "/SeedsGUI/layout");
		seedsTree.seeds_names = Grid(k, C + "/SeedsTreeGUI", TreeSeeds);
		seedsTree.background_panel = k.P(C + "/SeedsTreeGUI/background_panel").GetComponent<RectTransform>();
		seedsTree.layout = k.C<GridLayoutGroup>(C + "/SeedsTreeGUI/layout");
		GardenGUI garden = k.C<GardenGUI>(C + "/GardenGUI");
		garden.seeds_names = Grid(k, C + "/GardenGUI", new[] { "Rose_seed", "Daisy_seed", "Blue_tear_seed" });
		garden.background_panel = k.P(C + "/GardenGUI/background_panel").GetComponent<RectTransform>();
		garden.layout = k.C<GridLayoutGroup>(C + "/GardenGUI/layout");

		// ShopGUI: 8 basket slots (child 0 icon, child 1 / child 0 count), the goods slot "prefab"
		// (child 0 / child 0 price, child 1 icon, child 2 / child 0 count) and the merchant's dialog.
		shop.buyer_slots = Enumerable.Range(0, 8).Select(i => Slot(k, S + "/Basket/Slot" + i, shop, false, "icon", "count/Text")).ToArray();
		shop.Seller_slots_parent = k.P(S + "/Goods").transform;
		shop.seller_slot1 = Slot(k, S + "/Goods/Slot", shop, true, "price/Text", "icon", "count/Text");
		shop.Dialog = k.P(S + "/Dialog");
		shop.dialog_merchant1 = k.C<Image>(S + "/Dialog/merchant1");
		shop.dialog_merchant2 = k.C<Image>(S + "/Dialog/merchant2");
		shop.dialog_btn1_text = Label(k, S + "/Dialog/BuyButton");
		shop.dialog_btn2_text = Label(k, S + "/Dialog/SellButton");
		shop.order_btn = Button(k, S + "/Dialog/order_btn");
		shop.client_icon = k.C<Image>(S + "/Dialog/order_btn/client_icon");
		Button(k, S + "/Dialog/CloseButton");
		shop.Dialog.SetActive(false);
		shop.transaction_btn_text = Label(k, S + "/transaction_btn");
		shop.transaction_btn = k.P(S + "/transaction_btn").GetComponent<Button>();
		Button(k, S + "/CloseButton");
		shop.orders_GUI = orders;
		shop.Craft_GUI = craft;
		k.C<SpaceShipController>(PN + "/Spaceship").Shop_GUI = shop;

		// OrdersGUI: up to three dishes; dishes 2 and 3 are shown or hidden through their titles' parents.
		Text[] titles = new Text[3];
		orders.icons_dish = new Image[3];
		orders.cnt_dish = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			orders.icons_dish[i] = k.C<Image>(O + "/Dish" + (i + 1) + "/icon");
			titles[i] = k.C<Text>(O + "/Dish" + (i + 1) + "/title");
			orders.cnt_dish[i] = k.C<Text>(O + "/Dish" + (i + 1) + "/count");
		}
		orders.title_dish1 = titles[0]; orders.title_dish2 = titles[1]; orders.title_dish3 = titles[2];
		orders.accept_btn_text = Label(k, O + "/accept_btn");
		orders.accept_btn = k.P(O + "/accept_btn").GetComponent<Button>();
		orders.background_btn_accept = k.P(O + "/accept_btn").GetComponent<Image>();
		Button(k, O + "/CloseButton");
		orders.Shop_GUI = shop;
		orders.capsule_controller = capsule;
		capsule.orders_GUI = orders;

		// PrayerGUI: three prayers (each icon's parent is its button) paid with keys_mat1[i] + keys_mat2[i].
		prayer.prayers_icons = new Image[3];
		prayer.prayers_title = new Text[3];
		prayer.prayers_mat1 = new Text[3];
		prayer.prayers_mat2 = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			string p = Pr + "/Prayer" + (i + 1);
			Button(k, p);
			prayer.prayers_icons[i] = k.C<Image>(p + "/icon");
			prayer.prayers_title[i] = k.C<Text>(p + "/title");
			prayer.prayers_mat1[i] = k.C<Text>(p + "/mat1");
			prayer.prayers_mat2[i] = k.C<Text>(p + "/mat2");
		}
		prayer.keys_mat1 = new[] { "Water_lily", "Silver", "Bat_wings" };
		prayer.keys_mat2 = new[] { "Alga", "Gold", "Limucus" };
		prayer.prayer_btn_text = Label(k, Pr + "/end_prayer_btn");
		prayer.end_prayer_btn = k.P(Pr + "/end_prayer_btn");
		Button(k, Pr + "/CloseButton");
		prayer.statue_controller = statue;

		// BuildingsGUI: one button per building; the icon's parent is the button the panel greys out or hides.
		// The special buildings' buttons start disabled under their locks; show enables the unlocked ones.
		foreach (string n in new[] { "campfire", "well", "mine", "barn", "oven", "garden", "capsule", "statue" })
		{
			string p = Bg + "/" + n;
			Button(k, p).GetComponent<Button>().enabled = n == "campfire" || n == "well";
			Set(buildings, n + "_icon", k.C<Image>(p + "/icon"));
			Set(buildings, n == "oven" ? "oven_tittle" : n + "_title", k.C<Text>(p + "/title"));
			Set(buildings, n + "_mat0", k.C<Text>(p + "/mat0"));
			if (n != "campfire") Set(buildings, n + "_mat1", k.C<Text>(p + "/mat1"));
			if (n != "campfire" && n != "well") Set(buildings, "lock_" + n, k.P(p + "/lock", typeof(Image)));
		}
		Button(k, Bg + "/CloseButton");
		buildings.mine_controller = mine;
		buildings.barn_controller = actions.barn_controller;
		buildings.garden_controller = k.C<GardenController>(PN + "/Garden");
		buildings.capsule_controller = capsule;
		buildings.statue_controller = statue;

		// MineGUI: the wheel with its eight amount labels and its button.
		mineGui.wheel = k.P(C + "/MineGUI/wheel", typeof(Image));
		mineGui.cnt = Enumerable.Range(0, 8).Select(i => k.C<Text>(C + "/MineGUI/wheel/cnt" + i)).ToArray();
		mineGui.wheel_button = Button(k, C + "/MineGUI/wheel_button").GetComponent<Button>();
		mineGui.mine_controller = mine;

		// FishingGUI: the capture texts live in the capture panel.
		fishing.capture_panel = Button(k, F + "/capture_panel");   // its button ends the catch (EndFish)
		fishing.capture_text = k.C<Text>(F + "/capture_panel/capture_text");
		fishing.fish_counter = k.C<Text>(F + "/capture_panel/fish_counter");
		fishing.fish_btn = Button(k, F + "/fish_btn").GetComponent<Button>();
		fishing.lake_controller = lake;
		fishing.Fish = k.C<FishController>(PN + "/Lake/Fishing_scene/Fish");
		lake.fishing_GUI = fishing;

		inApp.Craft_GUI = craft;
		inApp.purchaser = purchaser;
		// The offers' texts sit on their items, so an owned item that show() hides takes its texts off screen.
		foreach (string[] item in new[] { new[] { "sword_item", "inapp1_text", "price_text1" }, new[] { "coin_treasure_item", "inapp4_text", "price_text4" },
			new[] { "periapt_item", "inapp6_text", "inapp6_descrip_text", "price_text6" } })
		{
			Set(inApp, item[0], k.P(C + "/InAppShopGUI/" + item[0]));
			foreach (string t in item.Skip(1)) Set(inApp, t, k.C<Text>(C + "/InAppShopGUI/" + item[0] + "/" + t));
		}
		Button(k, C + "/InAppShopGUI/CloseButton");

		// Alerts: the event advices MainActivity finds, the video-reward advice (child 1 icon, child 3 "+N",
		// child 4 / child 1 label), the raid counter and the character's state alerts.
		foreach (string n in new[] { "MeteoAdvice", "RainAdvice", "InfectAdvice", "SpaceshipAdvice" }) k.P(Al + "/" + n, typeof(Image), typeof(ScaleOnEnable));
		k.P(Al + "/VideoRewardAdvice", typeof(ScaleOnEnable));
		foreach (string n in new[] { "background", "icon", "label" }) k.P(Al + "/VideoRewardAdvice/" + n, typeof(Image));
		k.C<Text>(Al + "/VideoRewardAdvice/amount");
		Button(k, Al + "/VideoRewardAdvice/play", main);
		k.P(Al + "/VideoRewardAdvice/play/icon", typeof(Image));
		k.C<Text>(Al + "/VideoRewardAdvice/play/Text");
		EnemiesManager enemies = k.C<EnemiesManager>(PN + "/Enemies");
		enemies.Enemy_advice = k.P(Al + "/EnemyAdvice", typeof(Image), typeof(ScaleOnEnable));
		enemies.Enemy_counter = k.C<Text>(Al + "/EnemyAdvice/Counter");
		enemies.Enemy_advice.SetActive(false);
		CharacterSpecialStates states = k.C<CharacterSpecialStates>(PN + "/Character");
		states.Poisoned_alert = k.P(Al + "/PoisonedAlert", typeof(Image));
		states.Giant_alert = k.P(Al + "/GiantAlert", typeof(Image));
		states.Invisible_alert = k.P(Al + "/InvisibleAlert", typeof(Image));
	}

	/// <summary>A seed grid: child 0 background, child 1 layout (header, then one entry per key); returns the entries' names.</summary>
	static Text[] Grid(Kit k, string gui, string[] keys)
	{
		k.P(gui + "/background_panel", typeof(Image));
		k.P(gui + "/layout/header");
		Button(k, gui + "/CloseButton");
		return keys.Select(key =>
		{
			string e = gui + "/layout/" + key;
			Button(k, e);
			k.C<Image>(e + "/icon");
			Text name = k.C<Text>(e + "/name");
			k.C<Text>(e + "/count/Text");
			return name;
		}).ToArray();
	}

	/// <summary>A shop slot: Button + ShopSlot, with the given children (a "/Text" part makes a Text, else an Image with a
	/// blank sprite, as the slot prefab's icon has one).</summary>
	static GameObject Slot(Kit k, string path, ShopGUI shop, bool seller, params string[] parts)
	{
		GameObject s = Button(k, path);
		ShopSlot slot = k.C<ShopSlot>(path);
		slot.seller = seller;
		slot.shop_GUI = shop;
		foreach (string part in parts)
			if (part.EndsWith("Text")) k.C<Text>(path + "/" + part); else k.C<Image>(path + "/" + part).sprite = Kit.Spr("Blank");
		return s;
	}

	static void Set(object o, string field, object value)
	{
		System.Reflection.FieldInfo f = o.GetType().GetField(field);
		if (f == null) throw new MissingFieldException(o.GetType().Name, field);
		f.SetValue(o, value);
	}
}
