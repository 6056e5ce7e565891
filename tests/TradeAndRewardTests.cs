// Jobs 24-30: fire and torch, the merchant ship, orders by capsule, the in-app shop, video rewards, the daily reward, levelling up.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class TradeAndRewardTests
{
	/// <summary>
	/// PN is the planet root that every scene path here is built on. Ok presses the actions panel's
	/// ok button through its doAction handler, which confirms whichever action the panel is
	/// currently offering.
	/// </summary>
	const string PN = "/Planet/Planet_null", Camp = PN + "/Builds/Campfire(Clone)", Ship = PN + "/Spaceship", Capsule = PN + "/Capsule";
	const string Flame = PN + "/Character/model/torch/TorchFlame", Ok = "click /Canvas/ActionsGUI/ok_Btn doAction";

	// A saved campfire just right of the character (and a saved well just left of it).
	static readonly string[] Fire = { "first_init", "1", "build_5_type", "Campfire", "build_5_positionX", "3.46", "build_5_positionY", "1.74",
		"build_5_positionZ", "-19.62", "build_5_level", "1" };
	/// <summary>
	/// Well has no first_init key of its own, so it is only ever appended after Fire. The well at
	/// build slot 6 starts with 5 buckets, which lets a test take water to the campfire.
	/// </summary>
	static readonly string[] Well = { "build_6_type", "Well", "build_6_positionX", "-3.46", "build_6_positionY", "1.74", "build_6_positionZ", "-19.62",
		"build_6_level", "1", "build_6_buckets", "5" };

	/// <summary>
	/// With keeps the order of both lists, so pairs appended later follow the earlier ones in the
	/// flat key/value list that Play.Begin receives.
	/// </summary>
	static string[] With(string[] a, params string[] b) { return a.Concat(b).ToArray(); }
	/// <summary>
	/// int.Parse throws if the saved health is missing or not a whole number, so a missing Arco_PV
	/// fails the test at once instead of reading as zero.
	/// </summary>
	static int PV() { return int.Parse(Play.Value("Arco_PV")); }
	/// <summary>
	/// Expected texts go through Language.Get, so the assertions match whichever language the game
	/// loads.
	/// </summary>
	static string Text(string key, string sheet) { return Language.Get(key, sheet); }

	// Waits for the merchant ship to land, walks to it and returns the merchant its dialog shows (after a first visit's introduction).
	static string Visit(Session s)
	{
		// An enabled BoxCollider on the ship is taken to mean that it has landed and can be
		// tapped. Polling stops after 150 steps of 10 s, so it waits at most 1500 s of game time
		// before tapping anyway.
		BoxCollider ship = Session.Find(Ship).GetComponent<BoxCollider>();
		for (int i = 0; i < 150 && !ship.enabled; i++) s.Do("wait 10");
		s.Do("tap " + Ship);
		string screen = "";
		// Each pass joins a 2 s wait transcript with a full screen dump, so the dialog is found
		// whether it shows up in the log or only on screen. There are at most 10 passes.
		for (int i = 0; i < 10 && !screen.Contains("Dialog/merchant1"); i++) screen = s.Do("wait 2") + s.Do("screen");
		// If the dialog never appears, the match fails and Groups[1].Value is the empty string,
		// which callers then reject in their asserts.
		return Regex.Match(screen, @"Dialog/merchant1: \[(Merchant\d)\]").Groups[1].Value;
	}

	// Closes the dialog and waits for the ship to take off.
	static void Leave(Session s)
	{
		// Closing the dialog comes first, then the ship gets up to 30 × 10 s = 300 s to disable
		// its collider, which is the signal that it has left.
		s.Do("click /Canvas/ShopGUI/Dialog/CloseButton HideDialog");
		BoxCollider ship = Session.Find(Ship).GetComponent<BoxCollider>();
		for (int i = 0; i < 30 && ship.enabled; i++) s.Do("wait 10");
	}

	// The goods slot showing an item's icon, and the price ("N c") and count it shows.
	static string Slot(string screen, string item) { return Regex.Match(screen, @"(\S+/Goods/Slot\(Clone\)\[\d+\])/icon: \[" + item + @"\]").Groups[1].Value; }
	/// <summary>
	/// Regex.Escape is needed because slot paths contain parentheses and brackets. Only the leading
	/// digits after "part/Text: " are read, so a price shown as "3 c" gives 3. If nothing matches,
	/// int.Parse("") throws.
	/// </summary>
	static int Shown(string screen, string slot, string part) { return int.Parse(Regex.Match(screen, Regex.Escape(slot + "/" + part + "/Text: ") + @"(\d+)").Groups[1].Value); }

	// ---- 24. Fire and torch ----

	[Fact]
	public void CampfireLitWithWoodHealsATorchLitThereBurnsAFieldAndWaterPutsTheFireOut()
	{
		// The setup has a fire and a well, 10 wood, level 1, 50 health and a growing wheat field
		// (state 2) next to the character.
		Session s = Play.Begin(With(Fire, With(Well, "Wood", "10", "LEVEL", "1", "Arco_PV", "50", "Torch_level", "1", "Hoe_level", "1", "Wheat", "1", "EXP_POINTS", "100",
			"field_2_state", "2", "field_2_crop_type", "Wheat", "field_2_age", "100")));
		s.Do("tap " + Camp);
		Assert.Contains("ActionsGUI/message: " + Text("campfire_light", "Actions"), s.Do("wait 2"));
		s.Do(Ok);
		// Lighting the fire costs 2 wood: 10 goes to 8.
		Assert.Equal(8, Play.Count("Wood"));
		Assert.Equal(1, Play.Count("Campfire_first"));
		int pv = PV();
		// A 3.2 s wait covers one 3 s healing tick but not two, so exactly one heal of 5 × 1² is
		// expected.
		s.Do("wait 3.2");
		Assert.Equal(pv + 5, PV());                                    // 5 * level^2 every 3 s while standing in it

		// After Play.Hold with 5, tapping the lit campfire leaves the torch flame active.
		Play.Hold(s, 5);
		s.Do("tap " + Camp);
		s.Do("wait 2.5");
		// The flame is looked up once, so every later activeSelf check reads the same object.
		GameObject flame = Session.Find(Flame);
		Assert.True(flame.activeSelf);
		s.Do("tap " + PN + "/Builds/Field2");                          // the flame touches the growing field: it burns
		s.Do("wait 4");
		// State "4" is the burnt value, the same one the meteor and infection tests expect from a
		// burnt field.
		Assert.Equal("4", Play.Value("field_2_state"));
		// The torch was lit at about tap + 2.5 s. It is still on 4 + 8 = 12 s later and off by 16
		// s, which brackets the 15 s burn time at Torch_level 1.
		s.Do("wait 8");
		Assert.True(flame.activeSelf);
		s.Do("wait 4");
		Assert.False(flame.activeSelf);                                // 15 s * Torch_level

		s.Do("tap " + PN + "/Builds/Well(Clone)");
		Assert.Contains(Text("get_bucket", "Actions"), s.Do("wait 4"));
		s.Do(Ok);
		// Tapping the campfire while carrying the well's bucket puts the fire out.
		s.Do("tap " + Camp);
		s.Do("wait 3");
		Assert.False(Session.Find(Camp).GetComponent<CampfireController>().b_is_fire);
		// Health is re-read after the fire goes out. The 6 s wait spans two 3 s ticks, so
		// unchanged health shows that healing has stopped.
		pv = PV();
		s.Do("wait 6");
		Assert.Equal(pv, PV());                                        // no more healing

		// The burnt field, cleared and sown again, grows its new crop on the new crop's time only (120 s a phase).
		Play.Hold(s, 3);
		// With Play.Hold set to 3, tapping the burnt field clears it back to state "0" within 20
		// s.
		s.Do("tap " + PN + "/Builds/Field2");
		s.Do("wait 20");
		Assert.Equal("0", Play.Value("field_2_state"));
		// A second tap opens the seed panel, and choosing Wheat sows the field, which reaches
		// state "1" within 18 s.
		s.Do("tap " + PN + "/Builds/Field2");
		s.Do("wait 4");
		s.Do("click /Canvas/SeedsGUI/layout/Wheat selectSeed Wheat");
		s.Do("wait 18");
		Assert.Equal("1", Play.Value("field_2_state"));
		s.Do("wait 70");                                               // past the burnt crop's own end
		// Only 18 + 70 = 88 s have passed since sowing, which is under a 120 s phase, so the new
		// crop must still be in its first phase.
		Assert.Equal("1", Play.Value("field_2_state"));
	}

	[Fact]
	public void ShortOfWoodTheFireIsNotLitAndATorchIsNotLitAtAnUnlitCampfire()
	{
		// One wood is short of the 2 that lighting needs, and the panel shows this as "1/2" on
		// Mat0.
		Session s = Play.Begin(With(Fire, "Wood", "1", "Torch_level", "1"));
		Play.Hold(s, 5);
		s.Do("tap " + Camp);
		string seen = s.Do("wait 3") + s.Do("screen");
		Assert.Contains("ActionsGUI/message: " + Text("no_wood", "Actions"), seen);
		Assert.Contains("Mat0/Text: 1/2", seen);
		// The no-wood message also offers the shop button, which the in-app shop tests use to
		// reach the shop.
		Assert.Contains("ActionsGUI/shop_Btn/Text", seen);
		// The ok button reports "ignored", so it does not act when the player lacks wood.
		Assert.Contains("ignored", s.Do(Ok));
		// Nothing is spent and neither the fire nor the torch is lit.
		Assert.Equal(1, Play.Count("Wood"));
		Assert.False(Session.Find(Camp).GetComponent<CampfireController>().b_is_fire);
		Assert.False(Session.Find(Flame).activeSelf);
	}

	// ---- 25. The merchant ship ----

	[Fact]
	public void MerchantSellsWithinStockAndBooksEnableRecipesThenBuysAtHalfPriceWhatHeDoesNotDealIn()
	{
		// The house at level 4, 1000 coins, 3 wood and 2 larva give the buying half of the test
		// room to spend and the selling half goods to sell.
		Session s = Play.Begin("first_init", "1", "Merchant_enabled", "1", "build_0_type", "House", "build_0_level", "4", "Coin", "1000", "Wood", "3", "Larva", "2");
		// One MainActivity: at level 4 the house's recipe notice, given while it wakes, asks for it.
		Assert.Single(Engine.Roots().Where(r => r != null && r.GetComponent<MainActivity>() != null));
		string merchant = Visit(s);
		// The loop tries again at most three times while Merchant2 appears. If it is still
		// Merchant2 after that, the assert on the next line fails.
		for (int i = 0; i < 3 && merchant == "Merchant2"; i++) { Leave(s); merchant = Visit(s); }   // merchants 1 and 3 sell books
		Assert.Contains(merchant, new[] { "Merchant1", "Merchant3" });
		// Merchant1 sells the Desserts book, which enables Cake. Merchant3 sells Health, which
		// enables Health_potion.
		string book = merchant == "Merchant1" ? "Desserts" : "Health", recipe = merchant == "Merchant1" ? "Cake" : "Health_potion";

		s.Do("click /Canvas/ShopGUI/Dialog/BuyButton StartMerchantMode Buyer");
		// The goods' height has a 70-unit row for every four slots shown, books included, and one more.
		Transform goods = Session.Find("/Canvas/ShopGUI").GetComponent<ShopGUI>().Seller_slots_parent;
		// Only active slots count, because the goods parent also holds slots that are never shown.
		int shown = goods.Cast<Transform>().Count(t => t.gameObject.activeSelf);
		// The count uses integer division. For example, 7 shown slots give 7 / 4 + 1 = 2 rows, for
		// a height of 140.
		Assert.Equal((shown / 4 + 1) * 70, goods.GetComponent<RectTransform>().sizeDelta.y);
		string screen = s.Do("screen");
		// The negative lookahead skips icons whose names start with a book or recipe word, so the
		// first ordinary good is picked. Any good whose name starts with those words is skipped
		// too.
		string good = Regex.Match(screen, @"/Goods/Slot\(Clone\)\[\d+\]/icon: \[(?!Health|Poisonous|Gulliver|Invisibility|Desserts|Dishes)(\w+)\]").Groups[1].Value;
		string slot = Slot(screen, good);
		int price = Shown(screen, slot, "price"), stock = Shown(screen, slot, "count");
		// Clicking the slot once per unit in stock moves the merchant's whole stock into the
		// basket.
		for (int i = 0; i < stock; i++) s.Do("click " + slot + " action");
		Assert.Contains("not interactable", s.Do("click " + slot + " action"));   // the merchant's stock is all in the basket
		// One back out of the basket: its goods slot is found past goods slots never shown.
		Assert.DoesNotContain("Exception", s.Do("click /Canvas/ShopGUI/Basket/Slot0 action"));
		string back = s.Do("screen");
		Assert.Equal(stock - 1, Shown(back, "/Canvas/ShopGUI/Basket/Slot0", "count"));
		Assert.Equal(1, Shown(back, slot, "count"));
		// The running cost covers the stock - 1 units left in the basket. For example, stock 4 at
		// price 3 shows "- 9".
		Assert.Contains("ShopGUI/coins_text: - " + (stock - 1) * price, back);
		// Clicking again puts the full stock back in the basket before the book is added.
		s.Do("click " + slot + " action");
		// The book's slot path is taken from the earlier screen dump, whose paths still match the
		// goods.
		s.Do("click " + Slot(screen, book) + " action");
		s.Do("click /Canvas/ShopGUI/transaction_btn Sell");
		// The book costs 250. With stock 4 at price 3, the coins go from 1000 to 1000 - 12 - 250 =
		// 738.
		Assert.Equal(1000 - stock * price - 250, Play.Count("Coin"));
		Assert.Equal(stock, Play.Count(good));
		Assert.Equal("1", Play.Value(recipe + "_enabled"));

		s.Do("tap " + Ship);
		s.Do("wait 2");
		// Tapping the ship again reopens the dialog, and Seller mode lists the player's own goods.
		s.Do("click /Canvas/ShopGUI/Dialog/SellButton StartMerchantMode Seller");
		screen = s.Do("screen");
		string wood = Slot(screen, "Wood"), larva = Slot(screen, "Larva");
		Assert.Equal(1, Shown(screen, wood, "price"));                // Wood 2 c: neither merchant deals in it
		// The prices come from the player's goods at the ship, so wood shows 1 c here.
		Assert.Equal(2, Shown(screen, larva, "price"));
		s.Do("click " + wood + " action");
		s.Do("click " + larva + " action");
		s.Do("click /Canvas/ShopGUI/transaction_btn Sell");
		// Selling one wood at 1 c and one larva at 2 c adds 3 coins.
		Assert.Equal(1000 - stock * price - 250 + 3, Play.Count("Coin"));
		Assert.Equal(2, Play.Count("Wood"));
		Assert.Equal(1, Play.Count("Larva"));
	}

	[Fact]
	public void AMerchantRefusesABasketPastThePlayersCoins()
	{
		// With only 5 coins, any five units of a good are more than the player can pay.
		Session s = Play.Begin("first_init", "1", "Merchant_enabled", "1", "Coin", "5");
		Visit(s);
		s.Do("click /Canvas/ShopGUI/Dialog/BuyButton StartMerchantMode Buyer");
		string screen = s.Do("screen");
		string good = Regex.Match(screen, @"/Goods/Slot\(Clone\)\[\d+\]/icon: \[(\w+)\]").Groups[1].Value;
		for (int i = 0; i < 5; i++) s.Do("click " + Slot(screen, good) + " action");   // 5 of anything costs 10 c or more
		// The confirm button stays non-interactable, and the coin and good counts below stay the
		// same.
		Assert.Contains("not interactable", s.Do("click /Canvas/ShopGUI/transaction_btn Sell"));
		Assert.Equal(5, Play.Count("Coin"));
		Assert.Equal(0, Play.Count(good));
	}

	// ---- 26. Orders by capsule ----

	[Fact]
	public void MerchantOneBringsAnOrderThatTheCapsuleDeliversForCoins()
	{
		Session s = Play.Begin("first_init", "1", "Merchant_enabled", "1", "Capsule_enabled", "1",
			"Carrot", "1", "Watermelon", "1", "Fish", "1", "Milk", "1", "Cherry", "1", "Berry", "1");
		string merchant = Visit(s);
		// Up to four more visits are made until Merchant1 comes, since only that merchant brings
		// an order.
		for (int i = 0; i < 4 && merchant != "Merchant1"; i++) { Leave(s); merchant = Visit(s); }
		Assert.Contains("Dialog/order_btn/client_icon", s.Do("screen"));
		s.Do("click /Canvas/ShopGUI/Dialog/order_btn showOrdersGUI");
		// The dish is read back from the save, so the check matches whichever order was drawn.
		string dish = Play.Value("key_dish1");
		Assert.Contains("OrdersGUI/Dish1/title: " + Text(dish, "Products"), s.Do("screen"));
		s.Do("click /Canvas/OrdersGUI/accept_btn AcceptOrder");
		Assert.Equal("1", Play.Value("order_enabled"));

		s.Do("tap " + Capsule);
		// Tapping the capsule with an accepted order opens the orders panel, whose button reads
		// the upper-cased "send" text.
		Assert.Contains("OrdersGUI/accept_btn/Text: " + Text("send", "General").ToUpper(), s.Do("wait 10"));
		s.Do("click /Canvas/OrdersGUI/accept_btn AcceptOrder");
		// Sending takes the ordered dish out of the inventory.
		Assert.Equal(0, Play.Count(dish));
		string seen = s.Do("wait 12");                                  // take-off, delivery, reward panel
		Assert.Contains("ActionsGUI/message: " + Text("order_reward", "Actions"), seen);
		// No coins are given at the start, so the coin count equals the order reward alone.
		Assert.Equal(Params.ORDER_COINS_REWARD, Play.Count("Coin"));
		Assert.Equal("1", Play.Value("n_acomplish_orders"));
		s.Do("wait 5");
		Assert.Equal(110, Play.Count("EXP_POINTS"));                    // a fifth of the way to level 2
	}

	[Fact]
	public void CapsuleWithoutOrderSaysSoAndAnOrderShortOfItsDishCannotBeSentAndRunsOutOfTime()
	{
		// There is no order here, so the capsule only gets Arco's no_order line.
		Session s = Play.Begin("first_init", "1", "Capsule_enabled", "1");
		s.Do("tap " + Capsule);
		Assert.Contains(Text("no_order", "Arco_dialog"), s.Do("wait 12"));
		s.Quit();

		// The order for one Milk starts 30 s before its time limit and the player holds no Milk,
		// so it can neither be sent nor completed.
		s = Play.Begin("first_init", "1", "Capsule_enabled", "1", "order_enabled", "1", "id_client", "2", "n_dishes", "1", "key_dish1", "Milk",
			"order_time", String.Format("{0}", (int)Params.ORDER_TIME_FOR_DISH - 30));
		s.Do("tap " + Capsule);
		Assert.Contains("OrdersGUI/Dish1/count: 0/1", s.Do("wait 10"));
		Assert.Contains("not interactable", s.Do("click /Canvas/OrdersGUI/accept_btn AcceptOrder"));
		// Within 25 s the 30 s that were left run out, and client 2's own message appears.
		Assert.Contains(Text("Client2_no_order", "Arco_dialog"), s.Do("wait 25"));
		Assert.Equal("0", Play.Value("order_enabled"));
		Assert.Equal(0, Play.Count("n_acomplish_orders"));
		s.Quit();

		// After 15 orders an order asks three dishes, but no more than its client's known ones: two for client 2 here.
		s = Play.Begin("first_init", "1", "Capsule_enabled", "1", "n_acomplish_orders", "15");
		// newOrder is called on the component directly, 20 times, to sample many draws quickly.
		OrdersGUI orders = Session.Find("/Canvas/OrdersGUI").GetComponent<OrdersGUI>();
		int client2 = 0;
		for (int i = 0; i < 20; i++)
		{
			orders.newOrder();
			Assert.Equal(orders.id_client == 2 ? 2 : 3, orders.n_dishes);
			// Distinct ensures that no dish is asked for twice within one order.
			Assert.Equal(orders.n_dishes, orders.key_dishes.Distinct().Count());
			if (orders.id_client == 2) client2++;
		}
		// Client 2 must come up at least once, or the two-dish case would never have been checked.
		Assert.NotEqual(0, client2);
	}

	// ---- 27. In-app shop ----

	[Fact]
	public void InAppShopShowsTheStorePricesAndAnUnpaidPurchaseGrantsNothing()
	{
		// With no wood, the campfire's no-wood message offers the shop button.
		Session s = Play.Begin(With(Fire, "Wood", "0"));
		s.Do("tap " + Camp);
		s.Do("wait 3");
		s.Do("click /Canvas/ActionsGUI/shop_Btn show");                 // "not enough wood" offers the shop
		string screen = s.Do("screen");
		// The shown price must equal the store controller's localized price string for the
		// product.
		Assert.Contains("periapt_item/price_text6: " + Purchaser.m_StoreController.products.WithID("periapt").metadata.localizedPriceString, screen);
		Assert.Contains("sword_item/price_text1: $", screen);
		// Buying through the shop's own button only logs that the purchase is not paid, and the
		// shop panel closes.
		Assert.Contains("Store: purchase of periapt not paid", s.Do("click /Canvas/InAppShopGUI/periapt_item buyItem periapt"));
		Assert.Equal(0, Play.Count("Periapt"));
		Assert.DoesNotContain("panel /Canvas/InAppShopGUI", s.Do("screen"));

		StandInStore.Pay("periapt");                                    // only the test pays
		Assert.Equal(1, Play.Count("Periapt"));
		int metal = Play.Count("Metal");
		StandInStore.Pay("miner_pack");                                 // a pack adds the ores its name says
		// The miner pack adds 10 Metal on top of what was held, and 10 each of silver and gold
		// stone starting from none.
		Assert.Equal(metal + 10, Play.Count("Metal"));
		Assert.Equal(10, Play.Count("Silver_Stone"));
		Assert.Equal(10, Play.Count("Gold_Stone"));
	}

	[Fact]
	public void OwnedShopItemsAreHiddenAndThePeriaptShortensActionsAtTheNextLaunch()
	{
		Session s = Play.Begin(With(Fire, "Wood", "0"));
		StandInStore.Pay("sword_recipe");
		StandInStore.Pay("periapt");
		Assert.Equal("1", Play.Value("Sword_enabled"));
		// CUT_TREE_TIME is still 15 right after the periapt is paid for; the faster time only
		// applies after a relaunch.
		Assert.Equal(15f, Params.CUT_TREE_TIME);
		s.Do("tap " + Camp);
		s.Do("wait 3");
		s.Do("click /Canvas/ActionsGUI/shop_Btn show");
		string screen = s.Do("screen");
		Assert.Contains("panel /Canvas/InAppShopGUI", screen);
		Assert.DoesNotContain("sword_item", screen);
		Assert.DoesNotContain("periapt_item", screen);
		Assert.Contains("coin_treasure_item/price_text4", screen);

		// The save folder is read before Quit, so the same save can be reopened afterwards.
		string dir = Engine.SaveFolder;
		s.Quit();
		Play.Open(dir).Do("wait 5");
		Assert.Equal(2f, Params.CUT_TREE_TIME);
	}

	// ---- 28. Rewarded video ----

	[Fact]
	public void FreeResourceAdviceOnItsTimerPlaysTheVideoAndAddsTheResource()
	{
		Session s = Play.Begin("first_init", "1", "Wood", "0");        // with no wood the advice offers wood
		GameObject advice = Session.Find("/Canvas/AlertsGUI/VideoRewardAdvice");
		// The advice is polled for up to 70 × 10 s = 700 s.
		for (int i = 0; i < 70 && !advice.activeSelf; i++) s.Do("wait 10");
		string screen = s.Do("screen");
		Assert.Contains("alert /Canvas/AlertsGUI/VideoRewardAdvice", screen);
		Assert.Contains("VideoRewardAdvice/icon: [Wood]", screen);
		Assert.Contains("VideoRewardAdvice/amount: +10", screen);
		// The play button runs the video, whose log reports it was watched to the end, and the
		// advice closes.
		Assert.Contains("watched to the end", s.Do("click /Canvas/AlertsGUI/VideoRewardAdvice/play getRewardAdvice"));
		Assert.Equal(10, Play.Count("Wood"));
		Assert.False(advice.activeSelf);
	}

	[Fact]
	public void AfterAHarvestTheX2OfferAddsTheHarvestAgain()
	{
		// The offer comes on about one harvest in four: the same harvest is replayed over other random draws until it shows.
		for (int seed = 1; seed <= 40; seed++)
		{
			// Field 1 is ripe, and a harvest with Hoe_level 4 yields 3 wheat starting from 0.
			Session s = Play.Begin("first_init", "1", "field_1_state", "3", "field_1_crop_type", "Wheat", "Hoe_level", "4", "Wheat", "0");
			// The seed is set after Begin, so the harvest's random draw depends on it.
			UnityEngine.Random.InitState(seed);
			Play.Hold(s, 3);
			s.Do("tap " + PN + "/Builds/Field1");
			string seen = s.Do("wait 12");
			Assert.Equal(3, Play.Count("Wheat"));
			// "3 x 2" marks the offer. Without it the session is closed and the next seed is
			// tried.
			if (!seen.Contains("Mat0/Text: 3 x 2")) { s.Quit(); continue; }
			Assert.Contains("watched to the end", s.Do("click /Canvas/ActionsGUI/play_Btn doAction"));
			// Watching the video adds the harvest again: 3 becomes 6.
			Assert.Equal(6, Play.Count("Wheat"));
			return;
		}
		Assert.Fail("no x2 offer in 40 harvests");
	}

	// ---- 29. Daily reward ----

	static Session Day(int daysAgo, int countDay, params string[] more)
	{
		// The saved last-login date is daysAgo days before today, and count_day is the streak
		// already reached.
		DateTime d = DateTime.Today.AddDays(-daysAgo);
		return Play.Begin(With(new[] { "first_init", "1", "year_", d.Year.ToString(), "month_", d.Month.ToString(), "day_", d.Day.ToString(),
			"count_day", countDay.ToString() }, more));
	}

	[Fact]
	public void ANewDayShowsTheDailyRewardAndGetItGivesDayOnesReward()
	{
		// A login dated yesterday with count 0 makes today the first rewarded day.
		Session s = Day(1, 0);
		string screen = s.Do("screen");
		Assert.Contains("panel /Canvas/RewardGUI", screen);
		Assert.Contains("RewardGUI/btn1/Text: " + Text("get_it", "General").ToUpper(), screen);
		s.Do("click /Canvas/RewardGUI/btn1 getReward");
		Assert.Equal(10, Play.Count("Wood"));
		Assert.Equal(5, Play.Count("Stone"));
		Assert.DoesNotContain("RewardGUI", s.Do("screen"));
	}

	[Fact]
	public void DailyRewardSameDayShowsNothingMissedDayStartsOverAndDayFourOnGivesCoinsAndCrystals()
	{
		// On the same day nothing is shown and the count stays at 2.
		Session s = Day(0, 2);
		Assert.DoesNotContain("RewardGUI", s.Do("screen"));
		Assert.Equal("2", Play.Value("count_day"));
		s.Quit();

		// A three-day gap resets the streak: only the first button shows and count_day becomes 1.
		s = Day(3, 2);
		string screen = s.Do("screen");
		Assert.Contains("RewardGUI/btn1/Text", screen);
		Assert.DoesNotContain("RewardGUI/btn3/Text", screen);
		Assert.Equal("1", Play.Value("count_day"));
		s.Quit();

		// From yesterday with count 5, the fourth button pays 100 coins and 10 crystals and the
		// count goes to 6.
		s = Day(1, 5, "build_4_level", "1");
		Assert.Contains("RewardGUI/btn4/Text", s.Do("screen"));
		s.Do("click /Canvas/RewardGUI/btn4 getReward");
		Assert.Equal(100, Play.Count("Coin"));
		Assert.Equal(10, Play.Count("Crystal"));
		Assert.Equal("6", Play.Value("count_day"));
	}

	// ---- 30. Experience and level up ----

	static Session Crafted(params string[] kv)
	{
		// Hoe_enabled plus 5 wood and 5 stone let the hoe be crafted at the house. FORCE and
		// AGILITY start at 1.
		Session s = Play.Begin(With(new[] { "first_init", "1", "Hoe_enabled", "1", "Wood", "5", "Stone", "5", "FORCE", "1", "AGILITY", "1" }, kv));
		s.Do("tap " + PN + "/Builds/House");
		s.Do("wait 5");
		s.Do("click /Canvas/CraftGUI craft Hoe");                     // making a tool gives 5 experience
		return s;
	}

	[Fact]
	public void ExperiencePastTheThresholdPausesPlayForTheLevelUpAndASkillPointEndsIt()
	{
		// 149 plus the hoe's 5 experience is 154, which moves the level from 1 to 2.
		Session s = Crafted("EXP_POINTS", "149", "LEVEL", "1", "Arco_PV", "40");
		string screen = s.Do("screen");
		Assert.Contains("panel /Canvas/LevelUpGUI", screen);
		Assert.Contains("LevelUpGUI/Level_txt: 2", screen);
		// A time scale of 0 freezes play while the level-up panel is open.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("2", Play.Value("LEVEL"));
		Assert.Equal(150, PV());                                        // max health 100 + 25 * level, fully healed
		// Choice 3 raises AGILITY from 1 to 2, which gives a MAX_SPEED of 3.2. It is compared to 3
		// decimal places.
		s.Do("click /Canvas/LevelUpGUI improveHability 3");
		Assert.Equal(2, Play.Count("AGILITY"));
		Assert.Equal(3.2f, Session.Find(PN + "/Character").GetComponent<Character>().MAX_SPEED, 3);
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("LevelUpGUI", s.Do("screen"));
	}

	[Fact]
	public void ASkillOutsideOneToFourOnlyClosesTheLevelUpAndAtLevelThirtyNoExperienceCounts()
	{
		Session s = Crafted("EXP_POINTS", "149", "LEVEL", "1");
		// Choice 5 changes neither FORCE nor AGILITY, but it still restores the time scale and
		// closes the panel.
		s.Do("click /Canvas/LevelUpGUI improveHability 5");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, Play.Count("FORCE"));
		Assert.Equal(1, Play.Count("AGILITY"));
		Assert.DoesNotContain("LevelUpGUI", s.Do("screen"));
		s.Quit();

		s = Crafted("EXP_POINTS", "12783410", "LEVEL", "30");
		// Hoe_level 1 shows the craft went through, yet experience and level stay where they were.
		Assert.Equal("1", Play.Value("Hoe_level"));
		Assert.Equal(12783410, Play.Count("EXP_POINTS"));
		Assert.Equal("30", Play.Value("LEVEL"));
		Assert.DoesNotContain("LevelUpGUI", s.Do("screen"));
	}
}
