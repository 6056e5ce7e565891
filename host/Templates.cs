// The start's "Planet" scene, template side: the 52 objects under an active /Templates that the code clones by name.
// Template sizes are world sizes (clones are re-parented keeping their world pose).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	const string TP = "/Templates/";

	static void Templates(Kit k)
	{
		// Effects.
		foreach (string n in new[] { "Little_explosion", "Special_effect", "destroyBuild", "ElectricSpell", "Cure_effect" }) k.P(TP + n, typeof(ParticleSystem));
		// BurnFlame is fire (layer 11) but has no collider: the code never removes it from what burnt, and a
		// lasting fire zone would keep hurting the character there.
		Kit.Tagged(k.P(TP + "BurnFlame", typeof(ParticleSystem)), "No action", 11);
		Kit.Sphere(Kit.Tagged(k.P(TP + "Water", typeof(ParticleSystem)), "No action", 4), 1f);
		k.P(TP + "IceBlock", typeof(Renderer));
		Kit.Tagged(Drop(k, TP + "Frog", null), "No action");
		Drop(k, TP + "crystal_rock", "Crystal");
		Drop(k, TP + "rock", "Stone");
		GameObject meteo = Kit.Tagged(k.P(TP + "Meteo", typeof(CrystalRockController), typeof(Renderer)), "Crystal");
		meteo.GetComponent<CrystalRockController>().type = "Meteo";
		Kit.Box(meteo, new Vector3(0.8f, 1f, 0.8f));
		// Its impact (MeteorController, four children): what it touches in its first half second burns. The rock's
		// kinematic body keeps the impact from touching the rock itself; taps pass through it.
		k.P(TP + "Meteo", typeof(Rigidbody)).GetComponent<Rigidbody>().isKinematic = true;
		MeteorController impact = Kit.Tagged(k.P(TP + "Meteo/impact", typeof(MeteorController)), "No action").GetComponent<MeteorController>();
		Kit.Sphere(impact.gameObject, 0.6f);
		impact.smoke = k.P(TP + "Meteo/impact/smoke", typeof(ParticleSystem));
		impact.smoke.SetActive(false);
		impact.explosion = k.P(TP + "Meteo/impact/explosion", typeof(ParticleSystem));
		k.P(TP + "Meteo/impact/fire", typeof(ParticleSystem));
		k.P(TP + "Meteo/impact/rocks", typeof(Renderer));

		// Floating status labels (parented to /Canvas/CombatGUI).
		k.P(TP + "TimeStatus", typeof(RectTransform), typeof(ScaleAnimation));
		TimeStatusController ts = k.C<TimeStatusController>(TP + "TimeStatus");
		ts.canvas_group = k.C<CanvasGroup>(TP + "TimeStatus");
		ts.counter_txt = k.C<Text>(TP + "TimeStatus/counter_txt");
		k.P(TP + "EnemyStatus", typeof(RectTransform), typeof(EnemyStatusController));

		// Vegetation; mushrooms can be picked.
		k.P(TP + "Grass1", typeof(Renderer));
		k.P(TP + "Grass2", typeof(Renderer));
		string[] mushroomKeys = { "Champignon", "Mushroom", "Mushroom" };
		for (int i = 0; i < 3; i++) Pickable(k, TP + "Mushroom" + (i + 1), mushroomKeys[i], new Vector3(0.4f, 0.4f, 0.4f));

		// The kiwi (barn animal) and the eleven raiders.
		Creature(k, "KIWI", "Animal@", new[] { "Idle:2:loop", "Move:1:loop", "Damage:0.5", "Die:1.5" }, 0);
		AnimalController kiwi = k.C<AnimalController>(TP + "KIWI");
		kiwi.drop_key = "Berry";
		foreach (EnemyController.ENEMY_TYPE type in Enum.GetValues(typeof(EnemyController.ENEMY_TYPE)))
		{
			Creature(k, type.ToString(), "Enemy@", new[] { "Idle:2:loop", "Move:1:loop", "Attack1:1", "Attack2:1.2", "Damage:0.5", "Die:1.5" }, 13);
			EnemyController e = k.C<EnemyController>(TP + type);
			e.enemy_type = type;
			e.NUM_ATACKS = 2;
			e.POISON_ATTACK_PROB = type == EnemyController.ENEMY_TYPE.POISON_FLOWER ? 3 : type == EnemyController.ENEMY_TYPE.VENOM_SPIDER ? 4 : type == EnemyController.ENEMY_TYPE.BUG ? 1 : 0;
			e.b_can_move = type != EnemyController.ENEMY_TYPE.CARNIVOROUS_PLANT && type != EnemyController.ENEMY_TYPE.POISON_FLOWER && type != EnemyController.ENEMY_TYPE.JAGGY_MUSHROOM;
		}

		// Trees (layer 8) and flowers (picked; FlowerController.flower_type = the template name). Each tree template stands
		// apart: a reload switches several on in one frame, and touching trees burn each other (BurnController).
		string[] trees = { "Pine1", "Pine2", "Encine1", "Encine2", "Encine3", "Bush", "Cherry_tree" };
		for (int i = 0; i < trees.Length; i++) Tree(k, TP + trees[i], new Vector3(0.6f, 2.5f, 0.6f)).transform.localPosition = new Vector3(i, 0, 0);
		foreach (string n in new[] { "Daisy", "Rose", "Blue_tear" })
		{
			Pickable(k, TP + n, n, new Vector3(0.4f, 0.5f, 0.4f));
			k.C<FlowerController>(TP + n).flower_type = n;
		}

		// Builds placed by the character: BuildController.build_type = the template name.
		GameObject camp = TBuild(k, "Campfire", 2, new Vector3(0.8f, 0.6f, 0.8f), typeof(CampfireController));
		CampfireController cc = camp.GetComponent<CampfireController>();
		for (int l = 1; l <= 2; l++)
		{
			// Child 0 / child 1 are the level models, each with its heal zone.
			CampfireRestoreController r = k.C<CampfireRestoreController>(TP + "Campfire/Level" + l);
			r.level = l;
			r.campfire_controller = cc;
			Kit.Sphere(Kit.Tagged(r.gameObject, "No action"), 1 + 0.5f * l);
		}
		// The fire sits on a grandchild (FireController reads parent.parent).
		cc.fire1 = Kit.Tagged(k.P(TP + "Campfire/Fires/fire1", typeof(FireController), typeof(ParticleSystem)), "No action", 11);
		Kit.Sphere(cc.fire1, 0.4f);
		cc.fire2 = k.P(TP + "Campfire/Fires/fire2", typeof(ParticleSystem));
		cc.bonfire2 = k.P(TP + "Campfire/Fires/bonfire2", typeof(ParticleSystem));
		TBuild(k, "Well", 3, new Vector3(0.8f, 1f, 0.8f), typeof(WellController));
		TBuild(k, "Bridge", 1, new Vector3(1.5f, 0.3f, 0.6f), null);

		// Crops: child 0 the growing plant, child 1 the ripe one (each activated by the field).
		foreach (string n in Crops)
			foreach (string stage in new[] { "Growing", "Ripe" })
			{
				k.P(TP + n + "/" + stage + "/Mesh", typeof(Renderer));
				k.P(TP + n + "/" + stage).SetActive(false);
			}
	}

	/// <summary>A thrown object (Rigidbody, enableKinematic, BoxCollider), pickable when key is set.</summary>
	static GameObject Drop(Kit k, string path, string key)
	{
		GameObject go = key == null ? k.P(path, typeof(Renderer)) : Pickable(k, path, key, new Vector3(0.4f, 0.4f, 0.4f));
		k.P(path, typeof(Rigidbody), typeof(enableKinematic));
		Kit.Box(go, new Vector3(0.4f, 0.4f, 0.4f));
		return go;
	}

	static GameObject Pickable(Kit k, string path, string key, Vector3 size)
	{
		GameObject go = Kit.Tagged(k.P(path, typeof(PickableData), typeof(Renderer)), "Pickable");
		PickableData d = go.GetComponent<PickableData>();
		d.key = key;
		d.quantity = 1;
		Kit.Box(go, size);
		return go;
	}

	/// <summary>An animal or enemy: model / mesh, hit effect, destination marker, an inactive drop prefab, clips.</summary>
	static void Creature(Kit k, string name, string clipPrefix, string[] clips, int layer)
	{
		string p = TP + name;
		GameObject go = k.P(p, name == "KIWI" ? typeof(AnimalController) : typeof(EnemyController));
		if (layer != 0) go.layer = layer;
		Kit.Box(go, new Vector3(0.6f, 0.8f, 0.6f));
		Kit.Anim(go, true, clips.Select(c => (object)(clipPrefix + c)).ToArray());
		k.P(p + "/model/mesh", typeof(Renderer));
		k.P(p + "/Hit_effect", typeof(ParticleSystem));
		k.P(p + "/dest_point");
		GameObject drop = Drop(k, p + "/drop_element", "Berry");
		drop.SetActive(false);
		if (go.GetComponent<EnemyController>() is EnemyController e)
		{
			e.anim = go.GetComponent<Animation>();
			e.enemy_model = k.P(p + "/model");
			e.enemy_mesh = k.P(p + "/model/mesh");
			e.Hit_effect = k.P(p + "/Hit_effect");
			e.dest_point = k.P(p + "/dest_point");
			e.drop_element = drop;
		}
		else
		{
			AnimalController a = go.GetComponent<AnimalController>();
			a.anim = go.GetComponent<Animation>();
			a.animal_model = k.P(p + "/model");
			a.animal_mesh = k.P(p + "/model/mesh");
			a.dest_point = k.P(p + "/dest_point");
			a.drop_element = drop;
		}
	}

	static GameObject TBuild(Kit k, string name, int levels, Vector3 size, Type controller)
	{
		GameObject go = controller == null ? k.P(TP + name, typeof(BuildController)) : k.P(TP + name, typeof(BuildController), controller);
		Kit.Box(go, size);
		BuildController b = go.GetComponent<BuildController>();
		b.build_type = name;
		b.id_build = -1;
		b.model_levels = Enumerable.Range(1, levels).Select(l => k.P(TP + name + "/Level" + l, typeof(Renderer))).ToArray();
		return go;
	}
}
