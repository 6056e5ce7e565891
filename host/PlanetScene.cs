// The start's "Planet" scene: the GUI canvas, the planet with everything on it, weather, camera, and /Templates.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	const string C = "/Canvas", PN = "/Planet/Planet_null";

	/// <summary>Item keys whose icons the GUIs look up by sprite name (CraftGUI's keys are added at build).</summary>
	static readonly string[] Items = {
		"Wood", "Bucket", "Straw", "Larva", "Coin", "Gold", "Silver", "Gold_Stone", "Silver_Stone", "Metal", "Stone", "Crystal",
		"Pinion", "Acorn", "Berry", "Wheat", "Gabbage", "Carrot", "Pumpkin", "Sunflower", "Corn", "Watermelon", "Cotton", "Milk",
		"Fish", "Cherry", "Cheese", "Bread", "Soup", "Cake", "Dessert", "Sandwitch", "Dish", "Marmalade", "Lollypop", "Jelly", "Pie",
		"Croissant", "Tuck", "Thigh", "Sushi", "Stew", "Rose", "Daisy", "Blue_tear", "Rose_seed", "Daisy_seed", "Blue_tear_seed",
		"Water_lily", "Water_lily_seed", "Alga", "Limucus", "Bat_wings", "Poisonous_liquid", "Toadstool", "Insect_wings", "Mushroom",
		"Champignon", "Sheep", "Periapt", "Pot", "Alcohol", "Axe", "Crystal_bottle", "Fabric", "Fishing_Rod", "Hammer", "Oil",
		"Staff", "Thread", "Torch", "Sword", "Health_potion", "Poisonous_potion", "Gulliver_potion", "Invisibility_potion", "Wish" };
	static readonly string[] Books = { "Health", "Poisonous", "Gulliver", "Invisibility", "Desserts", "Dishes" };
	static readonly string[] Crops = { "Wheat", "Gabbage", "Carrot", "Watermelon", "Corn", "Pumpkin", "Sunflower", "Cotton" };
	static readonly string[] TreeSeeds = { "Pinion", "Acorn", "Berry", "Cherry", "Daisy", "Rose", "Blue_tear" };

	public static void BuildPlanet()
	{
		Kit k = new Kit();
		// MainGUI is created first, so its Awake (the scene's first) creates MainActivity while every object
		// MainActivity.Awake finds is still active; CraftGUI comes before ShopGUI, whose Awake reads its keys.
		k.P(C, typeof(Canvas));
		MainGUI main = k.C<MainGUI>(C + "/MainGUI");
		CraftGUI craft = k.C<CraftGUI>(C + "/CraftGUI");
		ToolsGUI tools = k.C<ToolsGUI>(C + "/ToolsGUI");

		ActionsManager am = k.C<ActionsManager>("/Main");
		k.C<GoogleAnalyticsV4>("/Main");
		Purchaser purchaser = k.C<Purchaser>("/Main");
		k.P("/EventSystem", typeof(EventSystem));
		k.P("/Camera_null").transform.position = new Vector3(0, 0, -18);
		Kit.Tagged(k.P("/Camera_null/MainCamera", typeof(Camera)), "MainCamera");
		Light sun = k.C<Light>("/Sun");
		sun.transform.rotation = Quaternion.Euler(50, -30, 0);

		World(k, am);
		Gui(k, main, craft, tools, purchaser);
		Weather(k, sun);
		Templates(k);

		List<string> icons = Items.Concat(craft.keys ?? new string[0]).Distinct().ToList();
		Kit.SpriteNames["MainGUI.icon_sprites"] = icons.ToArray();
		Kit.SpriteNames["MainGUI.book_sprites"] = Books;
		Kit.SpriteNames["SeedsGUI.icons"] = Crops;
		Kit.SpriteNames["MainGUI.tool_sprites"] = new[] { "Shovel", "Axe", "Hoe", "Hammer", "Torch", "Sword", "Staff", "Tool8", "Bucket" };
		Kit.SpriteNames["MainGUI.spell_sprites"] = new[] { "Electro", "Fire", "Frog", "Ice" };
		Kit.SpriteNames["MainGUI.Merchant_sprites"] = new[] { "Merchant1", "Merchant2", "Merchant3", "Merchant4", "Client1", "Client2", "Client3", "Client4" };
		Kit.SpriteNames["ShopGUI.Merchant_sprite"] = new[] { "Merchant1", "Merchant2", "Merchant3", "Merchant4" };
		Kit.SpriteNames["ShopGUI.Client_sprite"] = new[] { "Client1", "Client2", "Client3", "Client4" };
		Kit.SpriteNames["MainGUI.Arco_emotions"] = new[] { "Arco", "Arco_warning", "Arco_happy" };
		Kit.Fill(k.Roots);
	}

	// ---- the planet and what stands on it ----

	static void World(Kit k, ActionsManager am)
	{
		GameObject planet = k.P(PN, typeof(Renderer), typeof(PlanetRotation));
		planet.transform.localScale = Vector3.one * Params.PLANET_SCALE;
		planet.layer = 10;                                         // ignored by spawn checks
		Kit.Sphere(planet, Params.PLANET_RADIUS, false);
		k.P("/Planet/Ring", typeof(Renderer), typeof(RingRotation)); // the ring round the planet, spinning on its own
		Material planetMat = Kit.Mat("Planet");
		planet.GetComponent<Renderer>().material = planetMat;
		k.P(PN + "/CGF", typeof(PlanetGravity));
		GameObject dest = k.P(PN + "/dest_point"), dest2 = k.P(PN + "/dest_point2");

		// Builds: House (id 0), Field1-3 (ids 1-3), Altar (id 4).
		k.C<BuildsManager>(PN + "/Builds");
		Build(k, "Builds/House", -30, 12, 0, "House", 4, new Vector3(6, 6, 6), typeof(HouseController));
		float[][] fieldAt = { new[] { -22f, -20f }, new[] { 0f, -30f }, new[] { 22f, -20f } };
		SeedsGUI seeds = k.C<SeedsGUI>(C + "/SeedsGUI");
		seeds.fields = new FieldController[3];
		for (int i = 1; i <= 3; i++)
		{
			GameObject f = Build(k, "Builds/Field" + i, fieldAt[i - 1][0], fieldAt[i - 1][1], i, "Field", 4, new Vector3(7, 1.5f, 7), typeof(FieldController));
			Kit.Tagged(f, "TouchElement");
			FieldController fc = f.GetComponent<FieldController>();
			fc.id_field = i;
			// The field's label (child 0 its border, shown while a crop grows) turns to the camera.
			k.P(PN + "/Builds/Field" + i + "/canvas", typeof(lookAtCamera));
			fc.border = k.C<Image>(PN + "/Builds/Field" + i + "/canvas/border");
			fc.icon = k.C<Image>(PN + "/Builds/Field" + i + "/canvas/icon");
			fc.crop_null = Enumerable.Range(0, 7).Select(j =>
			{
				GameObject c = k.P(PN + "/Builds/Field" + i + "/Crop" + j);
				c.transform.localPosition = new Vector3(-2.4f + 1.6f * (j % 4) + (j / 4) * 0.8f, 0.5f, j < 4 ? -1.2f : 1.2f);
				return c;
			}).ToArray();
			seeds.fields[i - 1] = fc;
		}
		Build(k, "Builds/Altar", 28, 18, 4, "Altar", 3, new Vector3(3, 4, 3), typeof(AltarController));

		// Planted trees go under Trees (saved by TreesManager; kiwis need 5 of them). The wild trees stand under
		// Forest, adult and unsaved, so a reload does not add them twice.
		k.C<TreesManager>(PN + "/Trees");
		float[][] treeAt = { new[] { 40f, -42f }, new[] { -45f, -42f }, new[] { 110f, -10f }, new[] { -120f, -15f }, new[] { 150f, 20f }, new[] { -160f, -30f } };
		string[] treeKind = { "Pine1", "Encine1", "Pine2", "Bush", "Encine2", "Cherry_tree" };
		for (int i = 0; i < treeAt.Length; i++)
		{
			k.Surface(PN + "/Forest/" + treeKind[i], treeAt[i][0], treeAt[i][1]);
			Tree(k, PN + "/Forest/" + treeKind[i], new Vector3(2, 8, 2));
		}

		k.P(PN + "/Enemies", typeof(EnemiesManager));
		k.P(PN + "/Flowers", typeof(FlowersManager));

		// Resource piles (wood/stone/other, three sizes each) and the crystal pile.
		ResourcesManager res = k.Surface(PN + "/Resources", -75, -35, typeof(ResourcesManager)).GetComponent<ResourcesManager>();
		res.wood_resources = Piles(k, "Wood");
		res.stone_resources = Piles(k, "Stone");
		res.other_resources = Piles(k, "Other");
		res.crystal_controller = k.C<CrystalController>(PN + "/Resources/Crystals");

		// Spaceship: its own BoxCollider opens the shop once the landing clip's TurnOnFire event enables it.
		GameObject ship = k.Surface(PN + "/Spaceship", 0, -58, typeof(SpaceShipController));
		Kit.Box(ship, new Vector3(4, 4, 4));
		GameObject shipModel = k.P(PN + "/Spaceship/spaceship_model", typeof(SpaceshipAnimEvents));
		SpaceshipAnimEvents sae = shipModel.GetComponent<SpaceshipAnimEvents>();
		sae.anim = Kit.Anim(shipModel, false, Fly("Spaceship_anim", "TurnOnFire", "hideSpaceShip"));
		sae.spaceship_controller = ship.GetComponent<SpaceShipController>();
		ship.GetComponent<SpaceShipController>().spaceship_model = shipModel;

		Character(k, am, dest, dest2);

		Kit.Box(k.Surface(PN + "/Barn", -50, -15, typeof(BarnController)), new Vector3(6, 5, 6));
		GameObject mine = Kit.Tagged(k.Surface(PN + "/Mine", -55, 20, typeof(MineController)), "TouchElement");
		Kit.Box(mine, new Vector3(5, 5, 5));
		// MineAdvice: child 3 holds the label text.
		mine.GetComponent<MineController>().MineAdvice = k.P(PN + "/Mine/MineAdvice", typeof(lookAtCamera));
		foreach (string n in new[] { "Back", "Icon", "Arrow" }) k.P(PN + "/Mine/MineAdvice/" + n, typeof(RectTransform), typeof(Image));
		k.C<Text>(PN + "/Mine/MineAdvice/Label/Text");

		// Garden with three pots; GardenGUI.pot_controller[i] is the pot whose id_pot is i.
		k.Surface(PN + "/Garden", -30, 38, typeof(GardenController));
		GardenGUI garden = k.C<GardenGUI>(C + "/GardenGUI");
		garden.pot_controller = Enumerable.Range(0, 3).Select(i =>
		{
			GameObject pot = k.P(PN + "/Garden/Pot" + i, typeof(PotController));
			pot.transform.localPosition = new Vector3(-3 + 3 * i, 0, 0);
			Kit.Box(pot, new Vector3(1.8f, 1.8f, 1.8f));
			PotController pc = pot.GetComponent<PotController>();
			pc.id_pot = i;
			pc.flower_point = k.P(PN + "/Garden/Pot" + i + "/flower_point").transform;
			pc.canvas = k.P(PN + "/Garden/Pot" + i + "/canvas", typeof(lookAtCamera));
			pc.border = k.C<Image>(PN + "/Garden/Pot" + i + "/canvas/border");
			pc.icon = k.C<Image>(PN + "/Garden/Pot" + i + "/canvas/icon");
			return pc;
		}).ToArray();

		// Capsule: the take-off clip's last event (landSpaceShip) completes an order.
		GameObject capsule = k.Surface(PN + "/Capsule", 55, 25, typeof(CapsuleController));
		Kit.Box(capsule, new Vector3(3, 5, 3));
		GameObject capModel = k.P(PN + "/Capsule/capsule_model", typeof(CapsuleAnimation));
		CapsuleAnimation ca = capModel.GetComponent<CapsuleAnimation>();
		ca.anim = Kit.Anim(capModel, false, Fly("Capsule_anim", "TurnOnFire", "landSpaceShip"));
		capsule.GetComponent<CapsuleController>().capsule_animation = ca;

		// Statue with its heal zone (a trigger the tap raycast skips).
		GameObject statue = k.Surface(PN + "/Statue", 25, 40, typeof(StatueController));
		Kit.Box(statue, new Vector3(2, 5, 2));
		statue.GetComponent<StatueController>().prayers_colors = new[] { new Color(0.3f, 0.6f, 1f), new Color(1f, 0.5f, 0.1f), new Color(0.7f, 0.3f, 1f) };
		Kit.Sphere(Kit.Tagged(k.P(PN + "/Statue/HealZone", typeof(StatueRestoreController)), "No action"), 5);

		// Lake with the fishing scene (off until fishing starts) and the water lily.
		GameObject lake = k.Surface(PN + "/Lake", 45, -10, typeof(LakeController));
		Kit.Box(lake, new Vector3(8, 1, 8));
		LakeController lc = lake.GetComponent<LakeController>();
		lc.Fishing_scene = k.P(PN + "/Lake/Fishing_scene");
		FishController fish = k.C<FishController>(PN + "/Lake/Fishing_scene/Fish");
		fish.anim = Kit.Anim(fish.gameObject, false, "Fish_anim:2:loop");
		lc.Fishing_scene.SetActive(false);
		lc.water_lily_GO = k.P(PN + "/Lake/water_lily", typeof(Renderer));

		// Rocks (hammer: stone) and crystal rocks (hammer level 2: crystals); the first crystal rock is the unique one.
		Kit.Box(Kit.Tagged(k.Surface(PN + "/Rocks/Rock1", 75, 5, typeof(RockController)), "Rock"), new Vector3(3, 2.5f, 3));
		Kit.Box(Kit.Tagged(k.Surface(PN + "/Rocks/Rock2", -82, 5, typeof(RockController)), "Rock"), new Vector3(3, 2.5f, 3));
		Kit.Box(Kit.Tagged(k.Surface(PN + "/Rocks/CrystalRock1", 95, 30, typeof(CrystalRockController), typeof(UniqueCrystalRockController)), "Crystal"), new Vector3(2.5f, 3, 2.5f));
		Kit.Box(Kit.Tagged(k.Surface(PN + "/Rocks/CrystalRock2", -100, 28, typeof(CrystalRockController)), "Crystal"), new Vector3(2.5f, 3, 2.5f));

		k.C<AnimalsManager>(PN + "/Animals").tree_seeds = k.P(PN + "/Trees").transform;
		k.P(PN + "/Grass", typeof(GrassManager));

		am.Planet = planet;
		am.dest_point = dest;
		am.dest_point2 = dest2;
		DayNightCycleManager dn = k.C<DayNightCycleManager>("/DayNight");
		dn.planet_mat = planetMat;
		dn.SUN_LIGHT_DAY = new Color(1f, 0.96f, 0.88f); dn.SUN_LIGHT_NIGHT = new Color(0.25f, 0.3f, 0.55f);
		dn.SUN_DAY2NIGHT = new Color(0.9f, 0.5f, 0.35f); dn.SUN_NIGHT2DAY = new Color(0.95f, 0.7f, 0.5f);
		dn.DAY_RIM_COLOR = new Color(0.6f, 0.85f, 1f); dn.NIGHT_RIM_COLOR = new Color(0.15f, 0.2f, 0.45f);
	}

	/// <summary>A scene build: BuildController with id/type/levels (one model per level, each with a BoxCollider).</summary>
	static GameObject Build(Kit k, string rel, float lon, float lat, int id, string type, int levels, Vector3 size, Type controller)
	{
		GameObject go = k.Surface(PN + "/" + rel, lon, lat, typeof(BuildController), controller);
		Kit.Box(go, size);
		BuildController b = go.GetComponent<BuildController>();
		b.id_build = id;
		b.build_type = type;
		b.model_levels = Enumerable.Range(1, levels).Select(l => k.P(PN + "/" + rel + "/Level" + l, typeof(Renderer))).ToArray();
		// Only House reads its models' colliders (size and centre); they stay disabled so taps hit the build itself.
		foreach (GameObject m in b.model_levels) Kit.Box(m, size).enabled = false;
		return go;
	}

	/// <summary>A tree: layer 8, touchable, burnable (BurnController), with the inactive pickable its fruit and wood drop from.</summary>
	static GameObject Tree(Kit k, string path, Vector3 size)
	{
		GameObject t = Kit.Tagged(k.P(path, typeof(TreeController), typeof(BurnController), typeof(Renderer)), "TouchElement", 8);
		Kit.Box(t, size);
		GameObject drop = Drop(k, path + "/drop_element", "Wood");
		drop.SetActive(false);
		t.GetComponent<TreeController>().drop_element = drop;
		return t;
	}

	static GameObject[] Piles(Kit k, string kind)
	{
		return Enumerable.Range(1, 3).Select(i =>
		{
			GameObject p = k.P(PN + "/Resources/" + kind + i, typeof(Renderer));
			p.transform.localPosition = new Vector3(-2 + 2 * (i - 1), 0, kind == "Wood" ? -2 : kind == "Stone" ? 0 : 2);
			return p;
		}).ToArray();
	}

	/// <summary>A take-off clip (the model rises 40 units); played backwards it lands, firing the events again.</summary>
	static AnimationClip Fly(string name, string nearGround, string atTop)
	{
		AnimationClip c = Kit.Clip(name + ":4;0.2=" + nearGround + ";3.9=" + atTop);
		c.moveFrom = Vector3.zero;
		c.moveTo = new Vector3(0, 40, 0);
		return c;
	}

	static void Character(Kit k, ActionsManager am, GameObject dest, GameObject dest2)
	{
		const string P = PN + "/Character";
		GameObject go = k.P(P, typeof(Character), typeof(CharacterSpecialStates), typeof(Rigidbody));
		Vector3 d = Kit.Dir(0, 0);
		go.transform.localPosition = d * Params.PLANET_RADIUS;
		go.transform.forward = d;                                  // the character's z axis is the surface normal
		go.transform.localScale = new Vector3(1, 1, 0.9f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0, 1.5f);
		box.size = new Vector3(2, 2, 3);
		box.isTrigger = true;
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.GetComponent<Rigidbody>().useGravity = false;

		Character ch = go.GetComponent<Character>();
		GameObject model = k.P(P + "/model", typeof(CharacterSoundEvents));
		string steps = ";0.2=playSoundStep1;0.6=playSoundStep2";
		ch.anim = Kit.Anim(model, true, "Idle:2:loop", "Run:0.8:loop" + steps, "Run2:0.8:loop" + steps, "Walk:1.2:loop;0.3=playSoundStep1;0.9=playSoundStep2",
			"Cut:1:loop;0.5=playSoundTool", "UseHoe:1.2;0.6=playSoundTool", "PickUp2:1;0.5=pick", "UseTorch:1;0.5=playSoundTool",
			"UseBucket:1.2;0.3=playSoundTool", "Magic:1;0.1=magicPrev", "Fire:0.8;0.3=playSoundTool", "Attack3-1:0.8;0.2=playSoundTool",
			"Attack3-2:0.9;0.25=playSoundTool", "Attack3-3:1;0.3=playSoundTool", "AttackReady:1:loop", "Death:1.5", "Wound:0.5");
		ch.character_GO = model.transform;
		// The model faces along its local -y: plantings and builds appear at this marker in front of it.
		ch.plant_tree = k.P(P + "/model/plant_tree").transform;
		ch.plant_tree.localPosition = new Vector3(0, -3, 0);
		TorchController torch = k.C<TorchController>(P + "/model/torch");
		Kit.Tagged(torch.gameObject, "No action");
		torch.transform.localPosition = new Vector3(0.8f, -0.8f, 1.5f);
		Kit.Sphere(torch.gameObject, 0.5f);
		torch.flame = Kit.Tagged(k.P(P + "/model/torch/TorchFlame"), "No action", 11);
		Kit.Sphere(torch.flame, 0.6f);
		ch.torch_controller = torch;
		ch.dummy_GO = k.P(P + "/dummy").transform;
		k.P(P + "/dummy/look").transform.localPosition = new Vector3(0, 0, 3);
		ch.dest_point = dest.transform;
		ch.dest_point2 = dest2.transform;
		ch.trees_parent = k.P(PN + "/Trees").transform;
		ch.flowers_parent = k.P(PN + "/Flowers").transform;
		ch.builds_parent = k.P(PN + "/Builds").transform;
		am.character_movement = ch;
	}

	// ---- weather ----

	static void Weather(Kit k, Light sun)
	{
		// The meteor falls (a plain move in its clip) from above onto the planet's lower front, the band the fields and
		// some trees turn through, where its trigger meets the planet's or theirs.
		GameObject meteor = k.P("/Weather/Meteo/meteor", typeof(MeteoController));
		Kit.Sphere(meteor, 0.5f);
		Vector3 hit = Kit.Dir(0, -25) * (Params.PLANET_RADIUS * Params.PLANET_SCALE);
		AnimationClip fall = Kit.Clip("Meteo_fall:2");
		fall.moveFrom = hit + new Vector3(3, 8, -6);
		fall.moveTo = hit * 0.95f;
		Kit.Anim(meteor, true, fall);
		meteor.transform.localPosition = fall.moveFrom.Value;
		k.P("/Weather/Rain", typeof(ParticleSystem));
		GameObject snow = k.P("/Weather/Snow", typeof(ParticleSystem));

		DayNightCycleManager dn = k.C<DayNightCycleManager>("/DayNight");
		dn.sun_light = sun;
		dn.snow = snow;
		CloudGenerator clouds = k.C<CloudGenerator>("/Clouds");
		dn.clouds = clouds.gameObject;                             // shown on cloudy days
		clouds.cloud = k.P("/Clouds/cloud", typeof(CloudLife), typeof(EllipsoidParticleEmitter));
		clouds.amount = 3;
		clouds.dist = 6;
		clouds.hightRandom = 5;
	}
}
